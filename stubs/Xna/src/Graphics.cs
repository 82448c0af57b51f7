// Stand-in for Microsoft.Xna.Framework.Graphics (XNA 4.0), not served for net48: a device, effects, textures
// and buffers that hold their data and draw nothing (a texture saves its own, blank, pixels as PNG/JPEG through
// System.Drawing). Viewport does the real projection math.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal }
    public enum SurfaceFormat { Color }
    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }
    public enum GraphicsProfile { Reach, HiDef }
    public enum GraphicsDeviceStatus { Normal, Lost, NotReset }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinDepth, MaxDepth;
        public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; MinDepth = 0; MaxDepth = 1; }
        public Rectangle Bounds => new Rectangle(X, Y, Width, Height);
        static Vector3 Homogeneous(Vector3 v, Matrix m)
        {
            var r = Vector3.Transform(v, m);
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return Math.Abs(w - 1) > float.Epsilon ? r / w : r;
        }
        /// <summary>Object space to screen pixels (y down) and depth.</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            var v = Homogeneous(source, world * view * projection);
            return new Vector3((v.X + 1) * 0.5f * Width + X, (1 - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }
        /// <summary>Screen pixels and depth back to object space.</summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            var s = new Vector3((source.X - X) / Width * 2 - 1, 1 - (source.Y - Y) / Height * 2, (source.Z - MinDepth) / (MaxDepth - MinDepth));
            return Homogeneous(s, Matrix.Invert(world * view * projection));
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth, BackBufferHeight;
        public DepthFormat DepthStencilFormat = DepthFormat.Depth24;
        public IntPtr DeviceWindowHandle;
    }

    public class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }
        public virtual void Dispose() { }
    }

    /// <summary>A device that keeps its state and draws nothing.</summary>
    public class GraphicsDevice : IDisposable
    {
        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile profile, PresentationParameters pp)
        {
            GraphicsProfile = profile; PresentationParameters = pp ?? new PresentationParameters();
            Viewport = new Viewport(0, 0, PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight);
        }
        public GraphicsProfile GraphicsProfile { get; }
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public GraphicsDeviceStatus GraphicsDeviceStatus => GraphicsDeviceStatus.Normal;
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void SetRenderTarget(RenderTarget2D target) { }
        public void DrawUserPrimitives<T>(PrimitiveType type, T[] vertices, int offset, int count) where T : struct { }
        public void DrawUserPrimitives<T>(PrimitiveType type, T[] vertices, int offset, int count, VertexDeclaration decl) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType type, T[] vertices, int vertexOffset, int numVertices, int[] indices, int indexOffset, int primitiveCount, VertexDeclaration decl) where T : struct { }
        public void Present(Rectangle? source, Rectangle? destination, IntPtr window) { }
        public void Reset() => Reset(PresentationParameters);
        public void Reset(PresentationParameters pp) { PresentationParameters = pp; Viewport = new Viewport(0, 0, pp.BackBufferWidth, pp.BackBufferHeight); }
        public void Dispose() { }
    }

    public class DirectionalLight
    {
        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 SpecularColor { get; set; }
    }

    public class EffectPass { public void Apply() { } }
    public class EffectPassCollection : System.Collections.ObjectModel.ReadOnlyCollection<EffectPass>
    {
        public EffectPassCollection() : base(new[] { new EffectPass() }) { }
    }
    public class EffectTechnique { public EffectPassCollection Passes { get; } = new EffectPassCollection(); }

    public class Effect : GraphicsResource
    {
        public Effect(GraphicsDevice device) { GraphicsDevice = device; }
        public EffectTechnique CurrentTechnique { get; set; } = new EffectTechnique();
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device) : base(device) { }
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public Vector3 EmissiveColor { get; set; }
        public float SpecularPower { get; set; } = 16;
        public Vector3 AmbientLightColor { get; set; }
        public float Alpha { get; set; } = 1;
        public bool LightingEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Texture2D Texture { get; set; }
        public DirectionalLight DirectionalLight0 { get; } = new DirectionalLight();
        public DirectionalLight DirectionalLight1 { get; } = new DirectionalLight();
        public DirectionalLight DirectionalLight2 { get; } = new DirectionalLight();
    }

    public abstract class Texture : GraphicsResource { }

    public class Model { }

    /// <summary>Keeps the pixels set on it (a render target stays blank: nothing draws); saving
    /// writes them as a PNG or JPEG image of the asked size.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] data;
        public Texture2D(GraphicsDevice device, int width, int height, bool mipMap, SurfaceFormat format)
        { GraphicsDevice = device; Width = width; Height = height; data = new Color[width * height]; }
        public int Width { get; }
        public int Height { get; }
        public void SetData<T>(T[] values) where T : struct { if (values is Color[] c) Array.Copy(c, data, Math.Min(c.Length, data.Length)); }
        public void SaveAsPng(Stream stream, int width, int height) => Save(stream, width, height, System.Drawing.Imaging.ImageFormat.Png);
        public void SaveAsJpeg(Stream stream, int width, int height) => Save(stream, width, height, System.Drawing.Imaging.ImageFormat.Jpeg);
        /// <summary>The texture's pixels, stretched to width x height (nearest pixel), as 32-bit ARGB.</summary>
        void Save(Stream stream, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            var argb = new int[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = data[(y * Height / height) * Width + x * Width / width];
                    argb[y * width + x] = c.A << 24 | c.R << 16 | c.G << 8 | c.B;
                }
            using (var bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                var bits = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                for (int y = 0; y < height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(argb, y * width, bits.Scan0 + y * bits.Stride, width);
                bmp.UnlockBits(bits);
                bmp.Save(stream, format);
            }
        }
        public static Texture2D FromStream(GraphicsDevice device, Stream stream) => new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice device, int width, int height, bool mipMap, SurfaceFormat format, DepthFormat depth) : base(device, width, height, mipMap, format) { }
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice device) { GraphicsDevice = device; }
        public void Begin() { }
        public void Draw(Texture2D texture, Rectangle destination, Color color) { }
        public void End() { }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat format, VertexElementUsage usage, int usageIndex) { }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(params VertexElement[] elements) { }
    }

    [Serializable]
    public struct VertexPositionColor
    {
        public Vector3 Position; public Color Color;
        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
    }

    [Serializable]
    public struct VertexPositionTexture
    {
        public Vector3 Position; public Vector2 TextureCoordinate;
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }
    }

    [Serializable]
    public struct VertexPositionNormalTexture
    {
        public Vector3 Position, Normal; public Vector2 TextureCoordinate;
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate) { Position = position; Normal = normal; TextureCoordinate = textureCoordinate; }
    }
}
