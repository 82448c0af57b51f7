// Stand-in for WindowsRun.Checker (the legacy licence store): it holds no licence and always refuses, so callers run as Demo.
namespace WindowsRun
{
    public class Checker
    {
        public void Init() { }

        public bool IsLicenseValid(string product) => false;

        /// <summary>14 is VersionCodeEnum.Demo.</summary>
        public int VersionCode => 14;
        public int AddonCode => 0;
        public string Username => "Demo";
        public string UpdateAllow => "000000";
        public string LeaseDate => "000000";
        public long Iduser => 0;
    }
}
