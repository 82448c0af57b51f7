/*
 * Holds the shared state of the static ModelDrawer class: two delegate signatures for change
 * notifications, one preset Tipi.ElementViewSettings per kind of model element, selection and node
 * colors, scale factors, and a set of maximum load and reaction values. Every field is static, so
 * one copy exists per process and is shared by every caller of ModelDrawer; a value assigned
 * anywhere persists until it is assigned again. The presets follow one pattern: the third, fifth,
 * sixth and seventh arguments are always false, and the trailing byObject, 1f, false, false is the
 * same everywhere. They differ only in the first two flags, the fourth float, the color and the
 * float after the color.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary;
using Plot2014;
using Tipi = UtilityLibrary.Tipi;
using Objects.Object;
using EventLoggerAndDebug;
namespace ModelManagement {
    // Classe per la costruzione dell'immagine del modello.
    public static partial class ModelDrawer {
        /// <summary>
        /// The two bool flags are independent, so a handler can be asked to refresh the color map,
        /// its limits, both or neither.
        /// </summary>
        public delegate void UpdateColorMapEventHandler(bool updColorMap, bool updLimits);
        /// <summary>
        /// Handlers receive three plain ints and no object, so any range checking on them is up to
        /// the handler.
        /// </summary>
        public delegate void UpdateLoadControlEventHandler(int LoadCondition, int schema, int position);

        static Tipi.ResponseTypeEnum _responseType = Tipi.ResponseTypeEnum.Moment; // tipo di grandezza per la visualizzazione dei surface response
        /// <summary>
        /// Public, mutable and not readonly: any caller can add groups or replace the list, and it
        /// starts empty rather than null.
        /// </summary>
        public static List<GroupObjects> groupsForDrawingPressureCurves = new List<GroupObjects>();
        static bool _isVisibleGlobalAxis = true;
        static bool _origineGlobalAxisInZeroPosition = false;
        static bool _updateColorMap = false;
        static bool _buildTextureColorMap = false;
        static bool _isExtruded = true;
        /// <summary>
        /// Public and null until assigned, so code reading it must handle the null case.
        /// </summary>
        public static CursorPointer CursorPointer = null;
        /// <summary>
        /// Both indices start at 0, which is therefore the default selection before anything is
        /// set.
        /// </summary>
        static int _schema = 0;
        static int _positionVehicle = 0;
        /// <summary>
        /// The node preset is the only one with OrangeRed, and one of only three whose first flag
        /// is false; the other two are the line reference and steel bar mesh line presets.
        /// </summary>
        static Tipi.ElementViewSettings _nodeSettings = new Tipi.ElementViewSettings(false, false, false, 0.1f, false, false, false, Color.OrangeRed, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// Geometry frames and panels share every argument except color (Brown versus Silver), and
        /// both use 0.1f for the fourth float.
        /// </summary>
        static Tipi.ElementViewSettings _geometryFrameSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Brown, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _geometryPanelSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The seven vault, drum and dome presets have identical arguments, and so does the bridge
        /// preset. They are still separate initializations, so changing one leaves the others
        /// untouched.
        /// </summary>
        static Tipi.ElementViewSettings _barrelVaultSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _crossVaultSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _domicalVaultSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _cloisterVaultSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _specchioVaultSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _drumSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _domeSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// This is the only preset with White and with 0.5f after the color; every other preset
        /// uses 1f or 0.6f there.
        /// </summary>
        static Tipi.ElementViewSettings _openingSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.White, 0.5f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _surfaceRestraintSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _bridgeSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Silver, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The load and vehicle presets all use 0.6f after the color. The point and line load
        /// presets are identical, both Red.
        /// </summary>
        static Tipi.ElementViewSettings _VaultLoadSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.LightSeaGreen, 0.6f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _PointLoadSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Red, 0.6f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _LineLoadSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Red, 0.6f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _AreaLoadSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.LightGray, 0.6f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _VehicleSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.DarkGray, 0.6f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The line restraint preset matches the surface restraint preset exactly, including Gray
        /// and 0f.
        /// </summary>
        static Tipi.ElementViewSettings _geometryLineRestraintSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _archiSettings = new Tipi.ElementViewSettings(true, true, false, 0f, false, false, false, Color.LightGray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// From here on the presets use 0.1f for the fourth float, as the node and geometry frame
        /// and panel presets do, rather than the 0f used by the vault, load and restraint-like
        /// geometry presets above.
        /// </summary>
        static Tipi.ElementViewSettings _linkSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Black, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _jointSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Black, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _frameSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The panel, interface and restraint presets are the only ones whose first flag is true
        /// and second flag is false.
        /// </summary>
        static Tipi.ElementViewSettings _panelSettings = new Tipi.ElementViewSettings(true, false, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _quadSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _fiberSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.ForestGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _nodeBCSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _solidSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _vertexSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The truss preset matches the frame and node boundary condition presets argument for
        /// argument (Gray, 0.1f).
        /// </summary>
        static Tipi.ElementViewSettings _trussSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _slabSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.Orange, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _geometrySlabSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _plateSettings = new Tipi.ElementViewSettings(true, true, false, 0.1f, false, false, false, Color.LimeGreen, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _interfaceSettings = new Tipi.ElementViewSettings(true, false, false, 0.1f, false, false, false, Color.Aqua, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _restraintSettings = new Tipi.ElementViewSettings(true, false, false, 0.1f, false, false, false, Color.Gray, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        /// <summary>
        /// The line reference and steel bar mesh line presets are identical: first flag false,
        /// second true, Black.
        /// </summary>
        static Tipi.ElementViewSettings _lineReferenceSettings = new Tipi.ElementViewSettings(false, true, false, 0.1f, false, false, false, Color.Black, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);
        static Tipi.ElementViewSettings _steelBarMeshLineSettings = new Tipi.ElementViewSettings(false, true, false, 0.1f, false, false, false, Color.Black, 1f, Tipi.ViewColorElementEnum.byObject, 1f, false,false);

        /// <summary>
        /// The five colors are plain static values, not readonly, so they can be reassigned at run
        /// time.
        /// </summary>
        static Color _colorUnloadedElement = Color.LightGray;
        static Color _colorSelected = Color.Yellow;
        static Color _colorNotSelected = Color.Black;
        static Color _colorNodeSelected = Color.Red;
        static Color _colorNodeNotSelected = Color.Gray;

        /// <summary>
        /// Response and load scale factors are kept separately, starting at 50 and 1000
        /// respectively, so each can be changed without affecting the other.
        /// </summary>
        static float _scaleFactorResponse = 50f;
        static float _scaleFactorLoad = 1000f;
        /// <summary>
        /// The load condition id starts at 0.
        /// </summary>
        static int _idLoadConditionView = 0;
        public static bool DrawUndeformed = false; // Indica se si deve visualizzare anche la configurazione indeformata 
        public static float AlphaUndeformed = 0;      // alfa indeformata     
        /// <summary>
        /// _DrawActive starts true, while both thickness values and the load size start at 0 until
        /// assigned.
        /// </summary>
        static bool _DrawActive = true;
        static float _ThicknessFine = 0;
        static float _ThicknessBold = 0;
        static float _loadSize = 0;

        /// <summary>
        /// Each of these six maxima starts at 0 and, being static, keeps the last stored value
        /// across draws until it is reset or overwritten.
        /// </summary>
        static float maxPointLoadReaction = 0;
        static float maxPointMomentReaction = 0;
        static float maxPointLoad = 0;
        static float maxLineLoad = 0;
        static float maxAreaLoad = 0;
        static float maxVehicleLoad = 0;
    }
}
