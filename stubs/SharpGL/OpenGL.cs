// Stand-in for SharpGL (an OpenGL renderer for .NET): the context, state, texture and immediate-mode calls the
// project's PlotGL makes. It draws nothing: every call is accepted, GetError reports no error, and Blit copies nothing.
using System;

namespace SharpGL
{
    public enum RenderContextType { DIBSection, NativeWindow, HiddenWindow, FBO }

    public class RenderContextProvider
    {
        public void Destroy() { }
    }

    public class OpenGL
    {
        public const uint GL_NO_ERROR = 0, GL_POINTS = 0, GL_LINE_LOOP = 2, GL_LINE_STRIP = 3, GL_POLYGON = 9;
        public const uint GL_DEPTH_BUFFER_BIT = 0x0100, GL_COLOR_BUFFER_BIT = 0x4000, GL_GREATER = 0x0204;
        public const uint GL_SRC_ALPHA = 0x0302, GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_POINT_SMOOTH = 0x0B10, GL_LINE_SMOOTH = 0x0B20, GL_LINE_STIPPLE = 0x0B24, GL_POLYGON_SMOOTH = 0x0B41;
        public const uint GL_COLOR_MATERIAL = 0x0B57, GL_DEPTH_TEST = 0x0B71, GL_NORMALIZE = 0x0BA1, GL_BLEND = 0x0BE2;
        public const uint GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50, GL_POINT_SMOOTH_HINT = 0x0C51, GL_LINE_SMOOTH_HINT = 0x0C52, GL_POLYGON_SMOOTH_HINT = 0x0C53;
        public const uint GL_TEXTURE_2D = 0x0DE1, GL_NICEST = 0x1102, GL_UNSIGNED_BYTE = 0x1401, GL_SMOOTH = 0x1D01;
        public const uint GL_NEAREST = 0x2600, GL_TEXTURE_MAG_FILTER = 0x2800, GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_TEXTURE_WRAP_S = 0x2802, GL_TEXTURE_WRAP_T = 0x2803, GL_REPEAT = 0x2901;
        public const uint GL_RGB8 = 0x8051, GL_VERTEX_ARRAY = 0x8074, GL_NORMAL_ARRAY = 0x8075, GL_BGR = 0x80E0;

        uint lastTexture;

        public RenderContextProvider RenderContextProvider { get; private set; }

        public bool Create(Version.OpenGLVersion version, RenderContextType type, int width, int height, int bitDepth, object parameter)
        {
            RenderContextProvider = new RenderContextProvider();
            return true;
        }

        public uint GetError() => GL_NO_ERROR;
        public string GetErrorDescription(uint error) => "OpenGL error " + error;
        public void MakeCurrent() { }
        public void SetDimensions(int width, int height) { }
        public void Blit(IntPtr hdc) { }
        public void Flush() { }
        public void Finish() { }

        public void GenTextures(int n, uint[] textures)
        {
            for (int i = 0; i < n; i++) textures[i] = ++lastTexture;
        }

        public void BindTexture(uint target, uint texture) { }
        public void TexImage2D(uint target, int level, uint internalformat, int width, int height, int border, uint format, uint type, IntPtr pixels) { }
        public void TexParameter(uint target, uint pname, float param) { }
        public void Enable(uint cap) { }
        public void Disable(uint cap) { }
        public void EnableClientState(uint array) { }
        public void Hint(uint target, uint mode) { }
        public void ShadeModel(uint mode) { }
        public void DepthFunc(uint func) { }
        public void BlendFunc(uint sfactor, uint dfactor) { }
        public void PolygonMode(Enumerations.FaceMode face, Enumerations.PolygonMode mode) { }
        public void MatrixMode(Enumerations.MatrixMode mode) { }
        public void LoadIdentity() { }
        public void Viewport(int x, int y, int width, int height) { }
        public void Ortho(double left, double right, double bottom, double top, double zNear, double zFar) { }
        public void ClearColor(float red, float green, float blue, float alpha) { }
        public void ClearDepth(double depth) { }
        public void Clear(uint mask) { }
        public void LineWidth(float width) { }
        public void PointSize(float size) { }
        public void Color(byte red, byte green, byte blue) { }
        public void Color(byte red, byte green, byte blue, byte alpha) { }
        public void Begin(uint mode) { }
        public void End() { }
        public void Vertex(double x, double y, double z) { }
        public void TexCoord(double s, double t) { }
    }
}

namespace SharpGL.Enumerations
{
    public enum FaceMode { Front, FrontAndBack, Back }
    public enum PolygonMode { Points, Lines, Filled }
    public enum MatrixMode { Modelview, Projection, Texture }
}

namespace SharpGL.Version
{
    public enum OpenGLVersion { OpenGL1_1, OpenGL2_1 }
}
