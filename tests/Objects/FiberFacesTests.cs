using System;
using global::Objects;
using Xunit;

namespace Histra.Tests.ModelTools
{
    /// <summary>
    /// The faces the fibres window lists (FibersWindow: a quad's six, a vertex's five) as
    /// ModelDesigner.TryAddFiber reads them: Quad.GetNodeList and Vertex.GetVertici, on the face
    /// rows an element holds.
    /// </summary>
    [Collection("Model")]
    public class FiberFacesTests
    {
        [Fact]
        public void EachListedFaceGivesFourCornersAndAVertexHasNoFaceThree()
        {
            var quad = new Quad();
            foreach (int face in new[] { 0, 1, 2, 3, 4, 5 })
                Assert.Equal(4, quad.GetNodeList(face).Count);

            var vertex = new Vertex();
            foreach (int face in new[] { 0, 1, 2, 4, 5 })
                Assert.Equal(4, vertex.GetVertici(face).Length);
            // a vertex holds three face rows and builds its end faces 4 and 5 from them
            Assert.Throws<IndexOutOfRangeException>(() => vertex.GetVertici(3));
        }
    }
}
