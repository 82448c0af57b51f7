using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Material;
using Objects.Object;
using Objects.Section;
using SollaRia;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.SollaRia
{
    /// <summary>
    /// The input file of the outside solver (Bradevia) written from a model, and its result file
    /// read back. The solver itself is not run: the model units are kN and cm, the solver's N and
    /// mm (a length times 10, a force times 1000, a stress times 10, a moment times 10000).
    /// </summary>
    [Collection("Model")]
    public class SollaRiaTests : IDisposable
    {
        internal readonly string _dir = Path.Combine(Path.GetTempPath(), "sollaria_" + Guid.NewGuid().ToString("N"));
        internal Model _model;
        internal Collections _c;
        Node _n1, _n2, _n3;
        NodeC _nc1, _nc2, _nc3;
        Frame _column, _beam;
        internal Analysis _pushover;

        public SollaRiaTests()
        {
            Directory.CreateDirectory(_dir);
            _model = new Model(WizardEnum.Empty);
            _c = _model.Collections;
            Collections c = _c;

            // A column 300 cm high and a beam 400 cm long on top of it, fixed at the foot.
            _n1 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0));
            _n2 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 300));
            _n3 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(400, 0, 300));
            _nc1 = new NodeC { NodeKey = _n1.Key }; c.NodeC.Insert(_nc1);
            _nc2 = new NodeC { NodeKey = _n2.Key }; c.NodeC.Insert(_nc2);
            _nc3 = new NodeC { NodeKey = _n3.Key }; c.NodeC.Insert(_nc3);

            var steel = new SteelMaterial { Key = 11, Name = "S275", E = 21000, fydTraz = 27.5f, MuTraction = 0.01f, ElasticTraz = false };
            c.Templates.Add(steel.Key, steel);
            var plain = new RectangularSectionTemplate { Key = 12, Name = "R30x50", B = 30, H = 50, MaterialKey = steel.Key };
            c.Templates.Add(plain.Key, plain);
            var reinforced = new RectangularSectionTemplate { Key = 13, Name = "RC30x50", B = 30, H = 50, IsReinforced = true,
                Csup = 4, Cinf = 4, Clat = 3, Nsup = 2, Dsup = 1.6f, Ninf = 3, Dinf = 2,
                MaterialKey = steel.Key, UnconfinedMaterialKey = steel.Key, ReinforcementMaterialKey = steel.Key };
            c.Templates.Add(reinforced.Key, reinforced);

            _column = AddFrame(_n1, _nc1, _n2, _nc2, plain.Key, Vector3.UnitZ, Vector3.UnitX, Vector3.UnitY);
            _beam = AddFrame(_n2, _nc2, _n3, _nc3, reinforced.Key, Vector3.UnitX, Vector3.UnitZ, -Vector3.UnitY);

            var foot = new Restraint(0, ElementTypeEnum.Node, _n1.Point, _n1.Key, 0) { Type = TypeRestraintEnum.Node };
            foot.U1mechBehaviourType = foot.U2mechBehaviourType = foot.U3mechBehaviourType = MechanicalBehaviourTypeEnum.Fixed;
            foot.R1mechBehaviourType = foot.R2mechBehaviourType = foot.R3mechBehaviourType = MechanicalBehaviourTypeEnum.Fixed;
            c.Restraints.Insert(foot);

            // A dead point load of 10 kN along X on the beam tip, in a live condition taken 1.5
            // times by the only combination; the gravity condition is taken 0 times.
            var gravity = new LoadCondition { Id = 1, Name = "G", Action = 1 };
            var live = new LoadCondition { Id = 2, Name = "Q" };
            c.LoadConditions.Add(gravity.Id, gravity);
            c.LoadConditions.Add(live.Id, live);
            var combo = new LoadCombination("C1", "", LimitStateEnum.SLU_STR) { Key = 1 };
            combo.Coefficient.Columns.Add("G", typeof(CombinationCoefficientData));
            combo.Coefficient.Columns.Add("Q", typeof(CombinationCoefficientData));
            combo.Coefficient.Rows.Add(new CombinationCoefficientData(TypeDataEnum.Number, 0), new CombinationCoefficientData(TypeDataEnum.Number, 1.5f));
            c.LoadCombinations.Add(combo.Key, combo);
            var tipLoad = new LoadTemplate { Key = 14, Name = "P", PurposeType = PurposeTypeEnum.PointLoad };
            tipLoad.LoadtemplateItemList.Add(1, new LoadTemplateItem { Key = 1, IdLoadTemplate = tipLoad.Key, IdLoadCondition = live.Id, LoadValue = 10,
                IdTypeLoad = TypeLoadEnum.Dead_DLoad, IdLoadDirection = (int)ElementLoadDirectionEnum.GlobalX });
            c.Templates.Add(tipLoad.Key, tipLoad);
            _nc3.MasterElements.Add(new KeyElementTypePair(_n3.Key, ElementTypeEnum.Node));
            c.LoadElements.Insert(new PointLoadElement { Key = 1, ElementKey = _n3.Key, ElementType = ElementTypeEnum.Node, IdLoadTemplate = tipLoad.Key });

            var all = new GroupObjects { Key = 20, Name = "All", PurposeType = PurposeTypeEnum.GroupObjects };
            c.Templates.Add(all.Key, all);

            _pushover = Queue(1, "PO", combo.Key, all.Key);
            _pushover.BradeviaPhases.Add(1, new BradeviaPhaseItem { Key = 1, Phase = BradeviaPhaseTypeEnum.Force, Increment = 0.1f, Steps = 10 });
        }

        Frame AddFrame(Node a, NodeC ca, Node b, NodeC cb, int sectionKey, Vector3 e1, Vector3 e2, Vector3 e3)
        {
            var f = new Frame { SectionTemplateKey = sectionKey, TypeBradevia = typeBeamBradeviaEnum.qel3 };
            f.NodeKeys[0] = a.Key; f.NodeKeys[1] = b.Key;
            f.NodeCKeys[0] = ca.Key; f.NodeCKeys[1] = cb.Key;
            f.ReferenceSystem.Set(e1, e2, e3, a.Point);
            _c.Frames.Insert(f);
            return f;
        }

        Analysis Queue(int key, string name, int comboKey, int groupKey)
        {
            var an = new Analysis { Key = key, Name = name, AnalysisTypeEnum = TypeAnalysisEnum.StaticNonLinear, LoadCombinationKey = comboKey, MainGroupKey = groupKey };
            an.States.Add(1, new AnalysisState { Key = key, Combination = 1, State = AnalysisStateEnum.NotExecutedToBeExecute });
            _c.Analyses.Add(key, an);
            return an;
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Fact]
        public void TheInputFileOfAnAnalysis_HoldsTheModelsMaterialsSectionsNodesElementsRestraintsAndLoads()
        {
            // RunAnalyses writes this file as <user>.Results/<analysis>.dat, one per pending
            // combination; its results folder is made through MVCManager, whose error path shows
            // a WPF message box that cannot load under Mono, so the test calls the writer itself.
            string file = Path.Combine(_dir, "PO.dat");
            new InputManager().MakeFileDat(_model, _c.Analyses, _c.LoadFunctions, _pushover, 1, _dir, file);
            string[] lines = File.ReadAllLines(file);

            Assert.Contains("analysis 3d.full statics", lines);
            // E 21000 kN/cm² = 210000 N/mm², fy 27.5 kN/cm² = 275 N/mm².
            Assert.Contains("MAT1 stl1 210000.0000000 275.0000000 0.0100000", lines);
            Assert.Contains("SEC1 rss MAT1 300.0000000 500.0000000", lines);
            // A rectangle as a T whose flange and web coincide: depths 500 and core 500-40-40 =
            // 420 mm, widths 300 and core 300-2*30 = 240 mm. Then the 5 bars as area, y, z: two
            // top bars of 16 mm (201.0619 mm²) at y = 500-40 = 460, z = 30 and 270; three bottom
            // bars of 20 mm (314.1593 mm²) at y = 40, z = 30, 150, 270.
            Assert.Contains("SEC2 rcts MAT1 MAT1 MAT1 500.0000000 500.0000000 420.0000000 420.0000000 300.0000000 300.0000000 240.0000000 240.0000000"
                + " 5 201.0619000 460.0000000 30.0000000 201.0619000 460.0000000 270.0000000"
                + " 314.1593000 40.0000000 30.0000000 314.1593000 40.0000000 150.0000000 314.1593000 40.0000000 270.0000000", lines);
            Assert.Contains("GrB1 SEC1", lines);
            Assert.Contains("GrB2 SEC2", lines);
            Assert.Contains(_n2.Key + " 0.0000000 0.0000000 3000.0000000", lines);
            Assert.Contains(_n3.Key + " 4000.0000000 0.0000000 3000.0000000", lines);
            Assert.Contains("F" + _column.Key + " GrB1 " + _n1.Key + " " + _n2.Key + " " + _column.NodeNonStructuralNameBradevia(), lines);
            Assert.Contains("F" + _beam.Key + " GrB2 " + _n2.Key + " " + _n3.Key + " " + _beam.NodeNonStructuralNameBradevia(), lines);
            Assert.Contains(_n1.Key + " x+y+z+rx+ry+rz", lines);
            // 1.5 * 10 kN = 15000 N along X on the tip.
            Assert.Contains(_n3.Key + " x force 15000.0000000", lines);
            Assert.Contains("0.1000000 k 10", lines);
            string[] blocks = { "materials", "sections", "groups", "structural", "element.connectivity", "restraints", "applied.loading", "phases", "end" };
            var at = blocks.Select(b => Array.IndexOf(lines, b)).ToList();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
        }

        [Fact]
        public void EachCombinationOfAnAnalysis_GetsItsOwnInputFile()
        {
            // A second combination taking the live condition 3 times: PO.dat keeps the first
            // combination's 15000 N, PO_2.dat holds the second's 30000 N.
            _c.LoadCombinations[1].Coefficient.Rows.Add(new CombinationCoefficientData(TypeDataEnum.Number, 0), new CombinationCoefficientData(TypeDataEnum.Number, 3f));
            _pushover.States.Add(2, new AnalysisState { Key = 1, Combination = 2, State = AnalysisStateEnum.NotExecutedToBeExecute });

            new InputManager3().RunAnalyses(ref _model, _dir, Path.Combine(_dir, "m.hst"));

            Assert.Contains(_n3.Key + " x force 15000.0000000", File.ReadAllLines(Path.Combine(_dir, "m.Results", "PO.dat")));
            Assert.Contains(_n3.Key + " x force 30000.0000000", File.ReadAllLines(Path.Combine(_dir, "m.Results", "PO_2.dat")));
        }

        [Fact]
        public void AppliedLoading_NamesEachTableOnce_AndARestartsLoadsComeUnderProportionalLoads()
        {
            string file = Path.Combine(_dir, "PO.dat");
            new InputManager().MakeFileDat(_model, _c.Analyses, _c.LoadFunctions, _pushover, 1, _dir, file);
            string[] lines = File.ReadAllLines(file);
            // Node loads alone: the load kind once, then the node table.
            Assert.Equal(new[] { "proportional.loads", "nod.name direction type value", _n3.Key + " x force 15000.0000000" },
                lines.Skip(Array.IndexOf(lines, "applied.loading") + 1).Take(3));

            // A live line load of 2 kN/cm along X on the beam, and a pushover restarting from the
            // first: the first one's loads are initial, this one's proportional.
            var line = new LoadTemplate { Key = 15, Name = "L", PurposeType = PurposeTypeEnum.LineLoad };
            line.LoadtemplateItemList.Add(1, new LoadTemplateItem { Key = 1, IdLoadTemplate = line.Key, IdLoadCondition = 2, LoadValue = 2,
                IdTypeLoad = TypeLoadEnum.Dead_DLoad, IdLoadDirection = (int)ElementLoadDirectionEnum.GlobalX });
            _c.Templates.Add(line.Key, line);
            global::ModelManagement.Load.LoadElementOperations.SetLineLoadElement(_c, _beam, line.Key, _n2.Point, _n3.Point);
            Analysis restart = Queue(2, "PO2", 1, 20);
            restart.InitialAnalysisKey = _pushover.Key;
            file = Path.Combine(_dir, "PO2.dat");
            // Frames keep their span loads for this solver only, as when the main window runs it.
            SolverEnum solver = Software.Solver;
            Software.Solver = SolverEnum.Bradevia;
            try { new InputManager().MakeFileDat(_model, _c.Analyses, _c.LoadFunctions, restart, 1, _dir, file); }
            finally { Software.Solver = solver; }
            lines = File.ReadAllLines(file);
            int at = Array.IndexOf(lines, "applied.loading");
            Assert.Equal(new[] { "initial.loads", "elm.name type value" }, lines.Skip(at + 1).Take(2));
            int beamLoad = Array.FindLastIndex(lines, l => l.StartsWith("F" + _beam.Key + " udl1 "));
            Assert.Equal(new[] { "proportional.loads", "elm.name type value" }, lines.Skip(beamLoad - 2).Take(2));
        }

        [Fact]
        public void ShearResistanceOfAConcreteSection_TakesTheCubeRootOfItsBarsAndConcrete()
        {
            var concrete = new ConcreteMaterial { Key = 16, Name = "C25", fc = 2.5f };
            var bars = new SteelMaterial { Key = 17, Name = "B450", fydCompr = 39.1f };
            _c.Templates.Add(concrete.Key, concrete);
            _c.Templates.Add(bars.Key, bars);
            // 30x50 cm, 4 cm cover, 2Ø16 + 3Ø20 (1344.6 mm²), four Ø10 stirrup legs every 5 cm.
            var rc = new RectangularSectionTemplate { Key = 18, Name = "RC", B = 30, H = 50, Csup = 4, Nsup = 2, Dsup = 1.6f, Ninf = 3, Dinf = 2,
                Ds = 1, Nvb = 4, Sh = 5, MaterialKey = concrete.Key, UnconfinedMaterialKey = concrete.Key, ReinforcementMaterialKey = bars.Key };
            _c.Templates.Add(rc.Key, rc);
            _beam.SectionTemplateKey = rc.Key;

            // z = 460 mm, k = 1 + √(200/460) = 1.6594, ρ = 1344.6/(300·460) = 0.009743:
            // 0.18·k·(100·ρ·25)^(1/3)/1.5 = 0.5772 N/mm² over 300·460 mm² = 79.66 kN, above the
            // minimum 0.3741 N/mm² (51.62 kN); the stirrups (968.7 kN) and struts (517.5 kN) give more.
            Assert.Equal(79.657, new OutputManager().ComputeVrd(_model, _beam, null, DirectionEnum.YLocal, "NTC"), 2);
        }

        [Fact]
        public void LoadingResults_TakesTheLastStepOfEachResultFile_AndMarksAnAnalysisWithoutOneNotStarted()
        {
            Analysis unsolved = Queue(2, "PO2", 1, 20);
            File.WriteAllLines(Path.Combine(_dir, "PO.num"), new[] { "#io1", "step", "1 0.5", "#io1", "step", "2 1.0" });
            OutputManager._resultsDirectory = _dir;
            var om = new OutputManager();
            bool? saving = null;
            om.SavingRequestEvent += done => saving = done;

            om.LoadResultAnalyses(ref _model, _dir, Path.Combine(_dir, "m.hst"));

            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, _pushover.States[1].State);
            Assert.Equal(2, _pushover.States[1].Step);
            Assert.Equal(AnalysisStateEnum.ExecutedNotStarted, unsolved.States[1].State);
            Assert.Equal(0, unsolved.States[1].Step);
            Assert.True(saving);
            // The step reader has no such check: a missing file stops it.
            Assert.Throws<FileNotFoundException>(() => om.ReadFileNumPartition(_model, unsolved.Key, 1, _dir, "", 1));
        }

        [Fact]
        public void AStepOfTheResultFile_IsReadBackIntoTheNodeAndFrameResults()
        {
            // Rows name nodes and frames by their place in the collections (1, 2, 3), two title
            // lines after each block header; the #io1 block before them gives their step.
            File.WriteAllLines(Path.Combine(_dir, "PO.num"), new[] {
                "#io1", "step", "1 0.5",
                "#in2", "nod.n", "--", "2 9 9 9 9 9 9",
                "#io1", "step", "2 1.0",
                "#in2", "nod.n ux uy uz rx ry rz", "--",
                "1 0 0 0 0 0 0", "2 1.0 0 -2.0 0.001 0 0", "3 5.0 0 -8.0 0 0.002 0",
                "#ie31", "elm m1 m2 m3 m4 n t", "--", "F1 100000 200000 -300000 400000 5000 60000" });
            OutputManager._resultsDirectory = _dir;
            var om = new OutputManager();
            om.LoadResultAnalyses(ref _model, _dir, Path.Combine(_dir, "m.hst"));

            om.ReadFileNumPartition(_model, _pushover.Key, 1, _dir, Path.Combine(_dir, "PO.num"), 2);

            // mm to cm; rotations as they are.
            Assert.Equal(new[] { 0.1, 0, -0.2, 0.001, 0, 0 }, _nc2.Status.U);
            Assert.Equal(new[] { 0.5, 0, -0.8, 0, 0.002, 0 }, _nc3.Status.U);
            // N·mm to kN·cm (/10000), N to kN (/1000). End moments 10 and -30 kNcm over L = 300 cm
            // give shears -(10-30)/300 = 0.0667 and -0.0667; 20 and 40 give -0.2 and 0.2.
            double[] F = _column.Status.F;
            Assert.Equal(new[] { 10.0, -30, 20, 40, -5, 5, 6, -6 }, new[] { F[1], F[3], F[5], F[7], F[8], F[9], F[10], F[11] });
            Assert.Equal(20.0 / 300, F[2], 6);
            Assert.Equal(-20.0 / 300, F[0], 6);
            Assert.Equal(-0.2, F[4], 6);
            Assert.Equal(0.2, F[6], 6);
        }

        [Fact]
        public void AModelOpenedWithItsLoadedResults_ReadsTheChosenStep_AndStepZeroPutsTheNodesBack()
        {
            // As the model is saved after LoadResultAnalyses and opened again: the analysis done
            // in 2 steps, no solver indexing and no frame lengths built in this session.
            _pushover.States[1].State = AnalysisStateEnum.ExecutedCompleted;
            _pushover.States[1].Step = 2;
            File.WriteAllLines(Path.Combine(_dir, "PO.num"), new[] {
                "#io1", "step", "1 0.5",
                "#in2", "nod.n ux uy uz rx ry rz", "--", "3 5.0 0 -8.0 0 0.002 0",
                "#ie31", "elm m1 m2 m3 m4 n t", "--", "F1 100000 0 -300000 0 0 0",
                "#io1", "step", "2 1.0",
                "#in2", "nod.n ux uy uz rx ry rz", "--", "3 9 9 9 9 9 9" });
            OutputManager._resultsDirectory = _dir;
            var om = new OutputManager();

            om.ReadFileNumPartition(_model, _pushover.Key, 1, _dir, Path.Combine(_dir, "PO.num"), 1);
            // Step 1's rows, not the later step's; the column's shear over its 300 cm.
            Assert.Equal(new[] { 0.5, 0, -0.8, 0, 0.002, 0 }, _nc3.Status.U);
            Assert.Equal(20.0 / 300, _column.Status.F[2], 6);

            om.ReadFileNumPartition(_model, _pushover.Key, 1, _dir, Path.Combine(_dir, "PO.num"), 0);
            Assert.Equal(new double[6], _nc3.Status.U);
        }
    }
}
