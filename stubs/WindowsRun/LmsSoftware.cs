// Stand-in for WindowsRun.LmsSoftware: the update server's software record, as read from its JSON answer.
namespace WindowsRun
{
    public class LmsSoftware
    {
        public string UrlInfoVersionCSV { get; set; }
    }
}
