namespace Plot2014
{
    /// <summary>
    /// Hidden strings: their table is not part of the sources, so nothing is decoded and each
    /// number gives only a marker ("#957").
    /// </summary>
    internal static class SolutionResolver
    {
        internal static string ProcessPane(int id) => "#" + id;
    }
}
