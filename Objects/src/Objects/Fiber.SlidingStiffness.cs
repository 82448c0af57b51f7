/*
 * Computes a fiber's sliding stiffness against an interface element from the constitutive law's
 * modulus E, passed as the normal stiffness kn. The law's collocation picks the in-plane overloads
 * or the out-of-plane and torsional ones, and the element type picks the Interface or InterfaceMF
 * overload.
 */
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objects.ConstitutiveLaw;

namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
		internal double GetSlidingStiffness(Element eI, ConstitutiveLawBase Law, Spring spring,
            Tipi.TypeModelTorsionEnum typemodel, bool UseL)
        {
            Fiber f = this;
            double kn = Law.E;
            double k_tan = 0;
            // These five bond and link collocations take the in-plane path.
            if (Law.Collocation == Tipi.ConstitutiveLawCollocation.Bilinear_CBOND200 ||
                Law.Collocation == Tipi.ConstitutiveLawCollocation.Trilinear_CBOND220 ||
                Law.Collocation == Tipi.ConstitutiveLawCollocation.Bilinear_bond_fib_2D ||
                Law.Collocation == Tipi.ConstitutiveLawCollocation.Bilinear_CFKN_Link ||
                Law.Collocation == Tipi.ConstitutiveLawCollocation.Greenspon_Hognestad_CFKN_Link)
            {
                if (eI.TypeElem == Tipi.ElementTypeEnum.Interface)
                    k_tan = f.GetSlidingStiffness((Interface)eI, kn, UseL);
                else if (eI.TypeElem == Tipi.ElementTypeEnum.InterfaceMF)
                    k_tan = f.GetSlidingStiffness((InterfaceMF)eI, kn, UseL);
                // Only this path scales by 1E3 when UseL is set; the out-of-plane overloads
                // receive UseL themselves.
                if (UseL)
                    k_tan *= 1E3;
            }
            else
            {
                // Spring key 1 under the TwoSprings model takes the torsional stiffness, casting
                // eI to Interface whatever its element type.
                if (spring.Key == 1 && typemodel == Tipi.TypeModelTorsionEnum.TwoSprings)
					k_tan = f.GetOutTorsiaonalSlidingStiffness((Interface)eI, kn);
                else if (eI.TypeElem == Tipi.ElementTypeEnum.Interface)
                    k_tan = f.GetOutOfPlaneSlidingStiffness((Interface)eI, kn, typemodel, UseL);
                else if (eI.TypeElem == Tipi.ElementTypeEnum.InterfaceMF)
                    k_tan = f.GetOutOfPlaneSlidingStiffness((InterfaceMF)eI, kn, typemodel, UseL);
            }
            // Stays 0 when eI is neither Interface nor InterfaceMF, unless the torsional branch
            // ran.
            return k_tan;
        }
    }
}
