/*
 * Spring law that wraps a SteelMaterial and takes its modulus and its spring type from that
 * material.
 */
using System;
using Objects.Material;
using TeltaZo;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawSteel : ConstitutiveLawBase
    {
        private SteelMaterial _steel;

        [Serialize("Cohesion")]
        public SteelMaterial Steel
        {
            get { return _steel; }
            set { _steel = value; }
        }
                       
        /// <summary>
        /// steel must not be null, because steel.E is read first. The spring type is taken from the
        /// Spring that steel.SetFiberSection returns through its out argument, called with shear
        /// purpose and a frame element type. spr.Type is read right after, so that call must set
        /// spr.
        /// </summary>
        public ConstitutiveLawSteel(int matKey, SteelMaterial steel)
        {
            E = steel.E;
            this._steel = steel;
            MaterialKey = matKey;
            Spring spr = null;
            steel.SetFiberSection(UtilityLibrary.Tipi.SpringPurposeEnum.Shear, 0, 0, UtilityLibrary.Tipi.ElementTypeEnum.Frame, 1, 1, out spr);
            this.Type = spr.Type;
        }

        public ConstitutiveLawSteel()
        {
        }

        /// <summary>
        /// Maps the wrapped material's SteelType to a spring type, separately from the Type set in
        /// the constructor. Any SteelType not listed gives LinearElastic. If no steel has been set,
        /// this throws NullReferenceException.
        /// </summary>
        public override UtilityLibrary.Tipi.SpringTypeEnum GetTypeSpring()
        {
            switch (_steel.SteelType)
            {
                case UtilityLibrary.Tipi.SteelTypeEnum.PerfectlyPlastic:
                    return UtilityLibrary.Tipi.SpringTypeEnum.GeotechSpring;
                case UtilityLibrary.Tipi.SteelTypeEnum.Steel01:
                    return UtilityLibrary.Tipi.SpringTypeEnum.Steel01;
                case UtilityLibrary.Tipi.SteelTypeEnum.Takeda:
                    return UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda;
                case UtilityLibrary.Tipi.SteelTypeEnum.LinearElastic:
                default:
                    return UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic;
            }
        }
        /// <summary>
        /// Only E is blended; the wrapped steel material is left as it is.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            E = E * c1 * c1 + law.E * c2 * c2;
        }
    }
}
