using System;
using System.IO;
using System.Linq;
using DBManagement;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using UnityServiceClasses;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// The default tables a new model starts with (the wizard's folder beside the program): the G1
    /// action, the NTC 2018 combination coefficients, the SLU combination of the gravity condition,
    /// and the linear static and modal analyses that "Run analyses" finds on any model.
    /// </summary>
    [Collection("Model")]
    public class DefaultAnalysesTests
    {
        [Fact]
        public void NewModelRunsItsDefaultStaticAndModalAnalysesOnACantileverAndKeepsThemOnSaveAndOpen()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histra_defan_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            // a new Empty model, as the main window makes one
            var model = NewModelTests.NewModel(WizardEnum.Empty, out string session);
            model.UserFilePathAndName = Path.Combine(dir, "cantilever.hrs");
            Collections c = model.Collections;
            try
            {
                Assert.Equal("G1", c.ActionTables[c.LoadConditions[1].Action].ShortName);
                Assert.Equal((0.7f, 0.5f, 0.3f), (c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi0,
                    c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi1, c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi2));
                // the combination takes the gravity condition at its unfavourable STR gamma, 1.3
                Assert.Equal(1.3f, CommonObjectManagement.LoadTemplateManager.GetCoefficient(c.LoadCombinations[1], 1, c.LoadConditions[1], null));
                Analysis linear = c.Analyses[1], modal = c.Analyses[2];
                Assert.Equal((TypeAnalysisEnum.StaticLinear, TypeAnalysisEnum.Modal), (linear.AnalysisTypeEnum, modal.AnalysisTypeEnum));

                // a cantilever of the default beam-column (section 30 x 30 of steel 6), 300 long,
                // fixed at x = 0, drawn as the frame tool adds it
                Node n1 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0));
                Node n2 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(300, 0, 0));
                var gf = new GeometryFrame { BeamColumnTemplateKey = 26, NodeKeys = new[] { n1.Key, n2.Key } };
                gf.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n1.Point);
                GeometryFrameOperations.AddInCollection(ref c, gf);
                c.GeometryPointRestraints.Insert(new GeometryPointRestraint(n1.Key));
                ModelMesher.UpdateComputationalModel(c);

                new global::SolverRuntime.Program().RunAnalyses(ref model);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, linear.States[1].State);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, modal.States[1].State);
                // the base reaction of the static run: 1.3 times the self weight 7.85e-5 * 900 * 300
                // that reaches the support through the frame, which lumps half of it at each end
                DatabaseManager.Close();
                DatabaseManager.Init(MVCManager.GetDBresults(model.UserFilePathAndName));
                double[] sums = global::DBModelManager.dbOutputManager.GetReactionSums(linear.Key, 1, Vector3.Zero);
                DatabaseManager.Close();
                Assert.Equal(1.3 * 7.85e-5 * 900 * 300 / 2, sums.Last(), 2);

                SaveModelOperations.SaveModel(model, session, model.UserFilePathAndName);
                var opened = new Model(WizardEnum.Empty, true);
                Assert.True(OpenModelOperations.OpenModel(ref opened, model.UserFilePathAndName, session, false, false));
                Collections o = opened.Collections;
                Assert.Equal(new[] { TypeAnalysisEnum.StaticLinear, TypeAnalysisEnum.Modal }, o.Analyses.Values.Select(a => a.AnalysisTypeEnum).ToArray());
                Assert.Equal(1.3f, CommonObjectManagement.LoadTemplateManager.GetCoefficient(o.LoadCombinations[1], 1, o.LoadConditions[1], null));
                Assert.Equal("G1", o.ActionTables[1].ShortName);
                Assert.Equal(c.CombinationCoefficients.Keys, o.CombinationCoefficients.Keys);
            }
            finally
            {
                DatabaseManager.Close();
                try { Directory.Delete(dir, true); Directory.Delete(session, true); } catch (IOException) { }
            }
        }
    }
}
