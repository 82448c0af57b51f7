/*
 * Linear elastic spring law defined only by the modulus E. Its orthotropy blend accepts any law
 * and mixes only E, as E·c1² + law.E·c2².
 */
using System;
using UtilityLibrary.Tipi;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawElastic : ConstitutiveLawBase
    {
        private double _poisson;

        public ConstitutiveLawElastic(int matKey, double _E)
        {
            E = _E;
            MaterialKey = matKey;
            Type = SpringTypeEnum.LinearElastic;
        }

        public ConstitutiveLawElastic()
        {
        }

        /// <summary>
        /// Returns a fixed type, whatever the Type property holds.
        /// </summary>
        public override SpringTypeEnum GetTypeSpring()
        {
            return SpringTypeEnum.LinearElastic;
        }

        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            E = E * c1 * c1 + law.E * c2 * c2;
        }
    }
}
