namespace UtilityLibrary
{
    /// <summary>
    /// Addresses on the update server (the same host as Software.CheckForInternetConnection).
    /// </summary>
    internal static class Utility
    {
        public static string getSoftwareIdByNameUrl(string softwareName)
        {
            return "http://updates.example/lms/api/software?name=" + System.Uri.EscapeDataString(softwareName);
        }
    }
}
