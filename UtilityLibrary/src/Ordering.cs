/*
 * Holds the program's licence state in static fields: the active version code, the enabled add-on
 * features, and the user name and id. CheckLicense fills this state, trying the legacy checker
 * first and falling back to the CryptlexHelper licence when that fails; until it runs the version
 * code is Demo and the add-on fields read false. The getters, GetOrder, GetOrder2 and GetVersion
 * only read that state, while OneOfUs and CommandNotEnabled gate commands on it. The newer licence
 * key is kept in application settings through ReadSettings and WriteSettings.
 */
using System;
using System.Linq;
using Histra.Classes;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;

namespace UtilityLibrary
{
    public static class Ordering
    {
        /// <summary>
        /// Starts as Demo, so before any licence check OneOfUs, Dev, GetVersion and SetDemoInfo all
        /// behave as the demo version.
        /// </summary>
        private static VersionCodeEnum _versionCode = VersionCodeEnum.Demo;
        private static long _IdUser;

        /// <summary>
        /// Each of these getters returns one backing flag; the fields stay false until a licence
        /// check sets them, while AV and B read properties with fixed values.
        /// </summary>
        public static bool S64
        {
            get
            {
                return _isSolver64;
            }
        }

        public static bool SV
        {
            get
            {
                return _isSeismicVuln;
            }
        }

        public static bool AV
        {
            get
            {
                return _isArchesAndVaults;
            }
        }

        public static bool B
        {
            get
            {
                return _isBridge;
            }
        }

        public static bool R
        {
            get
            {
                return _report;
            }
        }

        public static bool RailB
        {
            get
            {
                return _isRailBridge;
            }
        }

        public static bool RoadB
        {
            get
            {
                return _isRoadBridge;
            }
        }

        /// <summary>
        /// Highest span count granted: with _isBridge03 set it is 3 even if 1 and 2 are set too; a
        /// bridge licence with no span flag gives int.MaxValue and no bridge gives 0. Since
        /// _isBridge returns false, Nb evaluates to 0 as the code stands.
        /// </summary>
        public static int Nb
        {
            get
            {
                if (_isBridge)
                {
                    if (_isBridge03)
                    {
                        return 3;
                    }
                    else if (_isBridge02)
                    {
                        return 2;
                    }
                    else if (_isBridge01)
                    {
                        return 1;
                    }
                    else
                    {
                        return int.MaxValue;
                    }
                }
                else
                {

                    return 0;
                }
            }
        }

        public static bool Ad
        {
            get
            {
                return _isBradevia;
            }
        }

        public static bool F
        {
            get
            {
                return _isFrame;
            }
        }

        public static bool RST
        {
            get
            {
                return _isReinforcement;
            }
        }

        public static bool D
        {
            get
            {
                return _isDynamic;
            }
        }

        /// <summary>
        /// True for FullDevelop and BridgesFullDevelop, whereas OneOfUs accepts FullDevelop alone.
        /// </summary>
        public static bool Dev
        {
            get
            {
                if (_versionCode == VersionCodeEnum.FullDevelop || _versionCode == VersionCodeEnum.BridgesFullDevelop)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool Export
        {
            get
            {
                return _isExport;
            }
        }

        public static bool Import
        {
            get
            {
                return _isImport;
            }
        }

        /// <summary>
        /// Shows the notice unconditionally; the overload taking version codes decides first
        /// whether to show it.
        /// </summary>
        public static void CommandNotEnabled()
        {
            MessageBoxWindow.Show("Command not enabled in this version.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
        }

        //CRYPTLEX
        private static string productId = "YOUR_CRYPTLEX_PRODUCT_ID";

        /// <summary>
        /// Concatenated into PEM layout, header, key body and footer on separate lines, and handed
        /// to every CryptlexHelper that newlic builds.
        /// </summary>
        private static string publicKeyString = "-----BEGIN PUBLIC KEY-----" +
"\nYOUR_CRYPTLEX_PUBLIC_KEY" +
"\n-----END PUBLIC KEY-----";

        /// <summary>
        /// TimeSpan(2, 0, 0, 0) is two days, passed as the grace period to each CryptlexHelper.
        /// </summary>
        private static TimeSpan _graceTime = new TimeSpan(2, 0, 0, 0);

        /// <summary>
        /// Each read constructs a fresh CryptlexHelper from the same product id, key and grace
        /// period; nothing is cached here, so the several reads in CheckCryptlexLicense and
        /// newLicenseActive each get their own instance.
        /// </summary>
        public static CryptlexHelper newlic
        {
            get
            {
                return new CryptlexHelper(productId, publicKeyString, _graceTime);
            }
        }

        public static VersionCodeEnum Version
        {
            get
            {
                return _versionCode;
            }
        }

        /// <summary>
        /// Builds a short code list joined by " | " in a fixed order and ends with the version code
        /// name. Because _isArchesAndVaults is true the list never starts empty, so with Frame and
        /// Dynamic on under FullDevelop the result is "Av | F | D | FullDevelop".
        /// </summary>
        public static string GetOrder()
        {
            string result = "";

            if (_isArchesAndVaults)
            {
                result += "Av";
            }

            if (_isRailBridge)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Br";
                // Span digits are appended only for 1 to 3, so the int.MaxValue and 0 cases of Nb
                // add nothing.
                if (Nb > 0 && Nb < 4)
                {
                    result += Nb;
                }
            }

            if (_isRoadBridge)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Bs";
                if (Nb > 0 && Nb < 4)
                {
                    result += Nb;
                }
            }

            if (_isFrame)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "F";
            }

            if (_isBradevia)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Ad";
            }

            if (_isReinforcement)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "RST";
            }

            if (_isDynamic)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "D";
            }
            if (_isImport)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "I";
            }
            if (_isExport)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "E";
            }
            if (_isSeismicVuln)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "SV";
            }
            if (_isSolver64)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "SLVR";
            }
            if (_report)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "R";
            }
            result += " | " + _versionCode.ToString();
            return result;
        }

        /// <summary>
        /// Returns a display name per version code: Bridges builds text such as "2-span Rail &amp;
        /// Road Bridges" from the span and kind flags, and FullDevelop or any code without a case
        /// returns an empty string.
        /// </summary>
        public static string GetVersion()
        {
            string result = "";
            switch (Version)
            {
                case VersionCodeEnum.ArchesAndVaults:
                    result = Software.NameHiStrA_Small;
                    break;
                case VersionCodeEnum.Demo:
                    result = Software.NameHiStrA_Small + " Demo";
                    break;
                case VersionCodeEnum.Bridges:
                    {
                        if (_isBridge03)
                        {
                            result += "3-span";
                        }
                        else if (_isBridge02)
                        {
                            result += "2-span";
                        }
                        else if (_isBridge01)
                        {
                            result += "1-span";
                        }

                        if (_isRailBridge && _isRoadBridge)
                        {
                            if (result.Count() > 0)
                                result += " ";
                            result += "Rail & Road";
                        }
                        else if (_isRailBridge)
                        {
                            if (result.Count() > 0)
                                result += " ";
                            result += "Rail";
                        }
                        else if (_isRoadBridge)
                        {
                            if (result.Count() > 0)
                                result += " ";
                            result += "Road";
                        }
                        if (result.Count() > 0)
                            result += " ";
                        result += "Bridges";
                    }
                    break;
                case VersionCodeEnum.MonumentalBuildings:
                    {
                        result = "Monumental Buildings";
                    }
                    break;
                case VersionCodeEnum.FullDevelop:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Long-name counterpart of GetOrder with the same separator and closing version name; here
        /// Export comes before Import, and the bridge block depends on _isBridge, which returns
        /// false.
        /// </summary>
        public static string GetOrder2()
        {
            string result = "";

            if (_isArchesAndVaults)
            {
                result += "Arches & Vaults";
            }

            if (_isBridge)
            {
                string d = "";
                if (_isBridge03)
                {
                    d += "3-span";
                }
                else if (_isBridge02)
                {
                    d += "2-span";
                }
                else if (_isBridge01)
                {
                    d += "1-span";
                }

                if (_isRailBridge && _isRoadBridge)
                {
                    if (d.Count() > 0)
                        d += " ";
                    d += "Rail & Road";
                }
                else if (_isRailBridge)
                {
                    if (d.Count() > 0)
                        d += " ";
                    d += "Rail";
                }
                else if (_isRoadBridge)
                {
                    if (d.Count() > 0)
                        d += " ";
                    d += "Road";
                }
                if (d.Count() > 0)
                    d += " ";
                d += "Bridges";

                if (result.Count() > 0)
                    result += " | ";
                result += d;
            }

            if (_isFrame)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Frame";
            }

            if (_isBradevia)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Bradevia";
            }

            if (_isReinforcement)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Reinforcements";
            }

            if (_isDynamic)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Dynamic";
            }

            if (_isExport)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Export";
            }

            if (_isImport)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Import";
            }

            if (_isSeismicVuln)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "SV";
            }

            if (_isSolver64)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "x64bit Solver";
            }
            if (_report)
            {
                if (result.Count() > 0)
                    result += " | ";
                result += "Report";
            }

            result += " | " + _versionCode.ToString();

            return result;
        }

        /// <summary>
        /// Runs the legacy checker and, when it reports a valid licence, takes the version code
        /// from it. A valid licence whose code is Demo, Bridges or MonumentalBuildings is then
        /// treated as not granting features; ArchesAndVaults and every other code keep ok true.
        /// Either way it writes UserName, IdUser and the logger's user label before returning ok.
        /// </summary>
        private static bool CheckLegacyLicense(out string _userName, out string _updateAllow, out string _leaseDate, out long _idUser)
        {
            _userName = "";
            _updateAllow = "";
            _leaseDate = "";
            _idUser = 0;
            WindowsRun.Checker _licenseChk = new WindowsRun.Checker();
            _licenseChk.Init();

            bool ok = _licenseChk.IsLicenseValid("HISTRA Arches and Vaults");
            if (ok)
            {
                _versionCode = (VersionCodeEnum)_licenseChk.VersionCode;
            }
            else
            {
                _versionCode = VersionCodeEnum.Demo;
            }

            switch (_versionCode)
            {
                case VersionCodeEnum.Demo:
                    ok = false;
                    break;
                case VersionCodeEnum.Bridges:
                    ok = false;
                    break;
                case VersionCodeEnum.MonumentalBuildings:
                    ok = false;
                    break;
                case VersionCodeEnum.ArchesAndVaults:
                    break;
                default:
                    break;
            }

            if (ok)
            {
                _userName = _licenseChk.Username;
                _updateAllow = _licenseChk.UpdateAllow;
                _leaseDate = _licenseChk.LeaseDate;
                _idUser = _licenseChk.Iduser;
                _IdUser = _idUser;
                // The add-on code is a bit mask decoded by CheckAddOn, one bit per AddonCodeEnum
                // member.
                int _addons = _licenseChk.AddonCode;
                _isBridge01 = CheckAddOn(_addons, AddonCodeEnum.Bridge01);
                _isBridge02 = CheckAddOn(_addons, AddonCodeEnum.Bridge02);
                _isBridge03 = CheckAddOn(_addons, AddonCodeEnum.Bridge03);
                _isRailBridge = CheckAddOn(_addons, AddonCodeEnum.RailBridge);
                _isRoadBridge = CheckAddOn(_addons, AddonCodeEnum.RoadBridge);
                _isBradevia = CheckAddOn(_addons, AddonCodeEnum.Bradevia);
                _isFrame = CheckAddOn(_addons, AddonCodeEnum.Frame);
                _isReinforcement = CheckAddOn(_addons, AddonCodeEnum.Reinforcement);
                _isDynamic = CheckAddOn(_addons, AddonCodeEnum.Dynamic);
                _isImport = CheckAddOn(_addons, AddonCodeEnum.Import);
                _isExport = CheckAddOn(_addons, AddonCodeEnum.Export);
                _isSeismicVuln = CheckAddOn(_addons, AddonCodeEnum.SV);
                _isSolver64 = CheckAddOn(_addons, AddonCodeEnum.S64);
                _report = CheckAddOn(_addons, AddonCodeEnum.Report);
            }
            else
            {
                // Demo fallback clears only the flags listed here; the span, rail, road, import
                // and export flags keep any value from an earlier check, and _versionCode keeps
                // the code read above.
                _userName = "Demo";
                _updateAllow = "000000";
                _leaseDate = "000000";
                _idUser = 0;
                _IdUser = _idUser;
                _isBradevia = false;
                _isFrame = false;
                _isReinforcement = false;
                _isDynamic = false;
                _isSeismicVuln = false;
                _isSolver64 = false;
                _report = false;
            }
            UserName = _userName;
            IdUser = _idUser;
            // Gives a logger label such as "Demo(0), MachineName(PC01)" for a demo run on a
            // machine of that name.
            EventLoggerAndDebug.Logger.UserName = _userName + "(" + _idUser + "), MachineName(" + Environment.MachineName + ")";
            _licenseChk = null;
            return ok;
        }

        /// <summary>
        /// Fallback check through the newer licence: on success it takes name, dates, subscription
        /// id, version type and module flags from newlic; otherwise it applies the same demo values
        /// as the legacy path. The version code changes only on success.
        /// </summary>
        private static bool CheckCryptlexLicense(out string _userName, out string _updateAllow, out string _leaseDate, out long _idUser)
        {
            _userName = "";
            _updateAllow = "";
            _leaseDate = "";
            _idUser = 0;

            bool connectDown;
            var ok = newLicenseActive(false, out connectDown);
            if (ok)
            {
                _userName = newlic.name;
                // An update expiry past year 3000 is read as no separate update limit, so the
                // licence expiry date is shown instead.
                _updateAllow = newlic.updateExpires.Year > 3000 ? newlic.expires.ToShortDateString() : newlic.updateExpires.ToShortDateString();
                _leaseDate = newlic.expires.ToShortDateString();
                // A subscription id that is not a number leaves _idUser at 0.
                long.TryParse(newlic.subscriptionId, out _idUser);
                _versionCode = GetVersionCodeByString(newlic.type);
                _isBradevia = newlic.hasModule["H-AD"];
                _isDynamic = newlic.hasModule["H-D"];
                _isFrame = newlic.hasModule["H-F"];
                _isReinforcement = newlic.hasModule["H-RST"];
                _isDynamic = newlic.hasModule["H-D"];
                // Import and Export both follow the single "H-IMP-EXP" module.
                _isImport = newlic.hasModule["H-IMP-EXP"];
                _isExport = newlic.hasModule["H-IMP-EXP"];
                // Any valid licence on this path turns SV and the 64-bit solver flag on, whatever
                // its modules.
                _isSeismicVuln = true;
                _isSolver64 = true;
                _report = newlic.hasModule["H-R"];
            }
            else
            {
                _userName = "Demo";
                _updateAllow = "000000";
                _leaseDate = "000000";
                _idUser = 0;
                _IdUser = _idUser;
                _isBradevia = false;
                _isFrame = false;
                _isReinforcement = false;
                _isDynamic = false;
                _isSeismicVuln = false;
                _isSolver64 = false;
                _report = false;
            }
            UserName = _userName;
            IdUser = _idUser;
            EventLoggerAndDebug.Logger.UserName = _userName + "(" + _idUser + "), MachineName(" + Environment.MachineName + ")";
            return ok;
        }

        /// <summary>
        /// Maps a licence type string to a version code: "Extended" becomes ArchesAndVaults,
        /// "Developer" becomes FullDevelop, other strings are matched case-sensitively by enum name
        /// as they are, and an unmatched string gives the enum's default value.
        /// </summary>
        internal static VersionCodeEnum GetVersionCodeByString(string _versioncode)
        {
            var correctCode = _versioncode;
            if (_versioncode == "Extended")
                correctCode = VersionCodeEnum.ArchesAndVaults.ToString();
            else if (_versioncode == "Developer")
                correctCode = VersionCodeEnum.FullDevelop.ToString();

            if (Enum.GetNames(typeof(VersionCodeEnum)).Contains(correctCode))
            {
                // Enum.GetNames lists names in order of their values, so the result is 12 plus the
                // name's position; it matches the named member only while the enum's values run
                // consecutively from 12, for example position 3 giving 15.
                return (VersionCodeEnum)(12 + Array.IndexOf(Enum.GetNames(typeof(VersionCodeEnum)).ToArray(), correctCode));
            }
            else
            {
                return default(VersionCodeEnum);
            }
        }

        /// <summary>
        /// Tries the legacy licence first and calls the newer check only when it fails; the return
        /// value is the legacy result, while the fallback's outcome shows through the out values
        /// and the shared state it writes.
        /// </summary>
        public static bool CheckLicense(out string _userName, out string _updateAllow, out string _leaseDate, out long _idUser)
        {
            bool result = CheckLegacyLicense(out _userName, out _updateAllow, out _leaseDate, out _idUser);
            if (result == false)
            {
                CheckCryptlexLicense(out _userName, out _updateAllow, out _leaseDate, out _idUser);
            }

            return result;
        }

        /// <summary>
        /// True only under FullDevelop; BridgesFullDevelop, which Dev accepts, does not count here.
        /// The geocoding methods in Localization depend on this.
        /// </summary>
        public static bool OneOfUs()
        {
            return _versionCode == VersionCodeEnum.FullDevelop;
        }

        /// <summary>
        /// Returns true, after showing the notice, when the active version is one of those passed;
        /// under FullDevelop it returns false without checking, and an empty list also gives false.
        /// </summary>
        public static bool CommandNotEnabled(params VersionCodeEnum[] Versions)
        {
            bool result = false;
            if (!OneOfUs())
            {
                for (int i = 0; i < Versions.Count(); i++)
                {
                    if (Versions[i] == Version)
                    {
                        result = true;
                    }
                }
                if (result)
                {
                    MessageBoxWindow.Show("Command not enabled in this version.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
                }
            }
            return result;
        }

        /// <summary>
        /// Add-on flags as single bits, so a licence combines them by addition or OR: Frame plus
        /// Dynamic is 8 + 128 = 136.
        /// </summary>
        enum AddonCodeEnum
        {
            Base = 1,
            ArchesAndVaults = 2,
            Bridge01 = 4,
            Frame = 8,
            Bridge02 = 16,
            Bradevia = 32,
            Reinforcement = 64,
            Dynamic = 128,
            Bridge03 = 256,
            RailBridge = 512,
            RoadBridge = 1024,
            Import = 2048,
            Export = 4096,
            SV = 8192,
            S64 = 16384,
            Report = 32768
        };

        /// <summary>
        /// Tests one bit of the mask: for 138 (2 + 8 + 128) Frame gives 138 &amp; 8 = 8, true, and
        /// Bradevia gives 138 &amp; 32 = 0, false.
        /// </summary>
        private static bool CheckAddOn(int addoncodePresent, AddonCodeEnum addoncodeToCheck)
        {
            int addonCode = Convert.ToInt32(addoncodeToCheck);
            if ((addoncodePresent & addonCode) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Set by both licence checks; UserName is "Demo" and IdUser 0 when neither finds a
        /// licence.
        /// </summary>
        public static string UserName;

        public static long IdUser;

        /// <summary>
        /// Key for the newer licence; newLicenseActive reloads it from settings on every call, so a
        /// value assigned here without WriteSettings is replaced before use.
        /// </summary>
        public static string newLicenseKey;

        public static void ReadSettings()
        {
            newLicenseKey = Properties.Settings.Default.newLicenseKey;
        }

        /// <summary>
        /// Saves the current key so the next ReadSettings, and therefore the next newLicenseActive,
        /// sees it.
        /// </summary>
        public static void WriteSettings()
        {
            Properties.Settings.Default.newLicenseKey = newLicenseKey;
            Properties.Settings.Default.Save();
        }

        public static bool IsActiveted;

        /// <summary>
        /// Reads the stored key, asks newlic to activate it with force passed through, and records
        /// in IsActiveted whether the status came back valid. A null or empty key returns false
        /// without touching IsActiveted.
        /// </summary>
        public static bool newLicenseActive(bool force, out bool connectDown)
        {
            connectDown = false;
            ReadSettings();
            if (newLicenseKey != null && newLicenseKey.Length > 0)
            {
                newlic.Activate(newLicenseKey, force);
                IsActiveted = newlic._licenseStatus == CryptlexHelper.LicenseStatus.valid;
                if (IsActiveted)
                {
                    // Both times are in UTC before subtracting, so a last server check 11.5
                    // minutes old sets connectDown while the licence still counts as valid.
                    var serverCheckDelta = (DateTime.UtcNow - newlic.lastServerCheck.ToUniversalTime()).TotalMinutes;                    
                    if (serverCheckDelta > 10)
                    {
                        connectDown = true;
                    }
                }
                return IsActiveted;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads _versionCode, which is Demo until a licence check runs, so calling this before
        /// CheckLicense marks the name as demo regardless; each call under Demo appends the suffix
        /// again.
        /// </summary>
        public static void SetDemoInfo()
        {
            if (_versionCode == VersionCodeEnum.Demo)
            {
                Software.NameHiStrA += " - DEMO";
                Software.NameHiStrA_Small += " - DEMO";
            }
        }

        /// <summary>
        /// Fixed at true, so GetOrder always starts with "Av" and GetOrder2 with "Arches &amp;
        /// Vaults".
        /// </summary>
        private static bool _isArchesAndVaults
        {
            get
            {
                return (true);
            }
        }

        /// <summary>
        /// Fixed at false, so Nb returns 0 and the bridge block of GetOrder2 is skipped whatever
        /// the span flags hold.
        /// </summary>
        private static bool _isBridge
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Span, rail and road flags are written only by the legacy check, from the add-on bits.
        /// </summary>
        private static bool _isBridge01;

        private static bool _isBridge02;

        private static bool _isBridge03;

        private static bool _isRailBridge;

        private static bool _isRoadBridge;

        private static bool _isBradevia;

        private static bool _isFrame;

        private static bool _isReinforcement;

        private static bool _isDynamic;

        private static bool _isImport;

        private static bool _isExport;

        private static bool _isSeismicVuln;

        private static bool _isSolver64;

        private static bool _report;
    }
}
