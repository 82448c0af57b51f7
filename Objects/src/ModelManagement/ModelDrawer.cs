/*
 * Holds the static drawing state for a 3D structural model view and renders one frame of it. Draw
 * copies the device, camera, view type and mode into static fields, works out line thicknesses and
 * load size, and draws the axis, cursor and pick markers. It then draws either the geometric model
 * or the computational model (deformed when a response is selected), followed by loads, osnap,
 * stretching and the selection rectangle. The ResponseType, Schema, PositionVehicle,
 * IdLoadConditionView and ScaleFactorResponse setters call SetBridgeLoadsPreview, so changing any
 * of them refreshes the load preview. SetViewColor and SetViewExtruded push one value across many
 * ElementViewSettings at once.
 */
using System;
using System.Linq;
using ModelLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;

namespace ModelManagement
{
    public static partial class ModelDrawer
    {
        /// <summary>
        /// Device, camera, view type, texture flag and mode of use are overwritten at the start of
        /// every Draw call that gets past the DrawActive and mesher checks. A value set through the
        /// matching property therefore lasts only until the next frame that is actually drawn.
        /// </summary>
        private static Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev;
        private static XNALibrary.UIDeviceControl.Camera _camera;
        private static UtilityLibrary.Tipi.ViewTypeEnum _viewType;
        private static bool _drawTexture;
        private static UtilityLibrary.Tipi.ModeOfUseEnum _ModeOfUse;

        /// <summary>
        /// Subscribers receive the two flags unchanged. The ResponseType setter raises this with
        /// both flags true whenever the response type actually changes.
        /// </summary>
        public static event UpdateColorMapEventHandler UpdateColorMapEvent;
        /// <summary>
        /// With no subscribers the null-conditional invoke does nothing, so calling this is always
        /// harmless.
        /// </summary>
        public static void UpdateColorMap_RaiseEvent(bool updColorMap, bool updLimits)
        {
            UpdateColorMapEvent?.Invoke(updColorMap, updLimits);
        }

        public static event UpdateLoadControlEventHandler UpdateLoadControlEvent;
        /// <summary>
        /// Requires a model instance, because _collections is null when Model.GetIstance() returns
        /// null and the ContainsKey call would then fail.
        /// </summary>
        public static void UpdateLoadControl_RaiseEvent(int schema, int position)
        {
            // An id missing from the model's load conditions falls back to id 6. The fallback goes
            // through the IdLoadConditionView setter, so it also triggers SetBridgeLoadsPreview.
            if (!_collections.LoadConditions.ContainsKey(IdLoadConditionView))
                IdLoadConditionView = 6;

            // Schema and position are written to the fields directly rather than through the
            // Schema and PositionVehicle setters, so these two writes add no extra preview
            // refreshes.
            _schema = schema;
            _positionVehicle = position;
            UpdateLoadControlEvent?.Invoke(IdLoadConditionView, schema, position);
        }

        /// <summary>
        /// Showing the curves sets alpha 0 on the quad and vertex settings, and hiding them sets
        /// alpha 1.
        /// </summary>
        public static void ShowThrustCurves(bool show)
        {
            int alpha = show ? 0 : 1;

            QuadSettings.Alpha = alpha;
            VertexSettings.Alpha = alpha;

            // Hiding also empties the groups queued for pressure-curve drawing, so showing the
            // curves again starts from an empty list.
            if (!show) groupsForDrawingPressureCurves.Clear();
        }

        /// <summary>
        /// Reads and writes _geometryLineRestraintSettings, so point and line restraints share one
        /// settings field. Changing the visibility, color or extrusion of one changes the other,
        /// and the point-restraint visibility test in DrawGeometricModel really checks the
        /// line-restraint settings.
        /// </summary>
        static UtilityLibrary.Tipi.ElementViewSettings _geometryPointRestraintSettings
        {
            set { _geometryLineRestraintSettings = value; }
            get { return _geometryLineRestraintSettings; }
        }

        /// <summary>
        /// Looks up the model singleton on every access and yields null when there is no instance,
        /// so callers must allow for a null collection set.
        /// </summary>
        static ModelLibrary.Collections _collections { get { return Model.GetIstance() != null ? Model.GetIstance().Collections : null; } }
        /// <summary>
        /// The settings properties from here on are plain pass-throughs to static fields. The
        /// drawing methods read the fields directly, so a settings instance replaced through a
        /// property is used from the next Draw onward.
        /// </summary>
        public static UtilityLibrary.Tipi.ElementViewSettings JointSettings
        {
            set { _jointSettings = value; }
            get { return _jointSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings NodeBCsettings
        {
            set { _nodeBCSettings = value; }
            get { return _nodeBCSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings GeometrySlabSettings
        {
            set { _geometrySlabSettings = value; }
            get { return _geometrySlabSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings SlabSettings
        {
            set { _slabSettings = value; }
            get { return _slabSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings PlateSettings
        {
            set { _plateSettings = value; }
            get { return _plateSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings BridgeSettings
        {
            set { _bridgeSettings = value; }
            get { return _bridgeSettings; }
        }
        /// <summary>
        /// Stores only the flag. SetViewExtruded is what also copies the value into the individual
        /// element settings.
        /// </summary>
        public static bool IsExtruded
        {
            set { _isExtruded = value; }
            get { return _isExtruded; }
        }
        public static bool UpdateColorMap
        {
            set { _updateColorMap = value; }
            get { return _updateColorMap; }
        }
        public static bool UpdateLimits { get; set; }
        public static bool BuildTextureColorMap
        {
            set { _buildTextureColorMap = value; }
            get { return _buildTextureColorMap; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings LinkSettings
        {
            set { _linkSettings = value; }
            get { return _linkSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings VehicleSettings
        {
            set { _VehicleSettings = value; }
            get { return _VehicleSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings VaultLoadSettings
        {
            set { _VaultLoadSettings = value; }
            get { return _VaultLoadSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings PointLoadSettings
        {
            set { _PointLoadSettings = value; }
            get { return _PointLoadSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings LineLoadSettings
        {
            set { _LineLoadSettings = value; }
            get { return _LineLoadSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings AreaLoadSettings
        {
            set { _AreaLoadSettings = value; }
            get { return _AreaLoadSettings; }
        }
        public static UtilityLibrary.Tipi.ViewTypeEnum ViewType
        {
            set { _viewType = value; }
            get { return _viewType; }
        }
        public static XNALibrary.UIDeviceControl.Camera Camera
        {
            set { _camera = value; }
            get { return _camera; }
        }
        public static Microsoft.Xna.Framework.Graphics.GraphicsDevice Dev
        {
            set { _dev = value; }
            get { return _dev; }
        }
        /// <summary>
        /// Every assignment refreshes the bridge load preview, even when the id does not change.
        /// </summary>
        public static int IdLoadConditionView
        {
            set
            {
                _idLoadConditionView = value;
                SetBridgeLoadsPreview();
            }
            get { return _idLoadConditionView; }
        }
        public static float ScaleFactorLoad
        {
            set { _scaleFactorLoad = value; }
            get { return _scaleFactorLoad; }
        }
        /// <summary>
        /// Infinite values are silently dropped: neither the store nor the preview refresh happens.
        /// For example, a scale computed as 1f/0f = +∞ leaves the previous factor in place. NaN is
        /// not infinite, so it is stored.
        /// </summary>
        public static float ScaleFactorResponse
        {
            set
            {
                if (!Single.IsInfinity(value))
                {
                    _scaleFactorResponse = value;
                    SetBridgeLoadsPreview();
                }
            }
            get { return _scaleFactorResponse; }
        }
        public static bool DrawTexture
        {
            set { _drawTexture = value; }
            get { return _drawTexture; }
        }
        public static bool OrigineGlobalAxisInZeroPosition
        {
            set { _origineGlobalAxisInZeroPosition = value; }
            get { return _origineGlobalAxisInZeroPosition; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings SolidSettings
        {
            set { _solidSettings = value; }
            get { return _solidSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings LineReferenceSettings
        {
            set { _lineReferenceSettings = value; }
            get { return _lineReferenceSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings DomicalVaultSettings
        {
            set { _domicalVaultSettings = value; }
            get { return _domicalVaultSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings CloisterVaultSettings
        {
            set { _cloisterVaultSettings = value; }
            get { return _cloisterVaultSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings SpecchioVaultSettings
        {
            set { _specchioVaultSettings = value; }
            get { return _specchioVaultSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings ArchiSettings
        {
            set { _archiSettings = value; }
            get { return _archiSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings VertexSettings
        {
            set { _vertexSettings = value; }
            get { return _vertexSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings DomeSettings
        {
            set { _domeSettings = value; }
            get { return _domeSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings CrossVaultSettings
        {
            set { _crossVaultSettings = value; }
            get { return _crossVaultSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings OpeningSettings
        {
            set { _openingSettings = value; }
            get { return _openingSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings DrumSettings
        {
            set { _drumSettings = value; }
            get { return _drumSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings TrussSettings
        {
            set { _trussSettings = value; }
            get { return _trussSettings; }
        }
        public static UtilityLibrary.Tipi.ElementViewSettings SurfaceRestraintSettings
        {
            set { _surfaceRestraintSettings = value; }
            get { return _surfaceRestraintSettings; }
        }
        public static Microsoft.Xna.Framework.Color ColorSelected
        {
            set { _colorSelected = value; }
            get { return _colorSelected; }
        }
        public static Microsoft.Xna.Framework.Color ColorNotSelected
        {
            set { _colorNotSelected = value; }
            get { return _colorNotSelected; }
        }
        public static Microsoft.Xna.Framework.Color ColorNodeSelected
        {
            set { _colorNodeSelected = value; }
            get { return _colorNodeSelected; }
        }
        public static Microsoft.Xna.Framework.Color ColorNodeNotSelected
        {
            set { _colorNodeNotSelected = value; }
            get { return _colorNodeNotSelected; }
        }
        public static Microsoft.Xna.Framework.Color ColorUnloadedElement
        {
            set { _colorUnloadedElement = value; }
            get { return _colorUnloadedElement; }
        }
        /// <summary>
        /// Unlike UpdateLoadControl_RaiseEvent, which writes the fields directly, these setters
        /// refresh the bridge load preview on each assignment.
        /// </summary>
        public static int Schema { get => _schema; set { _schema = value; SetBridgeLoadsPreview(); } }
        public static int PositionVehicle { get => _positionVehicle; set { _positionVehicle = value; SetBridgeLoadsPreview(); } }
        /// <summary>
        /// The order of steps matters. The change is detected before _responseType is overwritten,
        /// and the interface visibility and browsable attributes read the new value, so they must
        /// run after the assignment. The color-map event fires only on a real change. The
        /// maximum-reaction update and the preview refresh run on every assignment.
        /// </summary>
        public static UtilityLibrary.Tipi.ResponseTypeEnum ResponseType
        {
            set
            {
                bool updColorMap = false;
                if (_responseType != value) updColorMap = true;

                //setto il tipo di risposta
                _responseType = value;
                //setto la visibilità degli elementi
                SetResponseInterface();
                //setto la visibilità dei risultati nelle proprietà degli oggetti
                SetResponseBrowsableAttribute();
                //se ho cambiato il tipo di risposta aggiorno la color map
                if (updColorMap) UpdateColorMap_RaiseEvent(true, true);

                //aggiorno la reazione massima in funzione della risposta
                UpdateMaxPointLoadReaction();
                //aggiorno i load tracking
                SetBridgeLoadsPreview();                
            }
            get { return _responseType; }
        }

        /// <summary>
        /// A zero maximum is replaced by 1 in the field itself, which avoids dividing by zero but
        /// leaves the field at 1 afterwards. Area loads get an extra division by 10. For example,
        /// factor 1, settings scale 2, load size 5 and maximum 4 give 1·2·5/4/10 = 0.25.
        /// </summary>
        internal static float GetScaleFactorLoadArea()
        {
            if (maxAreaLoad == 0) maxAreaLoad = 1;
            return _scaleFactorLoad * _AreaLoadSettings.ScaleFactor * _loadSize / maxAreaLoad / 10f;
        }
        /// <summary>
        /// Same formula as the area version without the /10. With the same numbers (factor 1,
        /// settings scale 2, load size 5, maximum 4) this gives 2.5.
        /// </summary>
        internal static float GetScaleFactorLoadLine()
        {
            if (maxLineLoad == 0) maxLineLoad = 1;
            return _scaleFactorLoad * _LineLoadSettings.ScaleFactor * _loadSize / maxLineLoad;
        }
        /// <summary>
        /// Like the other load scales, this depends on _loadSize, which Draw recomputes each frame,
        /// so the result can change between frames even when the loads do not.
        /// </summary>
        internal static float GetScaleFactorLoadPoint()
        {
            if (maxPointLoad == 0) maxPointLoad = 1;
            return _scaleFactorLoad * _PointLoadSettings.ScaleFactor * _loadSize / maxPointLoad;
        }
        /// <summary>
        /// Reactions share the point-load settings scale but are normalised by the largest reaction
        /// rather than the largest applied point load.
        /// </summary>
        internal static float GetScaleFactorLoadPointReaction()
        {
            if (maxPointLoadReaction == 0) maxPointLoadReaction = 1;
            return _scaleFactorLoad * _PointLoadSettings.ScaleFactor * _loadSize / maxPointLoadReaction;
        }
        /// <summary>
        /// Moments use the same point-load settings scale, normalised by the largest moment
        /// reaction, again with zero replaced by 1.
        /// </summary>
        internal static float GetScaleFactorMomentPointReaction()
        {
            if (maxPointMomentReaction == 0) maxPointMomentReaction = 1;
            return _scaleFactorLoad * _PointLoadSettings.ScaleFactor * _loadSize / maxPointMomentReaction;
        }

        /// <summary>
        /// The test is on the enum member's name text, so any response type whose name contains
        /// "Interface" shows interfaces at alpha 1, and renaming a member changes the outcome.
        /// Other non-None types hide interfaces, and None shows them. SetViewExtruded also writes
        /// this visibility, so whichever of the two runs last decides it.
        /// </summary>
        static void SetResponseInterface()
        {
            if (_responseType.ToString().Contains("Interface"))
            {
                _interfaceSettings.Alpha = 1f;
                _interfaceSettings.IsVisible = true;
            }
            else if (_responseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                _interfaceSettings.IsVisible = false;
            else
                _interfaceSettings.IsVisible = true;
        }
        /// <summary>
        /// The flag is true for every response type except None, and the same value is passed to
        /// all nine object types below.
        /// </summary>
        static void SetResponseBrowsableAttribute()
        {
            bool browsable = _responseType != UtilityLibrary.Tipi.ResponseTypeEnum.None;
            Objects.Quad.SetResponseBrowsableAttribute(browsable);
            Objects.Fiber.SetResponseBrowsableAttribute(browsable);
            Objects.Vertex.SetResponseBrowsableAttribute(browsable);
            Objects.Solid.SetResponseBrowsableAttribute(browsable);
            Objects.Interface.SetResponseBrowsableAttribute(browsable);
            Objects.InterfaceMF.SetResponseBrowsableAttribute(browsable);
            Objects.Restraint.SetResponseBrowsableAttribute(browsable);
            Objects.Frame.SetResponseBrowsableAttribute(browsable);
            Objects.Truss.SetResponseBrowsableAttribute(browsable);
        }

        public static bool IsVisibleGlobalAxis { set { _isVisibleGlobalAxis = value; } get { return _isVisibleGlobalAxis; } }
        public static UtilityLibrary.Tipi.ElementViewSettings NodeSettings { set { _nodeSettings = value; } get { return _nodeSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings GeometryFrameSettings { set { _geometryFrameSettings = value; } get { return _geometryFrameSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings GeometryPanelSettings { set { _geometryPanelSettings = value; } get { return _geometryPanelSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings BarrelVaultSettings { set { _barrelVaultSettings = value; } get { return _barrelVaultSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings GeometryLineRestraintSettings { set { _geometryLineRestraintSettings = value; } get { return _geometryLineRestraintSettings; } }
        /// <summary>
        /// Goes through the aliasing property above, so this also reads and writes the
        /// line-restraint settings field.
        /// </summary>
        public static UtilityLibrary.Tipi.ElementViewSettings GeometryPointRestraintSettings { set { _geometryPointRestraintSettings = value; } get { return _geometryPointRestraintSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings FrameSettings { set { _frameSettings = value; } get { return _frameSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings PanelSettings { set { _panelSettings = value; } get { return _panelSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings InterfaceSettings { set { _interfaceSettings = value; } get { return _interfaceSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings QuadSettings { set { _quadSettings = value; } get { return _quadSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings FiberSettings { set { _fiberSettings = value; } get { return _fiberSettings; } }
        public static UtilityLibrary.Tipi.ElementViewSettings RestraintSettings { set { _restraintSettings = value; } get { return _restraintSettings; } }

        /// <summary>
        /// The settings can only be updated through property getters because ElementViewSettings is
        /// a reference type, as setting members through a property getter would not compile for a
        /// struct. Settings not listed here, such as solids, links, cross vaults and openings, keep
        /// their own color mode.
        /// </summary>
        public static void SetViewColor(UtilityLibrary.Tipi.ViewColorElementEnum ViewColor)
        {
            _geometryPanelSettings.ViewColorElement = ViewColor;
            _geometryFrameSettings.ViewColorElement = ViewColor;
            _barrelVaultSettings.ViewColorElement = ViewColor;
            // This line and the next assign the same field, because the point-restraint property
            // aliases the line-restraint field.
            _geometryLineRestraintSettings.ViewColorElement = ViewColor;
            _geometryPointRestraintSettings.ViewColorElement = ViewColor;

            _interfaceSettings.ViewColorElement = ViewColor;
            _restraintSettings.ViewColorElement = ViewColor;
            _domeSettings.ViewColorElement = ViewColor;
            _drumSettings.ViewColorElement = ViewColor;

            _frameSettings.ViewColorElement = ViewColor;
            _panelSettings.ViewColorElement = ViewColor;
            _quadSettings.ViewColorElement = ViewColor;
            _fiberSettings.ViewColorElement = ViewColor;
            _vertexSettings.ViewColorElement = ViewColor;
            _archiSettings.ViewColorElement = ViewColor;
            _trussSettings.ViewColorElement = ViewColor;

            _bridgeSettings.ViewColorElement = ViewColor;

            _geometrySlabSettings.ViewColorElement = ViewColor;
            _slabSettings.ViewColorElement = ViewColor;

            _PointLoadSettings.ViewColorElement = ViewColor;
            _LineLoadSettings.ViewColorElement = ViewColor;
            _AreaLoadSettings.ViewColorElement = ViewColor;
            _VehicleSettings.ViewColorElement = ViewColor;
        }
        /// <summary>
        /// Besides extrusion, this ties fiber visibility to the extruded state and makes interfaces
        /// visible only when not extruded. Panel, truss and bridge settings are not touched.
        /// </summary>
        public static void SetViewExtruded(bool isExtruded)
        {
            IsExtruded = isExtruded;

            _geometryPanelSettings.IsExtruded = isExtruded;
            _barrelVaultSettings.IsExtruded = isExtruded;
            _crossVaultSettings.IsExtruded = isExtruded;
            _cloisterVaultSettings.IsExtruded = isExtruded;
            _specchioVaultSettings.IsExtruded = isExtruded;
            _domicalVaultSettings.IsExtruded = isExtruded;
            _domeSettings.IsExtruded = isExtruded;
            _drumSettings.IsExtruded = isExtruded;
            _geometryLineRestraintSettings.IsExtruded = isExtruded;
            _geometrySlabSettings.IsExtruded = isExtruded;
            _geometryFrameSettings.IsExtruded = isExtruded;
            _archiSettings.IsExtruded = isExtruded;

            _quadSettings.IsExtruded = isExtruded;
            _fiberSettings.IsExtruded = isExtruded;
            _fiberSettings.IsVisible = isExtruded;


            _vertexSettings.IsExtruded = isExtruded;


            _restraintSettings.IsExtruded = isExtruded;
            _solidSettings.IsExtruded = isExtruded;
            _frameSettings.IsExtruded = isExtruded;
            _slabSettings.IsExtruded = isExtruded;
            _linkSettings.IsExtruded = isExtruded;
            _interfaceSettings.IsVisible = !isExtruded;
        }
        /// <summary>
        /// When false, Draw returns immediately, without drawing and without updating its static
        /// fields.
        /// </summary>
        public static bool DrawActive
        {
            set { _DrawActive = value; }
            get { return _DrawActive; }
        }

        /// <summary>
        /// Both this property and SteelBarMeshLineSettings1 end at _steelBarMeshLineSettings, which
        /// is the field the drawing methods check for visibility.
        /// </summary>
        public static UtilityLibrary.Tipi.ElementViewSettings SteelBarMeshLineSettings
        {
            set { SteelBarMeshLineSettings1 = value; }
            get { return SteelBarMeshLineSettings1; }
        }

        public static UtilityLibrary.Tipi.ElementViewSettings SteelBarMeshLineSettings1
        {
            set { _steelBarMeshLineSettings = value; }
            get { return _steelBarMeshLineSettings; }
        }

        /// <summary>
        /// Nothing is drawn while drawing is inactive or mesher tasks are running. Any exception
        /// thrown during the frame is swallowed by the empty catch, so the frame can end half drawn
        /// with no error reported.
        /// </summary>
        public static void Draw(Microsoft.Xna.Framework.Graphics.GraphicsDevice Dev, XNALibrary.UIDeviceControl.Camera Camera, ref ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ViewTypeEnum ViewType, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse, bool drawOsnap, bool drawTexture)
        {
            if (!_DrawActive)
                return;

            if (ModelMesher.AreTasksEnabled()) return;

            try
            {
                _viewType = ViewType;
                _dev = Dev;
                _camera = Camera;
                _drawTexture = drawTexture;
                _ModeOfUse = ModeOfUse;
                // A device not in Normal status is reset before drawing. If the reset throws, the
                // empty catch ends the frame.
                if (_dev.GraphicsDeviceStatus != Microsoft.Xna.Framework.Graphics.GraphicsDeviceStatus.Normal) _dev.Reset();

                //calcolo i parametri addizionali di disegno
                _ThicknessFine = ThicknessFineFunction();
                // Thicknesses are computed before anything is drawn because the cursor and marker
                // sphere sizes and the arrow length below are derived from _ThicknessBold.
                _ThicknessBold = ThicknessBoldFunction();
                // The GetScaleFactorLoad* methods read _loadSize, so loads drawn later in this
                // frame use the value computed here.
                _loadSize = LoadSizeFunction();

                //disegno l'asse globale
                if (_isVisibleGlobalAxis)
                    DrawAxis();

                //disegno i cursori di puntamento
                if (CursorPointer != null)
                    Sphere.Draw(_ThicknessBold * 4, 4, 4, CursorPointer.Point, Microsoft.Xna.Framework.Color.Black);


                // The camera target is projected, its depth replaced by 0.5 and then unprojected.
                // The marker therefore keeps the target's screen position but sits at a fixed
                // projected depth instead of at the target itself.
                if (ModeOfUse == UtilityLibrary.Tipi.ModeOfUseEnum.MCSelectWorkPlane)
                {
                    //piano di lavoro
                    var marker = _camera.CameraTarget;
                    marker = _camera.Project(marker);
                    marker.Z = 0.5f;
                    marker = _camera.Unproject(marker);
                    // Two concentric spheres are drawn, with radii of 4 and 8 times the bold
                    // thickness. The outer one uses the color scaled by 0.3.
                    XNALibrary.Geometry.Sphere.Draw(_ThicknessBold * 4, 20, 20, marker, Microsoft.Xna.Framework.Color.SteelBlue);
                    XNALibrary.Geometry.Sphere.Draw(_ThicknessBold * 8, 20, 20, marker, Microsoft.Xna.Framework.Color.SteelBlue * 0.3f);
                    // Osnap is turned off for this frame only, because the flag is a by-value
                    // parameter.
                    drawOsnap = false;
                }
                else if (ModeOfUse == UtilityLibrary.Tipi.ModeOfUseEnum.MCSelectLocalAxisOrig)
                {
                    //assi locali
                    var marker = _camera.CameraTarget;
                    marker = _camera.Project(marker);
                    marker.Z = 0.5f;
                    marker = _camera.Unproject(marker);
                    // Arrow length scales with the bold thickness. For example, a bold thickness
                    // of 0.5 gives 20·0.5 = 10, and six arrows point along ±X, ±Y and ±Z.
                    var len = 20 * _ThicknessBold;
                    DrawArrow(marker, marker + Microsoft.Xna.Framework.Vector3.UnitX * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    DrawArrow(marker, marker - Microsoft.Xna.Framework.Vector3.UnitX * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    DrawArrow(marker, marker + Microsoft.Xna.Framework.Vector3.UnitY * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    DrawArrow(marker, marker - Microsoft.Xna.Framework.Vector3.UnitY * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    DrawArrow(marker, marker + Microsoft.Xna.Framework.Vector3.UnitZ * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    DrawArrow(marker, marker - Microsoft.Xna.Framework.Vector3.UnitZ * len, Microsoft.Xna.Framework.Color.SteelBlue, 1);
                    XNALibrary.Geometry.Sphere.Draw(_ThicknessBold * 8, 20, 20, marker, Microsoft.Xna.Framework.Color.SteelBlue * 0.3f);
                    drawOsnap = false;
                }

                // The geometric view ignores the response type. In any other view, a selected
                // response draws the deformed shape, plus the undeformed model only when
                // DrawUndeformed is set.
                if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Geometric)
                {
                    //disegno il modello geometrico
                    DrawGeometricModel(ref Collections, ModeOfUse);
                }
                else
                {
                    //disegno modello computazionale deformato
                    if (_responseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                    {
                        //disegno le deformate
                        DrawResponseDisplacements(ref Collections);

                        //disegno l'indeformato
                        if (DrawUndeformed)
                            DrawComputationalModel(ref Collections, ModeOfUse);
                    }
                    else
                    {
                        //disegno modello computazionale
                        DrawComputationalModel(ref Collections, ModeOfUse);
                    }
                }

                // In-drawing elements and loads are drawn for every view type, after the model.
                DrawElementInDrawing(ModeOfUse, ref Collections);
                // In the geometric view, DrawGeometricModel has already called DrawLoadElements
                // once during this frame.
                DrawLoadElements(Collections);

                //disegno l'indicatore di distanza
                if (drawOsnap) DrawOsnap(ref Collections, ModeOfUse); 

                // Stretching feedback is drawn only when no response is displayed.
                if (_responseType == UtilityLibrary.Tipi.ResponseTypeEnum.None)
                {
                    //disegno gli elementi in fase di allungamento
                    DrawElementSelectedInStretching(Collections, ModeOfUse);
                }

                // Drawn last of all the steps in the frame.
                DrawRectangleSelector(ModeOfUse);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Which element drawers run depends on each settings' visibility and on the camera view
        /// direction. Elements drawn after the switch appear whatever the direction.
        /// </summary>
        static void DrawGeometricModel(ref ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            if (LineReferenceSettings.IsVisible)
                DrawLineReference(ref Collections);
            
            DrawNodes(ref Collections);

            // The branches differ only for panels, barrel vaults and openings. XY uses their
            // ViewXY drawers, and every other listed direction uses View3D. A direction not listed
            // here skips every element in the switch.
            switch (_camera.ViewDirection)
            {
                case UtilityLibrary.Tipi.ViewDirectionEnum.MouseMotion:
                case UtilityLibrary.Tipi.ViewDirectionEnum.DirectView:
                case UtilityLibrary.Tipi.ViewDirectionEnum.PlaceView:
                case UtilityLibrary.Tipi.ViewDirectionEnum.RotateView:
                case UtilityLibrary.Tipi.ViewDirectionEnum.OrbitView:
                    if (_quadSettings.IsVisible)
                        DrawQuads(Collections);

                    if (_fiberSettings.IsVisible)
                    {
                        DrawFibers(Collections);
                        DrawGeometryFibers(Collections);
                    }

                    if (_vertexSettings.IsVisible)
                        DrawVertexes(Collections);

                    if (_geometryPointRestraintSettings.IsVisible)
                        DrawGeometryPointRestraint(Collections);

                    if (_geometryLineRestraintSettings.IsVisible)
                        DrawGeometryLineRestraint(Collections);

                    if (_surfaceRestraintSettings.IsVisible)
                        DrawSurfaceRestraint(Collections);

                    if (_geometryPanelSettings.IsVisible)
                        DrawGeometryPanelsView3D(Collections,ModeOfUse);

                    if (_archiSettings.IsVisible)
                        DrawArchs(Collections);

                    if (_geometryFrameSettings.IsVisible)
                        DrawGeometryFrames(Collections);

                    if (_geometrySlabSettings.IsVisible)
                        DrawGeometrySlabs(Collections);

                    if (_barrelVaultSettings.IsVisible)
                        DrawBarrelVaultsView3D(Collections);

                    if (_crossVaultSettings.IsVisible)
                        DrawCrossVaultsView3D(Collections);

                    if (_domicalVaultSettings.IsVisible)
                        DrawDomicalVaultsView3D(Collections);

                    if (_cloisterVaultSettings.IsVisible)
                        DrawCloisterVaultsView3D(Collections);

                    if (_specchioVaultSettings.IsVisible)
                        DrawSpecchioVaultsView3D(Collections);

                    if (_drumSettings.IsVisible)
                        DrawDrum(Collections);

                    if (_domeSettings.IsVisible)
                        DrawDome(Collections);

                    if (_openingSettings.IsVisible)
                        DrawOpeningView3D(Collections);

                    break;
                // The XY panel drawer is called without ModeOfUse, unlike the 3D one. Cross,
                // domical, cloister and specchio vaults use their View3D drawers even here.
                case UtilityLibrary.Tipi.ViewDirectionEnum.XY:
                    if (_quadSettings.IsVisible)
                        DrawQuads(Collections);
                    
                    if (_fiberSettings.IsVisible)
                    {
                        DrawFibers(Collections);
                        DrawGeometryFibers(Collections);
                    }
                    
                    if (_vertexSettings.IsVisible)
                        DrawVertexes(Collections);
                                        
                    if (_geometryPointRestraintSettings.IsVisible)
                        DrawGeometryPointRestraint(Collections);

                    if (_geometryLineRestraintSettings.IsVisible)
                        DrawGeometryLineRestraint(Collections);

                    if (_surfaceRestraintSettings.IsVisible)
                        DrawSurfaceRestraint(Collections);

                    if (_geometryPanelSettings.IsVisible)
                        DrawGeometryPanelsViewXY(Collections);

                    if (_archiSettings.IsVisible)
                        DrawArchs(Collections);

                    if (_geometryFrameSettings.IsVisible)
                        DrawGeometryFrames(Collections);

                    if (_geometrySlabSettings.IsVisible)
                        DrawGeometrySlabs(Collections);

                    if (_barrelVaultSettings.IsVisible)
                        DrawBarrelVaultsViewXY(Collections);
                    
                    if (_crossVaultSettings.IsVisible)
                        DrawCrossVaultsView3D(Collections);

                    if (_domicalVaultSettings.IsVisible)
                        DrawDomicalVaultsView3D(Collections);

                    if (_cloisterVaultSettings.IsVisible)
                        DrawCloisterVaultsView3D(Collections);

                    if (_specchioVaultSettings.IsVisible)
                        DrawSpecchioVaultsView3D(Collections);

                    if (_drumSettings.IsVisible)
                        DrawDrum(Collections);

                    if (_domeSettings.IsVisible)
                        DrawDome(Collections);

                    if (_openingSettings.IsVisible)
                        DrawOpeningViewXY(Collections);

                    break;
                // Same calls as the 3D group of view directions.
                case UtilityLibrary.Tipi.ViewDirectionEnum.YZ:
                case UtilityLibrary.Tipi.ViewDirectionEnum.XZ:
                    if (_quadSettings.IsVisible)
                        DrawQuads(Collections);

                    if (_fiberSettings.IsVisible)
                    {
                        DrawFibers(Collections);
                        DrawGeometryFibers(Collections);
                    }

                    if (_vertexSettings.IsVisible)
                        DrawVertexes(Collections);

                    if (_geometryPointRestraintSettings.IsVisible)
                        DrawGeometryPointRestraint(Collections);
                    
                    if (_geometryLineRestraintSettings.IsVisible)
                        DrawGeometryLineRestraint(Collections);

                    if (_surfaceRestraintSettings.IsVisible)
                        DrawSurfaceRestraint(Collections);

                    if (_geometryPanelSettings.IsVisible)
                        DrawGeometryPanelsView3D(Collections, ModeOfUse);

                    if (_archiSettings.IsVisible)
                        DrawArchs(Collections);

                    if (_geometryFrameSettings.IsVisible)
                        DrawGeometryFrames(Collections);

                    if (_geometrySlabSettings.IsVisible)
                        DrawGeometrySlabs(Collections);

                    if (_barrelVaultSettings.IsVisible)
                        DrawBarrelVaultsView3D(Collections);
                    
                    if (_crossVaultSettings.IsVisible)
                        DrawCrossVaultsView3D(Collections);

                    if (_domicalVaultSettings.IsVisible)
                        DrawDomicalVaultsView3D(Collections);

                    if (_cloisterVaultSettings.IsVisible)
                        DrawCloisterVaultsView3D(Collections);

                    if (_specchioVaultSettings.IsVisible)
                        DrawSpecchioVaultsView3D(Collections);

                    if (_drumSettings.IsVisible)
                        DrawDrum(Collections);

                    if (_domeSettings.IsVisible)
                        DrawDome(Collections);

                    if (_openingSettings.IsVisible)
                        DrawOpeningView3D(Collections);

                    break;
            }

            // These element types are drawn in the geometric view too, whenever their settings are
            // visible.
            if (_trussSettings.IsVisible)
                DrawTruss(Collections);

            if (_frameSettings.IsVisible)
                DrawFrames(Collections);

            if (_solidSettings.IsVisible)
                DrawSolids(Collections);

            if (_linkSettings.IsVisible)
                DrawLink(Collections);

            if (_slabSettings.IsVisible)
                DrawSlabs(Collections);

            if (_bridgeSettings.IsVisible)
                DrawBridge(Collections);

            if (_steelBarMeshLineSettings.IsVisible)
                DrawSteelBar(Collections);

            // Loads are drawn here and drawn again by Draw after this method returns.
            DrawLoadElements(Collections);
        }
        /// <summary>
        /// Nodes are drawn first unconditionally and again at the end when node settings are
        /// visible, so visible nodes are drawn twice. Restraints are drawn here but not in the
        /// geometric view.
        /// </summary>
        static void DrawComputationalModel(ref ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            //disegno i nodi
            DrawNodes(ref Collections);

            if (LineReferenceSettings.IsVisible)
                DrawLineReference(ref Collections);

            if (_restraintSettings.IsVisible)
                //disegno gli appoggi
                DrawRestraints(Collections);

            if (_quadSettings.IsVisible)
                //disegno le quote
                DrawQuads(Collections);

            if (_fiberSettings.IsVisible)
                //disegno le fibre
                DrawFibers(Collections);

            // While a response is active, interfaces are skipped here whatever _interfaceSettings
            // says, even though SetResponseInterface may have made them visible.
            if (_responseType == UtilityLibrary.Tipi.ResponseTypeEnum.None && _interfaceSettings.IsVisible)
            {
                //disegno le interfacce
                DrawInterfaces(Collections);

                //disegno le interfacce di suolo
                DrawInterfacesMF(Collections);
            }

            if (_vertexSettings.IsVisible)
                //disegno i vertici delle quote
                DrawVertexes(Collections);

            if (_solidSettings.IsVisible)
                //disegno i solidi
                DrawSolids(Collections);

            if (_slabSettings.IsVisible)
                //disegno le piastre
                DrawSlabs(Collections);

            if (_linkSettings.IsVisible)
                //disegno i link
                DrawLink(Collections);

            if (_frameSettings.IsVisible)
                //disegno i frames
                DrawFrames(Collections);

            if (_trussSettings.IsVisible)
                //disegno i trusses
                DrawTruss(Collections);

            if (_steelBarMeshLineSettings.IsVisible)
                //disegno i ferri
                DrawSteelBar(Collections);

            // This second node pass runs only when node settings are visible, and it is drawn
            // after every other element.
            if (_nodeSettings.IsVisible)
                //disegno i nodi
                DrawNodes(ref Collections);
        }
    }
}
