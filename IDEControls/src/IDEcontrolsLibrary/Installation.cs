/*
 * Loads installation settings at construction by calling the XML installation file reader three
 * times, always with the "Settings" section and a different node: general informations,
 * architecture and parameters. It then exposes each result as a settable property.
 */
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrolsLibrary
{
    public class Installation
    {
        private GeneralInformations _generalinfo;
        private Architecture _arch;
        private Parameters _params;
        private const String _xmlRoot = "DocumentElement/Settings/";
        /// <summary>
        /// All three reads run eagerly here. Any exception from the reader propagates out of the
        /// constructor.
        /// </summary>
        public Installation()
        {
            this._generalinfo = XMLInstallationFileReader.ReadGeneralInfo("Settings", "Informations");
            this._arch = XMLInstallationFileReader.ReadArchitecture("Settings", "Architecture");
            this._params = XMLInstallationFileReader.ReadParameters("Settings", "Parameters");
        }
        public GeneralInformations Generalinfo
        {
            get { return _generalinfo; }
            set { _generalinfo = value; }
        }
        public Architecture Arch
        {
            get { return _arch; }
            set { _arch = value; }
        }
        public Parameters Params
        {
            get { return _params; }
            set { _params = value; }
        }
    }
}
