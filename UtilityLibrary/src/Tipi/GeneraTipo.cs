/*
 * Defines enums for knowledge levels, link types, spring mechanical behaviours, Newmark variants,
 * mass matrix kinds and masonry typologies. Every member carries a TeltaZo Serialize attribute
 * whose string equals its name. Some enums start at 1 or skip a value, so their default or an int
 * cast to them can hold a value with no matching name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{

    /// <summary>
    /// Each value matches the digit in its name (LC2 is 2). No member is 0, so
    /// default(LivelloConoscenza) names no level.
    /// </summary>
    public enum LivelloConoscenza
    {
        [Serialize("LC1")]
        LC1 = 1,
        [Serialize("LC2")]
        LC2 = 2,
        [Serialize("LC3")]
        LC3 = 3,
    }

    /// <summary>
    /// Value 1 is unused, because lnk3 is 0 and lnks jumps to 2. Casting 1 to this enum gives a
    /// value that matches no name.
    /// </summary>
    public enum LinkTypeBradeviaEnum
    {
        [Serialize("lnk3")]
        lnk3 = 0,
        [Serialize("lnks")]
        lnks = 2,

        /// <summary>
        /// 3 on: horizontal, vertical, axisymmetric and nonlinear (OpenSees) links.
        /// </summary>
        [Serialize("Horizontal")] Horizontal = 3,
        [Serialize("Vertical")] Vertical = 4,
        [Serialize("Axisymmetric")] Axisymmetric = 5,
        [Serialize("NonLinearOpenSees")] NonLinearOpenSees = 6,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Tip")] Tip = 7
    }

    /// <summary>
    /// Fixed is 0 and therefore the default behaviour of an unset field.
    /// </summary>
    public enum MechanicalBehaviourTypeEnum
    {
        [Serialize("Fixed")]
        Fixed = 0,
        [Serialize("Free")]
        Free = 1,
        [Serialize("Elastic")]
        Elastic = 2,

        /// <summary>
        /// 3 on: unilateral elastic and flat-cracking behaviours.
        /// </summary>
        [Serialize("linear_elastic_unilateral_in_compression")] linear_elastic_unilateral_in_compression = 3,
        [Serialize("flat_cracking")] flat_cracking = 4,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("ElastoPlasticFragile")] ElastoPlasticFragile = 5
    }

    public enum MechanicalTypeEnum
    {
        [Serialize("Foundation")]
        Foundation = 0,
        [Serialize("Custom")]
        Custom = 1,
    }

    /// <summary>
    /// AverageAccelerationMethod is 0 and so the default variant.
    /// </summary>
    public enum NewmarkMethods
    {
        [Serialize("AverageAccelerationMethod")]
        AverageAccelerationMethod = 0,
        [Serialize("LinearAccelerationMethod")]
        LinearAccelerationMethod = 1
    }

    /// <summary>
    /// Lumped is 0 and so the default mass matrix kind.
    /// </summary>
    public enum MassMatrixTypeEnum
    {
        [Serialize("Lumped")]
        Lumped = 0,
        [Serialize("Consistent")]
        Consistent = 1,
    }


    /// <summary>
    /// Numbered 1 to 7 with no 0 member, so default(NewMasonryTypology) matches none of the seven
    /// names.
    /// </summary>
    public enum NewMasonryTypology
    {
        [Serialize("LateriziPieni")]
        LateriziPieni = 1,
        [Serialize("LateriziSemipieni")]
        LateriziSemipieni = 2,
        [Serialize("LateriziForati")]
        LateriziForati = 3,
        [Serialize("CalcestruzzoPieno")]
        CalcestruzzoPieno = 4,
        [Serialize("CalcestruzzoSemipieno")]
        CalcestruzzoSemipieno = 5,
        [Serialize("CalcestruzzoForato")]
        CalcestruzzoForato = 6,
        [Serialize("PietraSquadrata")]
        PietraSquadrata = 7,         
    }
}
