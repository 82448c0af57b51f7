/*
 * Two row classes for angle data, one per table: each holds a parent key, a key and a float value,
 * and marks all three properties with SavedToDbAttribute naming its table and with Serialize
 * names. ParentKey and Key also carry IndexDbAttribute(true), while Value does not.
 */
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;


using System.Runtime.Serialization.Formatters.Binary;

namespace Objects.GeometryElements
{
    /// <summary>
    /// Rows of dbo.DomeAngles; the properties pass straight through to the private fields with no
    /// validation.
    /// </summary>
    public class DomeAnglesDBclass
    {
        private int _ParentKey;
        private int _Key;
        private float _Value;

        [SavedToDbAttribute("dbo.DomeAngles")]
        [IndexDbAttribute(true)]
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _ParentKey; }
            set { _ParentKey = value;}
        }

        [SavedToDbAttribute("dbo.DomeAngles")]
        [IndexDbAttribute(true)]
        [Serialize("Key")]
        public int Key
        {
            get { return _Key; }
            set { _Key = value;}
        }

        [SavedToDbAttribute("dbo.DomeAngles")]
        [Serialize("Value")]
        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    /// <summary>
    /// Same layout as DomeAnglesDBclass, bound to dbo.DrumAngles instead.
    /// </summary>
    public class DrumAnglesDBclass
    {
        private int _ParentKey;
        private int _Key;
        private float _Value;

        [SavedToDbAttribute("dbo.DrumAngles")]
        [IndexDbAttribute(true)]
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _ParentKey; }
            set { _ParentKey = value;}
        }

        [SavedToDbAttribute("dbo.DrumAngles")]
        [IndexDbAttribute(true)]
        [Serialize("Key")]
        public int Key
        {
            get { return _Key; }
            set { _Key = value;}
        }

        [SavedToDbAttribute("dbo.DrumAngles")]
        [Serialize("Value")]
        public float Value
        {
            get { return _Value; }
            set { _Value = value;}
        }
    }
}
