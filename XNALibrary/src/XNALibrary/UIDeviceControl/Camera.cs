/*
 * Keeps an orthographic camera and mouse picking for an XNA scene: the position, target and up
 * vector are written into a BasicEffect, whose View and Projection matrices drive every Unproject
 * and Project call. Mouse pixels set through SetMousePositionCurrent are unprojected at depths 0
 * and 1 into CameraRay, which the plane and sphere picking methods use. Zoom, ZoomAuto, Pan and
 * the two orbit methods change the camera state, rebuild the matrices and the ray, then raise the
 * global UpdateCamera flag through SetCameraRay. Drag operations read the anchor in
 * MousePositionInitial and reset it to the current pixel after each step, so repeated calls apply
 * only the newest mouse delta.
 */
using System;
using UtilityLibrary.Matematics;
using XNALibrary.UIDeviceControl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNALibrary.UIDeviceControl {
    public class Camera {
        GraphicsDevice _dev;
        Viewport _viewport; //Viewport da non confondere con viewPort che idenfica la superfucie da disegnare
        /// <summary>
        /// Orthographic matrix, built from the viewport size in the constructor and from _width in
        /// ZoomOrtho; SetCamera and ZoomOrtho copy it into the effect's Projection.
        /// </summary>
        Matrix _projectionMatrix;
        /// <summary>
        /// Unproject and Project read View and Projection from this effect, not from the position
        /// fields, so the effect must be updated before a ray is rebuilt.
        /// </summary>
        BasicEffect _basicEffect;

        Vector3 _cameraPosition;
        Vector3 _cameraTarget;
        Vector3 _cameraUPvector;

        /// <summary>
        /// Anchor of a drag; Pan, Orbita, OrbitaNonVincolata and Zoom set it to the current pixel
        /// after each step, so deltas never accumulate.
        /// </summary>
        Vector2 _mousePositionInitial;
        Vector2 _mousePositionCurrent;

        public static Camera current;

        /// <summary>
        /// World points under the current mouse pixel on the near plane (depth 0) and the far plane
        /// (depth 1); SetCameraRay joins them into CameraRay.
        /// </summary>
        public Vector3 MousePositionCurrentNear;
        public Vector3 MousePositionCurrentFar;
        public Ray CameraRay;
        /// <summary>
        /// CameraRayOrtho1 is the cross product of the ray direction with world Z, so it is
        /// horizontal; when the ray looks straight down Z, as in the XZ preset, both vectors are
        /// zero.
        /// </summary>
        public Vector3 CameraRayOrtho1, CameraRayOrtho2;

        /// <summary>
        /// Visible width in world units for the orthographic projection; it starts equal to the
        /// viewport width in pixels, so one world unit per pixel until the first zoom.
        /// </summary>
        float _width;

        UtilityLibrary.Tipi.ProjectionTypeEnum _projectionType;
        UtilityLibrary.Tipi.ViewDirectionEnum _viewDirection;
        UtilityLibrary.Tipi.ViewDirectionEnum _viewDirectionPrevious;

        public UtilityLibrary.Tipi.ViewDirectionEnum ViewDirectionPrevious {
            get => _viewDirectionPrevious;
            set => _viewDirectionPrevious = value;
        }

        public GraphicsDevice dev => _dev;

        public Viewport Viewport {
            get { return _viewport; }
            set { _viewport = value; }
        }

        public Vector3 CameraPosition {
            get => _cameraPosition;
            set => _cameraPosition = value;
        }

        public Vector3 CameraTarget {
            get => _cameraTarget;
            set => _cameraTarget = value;
        }

        public Vector3 CameraUPvector {
            get => _cameraUPvector;
            set => _cameraUPvector = value;
        }

        public UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection {
            get { return _viewDirection; }
            // Only this setter records the previous direction; SetView writes the field directly
            // and leaves the previous value unchanged.
            set {
                _viewDirectionPrevious = _viewDirection;
                _viewDirection = value;
            }
        }
        public Matrix ProjectionMatrix {
            get => _projectionMatrix;
            set => _projectionMatrix = value;
        }
        public BasicEffect BasicEffect {
            get => _basicEffect;
            set => _basicEffect = value;
        }
        public Vector2 MousePositionInitial {
            get => _mousePositionInitial;
            set => _mousePositionInitial = value;
        }

        public Vector2 MousePositionCurrent {
            get => _mousePositionCurrent;
            set => _mousePositionCurrent = value;
        }

        public void SetMousePositionCurrentNear() {
            MousePositionCurrentNear = Unproject(new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 0));
        }

        public void SetMousePositionCurrentFar() {
            MousePositionCurrentFar = Unproject(new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 1));
        }

        public float Width {
            get => _width;
            set => _width = value;
        }

        private UtilityLibrary.Tipi.ProjectionTypeEnum ProjectionType {
            get => _projectionType;
            set => _projectionType = value;
        }


        /// <summary>
        /// The projection spans the viewport in world units with depth -20000 to 20000, which
        /// covers the presets placing the camera 10000 units from its target.
        /// </summary>
        public Camera(GraphicsDevice dev, Viewport viewport, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection = UtilityLibrary.Tipi.ViewDirectionEnum.View3D) {
            _dev = dev;
            _viewport = viewport;

            _projectionMatrix = Matrix.CreateOrthographic(_viewport.Width, _viewport.Height, -20000, 20000);

            _basicEffect = new BasicEffect(dev);

            // inizializzazione della camera
            _viewDirection = ViewDirection;
            // Needs the effect created on the line above, because SetView ends in SetCamera, which
            // writes into it.
            SetView(_viewDirection, Vector3.Zero);
            _width = Viewport.Width;

            _projectionType = UtilityLibrary.Tipi.ProjectionTypeEnum.ortho;
        }

        /// <summary>
        /// Loads a preset orientation around the target point G, always at distance 10000, then
        /// pushes it to the effect through SetCamera.
        /// </summary>
        public void SetView(UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, Vector3 G) {
            // mi permette di caricare un orientamento predefinito della camera
            float distance = 10000;

            switch(ViewDirection) {
                case UtilityLibrary.Tipi.ViewDirectionEnum.View3D:
                    // Camera sits at G + (-10000, -10000, 5000), looking at G from the negative X
                    // and Y side and above, with Z up.
                    _cameraPosition = G + new Vector3(-distance, -distance, distance / 2);
                    _cameraTarget = G;
                    _cameraUPvector = Vector3.UnitZ;
                    break;

                case UtilityLibrary.Tipi.ViewDirectionEnum.XZ or UtilityLibrary.Tipi.ViewDirectionEnum.View3D_XZ:
                    // Camera on the +Z side looking down at G, with screen up along +Y.
                    _cameraPosition = G + new Vector3(0, 0, distance);
                    _cameraTarget = G;
                    _cameraUPvector = new Vector3(0, 1, 0);
                    break;

                case UtilityLibrary.Tipi.ViewDirectionEnum.XY or UtilityLibrary.Tipi.ViewDirectionEnum.View3D_XY:
                    // Camera on the -Y side looking along +Y, with Z up.
                    _cameraPosition = G + new Vector3(0, -distance, 0);
                    _cameraTarget = G;
                    _cameraUPvector = new Vector3(0, 0, 1);
                    break;

                case UtilityLibrary.Tipi.ViewDirectionEnum.YZ or UtilityLibrary.Tipi.ViewDirectionEnum.View3D_YZ:
                    // Camera on the -X side looking along +X, with Z up.
                    _cameraPosition = G + new Vector3(-distance, 0, 0);
                    _cameraTarget = G;
                    _cameraUPvector = new Vector3(0, 0, 1);
                    break;

                case UtilityLibrary.Tipi.ViewDirectionEnum.User:
                    // Keeps the current viewing direction: CameraRay.Direction is normalized, so
                    // the camera backs off exactly 10000 units from G along the existing ray.
                    _cameraPosition = G - distance * CameraRay.Direction;
                    _cameraTarget = G;
                    _cameraUPvector = Vector3.UnitZ;
                    // Changes only the parameter, so the stored direction after a User preset is
                    // View3D.
                    ViewDirection = UtilityLibrary.Tipi.ViewDirectionEnum.View3D;
                    break;
            }

            _viewDirection = ViewDirection;
            SetCamera();
        }

        /// <summary>
        /// Only the fields and the ray are refreshed here; the effect's View matrix is rebuilt on
        /// the next call to SetCamera, Zoom, ZoomOrtho, Pan or an orbit method.
        /// </summary>
        public void SetView(Vector3 CameraPosition, Vector3 CameraTarget, Vector3 CameraUpVector) {


            _viewDirection = UtilityLibrary.Tipi.ViewDirectionEnum.User;
            _cameraPosition = CameraPosition;
            _cameraTarget = CameraTarget;
            _cameraUPvector = CameraUpVector;
            SetCameraRay();
        }


        /// <summary>
        /// Copies the camera fields and projection into the effect, then rebuilds the ray; the ray
        /// must come last because Unproject reads the matrices just written.
        /// </summary>
        public void SetCamera() {
            // Set up the view transformation (the direction we're looking)

            _basicEffect.World = Matrix.Identity;
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);
            _basicEffect.Projection = _projectionMatrix;
            _basicEffect.Alpha = 1;

            SetCameraRay();
        }

        /// <summary>
        /// Builds the pick ray from the current mouse pixel; with an orthographic projection every
        /// pixel gives the same direction and only the origin moves.
        /// </summary>
        public void SetCameraRay() {
            SetMousePositionCurrentNear();
            SetMousePositionCurrentFar();
            Vector3 pn = MousePositionCurrentNear;
            Vector3 fn = MousePositionCurrentFar;

            CameraRay = new Ray(pn, Vector3.Normalize(fn - pn));
            CameraRayOrtho1 = Vector3.Cross(CameraRay.Direction, Vector3.UnitZ);
            CameraRayOrtho2 = -CameraRayOrtho1;

            // Global flag telling other code the camera changed; nothing in this class clears it.
            UtilityLibrary.DefaultValues.UpdateCamera = true;
        }


        /// <summary>
        /// Funzione che calcola il punto di intersezione tra la retta del mouse e il piano del disegno
        /// </summary>
        /// <param name="PointIsInBottomPlane">if true use the DrawingPlane.BottomPlane else the DrawingPlane.TopPlane</param>
        /// <returns></returns>
        public Vector3 MousePositionInDrawingPlane(bool PointIsInBottomPlane = true) {
            // Picks which of the two DrawingPlane planes to intersect with CameraRay.
            if(PointIsInBottomPlane) {
                return MousePositionInPlane(DrawingPlane.BottomPlane);
            } else {
                return MousePositionInPlane(DrawingPlane.TopPlane);
            }
        }

        /// <summary>
        /// Plane is given as (a, b, c, d) for ax + by + cz + d = 0, the same form Pan builds; the
        /// result is whatever FindIntersectionRayAndPlane writes to the out parameter.
        /// </summary>
        public Vector3 MousePositionInPlane(Vector4 Plane) {
            // calcolo
            //    del punto di intersezione nel piano del disegno della retta di visualizzazione
            Vector3 intersection = new Vector3();
            // trovo il punto di intersezione
            Operations.FindIntersectionRayAndPlane(Plane, CameraRay, out intersection);
            return intersection;
        }

        /// <summary>
        /// Builds its own ray from the current mouse pixel instead of reusing CameraRay, so it
        /// follows the effect's present matrices even if CameraRay was not refreshed.
        /// </summary>
        public bool FindIntersectSphere(Vector3 center, float raggio, out Nullable<float> Distance) {
            // orientamento della camera
            Vector3 v3 = new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 0);
            v3 = Unproject(v3);
            Vector3 v4 = new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 1);
            v4 = Unproject(v4);

            BoundingSphere sphere = new BoundingSphere(center, raggio);
            Ray r = new Ray(v3, Vector3.Subtract(v4, v3));

            sphere.Intersects(ref r, out Distance);

            // Returns true when the ray hits the sphere; Distance holds the hit distance only on
            // a hit.
            return Distance.HasValue;
        }

        /// <summary>
        /// Clamps to the inclusive range 0..Width and 0..Height: on an 800x600 viewport, (-5, 900)
        /// becomes (0, 600); unlike SetMousePositionCurrent it does not rebuild the ray.
        /// </summary>
        public void SetMousePositionInitial(int mouseX, int mouseY) {
            if(mouseX < 0) mouseX = 0;
            if(mouseY < 0) mouseY = 0;
            if(mouseX > Viewport.Width) mouseX = Viewport.Width;
            if(mouseY > Viewport.Height) mouseY = Viewport.Height;

            _mousePositionInitial.X = mouseX;
            _mousePositionInitial.Y = mouseY;
        }

        /// <summary>
        /// Same clamping, then rebuilds CameraRay so plane picking follows the mouse.
        /// </summary>
        public void SetMousePositionCurrent(int mouseX, int mouseY) {
            if(mouseX < 0) mouseX = 0;
            if(mouseY < 0) mouseY = 0;
            if(mouseX > Viewport.Width) mouseX = Viewport.Width;
            if(mouseY > Viewport.Height) mouseY = Viewport.Height;

            _mousePositionCurrent.X = mouseX;
            _mousePositionCurrent.Y = mouseY;

            SetCameraRay();
        }

        /// <summary>
        /// We need a method to convert 'out-there' world coordinates to a 2D screen projection.
        /// Another name used to describe this kind of operation in our particular context is
        /// Projection or translation between world space and screenspace. The XNA framework
        /// provides all the code for us to do this with the Unproject method
        /// </summary>
        public Vector3 Unproject(Vector3 input) {
            // inizializzazione movimento mouse con basci effect nel campo parallelo
            return Viewport.Unproject(input, _basicEffect.Projection, _basicEffect.View, Matrix.Identity);
        }

        /// <summary>
        /// World point to screen pixel, with Z as depth between 0 and 1.
        /// </summary>
        public Vector3 Project(Vector3 input) {
            return Viewport.Project(input, _basicEffect.Projection, _basicEffect.View, Matrix.Identity);
        }

        /// <summary>
        /// Same projection with the depth dropped.
        /// </summary>
        public Vector2 Project2(Vector3 input) {
            Vector3 v3 = new Vector3();
            v3 = Viewport.Project(input, _basicEffect.Projection, _basicEffect.View, Matrix.Identity);
            return new Vector2(v3.X, v3.Y);
        }

        /// <summary>
        /// Positive wheel input shrinks the visible width (zoom in), negative input widens it; each
        /// 120 units changes the width by 12 percent.
        /// </summary>
        public void Zoom(float _mouseWheel) {
            if(_mouseWheel > 60000) {
                // Rescales large values: 65416 becomes -120, which after the negation below widens
                // the view like a wheel step of -120.
                _mouseWheel = ((-_mouseWheel) / 65416) * 120;
            }

            _mouseWheel *= -1;

            if(_projectionType == UtilityLibrary.Tipi.ProjectionTypeEnum.ortho) {
                // Example: input 120 becomes -120, so width 1000 becomes 1000 * 0.88 = 880; Abs
                // keeps the width positive even when the factor goes negative.
                _width = Math.Abs(_width * (1 + _mouseWheel / 1000));
                ZoomOrtho(_width);
            }

            // resetto la posizione del mouse prendendo il comando dell'utilizzatore
            _mousePositionInitial = _mousePositionCurrent;
            SetCameraRay();
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);
            // Applying pass 0 sends the updated matrices to the graphics device.
            _basicEffect.CurrentTechnique.Passes[0].Apply();
        }


        /// <summary>
        /// Nel caso il punto passato sia fuori dalla visuale l'ingrandimento viene fatto in modo da averlo entro i bordi
        /// </summary>
        public void ZoomAuto(Vector2 min, Vector2 max, float k = 1.3f) {
            // Treats min and max as screen pixels: each edge's distance from the viewport centre
            // is divided by the half-viewport on that side, and the largest ratio times k scales
            // the width about the centre without moving the camera. Example on 800x600: max.X =
            // 1000 gives (1000 - 400) / 400 = 1.5, times 1.3 is 1.95, so the width nearly doubles;
            // a box well inside the screen gives a ratio below 1 and zooms in.
            Vector2 v1min = new Vector2(0, 0);
            Vector2 v1max = new Vector2(Viewport.Width, Viewport.Height);
            Vector2 pmedio = v1max / 2;

            float pmin = Math.Abs((max.X - pmedio.X) / (v1max.X - pmedio.X));
            pmin = Math.Max(Math.Abs((max.Y - pmedio.Y) / (v1max.Y - pmedio.Y)), pmin);
            pmin = Math.Max(Math.Abs((min.X - pmedio.X) / (v1min.X - pmedio.X)), pmin);
            pmin = Math.Max(Math.Abs((min.Y - pmedio.Y) / (v1min.Y - pmedio.Y)), pmin);

            pmin *= k;

            // A box collapsed onto the exact centre gives 0, and the zoom is skipped.
            if(pmin > 0) {
                // Local that hides the field; ZoomOrtho stores the new width into the field.
                float _width = this._width * pmin;
                ZoomOrtho(_width);
            }
        }

        void ZoomOrtho(float Width) {
            _width = Width;
            // Keeps the viewport aspect: width 1000 on an 800x600 viewport gives height 750; depth
            // widens to ±100000 here.
            float height = Width * Viewport.Height / Viewport.Width;
            _projectionMatrix = Matrix.CreateOrthographic(Width, height, -100000, 100000);
            _basicEffect.Projection = _projectionMatrix;
            SetCameraRay();
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);
            _basicEffect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Pan is the operation of moving the camera to aline on the same plane of view. At the moment
        /// can be efficiently used only in the two standard view directions
        /// </summary>
        public void Pan() {
            // Unprojects the anchor and current pixels into lines, intersects both with the plane
            // through the target facing the camera, and shifts position and target by the
            // difference, so the world point under the cursor follows the cursor.
            Vector3 mp1near = new Vector3(_mousePositionInitial.X, _mousePositionInitial.Y, 0);
            mp1near = Unproject(mp1near);
            Vector3 mp1far = new Vector3(_mousePositionInitial.X, _mousePositionInitial.Y, 1);
            mp1far = Unproject(mp1far);
            Vector3 mp2near = new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 0);
            mp2near = Unproject(mp2near);
            Vector3 mp2far = new Vector3(_mousePositionCurrent.X, _mousePositionCurrent.Y, 1);
            mp2far = Unproject(mp2far);

            Vector3 up = new Vector3();
            up = Vector3.Subtract(_cameraTarget, _cameraPosition);
            up.Normalize();
            // Plane through the target with the view direction as normal: n·X - n·target = 0.
            Vector4 v4 = new Vector4(up.X, up.Y, up.Z, -up.X * _cameraTarget.X - up.Y * _cameraTarget.Y - up.Z * _cameraTarget.Z);
            // cerca le intersezione con il piano per mp1near
            Vector3 pi1, pi2;
            pi1 = Operations.FindIntersectWithPlane(v4, mp1far, mp1near);
            pi2 = Operations.FindIntersectWithPlane(v4, mp2far, mp2near);

            // Anchor minus current, so the camera moves opposite to the drag and the scene appears
            // to follow it.
            Vector3 deltapm = Vector3.Subtract(pi1, pi2);
            _cameraPosition = Vector3.Add(_cameraPosition, deltapm);
            _cameraTarget = Vector3.Add(_cameraTarget, deltapm);
            _mousePositionInitial = _mousePositionCurrent;

            SetCameraRay();
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);
            _basicEffect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Rotates the offset from target to camera about the fixed target, so the distance is
        /// kept: a drag across the full width turns pi about world Z, one across the full height
        /// tilts up to pi/2.
        /// </summary>
        public void Orbita() {
            //calcolo l'angolo perché area è collegata alla massima rotazione della camera
            float k = MathHelper.Pi;
            float deltaTetaColatitudine = MathHelper.PiOver2;

            // calcolo la perperdicolare alla projezzione sul piano xz del vettore
            Vector3 v = Vector3.Subtract(_cameraPosition, _cameraTarget);
            // Axis perpendicular to the view offset and the up vector; Y is used as a fallback
            // when its length is zero.
            Vector3 p = Vector3.Cross(v, _cameraUPvector);
            // Example: a 200-pixel drag to the right on an 800-wide viewport gives -200/800 * pi =
            // -pi/4, a 45 degree turn about Z.
            float deltaTetaAzimut = -(_mousePositionCurrent.X - _mousePositionInitial.X) / Viewport.Width * k;
            p.Normalize();

            if(p.Length() == 0) {
                p.Y = 1;
            }

            Vector3 cameraDirection = Vector3.Subtract(_cameraPosition, _cameraTarget);
            cameraDirection.Normalize();
            // angolo dell'azimut
            float tetaAzimut = (float)Math.Asin(Vector3.Dot(cameraDirection, _cameraUPvector));

            float deltaTeta1 = ((_mousePositionCurrent.Y - _mousePositionInitial.Y)) / Viewport.Height * deltaTetaColatitudine;

            // Stops the tilt just at ±pi/2 using the sign of the current angle: at 1.4 rad with a
            // delta of 0.3 the sum 1.7 passes pi/2, so the delta becomes 1.571 - 1.4 = 0.171.
            if(Math.Abs(tetaAzimut + deltaTeta1) >= MathHelper.PiOver2) {
                deltaTeta1 = Math.Sign(tetaAzimut) * MathHelper.Pi / 2 - tetaAzimut;
            }

            // The tilt is split into rotations about world X and Y in proportion to the axis
            // components, applied after the Z turn.
            float deltaTetaX = deltaTeta1 * p.X;
            float deltaTetaY = deltaTeta1 * p.Y;

            Matrix m = Matrix.CreateRotationZ(deltaTetaAzimut);
            v = Operations.Vector3PerMatrix(v, m);

            m = Matrix.CreateRotationX(deltaTetaX);
            v = Operations.Vector3PerMatrix(v, m);

            m = Matrix.CreateRotationY(deltaTetaY);
            v = Operations.Vector3PerMatrix(v, m);

            _cameraPosition = Vector3.Add(_cameraTarget, v);
            _mousePositionInitial = _mousePositionCurrent;

            SetCameraRay();
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);
            _basicEffect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Per la visione assonometrica
        /// </summary>
        public void OrbitaNonVincolata() {
            // calcolo  CameraUPvector
            Vector3 vp1 = new Vector3(Viewport.Width / 2, 0, 0);
            // Top-centre pixel unprojected at both depths, so it can be placed on the plane
            // through the target facing the camera.
            vp1 = Unproject(vp1);
            Vector3 vp2 = new Vector3(Viewport.Width / 2, 0, 1);
            vp2 = Unproject(vp2);

            Vector3 vp = new Vector3();
            vp = Vector3.Subtract(_cameraTarget, _cameraPosition);
            vp.Normalize();
            // Since the target projects to the viewport centre, this vector points from the target
            // toward the top edge of the screen in world space; its length is half the visible
            // height, and it becomes the new up vector without normalization.
            Vector3 prua = Operations.FindIntersectWithPlane(new Vector4(vp.X, vp.Y, vp.Z, -vp.X * _cameraTarget.X - vp.Y * _cameraTarget.Y - vp.Z * _cameraTarget.Z)
                , vp2, vp1) - _cameraTarget;
            _cameraUPvector = prua;

            float k = MathHelper.Pi;
            float deltaTetaColatitudine = MathHelper.PiOver2;

            Vector3 v = Vector3.Subtract(_cameraPosition, _cameraTarget);
            Vector3 p = Vector3.Cross(v, prua);

            // Same horizontal mapping as Orbita: full viewport width is a turn of pi about world
            // Z.
            float deltaTetaAzimut = -(_mousePositionCurrent.X - _mousePositionInitial.X) / Viewport.Width * k;
            p.Normalize();

            if(p.Length() == 0) {
                p.Y = 1;
            }
            // Unlike Orbita, the tilt is not clamped, so the camera can pass over the pole.
            float deltaTetaK = (_mousePositionCurrent.Y - _mousePositionInitial.Y) / Viewport.Height * deltaTetaColatitudine;
            float deltaTetaX = deltaTetaK * p.X;
            float deltaTetaY = deltaTetaK * p.Y;

            Matrix m = Matrix.CreateRotationZ(deltaTetaAzimut);
            v = Operations.Vector3PerMatrix(v, m);

            m = Matrix.CreateRotationX(deltaTetaX);
            v = Operations.Vector3PerMatrix(v, m);

            m = Matrix.CreateRotationY(deltaTetaY);
            v = Operations.Vector3PerMatrix(v, m);

            _cameraPosition = Vector3.Add(_cameraTarget, v);

            // The view is rebuilt before SetCameraRay, so the ray already uses the new
            // orientation; no effect pass is applied here.
            _basicEffect.View = Matrix.CreateLookAt(_cameraPosition, _cameraTarget, _cameraUPvector);

            _mousePositionInitial = _mousePositionCurrent;
            SetCameraRay();
        }
    }
}
