namespace Plot2014
{
    internal sealed class ActionStack
    {
        /// <summary>
        /// Being readonly, it is fixed once the class is initialized.
        /// </summary>
        internal static readonly ActionStack generatorDisposed;
    }
}
