/*
 * A plain holder for a spectrum's name and description, both null until they are set.
 * AccelSpectrumUserControl reads and writes these properties.
 */
using ModelLibrary;
using Objects.Template;
using ResourcesManager;
using UtilityLibrary;

namespace IDEcontrols.Template.Spettri
{
    public class Spectrum
    {
        private string _Name;
        private string _Description;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public Spectrum() { }
    }
}
