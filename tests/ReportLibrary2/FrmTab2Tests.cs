using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ModelLibrary;
using Objects.Analyses;
using Objects.ComputationalElements;
using ReportBase;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ReportLibrary2
{
    /// <summary>
    /// The report window (frmTab2, Windows Forms) opened on a model whose pushover was run by the
    /// solver, as the main window opens it. Needs a display: the tests run under xvfb-run.
    /// </summary>
    [Collection("Model")]
    public class FrmTab2Tests
    {
        [Fact]
        public void ReportWindow_OpensOnTheModel_AndListsItsTablesAndTheRunAnalysis()
        {
            Model model = global::Histra.Tests.SolverRuntime.SolverModels.Cantilever(out NodeC tip);
            Analysis an = global::Histra.Tests.SolverRuntime.SolverModels.Queue(model, TypeAnalysisEnum.StaticNonLinear);
            an.DampingMode = false;   // no modal analysis gives the damping frequencies
            new global::SolverRuntime.Program().RunAnalyses(ref model);
            Assert.True(an.States[1].IsExecuted());

            using (var form = new global::ReportLibrary2.frmTab2(model, null, null, null))
            {
                form.Show();
                Application.DoEvents();
                var combo = (ComboBox)form.Controls.Find("analisysCombo", true).Single();
                // "All", then one item per executed state, named after the analysis and its combination.
                Assert.Equal(2, combo.Items.Count);
                Assert.Null(((ReportListItems.CBoxItem)combo.Items[0]).Tag);
                var state = (AnalysisState)((ReportListItems.CBoxItem)combo.Items[1]).Tag;
                Assert.Equal(an.Key, state.Key);
                Assert.Contains(an.Name, combo.Items[1].ToString());
                // The input tables tree: under its root the index and the five groups of tables.
                var input = (TreeView)form.Controls.Find("treeViewInput", true).Single();
                Assert.Equal(6, input.Nodes[0].Nodes.Count);
                // Its labels come from XML/frmTab.xml beside the program, in English.
                Assert.StartsWith("Input Tables (checked: ", input.Nodes[0].Text);
                Assert.Equal("Materials", input.Nodes[0].Nodes[2].Text);
                Assert.Equal("General Report", form.Controls.Find("tabPage1", true).Single().Text);

                // "Add" with "All" chosen puts each executed analysis, at its last step, under the
                // analyses of the output tables, once however often it is pressed.
                var add = (ToolStripButton)typeof(global::ReportLibrary2.frmTab2).GetField("btnAggiungi", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                add.PerformClick();
                add.PerformClick();
                var chosen = (TreeView)form.Controls.Find("treeViewAnalysis", true).Single();
                Assert.Equal(an.Name + " (step: " + an.States[1].Step + ")", chosen.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                form.Close();
            }
        }
    }
}
