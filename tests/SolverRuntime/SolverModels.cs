using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using UtilityLibrary.Tipi;

namespace Histra.Tests.SolverRuntime
{
    /// <summary>
    /// Small models for the solver tests, built the way the program builds them: templates, a
    /// geometry frame meshed by ModelMesher, a point restraint, a point load through a load
    /// template, a load condition and a combination, and the analysis queued on combination 1.
    /// </summary>
    internal static class SolverModels
    {
        private static bool _logger;
        internal const float E = 21000f, B = 10f, H = 10f, L = 200f, P = 1f, Gamma = 7.85e-5f;

        internal static string NewModelFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "solver007_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            lock (typeof(SolverModels))
            {
                if (!_logger) Logger.CreateInstance(Path.Combine(dir, "log.txt"));
                _logger = true;
            }
            Logger.ShowMessage = false;
            return Path.Combine(dir, name + ".hsf");
        }

        /// <summary>A cantilever along X, fixed at x = 0, loaded by P along -Z at x = L.</summary>
        internal static Model Cantilever(out NodeC tip, bool restrained = true)
        {
            var model = new Model(WizardEnum.Empty);
            model.UserFilePathAndName = NewModelFile("cantilever");
            Collections c = model.Collections;

            AddBeamTemplates(c);
            Node n1 = AddFrame(c, null, 0), n2 = AddFrame(c, n1, L);
            if (restrained)
            {
                var gr = new GeometryPointRestraint(n1.Key);
                c.GeometryPointRestraints.Insert(gr);
            }
            ModelMesher.UpdateComputationalModel(c);

            tip = null;
            foreach (NodeC nc in c.NodeC.Collection.Values)
                if (Math.Abs(c.Nodes.Collection[nc.NodeKey].Point.X - L) < 1e-3) tip = nc;

            if (tip == null) throw new InvalidOperationException("the mesher made no node at the tip");
            AddPointLoad(c, tip);
            return model;
        }

        /// <summary>
        /// A beam along X of two geometry frames meeting at x = L, on a pin at x = 0 and a roller at x = 2L
        /// (both free to turn about Y), loaded by P along -Z at the shared node.
        /// </summary>
        internal static Model TwoFrameBeam(out NodeC mid)
        {
            var model = new Model(WizardEnum.Empty);
            model.UserFilePathAndName = NewModelFile("beam");
            Collections c = model.Collections;
            AddBeamTemplates(c);
            Node n1 = AddFrame(c, null, 0), n2 = AddFrame(c, n1, L), n3 = AddFrame(c, n2, 2 * L);
            c.GeometryPointRestraints.Insert(new GeometryPointRestraint(n1.Key) { R2mechBehaviourType = MechanicalBehaviourTypeEnum.Free });
            c.GeometryPointRestraints.Insert(new GeometryPointRestraint(n3.Key) { U1mechBehaviourType = MechanicalBehaviourTypeEnum.Free, R2mechBehaviourType = MechanicalBehaviourTypeEnum.Free });
            ModelMesher.UpdateComputationalModel(c);
            mid = null;
            foreach (NodeC nc in c.NodeC.Collection.Values)
                if (Math.Abs(c.Nodes.Collection[nc.NodeKey].Point.X - L) < 1e-3) mid = nc;
            AddPointLoad(c, mid);
            return model;
        }

        private static void AddBeamTemplates(Collections c)
        {
            var mat = new ElasticIsotropicMaterial { Name = "steel", Gamma = Gamma };
            mat.SetEandPoisson(E, 0.2f);
            c.Templates.Add(1, mat); mat.Key = 1;
            var sec = new RectangularSectionTemplate { Name = "sec", B = B, H = H, MaterialKey = 1, FrameSectionType = FrameSectionTypeEnum.Elastic };
            c.Templates.Add(2, sec); sec.Key = 2;
            var bct = new BeamColumnTemplate { Name = "beam" };
            bct.ItemList.Add(1, new BeamColumnTemplateItem { Key = 1, ParentKey = 3, L = 1, SectionKey = 2 });
            c.Templates.Add(3, bct); bct.Key = 3;
        }

        /// <summary>A geometric node at x, and the geometry frame from the previous node to it (none for the first).</summary>
        private static Node AddFrame(Collections c, Node from, float x)
        {
            var n = new Node(0, x, 0, 0); n.SetAsGeometric(true); c.Nodes.Insert(n);
            if (from == null) return n;
            var gf = new GeometryFrame { BeamColumnTemplateKey = 3 };
            gf.NodeKeys = new[] { from.Key, n.Key };
            // GeometryFrameOperations.AddInCollection also splits the frames a new one crosses; these
            // cross none, so its path is the insert, the local axes and the segments.
            gf.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, from.Point);
            c.GeometryFrames.Insert(gf);
            GeometryFrameOperations.SetFrameSegments(c, gf);
            return n;
        }

        /// <summary>The live/gravity combination, P along gravity at the node, and the load function.</summary>
        private static void AddPointLoad(Collections c, NodeC at)
        {
            // The self weight stays out and only the point load acts.
            AddLiveLoadCombination(c);
            // A node's point load puts dead loads in its force slot and other kinds in its moment
            // slot (NodeCOperations.ComputePointLoad): the force is a dead load along gravity.
            var lt = new LoadTemplate { Name = "pointload", PurposeType = PurposeTypeEnum.PointLoad };
            lt.LoadtemplateItemList.Add(1, new LoadTemplateItem { Key = 1, IdLoadTemplate = 4, IdLoadCondition = 1, LoadValue = P, IdTypeLoad = TypeLoadEnum.Dead_DLoad, IdLoadDirection = (int)ElementLoadDirectionEnum.Gravity });
            c.Templates.Add(4, lt); lt.Key = 4;
            c.LoadElements.Insert(new PointLoadElement { ElementType = ElementTypeEnum.Node, ElementKey = at.NodeKey, IdLoadTemplate = 4 });

            c.LoadFunctions.Add(1, new LoadFunction { key = 1, typeDiscr = false, DiscrVal = 1 });
            c.LoadFunctionItems.Add(1, new LoadFunctionItem { key = 1, loadFunctionKey = 1, pseudoTime = 0, multiplier = 0 });
            c.LoadFunctionItems.Add(2, new LoadFunctionItem { key = 2, loadFunctionKey = 1, pseudoTime = 1, multiplier = 1 });
        }

        /// <summary>
        /// A live condition Q and the gravity condition G (Action 1, which every model holds), and
        /// combination 1 taking Q with coefficient 1 and G with 0.
        /// </summary>
        internal static void AddLiveLoadCombination(Collections c)
        {
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "Q" });
            c.LoadConditions.Add(2, new LoadCondition { Id = 2, Name = "G", Action = 1 });
            var combo = new LoadCombination("C1", "", LimitStateEnum.Custom) { Key = 1 };
            combo.Coefficient = new DataTable();
            combo.Coefficient.Columns.Add("SubComboName", typeof(string));
            combo.Coefficient.Columns.Add("Q", typeof(CombinationCoefficientData));
            combo.Coefficient.Columns.Add("G", typeof(CombinationCoefficientData));
            DataRow row = combo.Coefficient.NewRow();
            row["SubComboName"] = "1";
            row["Q"] = new CombinationCoefficientData(TypeDataEnum.Number, 1f, TypeDataEnum.Number);
            row["G"] = new CombinationCoefficientData(TypeDataEnum.Number, 0f, TypeDataEnum.Number);
            combo.Coefficient.Rows.Add(row);
            c.LoadCombinations.Add(1, combo);
        }

        /// <summary>Queues an analysis of the given type on combination 1.</summary>
        internal static Analysis Queue(Model model, TypeAnalysisEnum type, int key = 1)
        {
            var an = new Analysis { Key = key, Name = type.ToString(), AnalysisTypeEnum = type, LoadCombinationKey = 1, LoadFunctionKey = 1, InitialAnalysisKey = -1,
                                    Method = AnalysisMethodEnum.StandardNewtonRaphson, IntegrationMethod = IntegratorEnum.LoadControl,
                                    Mult = 1, ConvergenceTolerance = 1e-6, MaxIterations = 20 };
            an.States.Add(1, new AnalysisState { Key = key, Combination = 1, State = AnalysisStateEnum.NotExecutedToBeExecute });
            model.Collections.Analyses.Add(key, an);
            return an;
        }
    }
}
