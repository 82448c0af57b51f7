/*
 * Defines the tables and formats of reports, and whether a report covers input or output.
 * ReportTableEnum numbers its first 52 members implicitly and the rest explicitly, so the two
 * parts must stay in step.
 */
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Members from None are numbered implicitly: None is 0 and VertexColorMapMainCompression is
    /// 51, so ReportX_Displacements follows on at 52. A member added before that point would also
    /// make VertexColorMapMainCompression 52, and two names would share one value.
    /// </summary>
    public enum ReportTableEnum
    {
        None,
        Node,
        Quad,
        Vertex,
        Solid,
        Fiber,
        Truss,
        Frame,
        Slab,
        LineRestraint,
        PointRestraint,
        ElasticMaterials,
        MasonryMaterials,
        FiberMaterials,
        SteelMaterials,
        ConcreteMaterials,
        AreaLoad,
        LineLoad,
        PointLoad,
        VaultLoad,
        LoadCondition,
        LoadCombination,
        AnalysesDefinition,
        SolverParameters,
        ModelPoints,
        PushOver,
        NodeDispl,
        QuadGdispl,
        VertexGdispl,
        TrussResponse,
        QuadNodeDispl,
        QuadStressEdges,
        QuadShear,
        VertexNodeDispl,
        VertexStressEdges,
        LoadElement,
        InterfaceStress,
        RestraintStress,
        ModalResponse,
        GeneralReport,
        /// <summary>
        /// DOCX2007, DOCX2013 and PDF are 40 to 42, and Ch3 to Ch9 follow as 43 to 49, so ChN is 40
        /// + N.
        /// </summary>
        DOCX2007,
        DOCX2013,
        PDF,
        Ch3,
        Ch4,
        Ch5,
        Ch6,
        Ch7,
        Ch8,
        Ch9,
        QuadColorMapMainCompression,
        VertexColorMapMainCompression,

        /// <summary>
        /// Report tables and outputs of the 016 report window (appended, implicit).
        /// </summary>
        ReportX_Displacements = 52,
        ReportY_Displacements = 53,
        ReportZ_Displacements = 54,
        Report_Cables = 55,
        Report_Fibers = 56,
        Report_Frames = 57,
        Report_Layers = 58,
        Report_Links = 59,
        Report_ModalSumm = 60,
        Report_Modelling = 61,
        Report_Nodes = 62,
        Report_Output = 63,
        Report_Shells = 64,
        Report_Solids = 65,
        Report_StageStage = 66,
        Report_Tendons = 67,
        Report_WordOutput = 68
    }


    /// <summary>
    /// Input is 0 and Output 1, by declaration order, so a default ReportTypeEnum is Input.
    /// </summary>
    public enum ReportTypeEnum
    {
        Input,
        Output
    }
}
