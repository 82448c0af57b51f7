/*
 * Holds the shared, serialized description of a constitutive law: material key, collocation,
 * behaviour, spring type and modulus E. It also turns the angle between two elements' local axes
 * into orthotropy factors. The Element overload measures how far the first axes of the two
 * reference systems are aligned and passes the cosine and sine to the virtual overload, which
 * derived laws override.
 */
using System;
using UtilityLibrary;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawBase : BaseObject
    {
        private int _materialKey;
        private ConstitutiveLawCollocation _collocation;
        private BehaviourType _behaviour;
        private SpringTypeEnum _type;
        private double _e;

        [Serialize]
        public override int Key { get => base.Key; set => base.Key = value; }
        [Serialize]
        public int MaterialKey
        {
            set { _materialKey = value; }
            get { return (_materialKey); }
        }

        [Serialize]
        public ConstitutiveLawCollocation Collocation
        {
            set { _collocation = value; }
            get { return (_collocation); }
        }

        [Serialize]
        public BehaviourType Behaviour
        {
            set { _behaviour = value; }
            get { return (_behaviour); }
        }

        [Serialize]
        public SpringTypeEnum Type
        {
            set { _type = value; }
            get { return (_type); }
        }

        [Serialize]
        public double E
        {
            set { _e = value; }
            get { return (_e); }
        }

        public ConstitutiveLawBase() { }

        /// <summary>
        /// The base law reports no spring type; derived laws are expected to override this.
        /// </summary>
        public virtual SpringTypeEnum GetTypeSpring() { return SpringTypeEnum.Nothing; }

        /// <summary>
        /// The base implementation ignores the factors; only an override gives them an effect.
        /// </summary>
        public virtual void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law2)
        {
        }
        public void PropOrthotropyParameter(Element e,Element I, ConstitutiveLawBase law2)
        {
            // c1 is the absolute cosine between the two first local axes, e.g. axes 60° apart give
            // c1 = 0.5 and c2 ≈ 0.866.
            double c1 = Math.Abs(Microsoft.Xna.Framework.Vector3.Dot(I.ReferenceSystem.e1, e.ReferenceSystem.e1));
            // Rounding can push a dot product of unit vectors just past 1; clamping keeps 1 -
            // c1*c1 from going negative and Sqrt from returning NaN.
            if (c1 > 1) c1 = 1;
            if (c1 < -1) c1 = -1;
            double c2 = Math.Sqrt(1 - c1 * c1);
            PropOrthotropyParameter(c1, c2, law2);
        }
    }
}
