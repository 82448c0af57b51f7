/*
 * Coefficient kinds. Number is pinned to 0 and the next twenty-five members follow implicitly, so
 * GC ends at 25. Str, Undefined, none and percentage are explicit 100 to 103. Each Serialize
 * string equals the member name.
 */
using TeltaZo;
using System;

namespace UtilityLibrary.Tipi
{
    public enum TypeDataEnum
    {
        [Serialize("Number", null)]
        Number=0,
        /// <summary>
        /// Psi0 to GammaUnfavGEO_Psi0 take 1 to 11 and carry no _GC suffix.
        /// </summary>
        [Serialize("Psi0", null)]
        Psi0,
        [Serialize("Psi1", null)]
        Psi1,
        [Serialize("Psi2", null)]
        Psi2,
        [Serialize("GammaFavSTR", null)]
        GammaFavSTR,
        [Serialize("GammaUnfavSTR", null)]
        GammaUnfavSTR,
        [Serialize("GammaFavSTR_Psi0", null)]
        GammaFavSTR_Psi0,
        [Serialize("GammaUnfavSTR_Psi0", null)]
        GammaUnfavSTR_Psi0,
        [Serialize("GammaFavGEO", null)]
        GammaFavGEO,
        [Serialize("GammaUnfavGEO", null)]
        GammaUnfavGEO,
        [Serialize("GammaFavGEO_Psi0", null)]
        GammaFavGEO_Psi0,
        [Serialize("GammaUnfavGEO_Psi0", null)]
        GammaUnfavGEO_Psi0,
        /// <summary>
        /// The _GC variants start here. Each member from Psi0_GC to GammaUnfavGEO_Psi0_GC is 11
        /// above its plain counterpart, for example Psi0 1 and Psi0_GC 12.
        /// </summary>
        [Serialize("Psi0_GC", null)]
        Psi0_GC,
        [Serialize("Psi1_GC", null)]
        Psi1_GC,
        [Serialize("Psi2_GC", null)]
        Psi2_GC,
        [Serialize("GammaFavSTR_GC", null)]
        GammaFavSTR_GC,
        [Serialize("GammaUnfavSTR_GC", null)]
        GammaUnfavSTR_GC,
        [Serialize("GammaFavSTR_Psi0_GC", null)]
        GammaFavSTR_Psi0_GC,
        [Serialize("GammaUnfavSTR_Psi0_GC", null)]
        GammaUnfavSTR_Psi0_GC,
        [Serialize("GammaFavGEO_GC", null)]
        GammaFavGEO_GC,
        [Serialize("GammaUnfavGEO_GC", null)]
        GammaUnfavGEO_GC,
        [Serialize("GammaFavGEO_Psi0_GC", null)]
        GammaFavGEO_Psi0_GC,
        [Serialize("GammaUnfavGEO_Psi0_GC", null)]
        GammaUnfavGEO_Psi0_GC,
        /// <summary>
        /// The two Psi1_GC members, 23 and 24, have no plain counterpart.
        /// </summary>
        [Serialize("GammaFavSTR_Psi1_GC", null)]
        GammaFavSTR_Psi1_GC,
        [Serialize("GammaUnfavSTR_Psi1_GC", null)]
        GammaUnfavSTR_Psi1_GC,
        /// <summary>
        /// Inserting a member anywhere above shifts GC and every later implicit value, but not Str
        /// onward, which is explicit.
        /// </summary>
        [Serialize("GC", null)]
        GC,

        /// <summary>
        /// 100 on: structural-combination (Str) and undefined coefficients.
        /// </summary>
        [Serialize("Str", null)] Str = 100,
        [Serialize("Undefined", null)] Undefined = 101,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("none", null)] none = 102,
        [Serialize("percentage", null)] percentage = 103
    }
}
