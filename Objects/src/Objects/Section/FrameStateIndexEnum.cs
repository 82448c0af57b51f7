namespace Objects.Section
{
    /// <summary>
    /// Index into the six-entry arrays of FrameSectionState. Deformations holds
    /// [eps, curvY, curvZ, curvT, shY, shZ] and Forces holds [N, My, Mz, Mt, Vy, Vz], so each force
    /// name shares its index with the deformation it works on.
    /// </summary>
    public enum FrameStateIndexEnum
    {
        Eps = 0,
        CurvY = 1,
        CurvZ = 2,
        CurvT = 3,
        SYForce = 4,
        SZForce = 5,

        Nsoll = 0,
        Msoll_y = 1,
        Msoll_z = 2,
        Mt_soll = 3,
        Vy_soll = 4,
        Vz_soll = 5
    }

    /// <summary>
    /// Index into the three-entry end displacement and rotation arrays of FrameSectionState:
    /// the X, Y and Z components.
    /// </summary>
    public enum DispRotEnum
    {
        TrasX = 0,
        TrasY = 1,
        TrasZ = 2
    }
}
