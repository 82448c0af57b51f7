namespace SolverRuntime
{
    /// <summary>
    /// Special values of <see cref="Objects.Analyses.Analysis.MasterPoint"/>: a model point key
    /// names the control point; GlobalControl (-10) lets the integrators pick the controlled DOF
    /// themselves (the DOF of largest displacement, see ModelManager.GetDofForMaxDisplacement).
    /// </summary>
    internal enum AnalysisPointEnum
    {
        GlobalControl = -10
    }
}
