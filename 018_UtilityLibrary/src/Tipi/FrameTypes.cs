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
        rz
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
        Keep
    }

    /// <summary>
    /// Whether a phase is driven by force or by displacement.
    /// </summary>
    public enum BradeviaPhaseTypeEnum
    {
        [Serialize("Force")]
        Force,
        [Serialize("Displacement")]
        Displacement
    }
}
