/*
 * Sealed class with a self-typed static field and a factory that returns a new
 * DESCryptoServiceProvider on each call.
 */
namespace Plot2014
{
    internal sealed class ActivityInfo
    {
        internal static readonly ActivityInfo generatorDisposed;
        internal static System.Security.Cryptography.DESCryptoServiceProvider ProcessPane() => new System.Security.Cryptography.DESCryptoServiceProvider();
    }
}
