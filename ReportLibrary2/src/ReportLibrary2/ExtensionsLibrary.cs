using System;

namespace ReportLibrary2
{
    /// <summary>
    /// Tipo di report
    /// </summary>
    public enum ReportTypeEnum { Input, Output };

    /// <summary>
    /// Report tables and chapters; numbers follow declaration order from None = 0, so inserting or
    /// reordering members shifts every later value.
    /// </summary>
    public enum ReportTableEnum
    {
        /// <summary>
        /// Zero is kept for "no table" so a default value selects nothing.
        /// </summary>
        None = 0,

        // Tabelle report generali
        GeneralReport,

        // Indice (Generale)
        Index,

        // Generalita
        Ch1,

        /// <summary>
        /// Ch2 to Ch13 follow Ch1 in order; the chapter number is part of the name only, not the
        /// value.
        /// </summary>
        Ch2,

        Ch3,

        Ch4,

        Ch5,

        Ch6,

        Ch7,

        Ch8,

        Ch9,

        Ch10,

        Ch11,

        Ch12,

        Ch13,

        // INPUT
        Input,

        // Indice input
        INDEXIN,

        // Geometria

        // Geometria Livelli
        GEOMETRIA,

        /// <summary>
        /// Upper-case members such as GEOMETRIA act as section headers; the members after them are
        /// the tables in that section.
        /// </summary>
        Level,

        // Geometria Nodi
        Node,

        // Geometria Muri
        Walls,

        //Tabelle ACQ
        BridgeData,
        /// <summary>
        /// Bridge tables grouped under the BridgeData header.
        /// </summary>
        CrossSection,
        BridgeGeometry,
        BridgeAdvanced,

        //Tabelle Spalle
        SpalleGeom,
        SpalleFond,
        SpalleReinf,

        //Tabelle Pile e Diaframmi
        PileGeom,
        PileFond,
        PileReinf,

        //Tabelle Impalcato
        Campate,
        Backfill,
        Tronchi,
        Timapni,

        // Materiali
        MATERIALI,

        // Materiali Muratura
        MasonryMaterialsFlex,
        MasonryMaterialsShear,
        MasonryMaterialsSliding,

        // Materiale Calcestruzzo
        Concrete,

        // Materiali Telai
        SteelFrame,

        // Materiale acciaio generico (elastico ed elasto-plastico perfetto)
        SteelMaterials,

        // Materiale Incastro Elastico
        ElasticMaterials,

        // Materiale parete in fibre
        FiberMaterials,
        /// <summary>
        /// Listed right after FiberMaterials without its own header, so it falls in the materials
        /// section.
        /// </summary>
        GeotecnicalMaterials,

        // Tipologie
        TIPOLOGIE,

        // Parete in Muratura
        MasonryTemplate,

        // Parete in c.a.
        RCWallTemplate,

        //Parete in c.a. con molti parametri
        BeamSectionTemplateGeneral,
        /// <summary>
        /// Detail tables that follow BeamSectionTemplateGeneral for the same template.
        /// </summary>
        BeamSectionTemplateDimension,
        BeamSectionTemplateSettings,
        BeamSectionTemplateReinforce,

        // Trave generica
        BeamTemplate,


        // Fondazione
        FoundationTemplate,

        FloorSectionTemplate,

        FloorTemplate,

        // Trave in acciaio
        CamTemplate,

        // Generale in fibre
        FiberTemplate,

        //Pareti con rete metalliche
        DalteRenTemplate,
        DalteRenTemplateAdv,


        /// <summary>
        /// Further template tables placed after the fibre-net ones, still inside the TIPOLOGIE
        /// section.
        /// </summary>
        ReinforcedMasonryTemplate,
        ArmoxTemplate,

        // Elementi
        ELEMENTI,
        Nodes,
        Quads,
        ReinforcedPanelsSettings,
        Vertex,
        Solids,
        Fibers,
        LoadPanels,
        Frames,
        Truss,
        LineRestraints,
        PointRestraints,
        Floors,
        ElementGroups,

        // Carichi
        CARICHI,
        Arealoads,
        LineLoads,
        PointLoads,
        LoadElements,
        VaultLoads,
        VehicleLoads,
        LoadConditions,
        LoadsCombinations,

        // Analisi
        ANALISI,
        ModelJoint,
        /// <summary>
        /// Kept apart from LoadsCombinations in the loads section; the two are separate values.
        /// </summary>
        LoadCombinations,
        NonSeismicAnalysis,
        AnalysisDefinition,
        SolverParameters,

        //Catene e tiranti
        MECCANISMI,
        Outofplane,

        // Output
        Output,

        // Indice output
        INDEXOUT,

        // Struttura
        STRUCTURE,
        /// <summary>
        /// Tables for the structure as a whole, placed before the per-element output sections.
        /// </summary>
        PushOver,
        ModalResponse,

        // Struttura Nodi
        NODES,
        NodeDispl,

        // Struttura Zone
        QUADS,
        QuadGdispl,
        QuadNodeDispl,
        QuadStressEdges,
        QuadShear,

        // Struttura Vertice
        VERTEX,
        VertexGdispl,
        VertexNodeDispl,
        VertexStressEdges,

        // Solai
        SOLAI,
        DispAndForceDeformableFloor,
        DispAndForceRigidFloor,

        // Travi
        BEAMS,
        DispAndForceNodeBeams,
        ShearChecks,
        PlasticHinges,

        // Truss
        TRUSS,
        TrussResponce,

        // Incastri/Molle
        RESTRAINTS,
        DispAndForceNodeFoundations,
        RestraintStress,

        // Link
        INTERFACES,
        InterfaceStress,

        // Verifiche
        VERIFICHE,
        ShearChecksInPlane,
        BucklingChecksInPlane,
        BucklingChecksOutOfPlane,

        // Fibre
        FIBERS,
        FiberStress,

        /// <summary>
        /// Declared after the FIBERS group, so it comes right after FiberStress in value order.
        /// </summary>
        OutOfPlaneChecks,

        SLDChecks,
        SLVChecks,

        //Vulnerabilita sismica
        GeneralReportGeo,

        /// <summary>
        /// From here on the members serve the geotechnical report, with its own index and chapters.
        /// </summary>
        IndexGeo,

        Ch1Geo,

        Ch2Geo,

        Ch3Geo,

        Ch4Geo,

        Ch5Geo,

        Ch6Geo,

        Ch7Geo,

        Ch8Geo,

        Ch9Geo,

        Ch10Geo,

        Ch11Geo,

        TabGeo,

        InputGeo,
        Litotipi,

        Stratigrafie,

        FondazioniGeo,

        OutpGeo,

        Sollecitazioni,
        LimitSLUA,
        CorrectSLUA,

        Scorrimento,

        CedGranaGrossa,
        CedGranaFine,
        CedGranaFineCons,
        CedGranaFineEnd,

        Envelop,

        DischargesConstraintsEnv,

        BucklingChecksOutOfPlaneEnv,

        /// <summary>
        /// Spelling kept as is; renaming it would break any code or stored text that uses the name.
        /// </summary>
        CapcityDominium

    }

    /// <summary>
    /// Tipo casting che serve per dire come formattare il documento
    /// </summary>
    public enum ExcelHeaderTypeEnum
    {
        /// <summary>
        /// float
        /// </summary>
        Float,

        /// <summary>
        /// Char
        /// </summary>
        Char
    }

    /// <summary>
    /// Tipologia di file excell che valuto
    /// </summary>
    public enum ExtensionFilesEnum
    {
        /// <summary>
        /// '.accdb'
        /// </summary>
        accdb,
        /// <summary>
        /// '.xls'
        /// </summary>
        xls,
        /// <summary>
        /// '.xlsx'
        /// </summary>
        xlsx
    }
}
