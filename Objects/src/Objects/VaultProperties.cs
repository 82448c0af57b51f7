/*
 * Holds a serializable set of vault parameters: two Freccia values, two Angolo values, key and
 * base thicknesses, a ThicknessLaw, a maximum quad length and two minimum quad counts. Each is a
 * plain get/set property over a private field.
 */
using System;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Serializers that honour this attribute store the private fields, so renaming a field can
    /// break reading previously stored data.
    /// </summary>
    [Serializable]
    public class VaultProperties
    {
        #region Private variables

        private float _freccia1;
        private float _freccia2;
        private float _angolo1;
        private float _angolo2;
        private float _QuadLengthMax;
        private float _thicknessKey;
        private float _thicknessBase;
        private ThicknessLawEnum _thicknessLaw;
        /// <summary>
        /// Only the two quad counts have explicit defaults, 8 and 1. Every other field starts at 0,
        /// or at the enum's zero value, until it is set.
        /// </summary>
        private int _quadNumMin2 = 8;
        private int _quadNumMin1 = 1;

        #endregion

        #region Public variables

        /// <summary>
        /// The setter applies no check, so zero or negative counts are stored as given.
        /// </summary>
        public int QuadNumMin2
        {
            get { return _quadNumMin2; }
            set { _quadNumMin2 = value; }
        }

        public int QuadNumMin1
        {
            get { return _quadNumMin1; }
            set { _quadNumMin1 = value; }
        }

        public float Freccia1
        {
            get { return this._freccia1; }
            set { this._freccia1 = value; }
        }

        public float Freccia2
        {
            get { return this._freccia2; }
            set { this._freccia2 = value; }
        }

        public float Angolo1
        {
            get { return this._angolo1; }
            set { this._angolo1 = value; }
        }

        public float Angolo2
        {
            get { return this._angolo2; }
            set { this._angolo2 = value; }
        }

        public float ThicknessKey
        {
            get { return this._thicknessKey; }
            set { this._thicknessKey = value; }
        }

        public float ThicknessBase
        {
            get { return this._thicknessBase; }
            set { this._thicknessBase = value; }
        }

        public ThicknessLawEnum ThicknessLaw
        {
            get { return this._thicknessLaw; }
            set { this._thicknessLaw = value; }
        }

        /// <summary>
        /// No range is enforced, so a zero or negative length is stored unchanged.
        /// </summary>
        public float QuadLengthMax
        {
            get { return _QuadLengthMax; }
            set { _QuadLengthMax = value; }
        }

        #endregion
    }
}
