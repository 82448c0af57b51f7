namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Auto is 0, so an unset option means Auto.
    /// </summary>
    public enum SnapOptionEnum
    {
        Auto,
        All,
        BottomPlane,
        TopPlane,

        /// <summary>
        /// 4, explicit: snap on the drawing plane.
        /// </summary>
        Drawing = 4
    }

    /// <summary>
    /// One switch per snap kind. A default instance has every flag false, which enables no snapping
    /// until flags are set.
    /// </summary>
    public struct SnapSettingStruct
    {
        public bool EndPoint;
        public bool MidlePoint;
        public bool NearPoint;
        public bool IntersectionPoint;
        public bool PerpendicularPoint;
        public bool OrthoPointX;
        public bool OrthoPointY;
        public bool OrthoPointZ;
        public bool Alignment;
        public bool OrthoAlignment;
    }

    /// <summary>
    /// None is 0. A single OrthoPoint covers the three per-axis flags of the settings struct.
    /// </summary>
    public enum SnapTypeEnum
    {
        None,
        EndPoint,
        MidlePoint,
        IntersectionPoint,
        NearPoint,
        PerpendicularPoint,
        OrthoPoint,
        AlignmentPoint,
        OrthoAlignmentPoint,

        /// <summary>
        /// 9 on, explicit: projections on a line or arc and tangent points.
        /// </summary>
        ProjectionPointToLine = 9,
        ProjectionPointToArc = 10,
        Tangent = 11
    }
}
