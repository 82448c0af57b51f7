/*
 * Renders plot primitives into an offscreen OpenGL context through SharpGL, then copies the
 * finished image onto a GDI+ Graphics or into a new Bitmap. The constructor creates the context
 * and sets a fixed render state, plus an orthographic projection where one unit is one pixel and
 * depth spans ±max(|zMin|,|zMax|). DoLineTo and DoPolyg send coordinates to OpenGL unchanged,
 * while Transform maps points through transfWtoG. The cached inverse transfGtoW is rebuilt lazily
 * and reset to null whenever transfWtoG changes. Textures are registered by name with AddTexture
 * and kept locked until Dispose, which also blits a last frame to the constructor's Graphics
 * before destroying the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using SharpGL;
using SharpGL.Enumerations;

namespace TeltaZo
{
    /// <summary>
    /// Class PlotGL.
    /// Implements the <see cref="TeltaZo.Plot" />
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    /// <seealso cref="TeltaZo.Plot" />
    /// <seealso cref="System.IDisposable" />
    public class PlotGL : Plot, IDisposable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="zMin">ZMin.</param>
        /// <param name="zMax">ZMax.</param>
        public PlotGL(int width, int height, double zMin, double zMax) : this(null, width, height, zMin, zMax) { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="zMin">ZMin.</param>
        /// <param name="zMax">ZMax.</param>
        public PlotGL(Graphics graphics, int width, int height, double zMin, double zMax)
        {
            // The pen keeps a reference back to this plot so its thickness can be converted
            // through the plot's scale.
            penStyle = new PenStyle(this);
            gra = graphics;
            W = width;
            H = height;
            transfWtoG = new Transform3d();
            transfGtoW = new Transform3d();

            // create OpenGL object
            try
            {
                // A frame-buffer-object context is tried first; if Create throws, a DIB-section
                // context of the same size and 32-bit depth is created instead.
                bool result = openGL.Create(maximumOpenGlVersion, RenderContextType.FBO, width, height, 32, null);
            }
            catch
            {
                bool result = openGL.Create(maximumOpenGlVersion, RenderContextType.DIBSection, width, height, 32, null);
            }

            uint error = openGL.GetError();

            // Smooth shading interpolates vertex colors across each primitive.
            openGL.ShadeModel(OpenGL.GL_SMOOTH);

            // select a background color
            if (!Defs.IsNull(backColor))
                openGL.ClearColor(backColor.R / 255f, backColor.G / 255f, backColor.B / 255f, backColor.A / 255f);
            else
                openGL.ClearColor(0, 0, 0, 1.0f);

            // Clearing depth to 0 together with DepthFunc GREATER reverses the usual test. With
            // Ortho(near = h, far = -h) and the default identity modelview, z = +h maps to depth 1
            // and z = -h to depth 0, so points with larger z are drawn in front. For example, with
            // h = 10 a fragment at z = 4 hides one at z = -2.
            openGL.ClearDepth(0);

            // Filled polygons
            openGL.PolygonMode(FaceMode.FrontAndBack, PolygonMode.Filled);

            // Enables
            openGL.Enable(OpenGL.GL_NORMALIZE);
            // Line and point smoothing are on so that the round caps drawn in DoLineTo look round.
            openGL.Enable(OpenGL.GL_LINE_SMOOTH);
            openGL.Disable(OpenGL.GL_POLYGON_SMOOTH);
            openGL.Enable(OpenGL.GL_DEPTH_TEST);
            openGL.Enable(OpenGL.GL_LINE_STIPPLE);
            openGL.Enable(OpenGL.GL_POINT_SMOOTH);
            openGL.Disable(OpenGL.GL_TEXTURE_2D);
            // These client states only matter for vertex-array drawing; the drawing code here
            // issues immediate-mode Begin/End calls.
            openGL.EnableClientState(OpenGL.GL_NORMAL_ARRAY);
            openGL.EnableClientState(OpenGL.GL_VERTEX_ARRAY);
            openGL.DepthFunc(OpenGL.GL_GREATER);

            // Quality hints
            openGL.Hint(OpenGL.GL_PERSPECTIVE_CORRECTION_HINT, OpenGL.GL_NICEST);
            openGL.Hint(OpenGL.GL_POINT_SMOOTH_HINT, OpenGL.GL_NICEST);
            openGL.Hint(OpenGL.GL_LINE_SMOOTH_HINT, OpenGL.GL_NICEST);
            openGL.Hint(OpenGL.GL_POLYGON_SMOOTH_HINT, OpenGL.GL_NICEST);

            // Enable Color Material
            openGL.Enable(OpenGL.GL_COLOR_MATERIAL);

            openGL.MakeCurrent();
            // Resizes the offscreen render target to the plot's pixel size before the viewport is
            // set.
            openGL.SetDimensions(width, height);

            // Set Viewport
            openGL.Viewport(0, 0, width, height);

            // Set Projection for new window
            openGL.MatrixMode(MatrixMode.Projection);
            openGL.LoadIdentity();

            // The depth range is made symmetric around zero and large enough for both limits. For
            // example, zMin = -5 and zMax = 3 give h = 5, so z from -5 to 5 survives clipping.
            double h = Math.Max(Math.Abs(zMin), Math.Abs(zMax));
            // x runs 0..width and y runs 0..height from the bottom edge, so vertex coordinates are
            // pixel coordinates.
            openGL.Ortho(0, width, 0, height, h, -h);
        }

        /// <summary>
        /// The blend
        /// </summary>
        private bool blendEnabled;

        /// <summary>
        /// Gets or sets the blend.
        /// </summary>
        /// <value>The blend.</value>
        public bool blend {
            get { return blendEnabled; }
            set {
                // Returning early when the value is unchanged avoids redundant GL state calls.
                if (value == this.blend)
                    return;
                blendEnabled = value;
                if (value == true)
                {
                    openGL.Enable(OpenGL.GL_BLEND);
                    // Standard alpha blending: the result is src·alpha + dst·(1 − alpha).
                    openGL.BlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
                }
                else
                    openGL.Disable(OpenGL.GL_BLEND);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Nulling openGL afterwards makes a second Dispose skip the context teardown.
            if (openGL != null)
            {
                openGL.Flush();
                // Pushes the final image to the Graphics given at construction; Draw returns at
                // once when that is null.
                Draw(gra);
                openGL.Finish();
                openGL.RenderContextProvider.Destroy();
                openGL = null;
            }

            // Releases the bitmap locks that AddTexture leaves in place. The map is cleared
            // afterwards, so a second Dispose unlocks nothing.
            foreach (TextureBuffer te in textureMap.Values)
                te.Dispose();

            textureMap.Clear();
        }

        /// <summary>
        /// GenTransf (if need)
        /// </summary>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        /// <param name="borders">The borders.</param>
        /// <param name="centered">The centered.</param>
        public override void GenTransf(Point3d p1, Point3d p2, double borders, bool centered)
        {
            // Both corners go through the current transform first, and only their x and y define
            // the source rectangle. That rectangle is fitted into the 0..W × 0..H pixel area with
            // the given borders and optional centering.
            Point3d first = new Point3d(p1) * transfWtoG;
            Point3d second = new Point3d(p2);
            second = second * transfWtoG;

            //scale factors calculation
            DRect source = new DRect(new Point2d(first), new Point2d(second));
            DRect target = new DRect(0, 0, W, H);
            transfWtoG = new Transform3d(Transform2d.Fit(source, target, borders, centered)) * transfWtoG;

            // The cached graphics-to-world inverse is stale now; DoPolyg rebuilds it on the next
            // textured polygon.
            transfGtoW = null;
        }

        /// <summary>
        /// Reuses the existing context for a new size and depth range. It repeats the constructor's
        /// viewport and projection setup, then clears color to the current clear color and depth to
        /// 0.
        /// </summary>
        public void Clear(int width, int height, double zMin, double zMax)
        {
            W = width;
            H = height;
            openGL.SetDimensions(width, height);
            openGL.Viewport(0, 0, width, height);

            // Set Projection for new window
            openGL.MatrixMode(MatrixMode.Projection);
            openGL.LoadIdentity();

            double h = Math.Max(Math.Abs(zMin), Math.Abs(zMax));
            openGL.Ortho(0, width, 0, height, h, -h);

            openGL.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
        }

        /// <summary>
        /// draws the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        public void Draw(Graphics graphics)
        {
            if (graphics == null)
                return;

            // Pending GL commands must finish before the pixels are copied out.
            openGL.Flush();

            // GetHdc locks the Graphics for GDI use; ReleaseHdc must follow before the Graphics
            // can be drawn on again.
            IntPtr hdc = graphics.GetHdc();
            openGL.Blit(hdc);
            graphics.ReleaseHdc(hdc);
        }

        public bool noScaleColors { get; set; }

        public Bitmap bmp{
            get {
                // Each read builds a fresh W × H 24-bit bitmap that the caller then owns; only the
                // temporary Graphics is disposed here.
                Bitmap bmp = new Bitmap(W, H, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bmp);
                try {
                    Draw(graphics);
                }
                finally {
                    if (graphics != null) {
                        graphics.Dispose();
                    }
                }
                return bmp;
            }
        }

        /// <summary>
        /// Adds texture to database
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="img">The img.</param>
        /// <exception cref="System.Exception">openGL.GL_NO_ERROR != err</exception>
        public void AddTexture(string name, Bitmap img)
        {
            // Reading the error flag first clears any earlier error, so the check after the upload
            // reflects only these calls.
            uint ut = openGL.GetError();
            uint[] tex = new uint[1];
            openGL.GenTextures(1, tex);

            TextureBuffer tb = new TextureBuffer();
            tb.name = name;
            tb.bmp = img;
            tb.id = tex[0];

            // The bitmap is locked as 24-bit and left locked; the BitmapData is kept so Dispose
            // can unlock it. GDI+ pads rows to 4 bytes, which matches OpenGL's default unpack
            // alignment.
            BitmapData bmData = img.LockBits(new Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            tb.bmpData = bmData;

            openGL.BindTexture(OpenGL.GL_TEXTURE_2D, tb.id);

            // GDI+ stores 24-bit pixels in B, G, R byte order, hence GL_BGR as the source format.
            openGL.TexImage2D(OpenGL.GL_TEXTURE_2D, 0, OpenGL.GL_RGB8, img.Width, img.Height, 0, OpenGL.GL_BGR, OpenGL.GL_UNSIGNED_BYTE, bmData.Scan0);

            uint err = openGL.GetError();
            if (err != OpenGL.GL_NO_ERROR)
                throw new Exception(openGL.GetErrorDescription(err));

            // Dictionary.Add throws on a duplicate name, and that happens after the texture was
            // uploaded and the bitmap locked.
            textureMap.Add(name, tb);
        }

        /// <summary>
        /// `Need` for deriving, need avoid possibility of rotating when DoLine
        /// </summary>
        public override bool hasTransform
        {
            get { return true; }
        }

        /// <summary>
        /// `Need` for deriving
        /// </summary>
        public override Plot.TextStyle font
        {
            get { return textStyle; }
        }

        /// <summary>
        /// `Need` for deriving
        /// </summary>
        public override Plot.APenStyle pen
        {
            get { return penStyle; }
        }

        /// <summary>
        /// `Need` for deriving
        /// </summary>
        public override Transform3d transf
        {
            get
            {
                return transfWtoG;
            }
            set
            {
                // Replacing the transform invalidates the cached inverse.
                this.transfWtoG = value;
                transfGtoW = null;
            }
        }

        /// <summary>
        /// Gets or sets the color of the back.
        /// </summary>
        /// <value>The color of the back.</value>
        public Color backColor
        {
            get { return ub; }
            set
            {
                // Setting the color applies it at once and clears both buffers, so anything drawn
                // so far is wiped.
                ub = value;

                if (!Defs.IsNull(backColor))
                    openGL.ClearColor(backColor.R / 255f,
                                      backColor.G / 255f,
                                      backColor.B / 255f,
                                      backColor.A / 255f);
                else
                    openGL.ClearColor(0, 0, 0, 1.0f);

                openGL.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            }
        }

        /// <summary>
        /// Does the line to.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        protected override void DoLineTo(double x, double y, double z)
        {
            Point3d point = new Point3d(x, y, z);
            // A segment is drawn only when both the previous and the new point are valid.
            // lastPoint is updated either way, so an invalid point breaks the polyline and the
            // next valid point starts a new one.
            if (lastPoint.isValid)
                if (point.isValid)
                {
                    openGL.LineWidth(lineWidth);
                    Color color = penStyle.color;
                    // This call passes the pen's R, G and B bytes only, so pen alpha is not used
                    // for lines.
                    openGL.Color(color.R, color.G, color.B);

                    openGL.Begin(OpenGL.GL_LINE_STRIP);
                    openGL.Vertex(lastPoint.x, lastPoint.y, lastPoint.z);
                    openGL.Vertex(point.x, point.y, point.z);

                    openGL.End();
                    // Points of the line's width at both ends fill the joints between consecutive
                    // segments.
                    openGL.PointSize(lineWidth);

                    openGL.Begin(OpenGL.GL_POINTS);
                    openGL.Vertex(lastPoint.x, lastPoint.y, lastPoint.z);
                    openGL.Vertex(point.x, point.y, point.z);

                    openGL.End();

                    // Only the line width is reset; the point size stays at the last value.
                    openGL.LineWidth(1.0f);
                }

            lastPoint = point;
        }

        /// <summary>
        /// Does the move to.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        protected override void DoMoveTo(double x, double y, double z)
        {
            // Only records the start point; nothing is drawn until the next LineTo.
            lastPoint = new Point3d(x, y, z);
        }

        /// <summary>
        /// Transform of point with scaling
        /// </summary>
        /// <param name="p">The p.</param>
        public override void Transform(ref Point3d p)
        {
            p = p * transfWtoG;
        }

        /// <summary>
        /// Gets the line thickness.
        /// </summary>
        /// <value>The line thickness.</value>
        private float lineWidth
        {
            get
            {
                // The negated comparison also catches zero, negative values and NaN, all of which
                // fall back to a width of 1.
                if (!(penStyle.pixelThickness > 0))//treating as undefined
                    return 1.0f;

                return (float)penStyle.pixelThickness;
            }
        }

        /// <summary>
        /// Does the polyg.
        /// </summary>
        /// <param name="polyg">The polyg.</param>
        protected override void DoPolyg(Polyg3d polyg)
        {
            // Outlines get an invalid normal, so ShadeFactor returns 1 and the pen color stays
            // unshaded; filled faces are shaded by their normal.
            Point3d normal = polyg.filled ? polyg.normal : new Point3d(Defs.Null);
            SetColor(normal);

            if (!polyg.filled)
            {
                openGL.LineWidth(lineWidth);

                if (polyg.closed)
                    openGL.Begin(OpenGL.GL_LINE_LOOP);
                else
                    openGL.Begin(OpenGL.GL_LINE_STRIP);

                foreach (Point3d point in polyg)
                    openGL.Vertex(point.x, point.y, point.z);

                openGL.End();
                openGL.LineWidth(1.0f);
            }
            else
            {
                // A texture is applied only when a name is set and registered; an unknown name
                // draws the polygon with a plain color.
                bool textured = !string.IsNullOrEmpty(textureName) && textureMap.ContainsKey(textureName);
                if (textured)
                {
                    // A white base color lets the texture show through OpenGL's default modulate
                    // mode, scaled only by the shade factor.
                    SetColor(polyg.normal, Color.White);
                    openGL.Enable(OpenGL.GL_TEXTURE_2D);
                    openGL.BindTexture(OpenGL.GL_TEXTURE_2D, textureMap[texture].id);

                    // Nearest filtering with repeat wrapping makes coordinates beyond 0..1 tile
                    // the image.
                    openGL.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_NEAREST);
                    openGL.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_NEAREST);
                    openGL.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_WRAP_S, OpenGL.GL_REPEAT);
                    openGL.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_WRAP_T, OpenGL.GL_REPEAT);
                }
                openGL.Begin(OpenGL.GL_POLYGON);

                if (textured)
                {
                    TextureBuffer tb = textureMap[texture];

                    // The graphics-to-world inverse is computed once and reused until transfWtoG
                    // changes.
                    if (transfGtoW == null)
                        transfGtoW = transfWtoG.Inverse();

                    Transform3d toTexture = this.transfGtoW;

                    Polyg3d worldPolyg = polyg * toTexture;
                    Point3d worldNormal = worldPolyg.normal;
                    // The polygon is taken back to world space, then moved so its world center is
                    // at the origin and rotated so its world normal lies along Z. This flattens it
                    // into its own plane.
                    toTexture = toTexture * Transform3d.MoveToOrigin(worldPolyg.center) * Transform3d.RotateToZ(worldNormal);

                    DRect bounds = new DRect((polyg * toTexture).extents);
                    // Texture coordinates are then shifted so the flattened bounds start at the
                    // origin and scaled so one unit is one texel. For a 64-pixel-wide bitmap, a
                    // point 128 units from the left bound gets s = 2, so the image repeats twice.
                    // The inverse textureTransf is applied last.
                    toTexture = toTexture * new Transform3d(Transform2d.Translation(-bounds.pMin) * Transform2d.Scaling(1.0 / tb.bmp.Width, 1.0 / tb.bmp.Height) * textureTransfInverse);

                    foreach (Point3d point in polyg)
                    {
                        if (textured)
                        {
                            Point3d p = point * toTexture;
                            openGL.TexCoord(p.x, p.y);
                        }
                        // TexCoord must come before Vertex because it sets the coordinate that the
                        // next vertex takes.
                        openGL.Vertex(point.x, point.y, point.z);
                    }
                }
                else
                    foreach (Point3d point in polyg)
                        openGL.Vertex(point.x, point.y, point.z);

                openGL.End();
                // Texturing is switched off again so later primitives draw untextured.
                if (textured)
                    openGL.Disable(OpenGL.GL_TEXTURE_2D);
                return;
            }
        }

        /// <summary>
        /// Sets the pen color shaded for the given normal.
        /// </summary>
        /// <param name="normal">The normal.</param>
        private void SetColor(Point3d normal)
        {
            SetColor(normal, penStyle.color);
        }

        /// <summary>
        /// Shading factor for a face with the given normal.
        /// </summary>
        /// <param name="normal">The normal.</param>
        /// <returns>System.Double.</returns>
        private double ShadeFactor(Point3d normal)
        {
            if (normal.isValid)
            {
                // The fixed light points almost straight along +Z.
                Point3d light = new Point3d(1.0, 1.0, 100.0).Normalized();
                // Taking the larger of the dot with the normal and with its negation lights both
                // face orientations alike; 0.2 is the floor, and the power 0.3 pulls values toward
                // 1. A normal of (0,0,1) gives about 1.0, while (1,0,0) hits the floor and gives
                // 0.2^0.3 ≈ 0.62.
                return Math.Pow(MathUti.Max<double>(0.2, Point3d.Dot(light, normal), Point3d.Dot(light, -normal)), 0.3);
            }
            else
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Sets the given color shaded for the given normal.
        /// </summary>
        /// <param name="normal">The normal.</param>
        /// <param name="fcolor">The fcolor.</param>
        private void SetColor(Point3d normal, Color fcolor)
        {
            // When noScaleColors is set the color is used as given, with no shading.
            Color fc = noScaleColors ? fcolor : ColorUtil.Scale(fcolor, ShadeFactor(normal));
            openGL.Color(fc.R, fc.G, fc.B, fc.A);
        }

        /// <summary>
        /// Gets or sets the texture.
        /// </summary>
        /// <value>The texture.</value>
        public override string texture
        {
            get { return textureName; }
            set { textureName = value; }
        }

        /// <summary>
        /// Gets or sets the texture transf.
        /// </summary>
        /// <value>The texture transf.</value>
        public override Transform2d textureTransf
        {
            get { return textureTransformation; }
            // The inverse is computed once here so DoPolyg can map plane coordinates to texture
            // space without inverting per polygon.
            set { textureTransformation = value; textureTransfInverse = textureTransformation.Inverse(); }
        }

        private class PenStyle : Plot.APenStyle
        {
            public PenStyle(PlotGL plot)
            {
                this.plot = plot;
            }

            /// <summary>
            /// The opengl
            /// </summary>
            private PlotGL plot;

            /// <summary>
            /// Stored in pixels, while the public thickness is in plot units. With scale 2, setting
            /// thickness 1.5 stores 3 pixels; if scale changes later, the pixel width stays 3 and
            /// only the reported thickness changes.
            /// </summary>
            internal double pixelThickness;
            private Color penColor = Color.Black;
            private Plot.PenType penType = Plot.PenType.Solid;

            public override Color color
            {
                get
                {
                    return penColor;
                }
                set
                {
                    penColor = value;
                }
            }

            /// <summary>
            /// Gets or sets the thickness.
            /// </summary>
            /// <value>The thickness.</value>
            public override double thickness
            {
                get
                {
                    return pixelThickness / plot.scale;
                }
                set
                {
                    pixelThickness = value * plot.scale;
                }
            }

            /// <param name="value">The value.</param>
            public override Plot.PenType type
            {
                get { return penType; }
                set
                {
                    penType = value;
                }
            }
        }

        private class TextureBuffer
        {
            public uint id;
            public string name;
            public Bitmap bmp;
            public BitmapData bmpData;

            public void Dispose()
            {
                // Releases the lock taken when the texture was added.
                bmp.UnlockBits(bmpData);
            }
        }

        private PenStyle penStyle;
        private Graphics gra;
        private int W;
        private int H;
        private Transform3d transfWtoG;
        /// <summary>
        /// A null value means the inverse is not computed yet.
        /// </summary>
        private Transform3d transfGtoW;
        private string textureName;

        private Plot.TextStyle textStyle = new Plot.TextStyle();
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor clears to white
        /// unless this is changed later.
        /// </summary>
        private Color ub = Color.White;
        private OpenGL openGL = new OpenGL();
        /// <summary>
        /// Starts invalid, so a LineTo without a preceding MoveTo draws nothing.
        /// </summary>
        private Point3d lastPoint = new Point3d(Defs.Null);
        private Dictionary<string, TextureBuffer> textureMap = new Dictionary<string, TextureBuffer>();

        private Transform2d textureTransformation = new Transform2d();
        private Transform2d textureTransfInverse = new Transform2d();
        /// <summary>
        /// Upper OpenGL version requested when the context is created.
        /// </summary>
        private SharpGL.Version.OpenGLVersion maximumOpenGlVersion = SharpGL.Version.OpenGLVersion.OpenGL2_1;
    }
}
