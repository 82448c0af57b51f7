/*
 * Holds the process-wide defaults and mutable settings that the rest of the program reads and
 * writes as public statics. These cover rendering lights and colors, solver tolerances and
 * parallelism switches, mesher size limits, session paths and marker strings. The class also
 * translates result kinds: GetViewColorElementEnum maps a ResponseTypeEnum to the
 * ViewColorElementEnum used for coloring, and GetColorModeEnumByResponseTypeEnum looks that
 * element up in ColorMapModes to pick a color mode. ColorMapModes stays empty until
 * InitColorMapModes fills it; that method also builds the Colors and ColorBrushes palettes on its
 * first call, and lookups made before it fall back to ThreeColors. SameResponseType and
 * ShowSlidResponse are pure classification checks over the enums.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using UtilityLibrary.Tipi;

namespace UtilityLibrary
{
    /// <summary>
    /// Static class, so every field is a single process-wide value with no instance behind it. Any
    /// assignment is seen by every later reader, and none of these fields is guarded by a lock.
    /// </summary>
    static public class DefaultValues
    {
        /// <summary>
        /// Nested enum, so other code refers to it as DefaultValues.ProjectType. Its underlying
        /// values are 0 and 1 in declaration order, so reordering the members changes any stored
        /// numeric value.
        /// </summary>
        public enum ProjectType
        {
            GeoHistra,
            Histra
        }

        #region --- ha SENSO */

        /// <summary>
        /// These Obsolete attributes pass false as the error flag, so any use of the field compiles
        /// with a warning carrying the message rather than failing the build.
        /// </summary>
        [Obsolete("Può essere in GeneratedMeshManager", false)]
        public static string lastUserPath;

        [Obsolete("Può essere in GeneratedMeshManager", false)]
        public static string PathSessionDir;

        /// <summary>
        /// Obsolete with a warning only; it is a plain bool that stays false until something
        /// assigns it.
        /// </summary>
        [Obsolete("Ho trovato un'altro punto da cui può essere modificata la telecamera", false)]
        public static bool UpdateCamera;

        public static MethodSVSenum methodSVS = MethodSVSenum.MethodA;

        public static bool SpringCoulomb03 = true;

        #endregion

        /// <summary>
        /// Backing field for Sound; it starts false, and the property adds no logic beyond get and
        /// set.
        /// </summary>
        private static bool _sound = false;
        public static bool Sound { get => _sound; set => _sound = value; }
        /// <summary>
        /// viene riutilizzato nel progetto in cui viene creato il modello con il Micul3D DLL per ogni variazione sensibile nel modello, gli opportuni errore vengono salvati nel file .txt indicato
        /// </summary>
        public static string FileNameOutCesar = "";

        /// <summary>
        /// Previous and current mode both start as SelectingByClick, so the two cannot be told
        /// apart until something assigns a new mode.
        /// </summary>
        public static ModeOfUseEnum ModeOfUsePrevious = ModeOfUseEnum.SelectingByClick;
        public static ModeOfUseEnum ModeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
        /// <summary> Se usare i multithread in calcolo per aggregato</summary>
        [Obsolete("Verificare utilizzo...")]

        public static bool useParallelForMaskMatrix = false;
        /// <summary>
        /// Minimo numero di elementi da calcolare per eseguire il thread
        /// </summary>
        public static int minElementsPerParallel = 200;
        /// <summary> indica la modalità di visualizzazione del contorno dell'oggetto</summary>
        public static bool DrawContour = true;
        /// <summary>
        /// HiDef is the fuller of the two XNA graphics profiles, Reach being the other.
        /// </summary>
        static public GraphicsProfile GraphicsProfileDefault = GraphicsProfile.HiDef;
        //
        static public float SpecularPower = DefaultValues._SpecularColor;
        static public bool PreferPerPixelLighting = false;
        /// <summary>
        /// A Vector3 built from one float sets all three components to it, so the ambient color is
        /// (0.04, 0.04, 0.04), a near-black gray. Diffuse becomes (0.53, 0.53, 0.53) and emissive
        /// (1, 1, 1).
        /// </summary>
        public static Vector3 GlobalAmbientLightColor = new Vector3(DefaultValues._GlobalAmbientLightColor);
        public static Vector3 GlobalDiffuseColor = new Vector3(DefaultValues._GlobalDiffuseColor);
        public static Vector3 GlobalEmissiveColor = new Vector3(DefaultValues._GlobalEmissiveColor);

        /// <summary>
        /// These initializers and SpecularPower above read constants declared later, and that works
        /// only because const values are fixed at compile time. If one became a static readonly
        /// field instead, the earlier initializers would run first in textual order and read 0.
        /// SpecularPower and the light specular colors both take 0.1 from _SpecularColor.
        /// </summary>
        const float _GlobalAmbientLightColor = 0.04f;
        const float _GlobalDiffuseColor = 0.53f;
        const float _DiffuseColor = 0.4f;
        const float _GlobalEmissiveColor = 1f;
        const float _SpecularColor = 0.1f;

        /// <summary>
        /// Public const, so any other assembly compiles the value 17 into its own code, and
        /// changing it here needs those callers recompiled before they see the new value.
        /// </summary>
        public const int DefaultCapacity = 17;

        /// <summary>
        /// The three lights are mutable objects held in static fields, so a property change made
        /// through one reference is seen by every reader. All three share diffuse (0.4, 0.4, 0.4)
        /// and specular (0.1, 0.1, 0.1).
        /// </summary>
        public static DirectionalLight DirectionalLight0 = new DirectionalLight()
        {
            DiffuseColor = new Vector3(DefaultValues._DiffuseColor),
            Enabled = false,
            SpecularColor = new Vector3(DefaultValues._SpecularColor)
        };
        /// <summary>
        /// The only one of the three lights created with Enabled set to true.
        /// </summary>
        public static DirectionalLight DirectionalLight1 = new DirectionalLight()
        {
            DiffuseColor = new Vector3(DefaultValues._DiffuseColor),
            Enabled = true,
            SpecularColor = new Vector3(DefaultValues._SpecularColor)
        };
        /// <summary>
        /// Same colors as the other two lights, and disabled like DirectionalLight0.
        /// </summary>
        public static DirectionalLight DirectionalLight2 = new DirectionalLight()
        {
            DiffuseColor = new Vector3(DefaultValues._DiffuseColor),
            Enabled = false,
            SpecularColor = new Vector3(DefaultValues._SpecularColor)
        };

        /// <summary>
        /// Decides whether a batch of n elements gets parallel work: the global SolverParallel
        /// switch must be on and n must exceed minElementsPerParallel strictly. With the defaults
        /// (true and 200), n = 200 returns false and n = 201 returns true. Setting SolverParallel
        /// to false forces false for any n, however large. useParallelForMaskMatrix is not
        /// consulted here.
        /// </summary>
        public static bool RunAsParallel(int n)
        {
            // SolverParallel is read first, so the comparison is skipped when it is false. With
            // the default threshold of 200, a zero or negative n always gives false.
            return SolverParallel && n > minElementsPerParallel;
        }

        /// <summary>
        /// Starts null and is only filled by InitColorMapModes, so reading it before that call
        /// yields null, not an empty array.
        /// </summary>
        public static System.Drawing.Color[] Colors = null;

        /// <summary>
        /// Fixed ten-entry palette, separate from Colors, with Black at index 0 and DarkCyan at
        /// index 9. An index of 10 or more throws IndexOutOfRangeException, and nothing here
        /// extends it.
        /// </summary>
        public static System.Drawing.Color[] reportColors = new System.Drawing.Color[]
        {
            System.Drawing.Color.Black,
            System.Drawing.Color.Red,
            System.Drawing.Color.Blue,
            System.Drawing.Color.Magenta,
            System.Drawing.Color.Violet,
            System.Drawing.Color.Orange,
            System.Drawing.Color.Purple,
            System.Drawing.Color.Green,
            System.Drawing.Color.Gray,
            System.Drawing.Color.DarkCyan,
        };

        /// <summary>
        /// Null until InitColorMapModes runs. It then holds the strings that
        /// CustomConverter.HexConverter returns for the palette colors, one entry per distinct
        /// string.
        /// </summary>
        public static string [] ColorBrushes = null;
        /// <summary>
        /// Six XNA colors with Black first, separate from both System.Drawing palettes; an index
        /// above 5 is out of range.
        /// </summary>
        public static Microsoft.Xna.Framework.Color [] ColorsXNA = new Microsoft.Xna.Framework.Color[]
            {
                Microsoft.Xna.Framework.Color.Black,
                Microsoft.Xna.Framework.Color.Gray,
                Microsoft.Xna.Framework.Color.Blue,
                Microsoft.Xna.Framework.Color.Red,
                Microsoft.Xna.Framework.Color.Brown,
                Microsoft.Xna.Framework.Color.Orange,
            };
        /// <summary>
        /// Expression-bodied, so it has no setter and returns Bold on every read.
        /// </summary>
        public static System.Windows.FontWeight NodeFontWeight => System.Windows.FontWeights.Bold;

        public static bool IsUpdated = false;
        /// <summary> Indica che c'è un aggiornamento disponibile e va suggerito al caricamento del software </summary>
        public static bool UpgradeIsAvailable = false;
        public static string LastVersion = "";
        public static bool ShowGraphError = true;
        public static bool ShowGraphErrorDof = false;
        /// <summary>
        /// Backing field for BackgroundColor; it stays White until the property setter changes it.
        /// </summary>
        private static Microsoft.Xna.Framework.Color _backgroundColor = Microsoft.Xna.Framework.Color.White;
        public static int MaxNumOfElementsFromDXF = 1000;
        /// <summary>
        /// Questo è per programma Histra in particolare per la finestra diModelSelector .
        /// </summary>
        public static double MaxTimeForModelSelector = 6; // se impiega più di sei secondi per caricare la taiframe la lasciamo vuota.

        public static int MaxNumOfLastFiles = 30;
        public static MassMatrixTypeEnum MassMatrixType = MassMatrixTypeEnum.Lumped;
        public static bool SaveAllSpringStatus = true;

        /// <summary> per il calcolo dell'ipersuperficie, dei fattori di partecipazione e dello stress al trasferimento </summary>
        static public float ToleranceNode = 0.01f;

        /// <summary>
        /// TolerancePlane (0.1) and TollSnap (10) are floats, while the two zero thresholds just
        /// below are doubles. Comparing a float against those thresholds promotes the float to
        /// double.
        /// </summary>
        static public float TolerancePlane = 0.1f;
        static public float TollSnap = 10;
        static public double TollZeroTension = 1e-7;
        static public double TollZeroForce = 1e-4;
        static public bool SolverDebug = false;
        static public int InterfaceNrow = 3;
        static public double InterfaceImax = 40;
        /// <summary>
        /// ParallelismDegree defaults to 1, while SolverParallelismDegree defaults to the logical
        /// processor count. They are separate settings and can hold different values.
        /// </summary>
        static public int ParallelismDegree = 1;
        /// <summary>
        /// Environment.ProcessorCount is read once, when the type is initialized. A later change in
        /// available processors is not reflected unless the field is reassigned.
        /// </summary>
        static public int SolverParallelismDegree = Environment.ProcessorCount;
        /// <summary>
        /// The master switch that RunAsParallel checks before any element count.
        /// </summary>
        static public bool SolverParallel = true;
        /// <summary>
        /// Blue and Red match the negative and positive ends of ColorMap only loosely: ColorMap
        /// runs from DarkBlue at -1 through Lime at 0 to Red at 1. ColorZeroValue, LightGray,
        /// matches the middle stop of the gray scale instead.
        /// </summary>
        static public Microsoft.Xna.Framework.Color ColorZeroValue = Microsoft.Xna.Framework.Color.LightGray;
        static public Microsoft.Xna.Framework.Color ColorNegative = Microsoft.Xna.Framework.Color.Blue;
        static public Microsoft.Xna.Framework.Color ColorPositive = Microsoft.Xna.Framework.Color.Red;
        static public Microsoft.Xna.Framework.Color BackgroundColor { get => _backgroundColor; set => _backgroundColor = value; }
        // Le effettive Mappe colori 
        static public SortedList<ViewColorElementEnum, ColorModeEnum> ColorMapModes = new SortedList<ViewColorElementEnum, ColorModeEnum>();

        /// <summary>
        /// Per il colore che puù essere eseguito con un gradiente.
        /// </summary>
        static public List<UtilityLibrary.Tipi.ColorMapItem> ColorMap = new List<UtilityLibrary.Tipi.ColorMapItem>() {
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.DarkBlue   ,-1.00f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Blue      ,-0.75f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.DeepSkyBlue,-0.50f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.LightBlue  ,-0.25f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Lime      , 0.00f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.LightGreen , 0.25f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Yellow    , 0.50f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Orange    , 0.75f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Red       , 1.00f)};

        public static bool ColorMapResolution = false;
        /// <summary>
        /// Three stops at -1, 0 and 1 running White, LightGray, Gray, against the nine stops in
        /// ColorMap at quarter steps from -1 to 1. Both lists keep positions in ascending order, so
        /// a reader walking either list meets the stops from lowest to highest.
        /// </summary>
        static public List<UtilityLibrary.Tipi.ColorMapItem> ColorMapGrayScale = new List<UtilityLibrary.Tipi.ColorMapItem>() {
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.White     , -1.00f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.LightGray , 0.00f),
                                    new UtilityLibrary.Tipi.ColorMapItem(Microsoft.Xna.Framework.Color.Gray      , 1.00f)};

        /// <summary>
        /// Both paths are built once, at type initialization, from the user's roaming
        /// application-data folder and end with a backslash, so a file name can be appended
        /// directly. Nothing here creates the folders.
        /// </summary>
        public static string pathSessionRoaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\QuaviRo\\Histra\\Session\\";
        public static string pathManualsRoaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\QuaviRo\\Histra\\Manuals\\";
        /// <summary>
        /// Starts with a backslash and has no trailing one. Appending it to a folder path that
        /// lacks a separator, then appending more text, yields a single subfolder name beginning
        /// Results_of_.
        /// </summary>
        public static string ResultDirectory = "\\Results_of_";
        /// <summary>
        /// These marker strings are mutable statics rather than constants, so they cannot serve as
        /// case labels in a switch. Any code matching on them compares against whatever value they
        /// hold at that moment.
        /// </summary>
        public static string JollyValue = "Various";
        public static string Invisible = "Invisible";
        public static string Unitless = "Unitless";
        public static string NothingValue = "Nothing";

        //  .............    V A L O R I   A B I T U A L I..........
        // per ArcoMesher
        public static float ArcoMesherQuadLengthMax = 30;
        /// <summary>
        /// Mesher defaults come as a float maximum quad length paired with int minimum quad counts.
        /// The class stores them without range checks, and any change affects every later read in
        /// the process.
        /// </summary>
        public static int ArcoMesherQuadNumMin = 4;

        // per DomeMesher
        public static float DomeMesherQuadLengthMax = 100;
        public static int DomeMesherQuadNumMinVertical = 4;
        public static int DomeMesherQuadNumMinHorizontal = 1;
        /// <summary>
        /// Two float tolerances, 1e-4 and 1e-5, set among the dome values but named without a
        /// mesher prefix.
        /// </summary>
        public static float MesherAngularToll = 0.0001f;
        public static float AfferenceToll = 1E-05f;

        //  per DrumMesher
        public static float DrumMesherQuadLengthMax = 100;
        public static int DrumMesherQuadNumMinVertical = 1;
        public static int DrumMesherQuadNumMinHorizontal = 1;

        // per VaultMesher
        public static float VaultMesherQuadLengthMax = 50;
        /// <summary>
        /// The vault values have two minimum counts, 1 and 20, where the dome and drum values use a
        /// vertical and horizontal pair.
        /// </summary>
        public static int VaultMesherQuadNumMin1 = 1;
        public static int VaultMesherQuadNumMin2 = 20;

        // per WallMesher
        public static float WallMesherPendenzaMax = 25;
        public static float WallMesherA = 0.3f;
        public static float WallMesherQuadLengthMax = 100;

        //-----------------------------------------------------------------------
        static public bool ShowSlidResponse(ViewColorElementEnum ViewColorElement)
        {
            // Returns true only for the nine byInterface views tested below, which are exactly the
            // interface keys that InitColorMapModes registers. Every other ViewColorElementEnum
            // value gives false, byObject included.
            bool toret = false;

            // Example: GetViewColorElementEnum(InterfaceSlidOutOfPlan) gives
            // byInterfaceSlidOutOfPlane, which passes this test, while QuadDiagonal gives
            // byQuadDiag, which does not.
            if (
                ViewColorElement == ViewColorElementEnum.byInterfaceSlidOutOfPlanePhase ||
                ViewColorElement == ViewColorElementEnum.byInterfaceSlidPhase ||
                ViewColorElement == ViewColorElementEnum.byInterfaceSlid ||
                ViewColorElement == ViewColorElementEnum.byInterfaceSlidOutOfPlane ||
                ViewColorElement == ViewColorElementEnum.byInterfaceTransversal1 ||
                ViewColorElement == ViewColorElementEnum.byInterfaceTransversal1Phase ||
                ViewColorElement == ViewColorElementEnum.byInterfaceTransversal2 ||
                ViewColorElement == ViewColorElementEnum.byInterfaceTransversal2Phase ||
                ViewColorElement == ViewColorElementEnum.byInterfaceTransversal1StressRatio)
            {
                toret = true;
            }
            return toret;
        }
        //-----------------------------------------------------------------------
        public static bool SameResponseType(ResponseTypeEnum ResponseType1, ResponseTypeEnum ResponseType2)
        {
            // Treats two response types as compatible when both fall in the same family. None
            // matches only None, the twelve displacement and frame-rotation types match each
            // other, and a group of 73 strain, force, moment, stress, interface, truss, node and
            // ratio types match each other. Each family's members appear in both the outer and
            // inner lists, so the result is symmetric for every listed type. A type in no family
            // returns false even when compared with itself.
            bool toret = false;

            switch (ResponseType1)
            {
                // None forms a family of one: None with None is true, and None with any other type
                // is false.
                case ResponseTypeEnum.None:
                    if (ResponseType2 == ResponseTypeEnum.None)
                        toret = true;
                    break;
                // Displacement family. FrameDisplX with MapDisplacementsAbsolute gives true, but
                // FrameDisplX with TrussDispl gives false, because TrussDispl sits in the larger
                // family below.
                case ResponseTypeEnum.Displacements:
                case ResponseTypeEnum.FrameDispl:
                case ResponseTypeEnum.FrameDisplX:
                case ResponseTypeEnum.FrameDisplY:
                case ResponseTypeEnum.FrameDisplZ:
                case ResponseTypeEnum.FrameRotationsX:
                case ResponseTypeEnum.FrameRotationsY:
                case ResponseTypeEnum.FrameRotationsZ:
                case ResponseTypeEnum.MapDisplacementsX:
                case ResponseTypeEnum.MapDisplacementsY:
                case ResponseTypeEnum.MapDisplacementsZ:
                case ResponseTypeEnum.MapDisplacementsAbsolute:
                    if ((ResponseType2 == ResponseTypeEnum.Displacements) ||
                         (ResponseType2 == ResponseTypeEnum.FrameDispl) ||
                         (ResponseType2 == ResponseTypeEnum.FrameDisplX) ||
                         (ResponseType2 == ResponseTypeEnum.FrameDisplY) ||
                         (ResponseType2 == ResponseTypeEnum.FrameDisplZ) ||
                         (ResponseType2 == ResponseTypeEnum.FrameRotationsX) ||
                         (ResponseType2 == ResponseTypeEnum.FrameRotationsY) ||
                         (ResponseType2 == ResponseTypeEnum.FrameRotationsZ) ||
                         (ResponseType2 == ResponseTypeEnum.MapDisplacementsX) ||
                         (ResponseType2 == ResponseTypeEnum.MapDisplacementsY) ||
                         (ResponseType2 == ResponseTypeEnum.MapDisplacementsZ) ||
                         (ResponseType2 == ResponseTypeEnum.MapDisplacementsAbsolute))
                        toret = true;
                    break;
                // Any pair drawn from these 73 types is true, for example FrameMy with
                // VonMisesStress. Against a displacement type or None, the inner default gives
                // false.
                case ResponseTypeEnum.FrameAxialStrain:
                case ResponseTypeEnum.FrameCurvaturesY:
                case ResponseTypeEnum.FrameCurvaturesZ:
                case ResponseTypeEnum.FrameCurvaturesT:
                case ResponseTypeEnum.FrameCurvatures:
                case ResponseTypeEnum.FrameAxialForces:
                case ResponseTypeEnum.FrameShearYForces:
                case ResponseTypeEnum.FrameShearZForces:
                case ResponseTypeEnum.FrameShearForces:
                case ResponseTypeEnum.FrameMy:
                case ResponseTypeEnum.FrameMz:
                case ResponseTypeEnum.FrameM:
                case ResponseTypeEnum.FrameMt:
                case ResponseTypeEnum.FrameBetaX:
                case ResponseTypeEnum.FrameBetaY:
                case ResponseTypeEnum.FrameBetaZ:
                case ResponseTypeEnum.FrameBetaT:
                case ResponseTypeEnum.FrameFiberStrain:
                case ResponseTypeEnum.FrameFiberStress:
                case ResponseTypeEnum.QuadDiagonal:
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.QuadDiagonalPhase:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                case ResponseTypeEnum.TrussStress:
                case ResponseTypeEnum.TrussStrain:
                case ResponseTypeEnum.TrussForce:
                case ResponseTypeEnum.TrussDispl:
                case ResponseTypeEnum.MapLocalStressDirY:
                case ResponseTypeEnum.MapLocalStressDirX:
                case ResponseTypeEnum.MapGlobalStressDirX:
                case ResponseTypeEnum.MapGlobalStressDirY:
                case ResponseTypeEnum.MapGlobalStressDirZ:
                case ResponseTypeEnum.MapMainCompressiveStress:
                case ResponseTypeEnum.MapMainTensileStress:
                case ResponseTypeEnum.MapGlobalStressDirXY:
                case ResponseTypeEnum.MapGlobalStressDirXZ:
                case ResponseTypeEnum.MapGlobalStressDirYZ:
                case ResponseTypeEnum.MapLocalStrainDirY:
                case ResponseTypeEnum.MapLocalStrainDirX:
                case ResponseTypeEnum.MapPlasticStrain:
                case ResponseTypeEnum.MapLocalPlasticStrainDirY:
                case ResponseTypeEnum.MapLocalPlasticStrainDirX:
                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirY:
                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirX:
                case ResponseTypeEnum.MapRatioPlasticStrain:
                case ResponseTypeEnum.FrameChordRotation:
                case ResponseTypeEnum.FrameChordRotationY:
                case ResponseTypeEnum.FrameChordRotationZ:
                case ResponseTypeEnum.FrameChordRotationRatio:
                case ResponseTypeEnum.FrameChordRotationYRatio:
                case ResponseTypeEnum.FrameChordRotationZRatio:
                case ResponseTypeEnum.FrameShearYForcesRd:
                case ResponseTypeEnum.FrameShearZForcesRd:
                case ResponseTypeEnum.FrameShearYForcesRdRatio:
                case ResponseTypeEnum.FrameShearZForcesRdRatio:
                case ResponseTypeEnum.NodeSigmaNtX_Ratio:
                case ResponseTypeEnum.NodeSigmaNtY_Ratio:
                case ResponseTypeEnum.NodeSigmaNcX_Ratio:
                case ResponseTypeEnum.NodeSigmaNcY_Ratio:
                case ResponseTypeEnum.NodeSigmaNtX:
                case ResponseTypeEnum.NodeSigmaNtY:
                case ResponseTypeEnum.NodeSigmaNcX:
                case ResponseTypeEnum.NodeSigmaNcY:
                case ResponseTypeEnum.NodeSigmaNtRd:
                case ResponseTypeEnum.NodeSigmaNcRd:
                case ResponseTypeEnum.InterfaceTransversal1StressRatio:
                case ResponseTypeEnum.VonMisesStress:

                    // The inner switch repeats the outer list exactly. A new type added to this
                    // family must go into both lists, or the check stops being symmetric for it.
                    switch (ResponseType2)
                    {
                        case ResponseTypeEnum.FrameAxialStrain:
                        case ResponseTypeEnum.FrameCurvaturesY:
                        case ResponseTypeEnum.FrameCurvaturesZ:
                        case ResponseTypeEnum.FrameCurvaturesT:
                        case ResponseTypeEnum.FrameCurvatures:
                        case ResponseTypeEnum.FrameAxialForces:
                        case ResponseTypeEnum.FrameShearYForces:
                        case ResponseTypeEnum.FrameShearZForces:
                        case ResponseTypeEnum.FrameShearForces:
                        case ResponseTypeEnum.FrameMy:
                        case ResponseTypeEnum.FrameMz:
                        case ResponseTypeEnum.FrameM:
                        case ResponseTypeEnum.FrameMt:
                        case ResponseTypeEnum.FrameBetaX:
                        case ResponseTypeEnum.FrameBetaY:
                        case ResponseTypeEnum.FrameBetaZ:
                        case ResponseTypeEnum.FrameBetaT:
                        case ResponseTypeEnum.FrameFiberStrain:
                        case ResponseTypeEnum.FrameFiberStress:
                        case ResponseTypeEnum.QuadDiagonal:
                        case ResponseTypeEnum.InterfaceTransversal1:
                        case ResponseTypeEnum.InterfaceTransversal2:
                        case ResponseTypeEnum.InterfaceSlid:
                        case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                        case ResponseTypeEnum.QuadDiagonalPhase:
                        case ResponseTypeEnum.InterfaceTransversal1Phase:
                        case ResponseTypeEnum.InterfaceTransversal2Phase:
                        case ResponseTypeEnum.InterfaceSlidPhase:
                        case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                        case ResponseTypeEnum.TrussStress:
                        case ResponseTypeEnum.TrussStrain:
                        case ResponseTypeEnum.TrussForce:
                        case ResponseTypeEnum.TrussDispl:
                        case ResponseTypeEnum.MapLocalStressDirY:
                        case ResponseTypeEnum.MapLocalStressDirX:
                        case ResponseTypeEnum.MapGlobalStressDirX:
                        case ResponseTypeEnum.MapGlobalStressDirY:
                        case ResponseTypeEnum.MapGlobalStressDirZ:
                        case ResponseTypeEnum.MapMainCompressiveStress:
                        case ResponseTypeEnum.MapMainTensileStress:
                        case ResponseTypeEnum.MapGlobalStressDirXY:
                        case ResponseTypeEnum.MapGlobalStressDirXZ:
                        case ResponseTypeEnum.MapGlobalStressDirYZ:
                        case ResponseTypeEnum.MapLocalStrainDirY:
                        case ResponseTypeEnum.MapLocalStrainDirX:
                        case ResponseTypeEnum.MapPlasticStrain:
                        case ResponseTypeEnum.MapLocalPlasticStrainDirY:
                        case ResponseTypeEnum.MapLocalPlasticStrainDirX:
                        case ResponseTypeEnum.MapLocalRatioPlasticStrainDirY:
                        case ResponseTypeEnum.MapLocalRatioPlasticStrainDirX:
                        case ResponseTypeEnum.MapRatioPlasticStrain:
                        case ResponseTypeEnum.FrameChordRotation:
                        case ResponseTypeEnum.FrameChordRotationY:
                        case ResponseTypeEnum.FrameChordRotationZ:
                        case ResponseTypeEnum.FrameChordRotationRatio:
                        case ResponseTypeEnum.FrameChordRotationYRatio:
                        case ResponseTypeEnum.FrameChordRotationZRatio:
                        case ResponseTypeEnum.FrameShearYForcesRd:
                        case ResponseTypeEnum.FrameShearZForcesRd:
                        case ResponseTypeEnum.FrameShearYForcesRdRatio:
                        case ResponseTypeEnum.FrameShearZForcesRdRatio:
                        case ResponseTypeEnum.NodeSigmaNtX_Ratio:
                        case ResponseTypeEnum.NodeSigmaNtY_Ratio:
                        case ResponseTypeEnum.NodeSigmaNcX_Ratio:
                        case ResponseTypeEnum.NodeSigmaNcY_Ratio:
                        case ResponseTypeEnum.NodeSigmaNtX:
                        case ResponseTypeEnum.NodeSigmaNtY:
                        case ResponseTypeEnum.NodeSigmaNcX:
                        case ResponseTypeEnum.NodeSigmaNcY:
                        case ResponseTypeEnum.NodeSigmaNtRd:
                        case ResponseTypeEnum.NodeSigmaNcRd:
                        case ResponseTypeEnum.InterfaceTransversal1StressRatio:
                        case ResponseTypeEnum.VonMisesStress:
                            toret = true;
                            break;
                        // toret is already false at this point, so this assignment and the one in
                        // the outer default only make the outcome explicit.
                        default:
                            toret = false;
                            break;
                    }
                    break;
                // Catches every type outside the three families, for example Diagonalsigma, so
                // comparing such a type with itself returns false.
                default:
                    toret = false;
                    break;
            }
            return toret;
        }

        /// <summary>
        /// Translates a result kind into the view-coloring element used as a key in ColorMapModes,
        /// starting from byObject and overwriting it in each mapped case. Most cases map to a
        /// same-named value; others gain a by or byMap prefix, such as QuadDiagonal to byQuadDiag
        /// and VonMisesStress to byMapVonMisesStress. Types with no case, for example FrameMt,
        /// FrameFiberStrain and FrameFiberStress, keep byObject.
        /// </summary>
        static public ViewColorElementEnum GetViewColorElementEnum(ResponseTypeEnum ResponseType)
        {
            // byObject is the result for None, Displacements, FrameDisplX/Y/Z and every unlisted
            // value. byObject has no entry in ColorMapModes, so all of these end up with
            // ThreeColors in GetColorModeEnumByResponseTypeEnum.
            ViewColorElementEnum toret = ViewColorElementEnum.byObject;

            switch (ResponseType)
            {
                case ResponseTypeEnum.FrameDispl:
                    toret = ViewColorElementEnum.FrameDispl;
                    break;
                case ResponseTypeEnum.FrameRotationsX:
                    toret = ViewColorElementEnum.FrameRotationsX;
                    break;
                case ResponseTypeEnum.FrameRotationsY:
                    toret = ViewColorElementEnum.FrameRotationsY;
                    break;
                case ResponseTypeEnum.FrameRotationsZ:
                    toret = ViewColorElementEnum.FrameRotationsZ;
                    break;
                case ResponseTypeEnum.FrameAxialStrain:
                    toret = ViewColorElementEnum.FrameAxialStrain;
                    break;
                case ResponseTypeEnum.FrameCurvaturesY:
                    toret = ViewColorElementEnum.FrameCurvaturesY;
                    break;
                case ResponseTypeEnum.FrameCurvaturesZ:
                    toret = ViewColorElementEnum.FrameCurvaturesZ;
                    break;
                case ResponseTypeEnum.FrameCurvaturesT:
                    toret = ViewColorElementEnum.FrameCurvaturesT;
                    break;
                case ResponseTypeEnum.FrameCurvatures:
                    toret = ViewColorElementEnum.FrameCurvatures;
                    break;
                case ResponseTypeEnum.FrameChordRotation:
                    toret = ViewColorElementEnum.FrameChordRotation;
                    break;
                case ResponseTypeEnum.FrameChordRotationRatio:
                    toret = ViewColorElementEnum.FrameChordRotationRatio;
                    break;
                case ResponseTypeEnum.FrameChordRotationY:
                    toret = ViewColorElementEnum.FrameChordRotationY;
                    break;
                case ResponseTypeEnum.FrameChordRotationZ:
                    toret = ViewColorElementEnum.FrameChordRotationZ;
                    break;
                case ResponseTypeEnum.FrameChordRotationYRatio:
                    toret = ViewColorElementEnum.FrameChordRotationYRatio;
                    break;
                case ResponseTypeEnum.FrameChordRotationZRatio:
                    toret = ViewColorElementEnum.FrameChordRotationZRatio;
                    break;
                case ResponseTypeEnum.FrameAxialForces:
                    toret = ViewColorElementEnum.FrameAxialForces;
                    break;
                case ResponseTypeEnum.FrameShearYForces:
                    toret = ViewColorElementEnum.FrameShearYForces;
                    break;
                case ResponseTypeEnum.FrameShearZForces:
                    toret = ViewColorElementEnum.FrameShearZForces;
                    break;

                case ResponseTypeEnum.FrameShearYForcesRd:
                    toret = ViewColorElementEnum.FrameShearYForcesRd;
                    break;
                case ResponseTypeEnum.FrameShearZForcesRd:
                    toret = ViewColorElementEnum.FrameShearZForcesRd;
                    break;
                case ResponseTypeEnum.FrameShearYForcesRdRatio:
                    toret = ViewColorElementEnum.FrameShearYForcesRdRatio;
                    break;
                case ResponseTypeEnum.FrameShearZForcesRdRatio:
                    toret = ViewColorElementEnum.FrameShearZForcesRdRatio;
                    break;

                case ResponseTypeEnum.FrameShearForces:
                    toret = ViewColorElementEnum.FrameShearForces;
                    break;
                case ResponseTypeEnum.FrameMy:
                    toret = ViewColorElementEnum.FrameMy;
                    break;
                case ResponseTypeEnum.FrameMz:
                    toret = ViewColorElementEnum.FrameMz;
                    break;
                case ResponseTypeEnum.FrameM:
                    toret = ViewColorElementEnum.FrameM;
                    break;
                case ResponseTypeEnum.FrameBetaX:
                    toret = ViewColorElementEnum.FrameBetaX;
                    break;
                case ResponseTypeEnum.FrameBetaY:
                    toret = ViewColorElementEnum.FrameBetaY;
                    break;
                case ResponseTypeEnum.FrameBetaZ:
                    toret = ViewColorElementEnum.FrameBetaZ;
                    break;
                case ResponseTypeEnum.FrameBetaT:
                    toret = ViewColorElementEnum.FrameBetaT;
                    break;

                // From here on the names diverge more: QuadDiagonal maps to byQuadDiag, but
                // QuadDiagonalPhase maps to byResponseQuadDiagPhase, so the two are not a
                // name-for-name pair.
                case ResponseTypeEnum.QuadDiagonal:
                    toret = ViewColorElementEnum.byQuadDiag;
                    break;

                case ResponseTypeEnum.InterfaceTransversal1StressRatio:
                    toret = ViewColorElementEnum.byInterfaceTransversal1StressRatio;
                    break;
                case ResponseTypeEnum.InterfaceTransversal1:
                    toret = ViewColorElementEnum.byInterfaceTransversal1;
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    toret = ViewColorElementEnum.byInterfaceTransversal2;
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    toret = ViewColorElementEnum.byInterfaceSlid;
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    toret = ViewColorElementEnum.byInterfaceSlidOutOfPlane;
                    break;

                case ResponseTypeEnum.InterfaceTransversal1Phase:
                    toret = ViewColorElementEnum.byInterfaceTransversal1Phase;
                    break;
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                    toret = ViewColorElementEnum.byInterfaceTransversal2Phase;
                    break;
                case ResponseTypeEnum.InterfaceSlidPhase:
                    toret = ViewColorElementEnum.byInterfaceSlidPhase;
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    toret = ViewColorElementEnum.byInterfaceSlidOutOfPlanePhase;
                    break;
                case ResponseTypeEnum.QuadDiagonalPhase:
                    toret = ViewColorElementEnum.byResponseQuadDiagPhase;
                    break;

                case ResponseTypeEnum.TrussStress:
                    toret = ViewColorElementEnum.byTrussStress;
                    break;
                case ResponseTypeEnum.TrussStrain:
                    toret = ViewColorElementEnum.byTrussStrain;
                    break;
                case ResponseTypeEnum.TrussForce:
                    toret = ViewColorElementEnum.byTrussForce;
                    break;
                case ResponseTypeEnum.TrussDispl:
                    toret = ViewColorElementEnum.byTrussDispl;
                    break;

                case ResponseTypeEnum.MapDisplacementsX:
                    toret = ViewColorElementEnum.byMapDisplacementsX;
                    break;
                case ResponseTypeEnum.MapDisplacementsY:
                    toret = ViewColorElementEnum.byMapDisplacementsY;
                    break;
                case ResponseTypeEnum.MapDisplacementsZ:
                    toret = ViewColorElementEnum.byMapDisplacementsZ;
                    break;
                case ResponseTypeEnum.MapDisplacementsAbsolute:
                    toret = ViewColorElementEnum.byMapDisplacementsAbsolute;
                    break;

                case ResponseTypeEnum.MapGlobalStressDirX:
                    toret = ViewColorElementEnum.byMapGlobalStressDirX;
                    break;
                case ResponseTypeEnum.MapGlobalStressDirY:
                    toret = ViewColorElementEnum.byMapGlobalStressDirY;
                    break;
                case ResponseTypeEnum.MapGlobalStressDirZ:
                    toret = ViewColorElementEnum.byMapGlobalStressDirZ;
                    break;
                // VonMisesStress has no Map prefix but maps to byMapVonMisesStress. ColorMapModes
                // registers that key as MultiColors, unlike the ThreeColors of the directional
                // global stress maps.
                case ResponseTypeEnum.VonMisesStress:
                    toret = ViewColorElementEnum.byMapVonMisesStress;
                    break;


                case ResponseTypeEnum.MapGlobalStressDirXY:
                    toret = ViewColorElementEnum.byMapGlobalStressDirXY;
                    break;
                case ResponseTypeEnum.MapGlobalStressDirXZ:
                    toret = ViewColorElementEnum.byMapGlobalStressDirXZ;
                    break;
                case ResponseTypeEnum.MapGlobalStressDirYZ:
                    toret = ViewColorElementEnum.byMapGlobalStressDirYZ;
                    break;

                case ResponseTypeEnum.MapMainTensileStress:
                    toret = ViewColorElementEnum.byMapMainTensileStress;
                    break;
                case ResponseTypeEnum.MapMainCompressiveStress:
                    toret = ViewColorElementEnum.byMapMainCompressiveStress;
                    break;

                case ResponseTypeEnum.MapLocalStressDirY:
                    toret = ViewColorElementEnum.byMapLocalStressDirY;
                    break;
                case ResponseTypeEnum.MapLocalStressDirX:
                    toret = ViewColorElementEnum.byMapLocalStressDirX;
                    break;

                case ResponseTypeEnum.MapLocalStrainDirY:
                    toret = ViewColorElementEnum.byMapLocalStrainDirY;
                    break;
                case ResponseTypeEnum.MapLocalStrainDirX:
                    toret = ViewColorElementEnum.byMapLocalStrainDirX;
                    break;

                case ResponseTypeEnum.MapPlasticStrain:
                    toret = ViewColorElementEnum.byMapPlasticStrain;
                    break;

                case ResponseTypeEnum.MapLocalPlasticStrainDirY:
                    toret = ViewColorElementEnum.byMapLocalPlasticStrainDirY;
                    break;
                case ResponseTypeEnum.MapLocalPlasticStrainDirX:
                    toret = ViewColorElementEnum.byMapLocalPlasticStrainDirX;
                    break;

                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirY:
                    toret = ViewColorElementEnum.byMapLocalRatioPlasticStrainDirY;
                    break;
                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirX:
                    toret = ViewColorElementEnum.byMapLocalRatioPlasticStrainDirX;
                    break;

                case ResponseTypeEnum.MapRatioPlasticStrain:
                    toret = ViewColorElementEnum.byMapRatioPlasticStrain;
                    break;

                // The ten node cases keep their names without a by prefix, and InitColorMapModes
                // registers all ten as MultiColors.
                case ResponseTypeEnum.NodeSigmaNcRd:
                    toret = ViewColorElementEnum.NodeSigmaNcRd;
                    break;
                case ResponseTypeEnum.NodeSigmaNcX:
                    toret = ViewColorElementEnum.NodeSigmaNcX;
                    break;
                case ResponseTypeEnum.NodeSigmaNcX_Ratio:
                    toret = ViewColorElementEnum.NodeSigmaNcX_Ratio;
                    break;
                case ResponseTypeEnum.NodeSigmaNcY:
                    toret = ViewColorElementEnum.NodeSigmaNcY;
                    break;
                case ResponseTypeEnum.NodeSigmaNcY_Ratio:
                    toret = ViewColorElementEnum.NodeSigmaNcY_Ratio;
                    break;
                case ResponseTypeEnum.NodeSigmaNtRd:
                    toret = ViewColorElementEnum.NodeSigmaNtRd;
                    break;
                case ResponseTypeEnum.NodeSigmaNtX:
                    toret = ViewColorElementEnum.NodeSigmaNtX;
                    break;
                case ResponseTypeEnum.NodeSigmaNtX_Ratio:
                    toret = ViewColorElementEnum.NodeSigmaNtX_Ratio;
                    break;
                case ResponseTypeEnum.NodeSigmaNtY:
                    toret = ViewColorElementEnum.NodeSigmaNtY;
                    break;
                case ResponseTypeEnum.NodeSigmaNtY_Ratio:
                    toret = ViewColorElementEnum.NodeSigmaNtY_Ratio;
                    break;

                // Diagonalsigma gets a color element here even though SameResponseType places it
                // in no family.
                case ResponseTypeEnum.Diagonalsigma:
                    toret = ViewColorElementEnum.byMapDiagonalSigma;
                    break;
                // These five labels fall through to the default branch, so listing them leaves
                // toret at byObject, the same result any unlisted value gets.
                case ResponseTypeEnum.None:
                case ResponseTypeEnum.Displacements:
                case ResponseTypeEnum.FrameDisplX:
                case ResponseTypeEnum.FrameDisplY:
                case ResponseTypeEnum.FrameDisplZ:
                default:
                    break;
            }
            return toret;
        }
        /// <summary>
        /// Picks the color mode for a result kind in two steps: GetViewColorElementEnum translates
        /// it, then the element is looked up in ColorMapModes. After InitColorMapModes, FrameDispl
        /// gives FrameDispl and then MultiColors, and MapPlasticStrain gives byMapPlasticStrain and
        /// then GrayColors. FrameMt gives byObject, which is not a key, so the ThreeColors default
        /// stands.
        /// </summary>
        static public ColorModeEnum GetColorModeEnumByResponseTypeEnum(ResponseTypeEnum ResponseType)
        {
            // ThreeColors is returned whenever the element is not a key, including on every call
            // made before InitColorMapModes has filled the list.
            ColorModeEnum toret = ColorModeEnum.ThreeColors;

            ViewColorElementEnum MVC = GetViewColorElementEnum(ResponseType);
            // Checking ContainsKey before using the indexer avoids the KeyNotFoundException that
            // SortedList throws for a missing key. Each lookup is a binary search over the sorted
            // keys.
            if (ColorMapModes.ContainsKey(MVC))
            {
                toret = ColorMapModes[MVC];
            }
            return toret;
        }
        /// <summary>
        /// Builds the two fallback palettes once, then rebuilds the color-mode table on every call.
        /// ColorBrushes and Colors are filled only while null, so a later call keeps whatever
        /// arrays already exist, including ones a caller assigned. ColorMapModes is cleared and
        /// refilled each time, which discards any mode changed at run time and restores these
        /// defaults.
        /// </summary>
        static public void InitColorMapModes()
        {
            // ColorBrushes gets seven chosen colors first, then the converted string of every
            // KnownColor in enum order that is not already present.
            if (ColorBrushes == null)
            {
                // The seven leading entries fix the first indices of ColorBrushes: 0 Red, 1 Blue,
                // 2 Magenta, 3 LightGreen, 4 Violet, 5 Orange, 6 Purple.
                List<String> tempColor = new List<string>();
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Red));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Blue));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Magenta));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.LightGreen));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Violet));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Orange));
                tempColor.Add(CustomConverter.HexConverter(System.Drawing.Color.Purple));

                // Prendiamo tutti i colori
                foreach (KnownColor color in Enum.GetValues(typeof(KnownColor)))
                {
                    // Duplicates are judged on the converted string, not on the Color, so known
                    // colors that convert to the same string keep only the first. System colors
                    // are not excluded here, unlike in the Colors loop below.
                    var tempString = CustomConverter.HexConverter(System.Drawing.Color.FromKnownColor(color));
                    // List.Contains is a linear scan, so this loop's cost grows with the square of
                    // the number of known colors. It runs only while ColorBrushes is null.
                    if (!tempColor.Contains(tempString))
                        tempColor.Add(tempString);
                }
                // ToArray copies the list, so the stored array does not change if tempColor does.
                ColorBrushes = tempColor.ToArray();
            }

            // Colors is built the same way, but it compares Color values instead of strings and
            // drops every color whose IsSystemColor is true.
            if (Colors == null)
            {
                // The explicit entries come first, so Colors[0] is Red and Colors[7] is Green,
                // unlike reportColors, which starts with Black. Entries added by the loop follow
                // in KnownColor enum order.
                List<System.Drawing.Color> c = new List<System.Drawing.Color>();
                c.Add(System.Drawing.Color.Red);
                c.Add(System.Drawing.Color.Blue);
                c.Add(System.Drawing.Color.Magenta);
                c.Add(System.Drawing.Color.LightGreen);
                c.Add(System.Drawing.Color.Violet);
                c.Add(System.Drawing.Color.Orange);
                c.Add(System.Drawing.Color.Purple);
                c.Add(System.Drawing.Color.Green);
                c.Add(System.Drawing.Color.DarkCyan);
                c.Add(System.Drawing.Color.DarkCyan);

                // Prendiamo tutti i colori
                foreach (KnownColor color in Enum.GetValues(typeof(KnownColor)))
                {
                    var tempColor = System.Drawing.Color.FromKnownColor(color);
                    // IsSystemColor is tested first, so system colors are skipped without a list
                    // scan. Color equality in System.Drawing also compares name and known-color
                    // state, not just ARGB, so Aqua and Cyan are both added even though their ARGB
                    // values match.
                    if (!tempColor.IsSystemColor && !c.Contains(tempColor))
                        c.Add(tempColor);
                }
                // Assigned once here; because of the null check above, later calls reuse this
                // array.
                Colors = c.ToArray();
            }


            // SortedList.Add throws ArgumentException for a key already present, so without this
            // Clear a second call would fail on its first Add.
            ColorMapModes.Clear();

            // SortedList orders its keys by enum value, not by insertion, so the order of these
            // Add calls does not matter, but each key may appear only once. Three modes are used:
            // MultiColors, ThreeColors and GrayColors.
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNcRd, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNcX, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNcX_Ratio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNcY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNcY_Ratio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNtRd, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNtX, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNtX_Ratio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNtY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.NodeSigmaNtY_Ratio, ColorModeEnum.MultiColors);
            // The frame force, fiber, moment and beta keys take ThreeColors, while the frame
            // displacement, rotation, curvature, axial-strain and chord-rotation keys take
            // MultiColors. FrameShearForces is the exception among the forces, taking MultiColors.
            ColorMapModes.Add(ViewColorElementEnum.FrameAxialForces, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearYForces, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearZForces, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearYForcesRd, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearZForcesRd, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearYForcesRdRatio, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearZForcesRdRatio, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameCurvatures, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameCurvaturesT, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameCurvaturesY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameCurvaturesZ, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameDispl, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameDisplX, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameDisplY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameDisplZ, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameFiberStrain, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameFiberStress, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameM, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameMt, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameMy, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameMz, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameAxialStrain, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameBetaX, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameBetaY, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameBetaZ, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameBetaT, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotation, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotationY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotationZ, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotationRatio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotationYRatio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameChordRotationZRatio, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameRotationsX, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameRotationsY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameRotationsZ, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.FrameShearForces, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapDisplacementsAbsolute, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapDisplacementsX, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapDisplacementsY, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapDisplacementsZ, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapMainCompressiveStress, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapMainTensileStress, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirX, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirY, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirZ, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapVonMisesStress, ColorModeEnum.MultiColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirXY, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirXZ, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapGlobalStressDirYZ, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalStressDirX, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalStressDirY, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalStrainDirY, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalStrainDirX, ColorModeEnum.ThreeColors);
            // The six plastic-strain keys are the only ones given GrayColors.
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalPlasticStrainDirY, ColorModeEnum.GrayColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalPlasticStrainDirX, ColorModeEnum.GrayColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapPlasticStrain, ColorModeEnum.GrayColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalRatioPlasticStrainDirY, ColorModeEnum.GrayColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapLocalRatioPlasticStrainDirX, ColorModeEnum.GrayColors);
            ColorMapModes.Add(ViewColorElementEnum.byMapRatioPlasticStrain, ColorModeEnum.GrayColors);
            // All nine interface keys, the same set ShowSlidResponse accepts, use ThreeColors, and
            // so do the four truss keys that follow.
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceTransversal1StressRatio, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceTransversal1, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceTransversal2, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceSlid, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceSlidOutOfPlane, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceTransversal1Phase, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceTransversal2Phase, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceSlidPhase, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byInterfaceSlidOutOfPlanePhase, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byTrussStress, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byTrussStrain, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byTrussForce, ColorModeEnum.ThreeColors);
            ColorMapModes.Add(ViewColorElementEnum.byTrussDispl, ColorModeEnum.ThreeColors);
            // byMapDiagonalSigma is the key GetViewColorElementEnum returns for Diagonalsigma, so
            // that response type resolves to MultiColors.
            ColorMapModes.Add(ViewColorElementEnum.byMapDiagonalSigma, ColorModeEnum.MultiColors);
        }
    }
}
