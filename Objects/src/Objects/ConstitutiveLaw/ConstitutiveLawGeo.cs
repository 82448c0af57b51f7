/*
 * Geotechnical spring law. It stores the soil unit weight, moduli, cohesion and friction angle.
 * From the friction angle, the overconsolidation ratio and an exponent it computes the at-rest,
 * active and passive earth pressure coefficients once, in the constructor. Only E takes part in
 * the orthotropy blend.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;


namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawGeo : ConstitutiveLawBase
    {
        private double _E1;
        private double _k;
        private double _Ko;
        private double _Ka;
        private double _Kp;
        private double _Phi;
        private double _Cohesion;
        private double _Gamma;
        [Serialize()]
        public double Gamma
        {
            get { return _Gamma; }
            set { _Gamma = value; }
        }

        [Serialize()]
        public double E1
        {
            get { return _E1; }
            set { _E1 = value; }
        }

        [Serialize()]
        public double K
        {
            get { return _k; }
            set { _k = value; }
        }

        [Serialize()]
        public double Ko
        {
            get { return _Ko; }
            set { _Ko = value; }
        }

        [Serialize()]
        public double Ka
        {
            get { return _Ka; }
            set { _Ka = value; }
        }

        [Serialize()]
        public double Kp
        {
            get { return _Kp; }
            set { _Kp = value; }
        }

        [Serialize()]
        public double Phi
        {
            get { return _Phi; }
            set { _Phi = value; }
        }

        [Serialize()]
        public double Cohesion
        {
            get { return _Cohesion; }
            set { _Cohesion = value; }
        }
                       
        public ConstitutiveLawGeo(int matKey, double gamma, double E, double E1, double k, double cohesion, double phi,double OCR, double m)
        {
            // phi arrives in degrees and is converted to radians before the stored Phi and the
            // coefficients use it, so Phi is held in radians.
            phi = phi * (float)(Math.PI / 180);
            _Gamma = gamma;
            this.E = E;
            _E1 = E1;
            _k = k;
            _Cohesion = cohesion;
            _Phi = phi;
            
            // The coefficients are Ko = (1 − sin φ)·OCR^m, Ka = tan²(45° − φ/2) and Kp = tan²(45°
            // + φ/2). For φ = 30° and OCR = 1 they give Ko = 0.5, Ka ≈ 0.333 and Kp = 3.0.
            _Ko = (1 - Math.Sin(phi)) * Math.Pow(OCR, m);
            _Ka = Math.Pow(Math.Tan(Math.PI / 4 - phi / 2), 2);
            _Kp = Math.Pow(Math.Tan(Math.PI / 4 + phi / 2), 2);
            
            MaterialKey = matKey;
            Type = SpringTypeEnum.GeotechSpring;
        }

        public ConstitutiveLawGeo()
        {
        }

        public override SpringTypeEnum GetTypeSpring()
        {
            return SpringTypeEnum.GeotechSpring;
        }

        /// <summary>
        /// Only E is mixed; K, Phi, Cohesion and the pressure coefficients keep this law's values.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            E = E * c1 * c1 + law.E * c2 * c2;
        }
    }
}
