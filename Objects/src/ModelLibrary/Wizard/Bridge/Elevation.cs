/*
 * Holds the vertical section of the bridge at abscissa X as three stacked heights H1, H2 and H3,
 * from which the cumulative levels Z1, Z2 and Z3 follow. Each stored setter raises PropertyChanged
 * with its own name so bound views refresh. The index-based Set, GetH and GetZ let callers such as
 * Elevations.GetZ walk the values by number.
 */
using System.ComponentModel;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    public class Elevation : INotifyPropertyChanged
    {
        #region Instance
        [IndexDb(true)]
        [SavedToDb("dbo.ElevationData")]
        [Name("Key")]
        public int Key
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field of X; its setter raises the event even when the new value equals the old
        /// one.
        /// </summary>
        private float _x;

        // Creates automation support by calling 
        // NotifyPropertyChanged when values get set.
        [SavedToDb("dbo.ElevationData")]
        [Serialize("X", null, true)]
        public float X
        {
            get { return _x; }
            set
            {
                _x = value;
                NotifyPropertyChanged("X");
            }
        }

        private float _h1;

        // Creates automation support by calling 
        // NotifyPropertyChanged when values get set.
        [SavedToDb("dbo.ElevationData")]
        [Serialize("H1", null, true)]
        public float H1
        {
            get { return _h1; }
            set
            {
                _h1 = value;
                NotifyPropertyChanged("H1");
            }
        }

        private float _h2;

        // Creates automation support by calling 
        // NotifyPropertyChanged when values get set.
        [SavedToDb("dbo.ElevationData")]
        [Serialize("H2", null, true)]
        public float H2
        {
            get { return _h2; }
            set
            {
                _h2 = value;
                NotifyPropertyChanged("H2");
            }
        }

        private float _h3;

        // Creates automation support by calling 
        // NotifyPropertyChanged when values get set.
        [SavedToDb("dbo.ElevationData")]
        [Serialize("H3", null, true)]
        public float H3
        {
            get { return _h3; }
            set
            {
                _h3 = value;
                NotifyPropertyChanged("H3");
            }
        }

        /// <summary>
        /// Levels are running sums up from a base at 0. With the default heights 200, 210 and 80,
        /// Z1 is 200, Z2 is 410 and Z3 is 490. They raise no events of their own, so a bound view
        /// sees their changes only through the H1 to H3 names.
        /// </summary>
        public float Z1
        {
            get { return H1; }
        }

        public float Z2
        {
            get { return H1 + H2; }
        }

        public float Z3
        {
            get { return H1 + H2 + H3; }
        }
        #endregion Instance

        #region Ctor

        /// <summary>
        /// The setters raise PropertyChanged here too, but no handler can be attached yet, so
        /// nothing is notified.
        /// </summary>
        public Elevation()
        {
            X = 0;
            H1 = 200;
            H2 = 210;
            H3 = 80;
        }

        /// <summary>
        /// Same as the default constructor except that H2 is 410, so Z3 becomes 690 at the given x.
        /// </summary>
        public Elevation(float x)
        {
            X = x;
            H1 = 200;
            H2 = 410;
            H3 = 80;
        }

        public Elevation(float x, float h1, float h2, float h3)
        {
            X = x;
            H1 = h1;
            H2 = h2;
            H3 = h3;
        }

        #endregion

        #region Methods

        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event passing
        // the source property that is being updated.
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber the setters only store the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Index 0 writes X and indices 1 to 3 write H1 to H3 through their setters, so the event
        /// fires; any other index changes nothing.
        /// </summary>
        public void Set(int i, float val)
        {
            switch (i)
            {
                default:
                    break;
                case 0:
                    X = val;
                    break;
                case 1:
                    H1 = val;
                    break;
                case 2:
                    H2 = val;
                    break;
                case 3:
                    H3 = val;
                    break;
            }
        }

        /// <summary>
        /// Mirror of Set: index 0 returns X, indices 1 to 3 return H1 to H3, and any other index
        /// returns 0.
        /// </summary>
        public float GetH(int i)
        {
            float t = 0;
            switch (i)
            {
                case 0:
                    t = X;
                    break;
                case 1:
                    t = H1;
                    break;
                case 2:
                    t = H2;
                    break;
                case 3:
                    t = H3;
                    break;
                default:
                    break;
            }
            return t;
        }

        /// <summary>
        /// Level of boundary i: 0 is the base at 0, 1 to 3 are Z1 to Z3, 4 adds Hmuro on top of Z3,
        /// and any other index gives 0. With the default heights and Hmuro = 100, index 4 gives
        /// 590.
        /// </summary>
        public float GetZ(int i, float Hmuro = 0)
        {
            float t = 0;
            switch (i)
            {
                case 0:
                    t = 0;
                    break;
                case 1:
                    t = Z1;
                    break;
                case 2:
                    t = Z2;
                    break;
                case 3:
                    t = Z3;
                    break;
                case 4:
                    t = Z3 + Hmuro;
                    break;
                default:
                    break;
            }
            return t;
        }

        #endregion Methods
    }
}
