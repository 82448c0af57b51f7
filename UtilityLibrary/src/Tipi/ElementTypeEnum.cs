/*
 * Names every kind of model item the program tells apart, from geometry and analysis elements to
 * springs and result states, each by an explicit integer that a cast to or from int yields.
 * Renumbering a member therefore changes what any stored or compared integer means. Declaration
 * order does not follow numeric order: InterfaceMF and InterfaceBC are declared between Interface
 * and Frame, and the runs from Abside, Column, MassMKS and Block come after the result states
 * although their values are lower. Every member's Serialize string equals its member name, with
 * the same trailing arguments throughout.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Kinds of model element. Numbers are grouped in bands: below 100 geometry, 100 and up
    /// analysis elements, 200 springs, 300 result states. The gaps are unassigned, and InterfaceMF
    /// and InterfaceBC sit far outside their band at 1021 and 1022. Group, All and ElementFromTextbox
    /// are negative.
    /// </summary>
    public enum ElementTypeEnum
    {
        /// <summary>
        /// Group at -1, All at -2 and ElementFromTextbox at -3 are the only negative members. Read
        /// as unsigned 32-bit numbers they are the largest, so Enum.GetValues lists them last, in
        /// the order ElementFromTextbox, All, Group.
        /// </summary>
        [Serialize("Group", null, true, int.MaxValue, false, 0, false, false, false)] Group = -1,
        /// <summary>
        /// None is 0, so default(ElementTypeEnum), a fresh array slot and an unset field all read
        /// as None rather than as any real kind.
        /// </summary>
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 0,
        /// <summary>
        /// Node is 1, the same number DxfLineEnum gives Truss, so an int taken from another enum of
        /// this namespace lands on an unrelated kind here.
        /// </summary>
        [Serialize("Node", null, true, int.MaxValue, false, 0, false, false, false)] Node = 1,
        [Serialize("LineReference", null, true, int.MaxValue, false, 0, false, false, false)] LineReference = 2,
        [Serialize("GeometryFrame", null, true, int.MaxValue, false, 0, false, false, false)] GeometryFrame = 3,
        /// <summary>
        /// Values 4 and 5 have no member, so casting either to ElementTypeEnum yields a value that
        /// Enum.IsDefined rejects and whose ToString is just the digits.
        /// </summary>
        [Serialize("GeometryRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryRestraint = 6,
        [Serialize("GeometryLineRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryLineRestraint = 7,
        [Serialize("GeometryPointRestraint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryPointRestraint = 8,
        /// <summary>
        /// Values 11 to 16 are unassigned, so the next member numerically after GeometryPanel is
        /// BarrelVault at 17.
        /// </summary>
        [Serialize("GeometryPanel", null, true, int.MaxValue, false, 0, false, false, false)] GeometryPanel = 10,
        [Serialize("BarrelVault", null, true, int.MaxValue, false, 0, false, false, false)] BarrelVault = 17,
        [Serialize("Drum", null, true, int.MaxValue, false, 0, false, false, false)] Drum = 18,
        [Serialize("Dome", null, true, int.MaxValue, false, 0, false, false, false)] Dome = 19,
        [Serialize("GridCoordinate", null, true, int.MaxValue, false, 0, false, false, false)] GridCoordinate = 20,
        [Serialize("Opening", null, true, int.MaxValue, false, 0, false, false, false)] Opening = 21,
        /// <summary>
        /// SpecchioVault at 25 and SpicchioVault at 39 differ by one letter of their names but are
        /// distinct values, so a mistyped name string can parse to the other member instead of
        /// failing.
        /// </summary>
        [Serialize("SpecchioVault", null, true, int.MaxValue, false, 0, false, false, false)] SpecchioVault = 25,
        [Serialize("CloisterVault", null, true, int.MaxValue, false, 0, false, false, false)] CloisterVault = 26,

        [Serialize("Pendentive", null, true, int.MaxValue, false, 0, false, false, false)] Pendentive = 27,
        [Serialize("Arch", null, true, int.MaxValue, false, 0, false, false, false)] Arch = 28,
        [Serialize("CrossVault", null, true, int.MaxValue, false, 0, false, false, false)] CrossVault = 29,
        [Serialize("DomicalVault", null, true, int.MaxValue, false, 0, false, false, false)] DomicalVault = 30,
        [Serialize("SurfaceRestraint", null, true, int.MaxValue, false, 0, false, false, false)] SurfaceRestraint = 32,
        [Serialize("NodeC", null, true, int.MaxValue, false, 0, false, false, false)] NodeC = 33,
        [Serialize("Bridge", null, true, int.MaxValue, false, 0, false, false, false)] Bridge = 34,
        /// <summary>
        /// The geometry run declared here stops at 35 and resumes with Abside at 36 much further
        /// down.
        /// </summary>
        [Serialize("GeometrySlab", null, true, int.MaxValue, false, 0, false, false, false)] GeometrySlab = 35,

        /// <summary>
        /// A test such as value &gt;= 100 &amp;&amp; value &lt; 200 picks up Restraint through
        /// GeoQuadLagrangian but misses InterfaceMF and InterfaceBC at 1021 and 1022.
        /// </summary>
        [Serialize("Restraint", null, true, int.MaxValue, false, 0, false, false, false)] Restraint = 100,
        [Serialize("Interface", null, true, int.MaxValue, false, 0, false, false, false)] Interface = 102,
        /// <summary>
        /// This member is declared between Interface 102 and Frame 103 but valued 1021. A test like
        /// value &gt;= 300 meant for result states also matches it and InterfaceBC, since 1021 and
        /// 1022 exceed every state value up to PlateState 316.
        /// </summary>
        [Serialize("InterfaceMF", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceMF = 1021,
        [Serialize("InterfaceBC", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceBC = 1022,
        /// <summary>
        /// Frame 103 is GeometryFrame 3 plus 100, but Restraint 100 and GeometryRestraint 6, or
        /// Slab 108 and GeometrySlab 35, follow no such offset, so an analysis kind cannot be
        /// derived from a geometry kind by arithmetic.
        /// </summary>
        [Serialize("Frame", null, true, int.MaxValue, false, 0, false, false, false)] Frame = 103,
        [Serialize("Body", null, true, int.MaxValue, false, 0, false, false, false)] Body = 105,
        [Serialize("Quad", null, true, int.MaxValue, false, 0, false, false, false)] Quad = 106,
        [Serialize("Vertex", null, true, int.MaxValue, false, 0, false, false, false)] Vertex = 107,
        [Serialize("Slab", null, true, int.MaxValue, false, 0, false, false, false)] Slab = 108,
        [Serialize("Truss", null, true, int.MaxValue, false, 0, false, false, false)] Truss = 112,
        [Serialize("Solid", null, true, int.MaxValue, false, 0, false, false, false)] Solid = 113,
        [Serialize("PConstraint", null, true, int.MaxValue, false, 0, false, false, false)] PConstraint = 114,
        /// <summary>
        /// These three section kinds run 115 to 117 in the order plastic, fiber, elastic.
        /// FrameSectionTypeEnum instead has Elastic 0, Plastic 1 and Fiber 2.
        /// </summary>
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
        /// <summary>
        /// Interaction at 126 ends this block. The next value, 127, is Column, declared further
        /// down, and from there the run continues without gaps to GeoQuadLagrangian at 164.
        /// </summary>
        [Serialize("Interaction", null, true, int.MaxValue, false, 0, false, false, false)] Interaction = 126,

        /// <summary>
        /// Spring kinds 200 to 203 continue with MassMKS at 204 through Hook at 213, declared
        /// later, so 200 to 213 has no gaps.
        /// </summary>
        [Serialize("Spring", null, true, int.MaxValue, false, 0, false, false, false)] Spring = 200,
        [Serialize("SpringElastic", null, true, int.MaxValue, false, 0, false, false, false)] SpringElastic = 201,
        [Serialize("SpringStatus", null, true, int.MaxValue, false, 0, false, false, false)] SpringStatus = 202,
        [Serialize("SpringStatusElastic", null, true, int.MaxValue, false, 0, false, false, false)] SpringStatusElastic = 203,

        /// <summary>
        /// State kinds keep no fixed offset from their element kinds. Quad 106 to QuadState 300 and
        /// Truss 112 to TrussState 306 both differ by 194, but Slab 108 to SlabState 312 differs by
        /// 204 and Fiber 119 to FiberState 314 by 195, so a state kind cannot be found by adding a
        /// constant.
        /// </summary>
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
        /// <summary>
        /// PlateState at 316 is the highest state value, and 300 to 316 has no gaps, so there are
        /// 17 result-state kinds.
        /// </summary>
        [Serialize("PlateState", null, true, int.MaxValue, false, 0, false, false, false)] PlateState = 316,

        /// <summary>
        /// All is a filter meaning every element type; negative like Group, so a greater-than-zero
        /// test excludes it. ElementFromTextbox marks a string property of the form "Type : key"
        /// that the property grid turns into a link to that element.
        /// </summary>
        [Serialize("All", null, true, int.MaxValue, false, 0, false, false, false)] All = -2,
        /// <summary>
        /// At -3 this is the lowest value. Giving it a positive number would place it among the
        /// geometry values and let any greater-than-zero filter include it.
        /// </summary>
        [Serialize("ElementFromTextbox", null, true, int.MaxValue, false, 0, false, false, false)] ElementFromTextbox = -3,

        /// <summary>
        /// Geometry and load-cell kinds named by the model code, in the geometry band from 36.
        /// </summary>
        [Serialize("Abside", null, true, int.MaxValue, false, 0, false, false, false)] Abside = 36,
        /// <summary>
        /// Between Abside 36 and IdealDiode 62 the unassigned values are 37, 38, 40, 42, 54 and 59.
        /// </summary>
        [Serialize("SpicchioVault", null, true, int.MaxValue, false, 0, false, false, false)] SpicchioVault = 39,
        [Serialize("OpeningFrame", null, true, int.MaxValue, false, 0, false, false, false)] OpeningFrame = 41,
        [Serialize("GeometryLineVaultLoad", null, true, int.MaxValue, false, 0, false, false, false)] GeometryLineVaultLoad = 43,
        [Serialize("GeometryMemb", null, true, int.MaxValue, false, 0, false, false, false)] GeometryMemb = 44,
        [Serialize("GeometryQuadMesh", null, true, int.MaxValue, false, 0, false, false, false)] GeometryQuadMesh = 45,
        [Serialize("GeometryPoint", null, true, int.MaxValue, false, 0, false, false, false)] GeometryPoint = 46,
        [Serialize("GeometryCurve", null, true, int.MaxValue, false, 0, false, false, false)] GeometryCurve = 47,
        [Serialize("Drawing", null, true, int.MaxValue, false, 0, false, false, false)] Drawing = 48,
        /// <summary>
        /// Cell and the four Cell-prefixed members occupy 49 to 53 in a row, so value minus Cell
        /// gives 0 for Cell and 4 for CellWinder.
        /// </summary>
        [Serialize("Cell", null, true, int.MaxValue, false, 0, false, false, false)] Cell = 49,
        [Serialize("CellStairs", null, true, int.MaxValue, false, 0, false, false, false)] CellStairs = 50,
        [Serialize("CellRamp", null, true, int.MaxValue, false, 0, false, false, false)] CellRamp = 51,
        [Serialize("CellPlatform", null, true, int.MaxValue, false, 0, false, false, false)] CellPlatform = 52,
        [Serialize("CellWinder", null, true, int.MaxValue, false, 0, false, false, false)] CellWinder = 53,
        [Serialize("Point", null, true, int.MaxValue, false, 0, false, false, false)] Point = 55,
        [Serialize("Line", null, true, int.MaxValue, false, 0, false, false, false)] Line = 56,
        [Serialize("Cloud", null, true, int.MaxValue, false, 0, false, false, false)] Cloud = 57,
        [Serialize("Fragment", null, true, int.MaxValue, false, 0, false, false, false)] Fragment = 58,

        /// <summary>
        /// Analysis element and interface-parent kinds named by the model code, from 127.
        /// </summary>
        [Serialize("Column", null, true, int.MaxValue, false, 0, false, false, false)] Column = 127,
        [Serialize("BeamEnd", null, true, int.MaxValue, false, 0, false, false, false)] BeamEnd = 128,
        [Serialize("Beam_Ext", null, true, int.MaxValue, false, 0, false, false, false)] Beam_Ext = 129,
        [Serialize("Bar", null, true, int.MaxValue, false, 0, false, false, false)] Bar = 130,
        [Serialize("WallElement", null, true, int.MaxValue, false, 0, false, false, false)] WallElement = 131,
        [Serialize("Wall_3nodes", null, true, int.MaxValue, false, 0, false, false, false)] Wall_3nodes = 132,
        [Serialize("RigidConnection", null, true, int.MaxValue, false, 0, false, false, false)] RigidConnection = 133,
        [Serialize("RigidPlane", null, true, int.MaxValue, false, 0, false, false, false)] RigidPlane = 134,
        [Serialize("Rigid", null, true, int.MaxValue, false, 0, false, false, false)] Rigid = 135,
        [Serialize("RigidMasonry", null, true, int.MaxValue, false, 0, false, false, false)] RigidMasonry = 136,
        [Serialize("MasonryReinforcement", null, true, int.MaxValue, false, 0, false, false, false)] MasonryReinforcement = 137,
        [Serialize("LineReinforcement", null, true, int.MaxValue, false, 0, false, false, false)] LineReinforcement = 138,
        [Serialize("TieBeam", null, true, int.MaxValue, false, 0, false, false, false)] TieBeam = 139,
        [Serialize("OrtoMacroElement", null, true, int.MaxValue, false, 0, false, false, false)] OrtoMacroElement = 140,
        [Serialize("FEM", null, true, int.MaxValue, false, 0, false, false, false)] FEM = 141,
        [Serialize("QuadlyticL2R0", null, true, int.MaxValue, false, 0, false, false, false)] QuadlyticL2R0 = 142,
        /// <summary>
        /// InterfacePl1r, InterfaceNonLocal and InterfaceNonLocalMF are 143 to 145. A name test on
        /// the Interface prefix matches seven members: these three, Interface 102, InterfaceMF
        /// 1021, InterfaceBC 1022 and InterfaceStateDBclass 302. That set differs from any single
        /// value range.
        /// </summary>
        [Serialize("InterfacePl1r", null, true, int.MaxValue, false, 0, false, false, false)] InterfacePl1r = 143,
        [Serialize("InterfaceNonLocal", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceNonLocal = 144,
        [Serialize("InterfaceNonLocalMF", null, true, int.MaxValue, false, 0, false, false, false)] InterfaceNonLocalMF = 145,
        [Serialize("DummyElement", null, true, int.MaxValue, false, 0, false, false, false)] DummyElement = 146,
        [Serialize("Plane2D", null, true, int.MaxValue, false, 0, false, false, false)] Plane2D = 147,
        /// <summary>
        /// MonoC2D, MonoP2D, BiC2D and BiP2D take 148 to 151 with the C and P names alternating, so
        /// in this range the even values are the C names and the odd values the P names.
        /// </summary>
        [Serialize("MonoC2D", null, true, int.MaxValue, false, 0, false, false, false)] MonoC2D = 148,
        [Serialize("MonoP2D", null, true, int.MaxValue, false, 0, false, false, false)] MonoP2D = 149,
        [Serialize("BiC2D", null, true, int.MaxValue, false, 0, false, false, false)] BiC2D = 150,
        [Serialize("BiP2D", null, true, int.MaxValue, false, 0, false, false, false)] BiP2D = 151,
        /// <summary>
        /// VolumeC3D, OrthotropicVolumeC3D, VolumeP3D and OrthotropicVolumeP3D take 152 to 155, so
        /// each Orthotropic member is its base member plus 1.
        /// </summary>
        [Serialize("VolumeC3D", null, true, int.MaxValue, false, 0, false, false, false)] VolumeC3D = 152,
        [Serialize("OrthotropicVolumeC3D", null, true, int.MaxValue, false, 0, false, false, false)] OrthotropicVolumeC3D = 153,
        [Serialize("VolumeP3D", null, true, int.MaxValue, false, 0, false, false, false)] VolumeP3D = 154,
        [Serialize("OrthotropicVolumeP3D", null, true, int.MaxValue, false, 0, false, false, false)] OrthotropicVolumeP3D = 155,
        [Serialize("Section1D", null, true, int.MaxValue, false, 0, false, false, false)] Section1D = 156,
        [Serialize("Section2DMurivaultCircle", null, true, int.MaxValue, false, 0, false, false, false)] Section2DMurivaultCircle = 157,
        [Serialize("Section2DMurivaultSquare", null, true, int.MaxValue, false, 0, false, false, false)] Section2DMurivaultSquare = 158,
        [Serialize("Section2DQuad", null, true, int.MaxValue, false, 0, false, false, false)] Section2DQuad = 159,
        [Serialize("Infinite", null, true, int.MaxValue, false, 0, false, false, false)] Infinite = 160,
        [Serialize("PrestressedTendon", null, true, int.MaxValue, false, 0, false, false, false)] PrestressedTendon = 161,
        [Serialize("QuadVaultLoad", null, true, int.MaxValue, false, 0, false, false, false)] QuadVaultLoad = 162,
        [Serialize("GeoMass", null, true, int.MaxValue, false, 0, false, false, false)] GeoMass = 163,
        /// <summary>
        /// GeoQuadLagrangian at 164 is the highest value below the spring run, and 165 to 199 are
        /// unassigned.
        /// </summary>
        [Serialize("GeoQuadLagrangian", null, true, int.MaxValue, false, 0, false, false, false)] GeoQuadLagrangian = 164,

        /// <summary>
        /// Spring, mass and link kinds named by the group code, in the spring band from 204.
        /// </summary>
        [Serialize("MassMKS", null, true, int.MaxValue, false, 0, false, false, false)] MassMKS = 204,
        [Serialize("MassWF", null, true, int.MaxValue, false, 0, false, false, false)] MassWF = 205,
        [Serialize("Damper", null, true, int.MaxValue, false, 0, false, false, false)] Damper = 206,
        [Serialize("Snake", null, true, int.MaxValue, false, 0, false, false, false)] Snake = 207,
        [Serialize("API261Canvas", null, true, int.MaxValue, false, 0, false, false, false)] API261Canvas = 208,
        [Serialize("PlasticLink", null, true, int.MaxValue, false, 0, false, false, false)] PlasticLink = 209,
        [Serialize("Baffle", null, true, int.MaxValue, false, 0, false, false, false)] Baffle = 210,
        [Serialize("SpringTWF", null, true, int.MaxValue, false, 0, false, false, false)] SpringTWF = 211,
        [Serialize("Gap", null, true, int.MaxValue, false, 0, false, false, false)] Gap = 212,
        /// <summary>
        /// Hook at 213 is the last spring value. Values 214 to 299 are unassigned, so the next
        /// member numerically is QuadState at 300.
        /// </summary>
        [Serialize("Hook", null, true, int.MaxValue, false, 0, false, false, false)] Hook = 213,

        /// <summary>
        /// Attachment kinds of the IDE (block, diode, ideal diode) in the geometry band.
        /// </summary>
        [Serialize("Block", null, true, int.MaxValue, false, 0, false, false, false)] Block = 60,
        /// <summary>
        /// Although Block, Diode and IdealDiode are declared last, Enum.GetValues places them right
        /// after Fragment 58 because it orders members by value.
        /// </summary>
        [Serialize("Diode", null, true, int.MaxValue, false, 0, false, false, false)] Diode = 61,
        [Serialize("IdealDiode", null, true, int.MaxValue, false, 0, false, false, false)] IdealDiode = 62
    };
}
