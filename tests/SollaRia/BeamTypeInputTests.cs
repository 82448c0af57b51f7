using System.IO;
using global::Objects;
using SollaRia;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.SollaRia
{
    /// <summary>
    /// The frame groups of the outside solver's input file follow the beam type the user picks
    /// (Frame.TypeBradevia), on the model of SollaRiaTests (a column on SEC1 and a beam on SEC2).
    /// </summary>
    [Collection("Model")]
    public class BeamTypeInputTests
    {
        [Theory]
        [InlineData(typeBeamBradeviaEnum.cbp3, "grp.name sec.name monitoring.point", "GrB1 SEC1 0")]
        [InlineData(typeBeamBradeviaEnum.qel3, "grp.name sec.name", "GrB1 SEC1")]
        [InlineData(typeBeamBradeviaEnum.qph3, "grp.name sec.name subdivision", "GrB1 SEC1 False")]
        public void EachBeamType_WritesItsFrameGroupsUnderItsOwnName(typeBeamBradeviaEnum type, string header, string column)
        {
            var f = new SollaRiaTests();
            try
            {
                foreach (var kv in f._c.Frames.Collection)
                    kv.Value.GetAs<Frame>().TypeBradevia = type;
                string file = Path.Combine(f._dir, "PO.dat");
                new InputManager().MakeFileDat(f._model, f._c.Analyses, f._c.LoadFunctions, f._pushover, 1, f._dir, file);
                string[] lines = File.ReadAllLines(file);

                int at = System.Array.IndexOf(lines, "type.of.element = " + type);
                Assert.True(at >= 0);
                Assert.Equal(header, lines[at + 1]);
                // The column's plain rectangle has no monitoring grid (0 points) and no automatic
                // subdivision (False).
                Assert.Equal(column, lines[at + 2]);
            }
            finally { f.Dispose(); }
        }
    }
}
