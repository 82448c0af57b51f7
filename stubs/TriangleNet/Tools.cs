// Stand-in for Triangle.NET (TriangleNet.Tools, TriangleNet.IO): the mesh statistics the project refreshes after
// meshing but never reads, so Update computes nothing.
namespace TriangleNet.Tools
{
    public class Statistic
    {
        public void Update(Mesh mesh, int sampleDegrees) { }
    }

    public class QualityMeasure
    {
        public void Update(Mesh mesh) { }
    }
}

namespace TriangleNet.IO
{
    // Only the namespace is used (an import in the callers); no reader or writer is called.
    internal static class FileIO { }
}
