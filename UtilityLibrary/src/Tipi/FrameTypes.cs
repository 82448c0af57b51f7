namespace UtilityLibrary.Tipi
{
    using TeltaZo;

    /// <summary>
    /// Six degrees of freedom: three translations followed by three rotations.
    /// </summary>
    public enum BradeviaDirectionEnum
    {
        /// <summary>
        /// Serialized names are lowercase strings, so they must stay unchanged for saved data to
        /// keep matching.
        /// </summary>
        [Serialize("x")]
        x,
        [Serialize("y")]
        y,
        [Serialize("z")]
        z,
        [Serialize("rx")]
        rx,
        [Serialize("ry")]
        ry,
        [Serialize("rz")]
        rz,

        /// <summary>
        /// 6: collapse direction.
        /// </summary>
        [Serialize("Collapse")] Collapse = 6,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Arbitrary")] Arbitrary = 7,
        [Serialize("Centerline")] Centerline = 8,
        [Serialize("Left_Base")] Left_Base = 9,
        [Serialize("Left_Top")] Left_Top = 10,
        [Serialize("Right_Base")] Right_Base = 11,
        [Serialize("Right_Top")] Right_Top = 12
    }

    /// <summary>
    /// Time-integration scheme; only the serialized names are defined here.
    /// </summary>
    public enum BradeviaIntegrationSchemeEnum
    {
        [Serialize("Newmark")]
        Newmark,
        [Serialize("HHT")]
        HHT
    }

    public enum BradeviaPathEnum
    {
        [Serialize("Continue")]
        Continue,
        [Serialize("Reverse")]
        Reverse,
        [Serialize("Keep")]
        Keep,

        /// <summary>
        /// 3 on, explicit: elastic, strengthening and weakening plastic paths.
        /// </summary>
        [Serialize("Elastic")] Elastic = 3,
        [Serialize("PlasticStrengthen")] PlasticStrengthen = 4,
        [Serialize("PlasticWeaken")] PlasticWeaken = 5,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Arbitrary")] Arbitrary = 6,
        [Serialize("Circular")] Circular = 7,
        [Serialize("Linear")] Linear = 8
    }

    /// <summary>
    /// Whether a phase is driven by force or by displacement.
    /// </summary>
    public enum BradeviaPhaseTypeEnum
    {
        [Serialize("Force")]
        Force,
        [Serialize("Displacement")]
        Displacement,

        /// <summary>
        /// 2: plastification phase.
        /// </summary>
        [Serialize("Plastification")] Plastification = 2,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("PUSHOVER")] PUSHOVER = 3,
        [Serialize("TIMEHISTORY")] TIMEHISTORY = 4
    }
}
