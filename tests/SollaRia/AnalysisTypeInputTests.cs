using System.IO;
using SollaRia;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.SollaRia
{
    /// <summary>
    /// The analysis line of the outside solver's input file follows the program's analysis types,
    /// on the model of SollaRiaTests (a column and a beam, one combination).
    /// </summary>
    [Collection("Model")]
    public class AnalysisTypeInputTests
    {
        [Theory]
        [InlineData(TypeAnalysisEnum.StaticLinear, "analysis 3d.full statics")]
        [InlineData(TypeAnalysisEnum.StaticNonLinear, "analysis 3d.full statics")]
        [InlineData(TypeAnalysisEnum.Modal, "analysis 3d.full eigenvalue")]
        public void TheInputFileDeclaresTheAnalysisOfItsType(TypeAnalysisEnum type, string line)
        {
            var f = new SollaRiaTests();
            try
            {
                f._pushover.AnalysisTypeEnum = type;
                string file = Path.Combine(f._dir, "PO.dat");
                new InputManager().MakeFileDat(f._model, f._c.Analyses, f._c.LoadFunctions, f._pushover, 1, f._dir, file);
                Assert.Contains(line, File.ReadAllLines(file));
            }
            finally { f.Dispose(); }
        }
    }
}
