// Stand-in for Histra.Classes.CryptlexHelper (a Cryptlex licence server client): it contacts nothing and refuses every key, so no licence is ever valid.
using System;
using System.Collections.Generic;

namespace Histra.Classes
{
    public class CryptlexHelper
    {
        public enum LicenseStatus { notActivated, valid }

        public CryptlexHelper(string productId, string publicKey, TimeSpan graceTime) { }

        public LicenseStatus _licenseStatus { get; private set; } = LicenseStatus.notActivated;
        public string name = "";
        public string type = "";
        public string subscriptionId = "";
        public DateTime expires;
        public DateTime updateExpires;
        public DateTime lastServerCheck;
        public Dictionary<string, bool> hasModule = new Dictionary<string, bool>();

        public void Activate(string licenseKey, bool force) => _licenseStatus = LicenseStatus.notActivated;
    }
}
