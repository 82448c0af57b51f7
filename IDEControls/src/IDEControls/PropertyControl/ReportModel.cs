/*
 * Presents read-only statistics about a ModelLibrary Model in a property grid. The constructor
 * keeps the passed model in _model, and each property getter reads one figure from it on demand.
 * GDL comes directly from the model; every other figure is the Count of a collection under
 * _model.Collections. Nothing is cached here: every count is computed when its getter runs. All
 * properties sit under the single Common category and are marked ReadOnly(true), and none has a
 * setter, so the grid can display them but not edit them.
 */
using System.ComponentModel;
using Model = ModelLibrary.Model;


namespace IDEControls.PropertyControl
{
    public class ReportModel 
    {
        #region Content
        /// <summary>
        /// Set only by the constructor. Every getter dereferences it and its Collections member, so
        /// a ReportModel must be built with a model whose collections exist before any property is
        /// read.
        /// </summary>
        private Model _model;
        #region Commons
        /// <summary>
        /// GDL is read from the model itself rather than counted from a collection, so it is
        /// whatever value the model holds at the moment it is read.
        /// </summary>
        [Category("Common")]
        [DisplayName("GDL")]
        [Description("Number of degree of freedom")]
        [Browsable(true), ReadOnly(true)]
        public int NumGDL { get { return _model.GDL; }}
        /// <summary>
        /// Nodes and NodeC are separate collections, so the two counts can differ.
        /// </summary>
        [Category("Common")]
        [DisplayName("Nodes")]
        [Description("Number of nodes")]
        [Browsable(true), ReadOnly(true)]
        public int NumNodes { get { return _model.Collections.Nodes.Count; } } 
        [Category("Common")]
        [DisplayName("NodeC")]
        [Description("Number of computational nodes")]
        [Browsable(true), ReadOnly(true)]
        public int NumNodeC { get { return _model.Collections.NodeC.Count; } }
        [Category("Common")]
        [DisplayName("Links")]
        [Description("Number of computational Links")]
        [Browsable(true), ReadOnly(true)]
        public int NumLinks { get { return _model.Collections.Links.Count; } }

        /// <summary>
        /// Property names, display names and collection names do not always match in this class, so
        /// check each getter's collection when renaming.
        /// </summary>
        [Category("Common")]
        [DisplayName("Panels")]
        [Description("Number of Panels")]
        [Browsable(true), ReadOnly(true)]
        public int NumGeometryPanels { get { return _model.Collections.GeometryPanels.Count; } }
        [Category("Common")]
        [DisplayName("Openings")]
        [Description("Number of Openings")]
        [Browsable(true), ReadOnly(true)]
        public int NumOpenings { get { return _model.Collections.Openings.Count; } }
        [Category("Common")]
        [DisplayName("Archs")]
        [Description("Number of Archs")]
        [Browsable(true), ReadOnly(true)]
        public int NumArchs { get { return _model.Collections.Archs.Count; } }
        /// <summary>
        /// The barrel, cross, cloister, domical and Specchio vault counts each read their own
        /// collection; no total across vault kinds is computed here.
        /// </summary>
        [Category("Common")]
        [DisplayName("BarrelVaults")]
        [Description("Number of BarrelVaults")]
        [Browsable(true), ReadOnly(true)]
        public int NumBarrelVaults { get { return _model.Collections.BarrelVaults.Count; } }
        [Category("Common")]
        [DisplayName("CrossVaults")]
        [Description("Number of CrossVaults")]
        [Browsable(true), ReadOnly(true)]
        public int NumCrossVaults { get { return _model.Collections.CrossVaults.Count; } }
        [Category("Common")]
        [DisplayName("CloisterVaults")]
        [Description("Number of CloisterVaults")]
        [Browsable(true), ReadOnly(true)]
        public int NumCloisterVaults { get { return _model.Collections.CloisterVaults.Count; } }
        [Category("Common")]
        [DisplayName("DomicalVaults")]
        [Description("Number of DomicalVaults")]
        [Browsable(true), ReadOnly(true)]
        public int NumDomicalVaults { get { return _model.Collections.DomicalVaults.Count; } }
        [Category("Common")]
        [DisplayName("SpecchioVaults")]
        [Description("Number of SpecchioVaults")]
        [Browsable(true), ReadOnly(true)]
        public int NumSpecchioVaults { get { return _model.Collections.SpecchioVaults.Count; } }
        [Category("Common")]
        [DisplayName("Drums")]
        [Description("Number of Drums")]
        [Browsable(true), ReadOnly(true)]
        public int NumDrums { get { return _model.Collections.Drums.Count; } }
        [Category("Common")]
        [DisplayName("Domes")]
        [Description("Number of Domes")]
        [Browsable(true), ReadOnly(true)]
        public int NumDomes { get { return _model.Collections.Domes.Count; } }
        [Category("Common")]
        [DisplayName("Quads")]
        [Description("Number of Quads")]
        [Browsable(true), ReadOnly(true)]
        public int NumQuads { get { return _model.Collections.Quads.Count; } }
        /// <summary>
        /// NumVertexes reads Collections.Vertices; the property and the collection are spelled
        /// differently.
        /// </summary>
        [Category("Common")]
        [DisplayName("Vertexes")]
        [Description("Number of Vertexes")]
        [Browsable(true), ReadOnly(true)]
        public int NumVertexes { get { return _model.Collections.Vertices.Count; } }
        /// <summary>
        /// GeometryFibers and Fibers, like GeometryFrames and Frames below, are distinct
        /// collections counted separately.
        /// </summary>
        [Category("Common")]
        [DisplayName("GeometryFibers")]
        [Description("Number of GeometryFibers")]
        [Browsable(true), ReadOnly(true)]
        public int NumGeometryFibers { get { return _model.Collections.GeometryFibers.Count; } }
        [Category("Common")]
        [DisplayName("Fibers")]
        [Description("Number of Fibers")]
        [Browsable(true), ReadOnly(true)]
        public int NumFibers { get { return _model.Collections.Fibers.Count; } }
        [Category("Common")]
        [DisplayName("Interfaces")]
        [Description("Number of Interfaces")]
        [Browsable(true), ReadOnly(true)]
        public int NumInterfaces { get { return _model.Collections.Interfaces.Count; } }
        /// <summary>
        /// InterfacesMF is a separate collection from Interfaces, and its count is not included in
        /// NumInterfaces.
        /// </summary>
        [Category("Common")]
        [DisplayName("InterfacesMF")]
        [Description("Number of Interfaces masonry-frames")]
        [Browsable(true), ReadOnly(true)]
        public int NumInterfacesMF { get { return _model.Collections.InterfacesMF.Count; } }
        [Category("Common")]
        [DisplayName("GeometryFrames")]
        [Description("Number of GeometryFrames")]
        [Browsable(true), ReadOnly(true)]
        public int NumGeometryFrames { get { return _model.Collections.GeometryFrames.Count; } }
        [Category("Common")]
        [DisplayName("Frames")]
        [Description("Number of Frames")]
        [Browsable(true), ReadOnly(true)]
        public int NumFrames { get { return _model.Collections.Frames.Count; } }
        [Category("Common")]
        [DisplayName("Truss")]
        [Description("Number of Truss")]
        [Browsable(true), ReadOnly(true)]
        public int NumTruss { get { return _model.Collections.Truss.Count; } }
        /// <summary>
        /// Shown in the grid as BeamFoundations, but the value is the count of
        /// GeometryLineRestraints.
        /// </summary>
        [Category("Common")]
        [DisplayName("BeamFoundations")]
        [Description("Number of BeamFoundations")]
        [Browsable(true), ReadOnly(true)]
        public int NumGeometryLineRestraints { get { return _model.Collections.GeometryLineRestraints.Count; } }        
        [Category("Common")]
        [DisplayName("PointRestraints")]
        [Description("Number of PointRestraints")]
        [Browsable(true), ReadOnly(true)]
        public int NumGeometryPointRestraints { get { return _model.Collections.GeometryPointRestraints.Count; } }
        [Category("Common")]
        [DisplayName("SurfaceRestraints")]
        [Description("Number of SurfaceRestraints")]
        [Browsable(true), ReadOnly(true)]
        public int NumSurfRestraints { get { return _model.Collections.SurfaceRestraints.Count; } }
        /// <summary>
        /// Restraints is its own collection, separate from the point, line and surface restraint
        /// collections counted above; no sum of those is computed here.
        /// </summary>
        [Category("Common")]
        [DisplayName("Restraints")]
        [Description("Number of Restraints")]
        [Browsable(true), ReadOnly(true)]
        public int NumRestraints { get { return _model.Collections.Restraints.Count; } }
        [Category("Common")]
        [DisplayName("ModelPoints")]
        [Description("Number of ModelPoints")]
        [Browsable(true), ReadOnly(true)]
        public int NumModelPoints { get { return _model.Collections.ModelPoints.Count; } }
        /// <summary>
        /// Although the parameter is ref, the constructor only reads it, so the caller's variable
        /// is left unchanged; no null check is made.
        /// </summary>
        public ReportModel(ref Model Model) { _model = Model; }
        #endregion
        #endregion
    }
}
