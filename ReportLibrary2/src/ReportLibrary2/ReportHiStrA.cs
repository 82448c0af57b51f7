/*
 * Builds a report from a template for a model and its bridge wizard, and answers the template's
 * variable and condition queries. The constructor stores the model, the variable dictionary, the
 * selected tables and the report manager. It then resolves eight fixed unit sets, calls Load with
 * the template, and runs SetCounters to count materials, loads, restraints and analyses in the
 * model. OnVariable turns dictionary entries into text. OnCondition combines the selected tables
 * with those counts and with wizard data to switch template sections on or off. Private builders
 * assemble tables for bridge spans, seismic zone, structure type and soil from the model's
 * collections. CheckVelocity derives a dynamic coefficient and writes its error text into the
 * shared dictionary.
 */
#region "Librerie"
using ReportBase;
using System;
using System.Collections.Generic;
using System.Linq;
using Objects;
using Objects.Template;
using Objects.Material;
using UtilityLibrary;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Loads;
using ModelLibrary.Wizard;
using System.Windows;
using Objects.Analyses;
using Objects.ElementStates;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Objects.ModelProperty;
using System.Data;
using System.Runtime.CompilerServices;
#endregion

namespace ReportLibrary2
{
    internal partial class ReportHiStrA : ReportBase.ReportBase
    {
        #region "Variabili"
        /// <summary>
        /// Model given to the constructor; the counters, tables and CheckVelocity all read their
        /// collections from this instance.
        /// </summary>
        private Model _model;
        /// <summary>
        /// Not cached: each read calls Debug() again.
        /// </summary>
        protected override bool debug
        {
            get { return Debug(); }
        }

        /// <summary>
        /// Caller's dictionary, stored by reference. OnVariable only reads it, but CheckVelocity
        /// adds the "PhiRErr" key, so the caller sees that entry too.
        /// </summary>
        private Dictionary<string, object> dict;
        /// <summary>
        /// Table kinds chosen for output; OnCondition tests membership in this list to decide which
        /// sections apply.
        /// </summary>
        private List<ReportTableEnum> tableselected;
        private int[] RowSpan;
        private int[] ColSpan;
        /// <summary>
        /// Item counters start at zero. SetCounters fills those it computes, and OnCondition pairs
        /// each with a table selection, so a zero count hides that table's section even when the
        /// table is selected.
        /// </summary>
        private int FiberCount = 0;
        private int DalterenCount = 0;
        private int ReinforcedmasonryCount = 0;
        private int ArmoxCount = 0;
        private int NodeCount = 0;
        private int VertexCount = 0;
        private int QuadCount = 0;
        private int RCWallCount = 0;
        private int RestraintCount = 0;
        private int InterfaceCount = 0;
        private int LineRestraintCount = 0;
        private int PointRestraintCount = 0;
        private int FrameCount = 0;
        private int TrussCount = 0;
        private int LineFoundationCount = 0;
        private int SolidCount = 0;

        /// <summary>
        /// These hold deferred LINQ queries over the model templates, so each enumeration filters
        /// the current Templates again. The matching *Count fields are snapshots taken once in
        /// SetCounters.
        /// </summary>
        private IEnumerable<TemplateBase> AreaLoads;
        private IEnumerable<TemplateBase> LineLoads;
        private IEnumerable<TemplateBase> PointLoads;
        private IEnumerable<TemplateBase> VehicleLoads;
        private int AreaLoadCount = 0;
        private int LineLoadCount = 0;
        private int PointLoadCount = 0;
        private int VaultLoadCount = 0;
        private int VehicleLoadCount = 0;
        private int LoadConditionCount = 0;
        private int LoadCombinationCount = 0;

        /// <summary>
        /// Returned as is for the "FirstOutputTab" condition.
        /// </summary>
        private Boolean FirstOutputTab = false;

        private int CBPlateCount = 0;
        private int CBRigidCount = 0;
        private int OOPStressCheckersCount = 0;

        private int MasonryMaterialCount = 0;
        /// <summary>
        /// Becomes true as soon as any masonry material template has ortpf set, and nothing in this
        /// class resets it.
        /// </summary>
        private Boolean someMasonryMaterialOrto = false;
        private int NewMaterial = 0;
        private int ReinforcedConcreteCount = 0;
        private int SteelMaterialCount = 0;
        private int FiberMaterialCount = 0;
        private int ElasticMaterialCount = 0;
        private int GeotecnicalMaterialCount = 0;
        private int FrameSectionReinforcementCount = 0;
        private int FrameSectionFRPCount = 0;
        private int FrameSectionCAMCount = 0;

        private int ModeljointCount = 0;
        private int NonSeismicCount = 0;
        private int AnalysisCount = 0;
        private int AnalysisPOCount = 0;
        private int AnalysisModalCount = 0;
        private int NumOfEigenModes = 0;
        private bool MasonryReinforceUsed;
        /// <summary>
        /// Stored from the constructor, where they default to null and -1.
        /// </summary>
        private List<object[]> EnvelopeList;
        private int EnvelopIndex;
        private bool _GeoAddOn = false;
        private Boolean showReportLegend;

        /// <summary>
        /// Taken from the static Model.wizardBridge and not from the model instance passed in.
        /// SetCounters checks it for null, but the span conditions in OnCondition call it directly.
        /// </summary>
        private WizardBridge wizard;
        /// <summary>
        /// Set in SetCounters from the two abutments and from the pier and span collections; they
        /// stay false and zero when there is no wizard.
        /// </summary>
        private Boolean someAbutmentReinforce = false;
        private int piersCount = 0;
        private int spansCount = 0;

        /// <summary>
        /// Fixed unit sets, resolved once in the constructor, so table builders can give a column a
        /// specific unit set whatever the rest of the report uses.
        /// </summary>
        private UtilityLibrary.Units.UnitSet UnitsNm;
        private UtilityLibrary.Units.UnitSet UnitsNcm;
        private UtilityLibrary.Units.UnitSet UnitsNmm;
        private UtilityLibrary.Units.UnitSet UnitsKgm;
        private UtilityLibrary.Units.UnitSet UnitsKNm;
        private UtilityLibrary.Units.UnitSet UnitsKNcm;
        private UtilityLibrary.Units.UnitSet UnitsKgcm;
        private UtilityLibrary.Units.UnitSet UnitsKNkmh;

        private ReportManager reportManager;
        private object[] currentAn;

        /// <summary>
        /// Letter constants for building labels. Greekj and Greekf hold the same φ, and GreekJJ and
        /// GreekFF the same Φ, so either name gives the same text.
        /// </summary>
        public const string Greeka = "α";
        public const string GreekAA = "A";
        public const string Greekb = "β";
        public const string GreekBB = "B";
        public const string Greekc = "χ";
        public const string GreekCC = "C";
        public const string Greekd = "δ";
        public const string GreekDD = "Δ";
        public const string Greeke = "ε";
        public const string GreekEE = "E";
        public const string Greekf = "φ";
        public const string GreekFF = "Φ";
        public const string Greekg = "γ";
        public const string GreekGG = "Γ";
        public const string Greekh = "η";
        public const string GreekHH = "H";
        public const string Greeki = "ι";
        public const string GreekII = "Ι";
        public const string Greekj = "φ";
        public const string GreekJJ = "Φ";
        public const string Greekk = "κ";
        public const string GreekKK = "K";
        public const string Greekl = "λ";
        public const string GreekLL = "Λ";
        public const string Greekm = "μ";
        public const string GreekMM = "M";
        public const string Greekn = "ν";
        public const string GreekNN = "N";
        public const string Greeko = "o";
        public const string GreekOO = "O";
        public const string Greekp = "π";
        public const string GreekPP = "Π";
        public const string Greekq = "θ";
        public const string GreekQQ = "Θ";
        public const string Greekr = "ρ";
        public const string GreekRR = "R";
        public const string Greeks = "σ";
        public const string GreekSS = "Σ";
        public const string Greekt = "τ";
        public const string GreekTT = "T";
        public const string Greeku = "υ";
        public const string GreekUU = "Y";
        public const string Greekw = "ω";
        public const string GreekWW = "Ω";
        public const string Greekx = "ξ";
        public const string GreekXX = "Ξ";
        public const string Greeky = "ψ";
        public const string GreekYY = "Ψ";
        public const string Greekz = "ζ";
        public const string GreekZZ = "Ζ";

        private int ww = -1;
        private SortedList<int, string> frmTab_Msg = new SortedList<int, string>();
        private bool first = true;

        #endregion

        #region "Metodi e Funzioni"        
        /// <summary>
        /// Runs base(null), then stores the arguments. Load and SetCounters run last, so any
        /// counter read while Load runs still holds its initial zero. GeoAddOn and _currentAn are
        /// optional; GeoAddOn is not stored in this constructor.
        /// </summary>
        public ReportHiStrA(Model model, String template, Dictionary<string, object> dict, List<ReportTableEnum> _tableselected, ReportManager _reportManager, Boolean FirstOutputTab = false, List<object[]> EnvelopeList = null, int EnvelopIndex = -1, bool GeoAddOn = false, object[] _currentAn = null) : base(null)
        {
            _model = model;
            this.dict = dict;
            tableselected = _tableselected;
            this.FirstOutputTab = FirstOutputTab;
            this.EnvelopeList = EnvelopeList;
            this.EnvelopIndex = EnvelopIndex;
            showReportLegend = true;
            // The wizard can be null here; when it is, _definition stays null.
            wizard = Model.wizardBridge;
            if (wizard != null)
            {
                // _definition is assigned only here, so CheckVelocity and the RAILWIZARD condition
                // depend on a wizard having been present.
                _definition = wizard.GetBridgeDefinition();
            }

            currentAn = _currentAn;
            // One lookup per UnitSetEnum value, kept in the matching Units* field for later table
            // columns.
            UnitsNm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_m_s_deg);
            UnitsNcm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_cm_s_deg);
            UnitsNmm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitsKgm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kgf_m_s_deg);
            UnitsKNm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            UnitsKNcm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg);
            UnitsKgcm = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kgf_cm_s_deg);
            UnitsKNkmh = UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_km_h_dec);

            this.reportManager = _reportManager;

            // The template is loaded only after the dictionary, the table selection and the report
            // manager are in place.
            Load(template);

            // Called once per instance. Its material and restraint counters grow with +=, so a
            // second call would double them.
            SetCounters();
        }

        /// <summary>
        /// Converts a flag to the Italian yes/no words used in the report: false gives "no" and
        /// true gives "si". It is a private overload with a Boolean parameter and does not replace
        /// object.ToString().
        /// </summary>
        private string ToString(Boolean val)
        {
            if (val == false)
            {
                return "no";
            }
            return "si";
        }

        /// <summary>
        /// Bridge definition read from the wizard; it supplies the mode number, the dynamic
        /// coefficient and the rail-bridge test.
        /// </summary>
        private BridgeDefinition _definition;
        /// <summary>
        /// Backs the CHECKVELOCITY condition and is false unless set elsewhere.
        /// </summary>
        private bool _CheckVelocity;
        /// <summary>
        /// Finds the natural frequency n0 of the definition's chosen mode, passes it to
        /// GetDynamicCoefficient and returns that call's phi and bounds through the out parameters.
        /// The method returns true only when veriFuso comes back exactly "Yes" (ordinal,
        /// case-sensitive). It needs _definition to be non-null.
        /// </summary>
        private bool CheckVelocity(out float n0, out String veriFuso, out double n0min, out double n0max, out float Lphi, out float phi)
        {
            String c = "test";
            n0 = 0;
            float qmin, qref, Tmin, Tmax;

            //Viene acquisita la frequenza desiderata (n0 va in hertz)
            if (_model.Collections.GetModalAnalysesExecuted().Count > 0)
            {
                // Only the first executed modal analysis is used, even when several exist.
                Analysis an = _model.Collections.GetModalAnalysesExecuted().First().Value;
                // The mode must lie between 1 and the step of the analysis's first state. For
                // example, Mode = 3 with Step = 10 reads mode 3's frequency, while Mode = 0 or
                // Mode = 11 leaves n0 at 0 when it is passed on.
                if (_definition.Mode > 0 && _definition.Mode <= an.States.First().Value.Step)
                {
                    ModalValues mv = new ModalValues();
                    // Frequency values come from the output database under this analysis key and
                    // mode number; Fn is converted to float for n0.
                    DBModelManager.dbOutputManager.GetModalValues(an.Key, _definition.Mode, out mv);
                    n0 = Convert.ToSingle(mv.Fn);
                }
            }

            //Viene determinato con la condizione di odd la correttezza
            veriFuso = "No";
            // GetDynamicCoefficient may rewrite n0 through ref, and sets c and veriFuso.
            phi = _definition.GetDynamicCoefficient(ref n0, out c, out veriFuso, out n0min, out n0max, out Lphi, out qmin, out Tmin, out Tmax, out qref);


            // Dictionary.Add throws ArgumentException if "PhiRErr" is already present, so this
            // method can run only once per dictionary.
            dict.Add("PhiRErr", c);
            // Any other text, including "yes" in lower case, counts as not satisfied.
            if (veriFuso == "Yes")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Output HTM
        /// </summary>
        public override ReportBase.ReportBase.OutputType outputType
        {
            // Returns the public field below, so a caller can change the output type after
            // construction.
            get
            {
                return _OutputType;
            }
        }
        /// <summary>
        /// Defaults to HTML output.
        /// </summary>
        public ReportBase.ReportBase.OutputType _OutputType = OutputType.htm;

        /// <summary>
        /// Fills the count fields and the load queries from the model, plus the bridge fields when
        /// a wizard exists. OnCondition depends on these values.
        /// </summary>
        private void SetCounters()
        {
            if (wizard != null)
            {

                // Index 0 reads the left abutment and index 1 the right one. The flag is set if
                // either abutment is reinforced on either side, so the result is an OR over four
                // booleans.
                for (int i = 0; i <= 1; i++)
                {
                    Abutment abut = (i == 0) ? wizard.GetBridgeLeftAbutment() : wizard.GetBridgeRigthAbutment();
                    if (abut.isReinfLeft || abut.isReinfRight)
                    {
                        someAbutmentReinforce = true;
                    }
                }
                // Count() enumerates each wizard collection once here; later changes to the bridge
                // do not update these values.
                piersCount = wizard.GetBridgePiers().Count();
                spansCount = wizard.GetBridgeSpans().Count();
            }

            // Quads drives both the ELEMENTI section and every QUAD output condition.
            QuadCount = _model.Collections.Quads.Values.Count();

            // Only AreaLoads, LineLoads, PointLoads and VehicleLoads are kept as fields. Each
            // count is taken right after its query is built.
            AreaLoads = _model.Collections.Templates.Values.Where(x => x.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad);
            AreaLoadCount = AreaLoads.Count();

            LineLoads = _model.Collections.Templates.Values.Where(x => x.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.LineLoad);
            LineLoadCount = LineLoads.Count();

            PointLoads = _model.Collections.Templates.Values.Where(x => x.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.PointLoad);
            PointLoadCount = PointLoads.Count();

            // Vault load templates are only counted, so the query is kept local.
            IEnumerable<TemplateBase> VaultLoads = _model.Collections.Templates.Values.Where(x => x.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.VaultLoad);
            VaultLoadCount = VaultLoads.Count();

            VehicleLoads = _model.Collections.Templates.Values.Where(x => x.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.VehicleLoad);
            VehicleLoadCount = VehicleLoads.Count();

            // Load combinations come from a method call, not from a stored collection.
            LoadConditionCount = _model.Collections.LoadConditions.Count();
            LoadCombinationCount = _model.Collections.GetLoadCombinations().Count();

            // Node count is read here, while the loop below sorts material templates by
            // PurposeType; each template adds to at most one material counter.
            NodeCount = _model.Collections.Nodes.Count;
            foreach (TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial)
                {
                    MasonryMaterialCount += 1;
                    // The cast assumes every MasonryMaterial template is a MasonryMaterial
                    // instance; any other type would throw InvalidCastException.
                    if (((MasonryMaterial)template).ortpf) someMasonryMaterialOrto = true;
                }

                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial)
                {
                    SteelMaterialCount += 1;
                }

                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.GeotecnicalMaterial)
                {
                    GeotecnicalMaterialCount += 1;
                }

                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.ElasticMaterial)
                {
                    ElasticMaterialCount += 1;
                }

                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.FiberMaterial)
                {
                    FiberMaterialCount += 1;
                }
            }

            FiberCount = _model.Collections.Fibers.Count;
            // Every restraint adds to RestraintCount, and only Line restraints also add to
            // LineRestraintCount. For example, 3 line and 2 other restraints give 5 and 3.
            foreach (var rt in _model.Collections.Restraints.Collection.Values)
            {
                if (rt.Type == UtilityLibrary.Tipi.TypeRestraintEnum.Line)
                {
                    LineRestraintCount += 1;
                }
                RestraintCount += 1;
            }

            AnalysisCount = _model.Collections.Analyses.Count();
            ModeljointCount = _model.Collections.ModelPoints.Count;

            // Push-over sections need static nonlinear analyses, and modal analyses are counted
            // separately; other analysis types are only in AnalysisCount.
            AnalysisPOCount = _model.Collections.Analyses.Values.Where(x => x.AnalysisTypeEnum == UtilityLibrary.Tipi.TypeAnalysisEnum.StaticNonLinear).Count();
            AnalysisModalCount = _model.Collections.Analyses.Values.Where(x => x.AnalysisTypeEnum == UtilityLibrary.Tipi.TypeAnalysisEnum.Modal).Count();


            // Truss elements feed both the ELEMENTI section and the TRUSS condition.
            TrussCount = _model.Collections.Truss.Count;


        }

        #endregion

        #region "Events Report"
        /// <summary>
        /// Progress notifications are ignored.
        /// </summary>
        protected override void OnProgress(int paragraphIndex)
        {
        }

        /// <summary>
        /// Returns null when the name is missing or its value is null. Strings come back unchanged,
        /// and int, float and double use parameterless ToString, so the current culture sets the
        /// decimal separator (2.5 shows as "2,5" under an Italian culture). Any other boxed type,
        /// such as bool, long or decimal, also gives null.
        /// </summary>
        protected override String OnVariable(String name)
        {
            Object valobj = null;
            if (dict.ContainsKey(name))
            {
                valobj = dict[name];
            }
            if (valobj == null)
            {
                return null;
            }

            String text = valobj as String;
            if (text != null) { return text; }
            // The is tests match exact boxed types, so a boxed short or long is not treated as
            // int.
            if (valobj is int) { return ((int)valobj).ToString(); }
            if (valobj is float) { return ((float)valobj).ToString(); }
            if (valobj is double) { return ((double)valobj).ToString(); }
            return null;
        }

        int[] decimalPlaces;

        /// <summary>
        /// Seleziona condizione
        /// </summary>
        protected override bool OnCondition(String condition)
        {
            // Maps each condition name to a boolean. Most section names are true when at least one
            // of their tables is selected and the model has items of that kind. Names not listed
            // give false.
            switch (condition)
            {
                case "FirstOutputTab":
                    return FirstOutputTab;
                case "GEOMETRIA":
                    // Geometry depends only on which tables are selected, not on model counts.
                    return tableselected.Contains(ReportTableEnum.BridgeData) ||
                        tableselected.Contains(ReportTableEnum.BridgeGeometry) ||
                        tableselected.Contains(ReportTableEnum.BridgeAdvanced) ||
                        tableselected.Contains(ReportTableEnum.SpalleGeom) ||
                        tableselected.Contains(ReportTableEnum.SpalleFond) ||
                        tableselected.Contains(ReportTableEnum.SpalleReinf) ||
                        tableselected.Contains(ReportTableEnum.PileGeom) ||
                        tableselected.Contains(ReportTableEnum.PileFond) ||
                        tableselected.Contains(ReportTableEnum.PileReinf) ||
                        tableselected.Contains(ReportTableEnum.Campate) ||
                        tableselected.Contains(ReportTableEnum.Timapni) ||
                        tableselected.Contains(ReportTableEnum.CrossSection) ||
                        tableselected.Contains(ReportTableEnum.Backfill) ||
                        tableselected.Contains(ReportTableEnum.Tronchi);
                case "MATERIALI":
                    // && binds tighter than ||, so each selection is paired with its own count.
                    // Selecting SteelMaterials with no steel material adds nothing.
                    return tableselected.Contains(ReportTableEnum.MasonryMaterialsFlex) && MasonryMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.MasonryMaterialsShear) && MasonryMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.MasonryMaterialsSliding) && MasonryMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.SteelMaterials) && SteelMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.FiberMaterials) && FiberMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.GeotecnicalMaterials) && GeotecnicalMaterialCount > 0 ||
                        tableselected.Contains(ReportTableEnum.ElasticMaterials) && ElasticMaterialCount > 0;
                case "ELEMENTI":
                    return tableselected.Contains(ReportTableEnum.Nodes) && NodeCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Quads) && QuadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Vertex) && VertexCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Solids) && SolidCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Frames) && FrameCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Truss) && TrussCount > 0 ||
                        tableselected.Contains(ReportTableEnum.Fibers) && FiberCount > 0 ||
                        tableselected.Contains(ReportTableEnum.LineRestraints) && LineRestraintCount > 0 ||
                        tableselected.Contains(ReportTableEnum.PointRestraints) && PointRestraintCount > 0;
                case "CARICHI":
                    return tableselected.Contains(ReportTableEnum.Arealoads) && AreaLoadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.LineLoads) && LineLoadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.PointLoads) && PointLoadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.LoadElements) && _model.Collections.LoadElements.Count > 0 ||
                        tableselected.Contains(ReportTableEnum.VaultLoads) && VaultLoadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.VehicleLoads) && VehicleLoadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.LoadConditions) && LoadConditionCount > 0 ||
                        tableselected.Contains(ReportTableEnum.LoadsCombinations) && LoadCombinationCount > 0;
                case "ANALISI":
                    // SolverParameters alone is enough to make the analysis section true, whatever
                    // the model contains.
                    return tableselected.Contains(ReportTableEnum.ModelJoint) && ModeljointCount > 0 ||
                        tableselected.Contains(ReportTableEnum.AnalysisDefinition) && AnalysisCount > 0 ||
                        tableselected.Contains(ReportTableEnum.SolverParameters);
                case "STRUCTURE":
                    return tableselected.Contains(ReportTableEnum.PushOver) && AnalysisPOCount > 0;
                case "NODES":
                    return tableselected.Contains(ReportTableEnum.NodeDispl) && NodeCount > 0;
                case "QUAD":
                    return tableselected.Contains(ReportTableEnum.QuadGdispl) && QuadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.QuadNodeDispl) && QuadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.QuadStressEdges) && QuadCount > 0 ||
                        tableselected.Contains(ReportTableEnum.QuadShear) && QuadCount > 0;
                case "VERTEX":
                    return tableselected.Contains(ReportTableEnum.VertexGdispl) && VertexCount > 0 ||
                        tableselected.Contains(ReportTableEnum.VertexNodeDispl) && VertexCount > 0 ||
                        tableselected.Contains(ReportTableEnum.VertexStressEdges) && VertexCount > 0;
                case "BEAMS":
                    return tableselected.Contains(ReportTableEnum.DispAndForceNodeBeams) && FrameCount > 0;
                case "TRUSS":
                    return tableselected.Contains(ReportTableEnum.TrussResponce) && TrussCount > 0;
                case "RESTRAINTS":
                    return tableselected.Contains(ReportTableEnum.RestraintStress) && RestraintCount > 0;
                case "INTERFACES":
                    return tableselected.Contains(ReportTableEnum.InterfaceStress) && InterfaceCount > 0;
                case "FIBERS":
                    return tableselected.Contains(ReportTableEnum.FiberStress) && FiberCount > 0;
                case "SINGLESPAN":
                    // These four cases split on the wizard's span count: 1, 2, 3, or more than 3.
                    // A count of 0 makes all four false, and a null wizard throws.
                    return wizard.CountSpan() == 1;
                case "DOUBLESPAN":
                    return wizard.CountSpan() == 2;
                case "TRIPLESPAN":
                    return wizard.CountSpan() == 3;
                case "MULTISPAN":
                    return wizard.CountSpan() > 3;
                case "CHECKVELOCITY":
                    // Only returns the stored flag; CheckVelocity's result does not reach this
                    // condition on its own.
                    return _CheckVelocity;
                case "INDEXIN":
                    return tableselected.Contains(ReportTableEnum.INDEXIN);
                case "INDEXOUT":
                    return tableselected.Contains(ReportTableEnum.INDEXOUT);
                case "RAILWIZARD":
                    // Needs _definition, which exists only when the constructor found a wizard.
                    return _definition.IsRailBridge();
            }
            return false;

        }
        #endregion



        #region "FUNZIONI GENERALI TABELLE"
        /// <summary>
        /// Builds a table of bridge size: total span count and length in the first two columns,
        /// then arch rise, clear span and thickness for each span, one row per span.
        /// </summary>
        private Table TableBridgeDimension()
        {
            // costanti
            int numCol = 5;

            //Tabella
            Table table1 = CreateTab(numCol, "Dimensioni ponte", "StileTab", "TitoloTab");

            //Creazione intestazione campate
            AddMainColumn(ref table1, new String[] { "Campate", "Lunghezza", "Dati delle Volte", "", "" });
            // The header has five entries. The third gets a column span of 2 to cover Freccia and
            // Luce, and the fourth, empty, sits under that group.
            SetColSpanHeader(ref table1, new int[] { 1, 1, 2, 1, 1 });

            //Creazione intestazione freccia luce spessore
            AddMainColumn(ref table1, new String[] { "", "", "Freccia", "Luce", "Spessore" }); // freccia, luce, spessore
            // A row span of 2 lets Campate and Lunghezza cover both header rows, while the three
            // arch columns sit only in the second row.
            SetRowSpanHeader(ref table1, new int[] { 2, 2, 1, 1, 1 });
            // Only the four numeric columns get a dimension figure. The thickness column uses the
            // N-cm unit set and the others the N-m set.
            AddUnitsColumn(ref table1, new object[] { null, DimensionalFigureEnum.Moment, DimensionalFigureEnum.Moment, DimensionalFigureEnum.Moment, DimensionalFigureEnum.Moment }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNcm });

            //Creazione DataRow
            int ns = wizard.getNumOfSpan();
            // Read once, so every span row repeats the same span count and total length.
            float lunghezza = wizard.getLenghtBridge();
            int i = 0;
            foreach (Span item in wizard.GetBridgeSpans())
            {
                // Each row repeats ns and the total length, followed by that span's f, L and Tb.
                Row row = SetRow(ref table1, new object[] { ns, lunghezza, item.f, item.L, item.Tb });
                if (i == 0)
                {
                    // Only the first row gets a row span of ns on its first two cells. For
                    // example, 3 spans give those cells a span of 3. This assumes getNumOfSpan
                    // matches the number of spans enumerated.
                    SetRowSpanDataRow(ref row, new int[] { ns, ns, 1, 1, 1 });
                }
                i++;
            }

            //Creazione legenda dati
            if (showReportLegend)
            {
                // Legend entries follow the header layout: the arch fields come after a centred
                // title and carry a leading space in their names.
                table1.legend.AddField("Campate", "numero delle arcate;");
                table1.legend.AddField("Lunghezza", "lunghezza totale del ponte;");
                table1.legend.AddTitle("Dati delle Volte", Alignment.Center, "TitoloLegend");
                table1.legend.AddField(" Freccia", "freccia della volta all'intradosso;");
                table1.legend.AddField(" Luce", "luce libera della volta;");
                table1.legend.AddField(" Spessore", "spessore strutturale del piano d'imposta della volta.");
                table1.legend.style = "StileLegend";
            }

            return table1;
        }
        /// <summary>
        /// Builds a single-row table with region, location, latitude, longitude and ground
        /// acceleration from the model's building info and spectral responses.
        /// </summary>
        private Table TableZonasismica()
        {
            // costanti
            int numCol = 5;

            //Tabella
            Table table1 = CreateTab(numCol, "Zona sismica", "StileTab", "TitoloTab");

            //Creazione intestazione
            AddMainColumn(ref table1, new String[] { "Regione", "Località", "Coordinate geografiche", "", "ag (10% in 50 anni)" });
            SetColSpanHeader(ref table1, new int[] { 1, 1, 2, 1, 1 });

            //Creazione intestazione latitudine longitudine
            AddMainColumn(ref table1, new String[] { "", "", "Latitudine", "Longitudine", "" });
            // Only the latitude and longitude headers get a row span of 1; the other three columns
            // cover both header rows.
            SetRowSpanHeader(ref table1, new int[] { 2, 2, 1, 1, 2 });

            //Creazione DataRow
            var modelProperty = _model.Collections.ModelProperty;
            // The Località column shows BuildingInfo.Province. The acceleration comes from the
            // last spectral response, and Enumerable.Last throws InvalidOperationException when
            // there is none.
            Row row1 = SetRow(ref table1, new object[] { modelProperty.BuildingInfo.Region, modelProperty.BuildingInfo.Province, modelProperty.BuildingInfo.Latitude, modelProperty.BuildingInfo.Longitude, _model.Collections.SpectralResponses.Values.Last().AgToString() });
            SetRowSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });
            SetColSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });

            //Creazione legenda dati
            if (showReportLegend)
            {
                table1.legend.AddField("Regione", "nome della Regione;");
                table1.legend.AddField("Località", "nome della Località;");
                table1.legend.AddTitle("Coordinate geografiche", Alignment.Center, "TitoloLegend");
                table1.legend.AddField("Latitudine", "latitudine in gradi sessadecimali;");
                table1.legend.AddField("Longitudine", "longitudine in gradi sessadecimali;");
                table1.legend.AddField("ag (10% in 50 anni)", "accelerazione al suolo.");
                table1.legend.style = "StileLegend";
            }

            return table1;
        }
        /// <summary>
        /// Builds a single-row table of construction type, use class, nominal life, use coefficient
        /// and reference period from the model's VitaUtile settings.
        /// </summary>
        private Table TableTipologiastruttura()
        {
            // costanti
            int numCol = 5;

            //Tabella
            Table table1 = CreateTab(numCol, "Tipologia struttura", "StileTab", "TitoloTab");

            //Creazione intestazione
            AddMainColumn(ref table1, new String[] { "Tipo di costruzione", "Classe d'uso", "Vn", "Cu", "Vr" });
            SetColSpanHeader(ref table1, new int[] { 1, 1, 1, 1, 1 });
            // The unit row uses literal "anni" labels for the two time columns and passes no unit
            // sets.
            AddUnitsColumn(ref table1, new object[] { null, null, "anni", null, "anni" }, null);

            //Creazione DataRow
            var modelProperty = _model.Collections.ModelProperty;
            Row row1 = SetRow(ref table1, new object[] { modelProperty.VitaUtile.TipoDiCostruzione, modelProperty.VitaUtile.ClasseDiUso, modelProperty.VitaUtile.VitaNominale, modelProperty.VitaUtile.CoefficienteUso, modelProperty.VitaUtile.PeriodoDiRiferimento });
            SetRowSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });
            SetColSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });

            //Creazione legenda dati
            if (showReportLegend)
            {
                table1.legend.AddField("Tipo di costruzione", "tipo di costruzione (tab. 2.4.I - NTC18);");
                table1.legend.AddField("Classe d'uso", "classe d'uso legata all'interruzione di operatività o al collasso;");
                table1.legend.AddField("Vn", "vita nominale durante la quale l'opera mantenga specifici livelli prestazionali;");
                table1.legend.AddField("Cu", "coefficiente d'uso;");
                table1.legend.AddField("Vr", "periodo di riferimento.");
                table1.legend.style = "StileLegend";
            }

            return table1;
        }
        /// <summary>
        /// Builds a single-row table of soil category and topographic data: condition, slope
        /// height, building level and St, from the model's Soil settings.
        /// </summary>
        private Table TableCaratterizzazionesuolo()
        {
            // costanti
            int numCol = 5;

            //Tabella
            Table table1 = CreateTab(numCol, "Caratterizzazione suolo", "StileTab", "TitoloTab");

            //Creazione intestazione
            AddMainColumn(ref table1, new String[] { "Categoria suolo", "Condizione topografica", "", "", ""});
            // "Condizione topografica" spans the four columns after the soil category; the
            // remaining span entries are placeholders for the covered cells.
            SetColSpanHeader(ref table1, new int[] { 1, 4, 1, 1, 1 });

            AddMainColumn(ref table1, new String[] { "", "Condizione", "H<sub>pendio</sub>", "H<sub>edificio</sub>", "St"});
            // The two height columns get a length-type dimension figure in N-m units; condition
            // and St have no unit.
            AddUnitsColumn(ref table1, new object[] { null, null, DimensionalFigureEnum.Moment, DimensionalFigureEnum.Moment, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });
            // Only Categoria suolo spans both header rows; the four topographic headers stay in
            // the second row.
            SetRowSpanHeader(ref table1, new int[] { 2, 1, 1, 1, 1 });

            //Creazione DataRow
            var modelProperty = _model.Collections.ModelProperty;
            // SlopeHeight fills H<sub>pendio</sub> and SlopeLevel fills H<sub>edificio</sub>, in
            // header order.
            Row row1 = SetRow(ref table1, new object[] { modelProperty.Soil.CatSuolo, modelProperty.Soil.CatTopo, modelProperty.Soil.SlopeHeight, modelProperty.Soil.SlopeLevel, modelProperty.Soil.St});
            SetRowSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });
            SetColSpanDataRow(ref row1, new int[] { 1, 1, 1, 1, 1 });


            //Creazione legenda dati
            if (showReportLegend)
            {
                // The topographic legend items come after a centred title and carry a leading
                // space, as in the bridge dimension table.
                table1.legend.AddField("Categoria suolo", "categoria di sottosuolo (tab. 3.2.II - NTC18);");
                table1.legend.AddTitle("Condizione topografica", Alignment.Center, "TitoloLegend");
                table1.legend.AddField(" Condizione", "categoria topografica (tab. 3.2.III - NTC18);");
                table1.legend.AddField(" H<sub>pendio</sub>", "altezza del pendio o cresta;");
                table1.legend.AddField(" H<sub>edificio</sub>", "quota di fondazione dell'edificio rispetto alla base del pendio;");
                table1.legend.AddField(" St", "coefficiente di amplificazione topografica (tab. 3.2.V - NTC18).");
                table1.legend.style = "StileLegend";
            }

            return table1;
        }

        #endregion
    }
}
