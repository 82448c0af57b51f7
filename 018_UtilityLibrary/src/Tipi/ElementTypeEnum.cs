using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Kinds of model element. Numbers are grouped in bands: below 100 geometry, 100 and up
    /// analysis elements, 200 springs, 300 result states. The gaps are unassigned, and InterfaceMF
    /// and InterfaceBC sit far outside their band at 1021 and 1022.
    /// </summary>
    public enum ElementTypeEnum
    {
        /// <summary>
        /// Group is negative, so a value test such as greater than zero excludes both Group and
        /// None.
        /// </summary>
        [Serialize("Group", null, true, int.MaxValue, false, 0, false, false, false)] Group = -1,
        /// <summary>
        /// None is 0, so a default-initialized field holds None.
        /// </summary>
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 0,
        [Serialize("Node", null, true, int.MaxValue, false, 0, false, false, false)] Node = 1,
        [Serialize("LineReference", null, true, int.MaxValue, false, 0, false, false, false)] LineReference = 2,
        [Serialize("GeometryFrame", null, true, int.MaxValue, false, 0, false, false, false)] GeometryFrame = 3,
        [Serialize("GeometryRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryRestraint = 6,
        [Serialize("GeometryLineRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryLineRestraint = 7,
        [Serialize("GeometryPointRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryPointRestraint = 8,
        [Serialize("GeometryPanel", null, true, int.MaxValue, false, 0, false, false, false)] GeometryPanel = 10,
        [Serialize("BarrelVault", null, true, int.MaxValue, false, 0, false, false, false)] BarrelVault = 17,
        [Serialize("Drum", null, true, int.MaxValue, false, 0, false, false, false)] Drum = 18,
        [Serialize("Dome", null, true, int.MaxValue, false, 0, false, false, false)] Dome = 19,
        [Serialize("GridCoordinate", null, true, int.MaxValue, false, 0, false, false, false)] GridCoordinate = 20,
        [Serialize("Opening", null, true, int.MaxValue, false, 0, false, false, false)] Opening = 21,
        [Serialize("SpecchioVault", null, true, int.MaxValue, false, 0, false, false, false)] SpecchioVault = 25,
        [Serialize("CloisterVault", null, true, int.MaxValue, false, 0, false, false, false)] CloisterVault = 26,

        [Serialize("Pendentive", null, true, int.MaxValue, false, 0, false, false, false)] Pendentive = 27,
        [Serialize("Arch", null, true, int.MaxValue, false, 0, false, false, false)] Arch = 28,
        [Serialize("CrossVault", null, true, int.MaxValue, false, 0, false, false, false)] CrossVault = 29,
        [Serialize("DomicalVault", null, true, int.MaxValue, false, 0, false, false, false)] DomicalVault = 30,
        [Serialize("SurfaceRestraint", null, true, int.MaxValue, false, 0, false, false, false)] SurfaceRestraint = 32,
        [Serialize("NodeC", null, true, int.MaxValue, false, 0, false, false, false)] NodeC = 33,
        [Serialize("Bridge", null, true, int.MaxValue, false, 0, false, false, false)] Bridge = 34,
        [Serialize("GeometrySlab", null, true, int.MaxValue, false, 0, false, false, false)] GeometrySlab = 35,

        [Serialize("Restraint", null, true, int.MaxValue, false, 0, false, false, false)] Restraint = 100,
        [Serialize("Interface", null, true, int.MaxValue, false, 0, false, false, false)] Interface = 102,
        /// <summary>
        /// Derived from Interface 102 by appending a digit: 1021 and 1022. A range test over 100 to
        /// 199 does not include these two.
        /// </summary>
        [Serialize("InterfaceMF", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceMF = 1021,
        [Serialize("InterfaceBC", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceBC = 1022,
        [Serialize("Frame", null, true, int.MaxValue, false, 0, false, false, false)] Frame = 103,
        [Serialize("Body", null, true, int.MaxValue, false, 0, false, false, false)] Body = 105,
        [Serialize("Quad", null, true, int.MaxValue, false, 0, false, false, false)] Quad = 106,
        [Serialize("Vertex", null, true, int.MaxValue, false, 0, false, false, false)] Vertex = 107,
        [Serialize("Slab", null, true, int.MaxValue, false, 0, false, false, false)] Slab = 108,
        [Serialize("Truss", null, true, int.MaxValue, false, 0, false, false, false)] Truss = 112,
        [Serialize("Solid", null, true, int.MaxValue, false, 0, false, false, false)] Solid = 113,
        [Serialize("PConstraint", null, true, int.MaxValue, false, 0, false, false, false)] PConstraint = 114,
        [Serialize("PlasticFrameSection", null, true, int.MaxValue, false, 0, false, false, false)] PlasticFrameSection = 115,
        [Serialize("FiberFrameSection", null, true, int.MaxValue, false, 0, false, false, false)] FiberFrameSection = 116,
        [Serialize("ElasticFrameSection", null, true, int.MaxValue, false, 0, false, false, false)] ElasticFrameSection = 117,
        [Serialize("Link", null, true, int.MaxValue, false, 0, false, false, false)] Link = 118,
        [Serialize("Fiber", null, true, int.MaxValue, false, 0, false, false, false)] Fiber = 119,
        [Serialize("NodeBC", null, true, int.MaxValue, false, 0, false, false, false)] NodeBC = 120,
        [Serialize("Joint", null, true, int.MaxValue, false, 0, false, false, false)] Joint = 121,

        [Serialize("InternalConstraint", null, true, int.MaxValue, false, 0, false, false, false)] InternalConstraint = 123,
        [Serialize("GeometryFiber", null, true, int.MaxValue, false, 0, false, false, false)] GeometryFiber = 124,
        [Serialize("FiberVaults", null, true, int.MaxValue, false, 0, false, false, false)] FiberVaults = 125,
        [Serialize("Interaction", null, true, int.MaxValue, false, 0, false, false, false)] Interaction = 126,

        [Serialize("Spring", null, true, int.MaxValue, false, 0, false, false, false)] Spring = 200,
        [Serialize("SpringElastic", null, true, int.MaxValue, false, 0, false, false, false)] SpringElastic = 201,
        [Serialize("SpringStatus", null, true, int.MaxValue, false, 0, false, false, false)] SpringStatus = 202,
        [Serialize("SpringStatusElastic", null, true, int.MaxValue, false, 0, false, false, false)] SpringStatusElastic = 203,

        [Serialize("QuadState", null, true, int.MaxValue, false, 0, false, false, false)] QuadState = 300,
        [Serialize("VertexState", null, true, int.MaxValue, false, 0, false, false, false)] VertexState = 301,
        [Serialize("InterfaceStateDBclass", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceStateDBclass = 302,
        [Serialize("SpringStateDBclass", null, true, int.MaxValue, false, 0, false, false, false)] SpringStateDBclass = 303,
        [Serialize("ModelPoint", null, true, int.MaxValue, false, 0, false, false, false)] ModelPoint = 304,
        [Serialize("ReactionSum", null, true, int.MaxValue, false, 0, false, false, false)] ReactionSum = 305,
        [Serialize("TrussState", null, true, int.MaxValue, false, 0, false, false, false)] TrussState = 306,
        [Serialize("SolidState", null, true, int.MaxValue, false, 0, false, false, false)] SolidState = 307,
        [Serialize("RestraintState", null, true, int.MaxValue, false, 0, false, false, false)] RestraintState = 308,
        [Serialize("NodeCState", null, true, int.MaxValue, false, 0, false, false, false)] NodeCState = 309,
        [Serialize("ModalValues", null, true, int.MaxValue, false, 0, false, false, false)] ModalValues = 310,
        [Serialize("ModalShapeValues", null, true, int.MaxValue, false, 0, false, false, false)] ModalShapeValues = 311,
        [Serialize("SlabState", null, true, int.MaxValue, false, 0, false, false, false)] SlabState = 312,
        [Serialize("DynamicVectorsState", null, true, int.MaxValue, false, 0, false, false, false)] DynamicVectorsState = 313,
        [Serialize("FiberState", null, true, int.MaxValue, false, 0, false, false, false)] FiberState = 314,
        [Serialize("NodeBCState", null, true, int.MaxValue, false, 0, false, false, false)] NodeBCState = 315,
        [Serialize("PlateState", null, true, int.MaxValue, false, 0, false, false, false)] PlateState = 316
    };
}
