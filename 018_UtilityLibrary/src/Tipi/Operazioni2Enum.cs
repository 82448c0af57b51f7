namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Values are implicit from position, so inserting a member in the middle shifts every later
    /// one; add new members at the end.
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
       
    }


    /// <summary>
    /// Input is zero, so an unset field reads as Input.
    /// </summary>
    public enum ReportTypeEnum
    {
        Input,
        Output
    }
}
