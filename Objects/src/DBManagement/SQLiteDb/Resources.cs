namespace ModelLibrary.Properties
{
    /// <summary>
    /// Scripts of the results store (DBManagement.SQLiteDb.Database).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Schema of a new results file: one table per DatabaseBase.Tables member, named by its
        /// Name attribute. Each table has an Id that orders the rows, the AnalysisKey, Combination
        /// and Step of every state, and one column per [Serialize] member of the row class (under
        /// the attribute's name). Typed columns let filters written as quoted text ('5') match
        /// numbers. Enums and points are stored as text.
        /// </summary>
        internal const string Create = @"
-- ModalValues rows (Objects.ElementStates.ModalValues)
CREATE TABLE ModalValues (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    Wn REAL,
    Fn REAL,
    Tn REAL,
    GammaX REAL,
    GammaY REAL,
    GammaZ REAL,
    MassaX REAL,
    MassaY REAL,
    MassaZ REAL,
    MTotX REAL,
    MTotY REAL,
    MTotZ REAL,
    Mx_pcent REAL,
    My_pcent REAL,
    Mz_pcent REAL,
    UMaxX REAL,
    UMaxY REAL,
    UMaxZ REAL
);
CREATE INDEX IX_ModalValues_Step ON ModalValues (AnalysisKey, Combination, Step);
-- DisplModelPoints rows (Objects.Analyses.ModelPoint)
CREATE TABLE DisplModelPoints (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    Point TEXT,
    IdElement INTEGER,
    Ux REAL,
    Uy REAL,
    Uz REAL,
    Vx REAL,
    Vy REAL,
    Vz REAL,
    Ax REAL,
    Ay REAL,
    Az REAL,
    ElementType TEXT,
    ParentKey INTEGER,
    ParentElementKey INTEGER,
    ParentElementType TEXT,
    Description TEXT,
    IdVertex INTEGER,
    ElementKey INTEGER,
    Mass REAL
);
CREATE INDEX IX_DisplModelPoints_Step ON DisplModelPoints (AnalysisKey, Combination, Step);
CREATE INDEX IX_DisplModelPoints_ParentKey ON DisplModelPoints (AnalysisKey, Combination, ParentKey, Step);
-- DynamicVectorsState rows (Objects.ElementStates.DynamicVectorsState)
CREATE TABLE DynamicVectorsState (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    Dof INTEGER,
    V REAL,
    U REAL
);
CREATE INDEX IX_DynamicVectorsState_Step ON DynamicVectorsState (AnalysisKey, Combination, Step);
-- InterfaceStates rows (Objects.InterfaceState)
CREATE TABLE InterfaceStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ForceX REAL,
    ForceY REAL,
    ForceZ REAL,
    BendingMomentsX REAL,
    BendingMomentsY REAL,
    BendingMomentsZ REAL,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL,
    U7 REAL,
    U8 REAL,
    U9 REAL,
    U10 REAL,
    U11 REAL,
    U12 REAL
);
CREATE INDEX IX_InterfaceStates_Step ON InterfaceStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_InterfaceStates_ParentKey ON InterfaceStates (AnalysisKey, Combination, ParentKey, Step);
-- NodeCStates rows (Objects.NodeCState)
CREATE TABLE NodeCStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL
);
CREATE INDEX IX_NodeCStates_Step ON NodeCStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_NodeCStates_ParentKey ON NodeCStates (AnalysisKey, Combination, ParentKey, Step);
-- QuadStates rows (Objects.ElementStates.QuadState)
CREATE TABLE QuadStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    K REAL,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL,
    U7 REAL
);
CREATE INDEX IX_QuadStates_Step ON QuadStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_QuadStates_ParentKey ON QuadStates (AnalysisKey, Combination, ParentKey, Step);
-- ReactionSumStates rows (Objects.Analyses.ReactionSum)
CREATE TABLE ReactionSumStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    R1 REAL,
    R2 REAL,
    R3 REAL,
    Et REAL,
    Ed REAL,
    Eel REAL,
    Ei REAL,
    Evd REAL
);
CREATE INDEX IX_ReactionSumStates_Step ON ReactionSumStates (AnalysisKey, Combination, Step);
-- RestraintStates rows (Objects.RestraintState)
CREATE TABLE RestraintStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL
);
CREATE INDEX IX_RestraintStates_Step ON RestraintStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_RestraintStates_ParentKey ON RestraintStates (AnalysisKey, Combination, ParentKey, Step);
-- SpringStates rows (Objects.ElementStates.SpringStateDBclass)
CREATE TABLE SpringStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    ParentType INTEGER,
    SpringPurpose INTEGER,
    IdLocal INTEGER,
    SpringType INTEGER,
    U REAL,
    F REAL,
    K_tang REAL,
    Phase INTEGER,
    N REAL,
    LoadIndicator INTEGER,
    ContactArea REAL,
    F0 REAL,
    CmomMin REAL,
    CmomMax REAL,
    CrotLimNu REAL,
    CrotLimPu REAL,
    CrotYn REAL,
    CrotYp REAL,
    CPhaseUnload_t INTEGER,
    CPhaseUnload_c INTEGER,
    TangentReload_c REAL,
    TangentReload_t REAL,
    CplasticTensionIndicator INTEGER,
    CplasticCompressionIndicator INTEGER,
    Fy1 REAL,
    Fy2 REAL,
    Up1 REAL,
    Up2 REAL,
    Uy1 REAL,
    Uy2 REAL,
    Umax1 REAL,
    Umax2 REAL,
    Uu1 REAL,
    Uu2 REAL
);
CREATE INDEX IX_SpringStates_Step ON SpringStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_SpringStates_ParentKey ON SpringStates (AnalysisKey, Combination, ParentKey, Step);
-- SpringStatesTmp rows (Objects.ElementStates.SpringStateDBclass)
CREATE TABLE SpringStatesTmp (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    ParentType INTEGER,
    SpringPurpose INTEGER,
    IdLocal INTEGER,
    SpringType INTEGER,
    U REAL,
    F REAL,
    K_tang REAL,
    Phase INTEGER,
    N REAL,
    LoadIndicator INTEGER,
    ContactArea REAL,
    F0 REAL,
    CmomMin REAL,
    CmomMax REAL,
    CrotLimNu REAL,
    CrotLimPu REAL,
    CrotYn REAL,
    CrotYp REAL,
    CPhaseUnload_t INTEGER,
    CPhaseUnload_c INTEGER,
    TangentReload_c REAL,
    TangentReload_t REAL,
    CplasticTensionIndicator INTEGER,
    CplasticCompressionIndicator INTEGER,
    Fy1 REAL,
    Fy2 REAL,
    Up1 REAL,
    Up2 REAL,
    Uy1 REAL,
    Uy2 REAL,
    Umax1 REAL,
    Umax2 REAL,
    Uu1 REAL,
    Uu2 REAL
);
CREATE INDEX IX_SpringStatesTmp_Step ON SpringStatesTmp (AnalysisKey, Combination, Step);
CREATE INDEX IX_SpringStatesTmp_ParentKey ON SpringStatesTmp (AnalysisKey, Combination, ParentKey, Step);
-- ModalShapeValues rows (Objects.ElementStates.ModalShapeValues)
CREATE TABLE ModalShapeValues (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    Dof INTEGER,
    Val REAL
);
CREATE INDEX IX_ModalShapeValues_Step ON ModalShapeValues (AnalysisKey, Combination, Step);
-- TrussStates rows (Objects.TrussState)
CREATE TABLE TrussStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    K REAL,
    U1 REAL,
    U2 REAL
);
CREATE INDEX IX_TrussStates_Step ON TrussStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_TrussStates_ParentKey ON TrussStates (AnalysisKey, Combination, ParentKey, Step);
-- VertexStates rows (Objects.ElementStates.VertexState)
CREATE TABLE VertexStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL
);
CREATE INDEX IX_VertexStates_Step ON VertexStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_VertexStates_ParentKey ON VertexStates (AnalysisKey, Combination, ParentKey, Step);
-- FiberStates rows (Objects.ElementStates.FiberState)
CREATE TABLE FiberStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL
);
CREATE INDEX IX_FiberStates_Step ON FiberStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_FiberStates_ParentKey ON FiberStates (AnalysisKey, Combination, ParentKey, Step);
-- FrameStates rows (Objects.FrameState)
CREATE TABLE FrameStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL,
    U7 REAL,
    U8 REAL,
    U9 REAL,
    U10 REAL,
    U11 REAL,
    U12 REAL,
    F1 REAL,
    F2 REAL,
    F3 REAL,
    F4 REAL,
    F5 REAL,
    F6 REAL,
    F7 REAL,
    F8 REAL,
    F9 REAL,
    F10 REAL,
    F11 REAL,
    F12 REAL,
    Fq1 REAL,
    Fq2 REAL,
    Fq3 REAL,
    Fq4 REAL,
    Fq5 REAL,
    Fq6 REAL,
    Fq7 REAL,
    Fq8 REAL,
    Fq9 REAL,
    Fq10 REAL,
    Fq11 REAL,
    Fq12 REAL
);
CREATE INDEX IX_FrameStates_Step ON FrameStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_FrameStates_ParentKey ON FrameStates (AnalysisKey, Combination, ParentKey, Step);
-- FrameSectionStates rows (Objects.Section.FrameSectionState)
CREATE TABLE FrameSectionStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    Key INTEGER,
    ParentKey INTEGER,
    BetaX REAL,
    BetaY REAL,
    BetaZ REAL,
    BetaT REAL,
    Deformations1 REAL,
    Deformations2 REAL,
    Deformations3 REAL,
    Deformations4 REAL,
    Deformations5 REAL,
    Deformations6 REAL,
    Forces1 REAL,
    Forces2 REAL,
    Forces3 REAL,
    Forces4 REAL,
    Forces5 REAL,
    Forces6 REAL,
    Displacements1 REAL,
    Displacements2 REAL,
    Displacements3 REAL,
    Rotations1 REAL,
    Rotations2 REAL,
    Rotations3 REAL,
    Displacements4 REAL,
    Displacements5 REAL,
    Displacements6 REAL,
    Rotations4 REAL,
    Rotations5 REAL,
    Rotations6 REAL
);
CREATE INDEX IX_FrameSectionStates_Step ON FrameSectionStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_FrameSectionStates_ParentKey ON FrameSectionStates (AnalysisKey, Combination, ParentKey, Step);
-- SolidStates rows (Objects.SolidState)
CREATE TABLE SolidStates (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL
);
CREATE INDEX IX_SolidStates_Step ON SolidStates (AnalysisKey, Combination, Step);
CREATE INDEX IX_SolidStates_ParentKey ON SolidStates (AnalysisKey, Combination, ParentKey, Step);
-- InterfaceStatesMF rows (Objects.InterfaceStateMF)
CREATE TABLE InterfaceStatesMF (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    U1 REAL,
    U2 REAL,
    U3 REAL,
    U4 REAL,
    U5 REAL,
    U6 REAL,
    ForceX REAL,
    ForceY REAL,
    ForceZ REAL,
    BendingMomentsX REAL,
    BendingMomentsY REAL,
    BendingMomentsZ REAL
);
CREATE INDEX IX_InterfaceStatesMF_Step ON InterfaceStatesMF (AnalysisKey, Combination, Step);
CREATE INDEX IX_InterfaceStatesMF_ParentKey ON InterfaceStatesMF (AnalysisKey, Combination, ParentKey, Step);
-- InverseTriangularValues rows (Objects.ElementStates.InverseTriangularValues)
CREATE TABLE InverseTriangularValues (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentAnalysisKey INTEGER,
    Gamma REAL,
    Massa REAL
);
CREATE INDEX IX_InverseTriangularValues_Step ON InverseTriangularValues (AnalysisKey, Combination, Step);
-- SpringStateVertical rows (Objects.ElementStates.SpringStateDBclass)
CREATE TABLE SpringStateVertical (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AnalysisKey INTEGER,
    Combination INTEGER,
    Step INTEGER,
    ParentKey INTEGER,
    ParentType INTEGER,
    SpringPurpose INTEGER,
    IdLocal INTEGER,
    SpringType INTEGER,
    U REAL,
    F REAL,
    K_tang REAL,
    Phase INTEGER,
    N REAL,
    LoadIndicator INTEGER,
    ContactArea REAL,
    F0 REAL,
    CmomMin REAL,
    CmomMax REAL,
    CrotLimNu REAL,
    CrotLimPu REAL,
    CrotYn REAL,
    CrotYp REAL,
    CPhaseUnload_t INTEGER,
    CPhaseUnload_c INTEGER,
    TangentReload_c REAL,
    TangentReload_t REAL,
    CplasticTensionIndicator INTEGER,
    CplasticCompressionIndicator INTEGER,
    Fy1 REAL,
    Fy2 REAL,
    Up1 REAL,
    Up2 REAL,
    Uy1 REAL,
    Uy2 REAL,
    Umax1 REAL,
    Umax2 REAL,
    Uu1 REAL,
    Uu2 REAL
);
CREATE INDEX IX_SpringStateVertical_Step ON SpringStateVertical (AnalysisKey, Combination, Step);
CREATE INDEX IX_SpringStateVertical_ParentKey ON SpringStateVertical (AnalysisKey, Combination, ParentKey, Step);
";
    }
}
