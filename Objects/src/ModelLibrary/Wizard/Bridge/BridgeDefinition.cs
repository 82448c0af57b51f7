/*
 * Keeps the stored parameters of a wizard-built bridge (deck width, lanes in wn, binaries, masonry
 * walls, trunks, z levels, load and dynamic options) and derives geometry and table-based defaults
 * from them. Most methods branch on Wizard, which is read from the Model singleton on every
 * access: RailBridge and RoadBridge work on the wn lane list, while RailBridge2 works on Binaries
 * and the two MasonryBridgeWalls. The curvature methods walk Trunks in key order and move a local
 * reference system to each trunk's curved end, so GetCurvaturaCorrezione maps a straight abscissa
 * and offset onto the arcs and GetInvertCurvaturaCorrezione maps a point back. Defaults for
 * spandrel width, angles and span thickness come from Operations.Interpola over fixed tables, and
 * GetDynamicCoefficient picks one of two coefficient procedures.
 */
using Microsoft.Xna.Framework;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Template;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Properties marked SavedToDb and Serialize form the stored state. The constructor that takes
    /// a wizard fills default trunk, lanes, binaries and walls and then runs init. The
    /// parameterless constructor leaves the lists empty.
    /// </summary>
    [Serializable]
    public class BridgeDefinition
    {
        [SavedToDb("dbo.BridgeDefinition"), Name("Key")]
        public int Key { get { return _key; } set { _key = value; } }
        private int _key;
        private float _widthTopPile;
        private bool _IsCheckBoxLuceO;
        private float _TicknessBallast;
        private float _TicknessRiempimento;

        /// <summary>
        /// For every wizard except RailBridge2 the getter recomputes the width as the sum of the
        /// lane widths and overwrites _width, so a value set here lasts only until the next read.
        /// With the default RailBridge lanes (40+150+150+150+40) it reads 530, even right after
        /// init sets 600.
        /// </summary>
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Width", Changed = true)]
        public float Width
        {
            get
            {
                // The getter changes state: reading Width also updates the backing field.
                if (Wizard != WizardEnum.RailBridge2)
                    _width = calculateWidth();
                return (_width);
            }
            set
            {
                _width = value;
            }
        }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("WidthTopPile", Changed = true)]
        public float WidthTopPile { get { return _widthTopPile; } set { _widthTopPile = value; } }
        /// <summary>
        /// Uses the same backing field as WidthTopPile, so writing either property changes both.
        /// This alias has no Serialize or SavedToDb attribute.
        /// </summary>
        public float Width2 { get { return _widthTopPile; } set { _widthTopPile = value; } }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsWidthTopPileCustom", Changed = true)]
        public bool IsWidthTopPileCustom { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Nl", Changed = true)]
        public float Nl { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Nt", Changed = true)]
        public float Nt { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("InclinationAngle", Changed = true)]
        public float InclinationAngle { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("Slope", Changed = true)]
        public float Slope { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("VehicleLoad", Changed = true)]
        public int VehicleLoad { get; set; } = -1;

        /// <summary>
        /// Every read goes through VehicleLoads and so through GetVehicleLoads, which can rewrite
        /// VehicleLoad and VehicleLoadsNew. Reading the name therefore has side effects. It returns
        /// an empty string when there is no list or the index falls outside it.
        /// </summary>
        [Serialize("VehicleLoadName", Changed = true)]
        public string vehicleLoadName { get { var loads = VehicleLoads; if (loads == null || VehicleLoad < 0 || VehicleLoad >= loads.Length) return ""; else return loads[VehicleLoad]; } }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsVehicleLoad", Changed = true)]
        public bool IsVehicleLoad { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("VehicleLoadsNew", Changed = true)]
        public bool VehicleLoadsNew { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("NumVehicles", Changed = true)]
        public int NumVehicles { get { return (_NumVehicles); } set { _NumVehicles = value; } }
        /// <summary>
        /// Defaults to one vehicle.
        /// </summary>
        private int _NumVehicles = 1;

        /// <summary>
        /// Prefix for binary names. AddBinary and ReorderId add a space and a one-based number,
        /// which gives "Binario 1", "Binario 2" and so on.
        /// </summary>
        private string NameBinaryDefault = "Binario";

        /// <summary>
        /// Nothing is cached. Each access rebuilds the list from the model's current templates and
        /// may re-resolve VehicleLoad.
        /// </summary>
        public string[] VehicleLoads
        {
            get { return (GetVehicleLoads(Model.GetIstance().Collections.Templates)); }
        }

        /// <summary>
        /// A template with this exact name is left out of the list that GetVehicleLoads builds from
        /// templates.
        /// </summary>
        public string ZeroVehicleLoadName = "ZeroLoadVehicle";

        [SavedToDb("dbo.BridgeDefinition"), Serialize("RoadGroupAction1", Changed = true)]
        public bool RoadGroupAction1 { get; set; } = true;

        [SavedToDb("dbo.BridgeDefinition"), Serialize("RoadGroupAction2a", Changed = true)]
        public bool RoadGroupAction2a { get; set; } = true;

        [SavedToDb("dbo.BridgeDefinition"), Serialize("RoadGroupAction3", Changed = true)]
        public bool RoadGroupAction3 { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("RoadGroupAction4", Changed = true)]
        public bool RoadGroupAction4 { get; set; } = true;

        [SavedToDb("dbo.BridgeDefinition"), Serialize("FitNoAndLphiToLimitValues", Changed = true)]
        public bool FitNoAndLphiToLimitValues { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("AsLeftWall", Changed = true)]
        public bool AsLeftWall { get; set; }

        /// <summary>
        /// The vector is kept in XNA form. Serialization goes through the private origin property,
        /// which converts to and from the TeltaZo point type on each access.
        /// </summary>
        [SavedToDb("dbo.BridgeDefinition"), Name("Origin")]
        public Vector3 Origin { get; set; } = new Vector3(0, 0, 0);

        /// <summary>
        /// Used only by the serializer. Its setter replaces Origin with the converted point.
        /// </summary>
        [Serialize("Origin", Changed = true)]
        private TeltaZo.Point3d origin
        {
            get { return Origin.ToPlot(); }
            set { Origin = value.ToXNA(); }
        }

        /// <summary>
        /// The lane list for RailBridge and RoadBridge. Order matters: widths are summed in list
        /// order for Width, GetAbscissa and calculateYCorsia, and ReorderId sets each Key to the
        /// lane's index.
        /// </summary>
        [SerializeList("Corsie", true, false, 0, "Corsia", false, false)]
        public List<Corsia> wn = new List<Corsia>();

        [SavedToDb("dbo.BridgeDefinition"), Serialize("LineaName", Changed = true)]
        public string LineaName { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("Chilometrica", Changed = true)]
        public string Chilometrica { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("SedeTechnica", Changed = true)]
        public string SedeTechnica { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("Rilievo", Changed = true)]
        public int Rilievo { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("OperatoreName", Changed = true)]
        public string OperatoreName { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("DataCalcolo", Changed = true)]
        public string DataCalcolo { get; set; }

        [SavedToDb("dbo.BridgeDefinition"), Serialize("Tipologia", Changed = true)]
        public int Tipologia { get; set; }

        /// <summary>
        /// Set to 300 by init. GetDefaultWidthTimpano divides it by LengthLuceR to get the
        /// rise-to-span ratio.
        /// </summary>
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Freccia", Changed = true)]
        public float Freccia { get; set; }

        /// <summary>
        /// Sorted by key. The curvature methods read Values in that order and take each trunk's X
        /// as its start abscissa, so they assume X rises with key order. A point before the first
        /// trunk's start that is not negative matches no interval.
        /// </summary>
        [SerializeDictionary("Trunks", false, false, 0, "Trunk", "Id", false, false)]
        public SortedList<int, BridgeTrunk> Trunks = new SortedList<int, BridgeTrunk>();

        /// <summary>
        /// Rebuilt from scratch by setZlevel with keys 1 and 2.
        /// </summary>
        [SerializeDictionary("Zlevels", false, false, 0, "Zlevel", "Id", false, false)]
        public SortedList<int, BridgeZlevel> zLevels = new SortedList<int, BridgeZlevel>();

        [SavedToDb("dbo.BridgeDefinition"), Serialize("LengthLuceR", Changed = true)]
        public float LengthLuceR { get { return _LengthLuceR; } set { _LengthLuceR = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("LengthLuceO", Changed = true)]
        public float LengthLuceO { get { return _LengthLuceO; } set { _LengthLuceO = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsCheckBoxLuceR", Changed = true)]
        public bool IsCheckBoxLuceR { get { return _IsCheckBoxLuceR; } set { _IsCheckBoxLuceR = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsCheckBoxLuceO", Changed = true)]
        public bool IsCheckBoxLuceO { get { return _IsCheckBoxLuceO; } set { _IsCheckBoxLuceO = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsCheckBoxAngolo", Changed = true)]
        public bool IsCheckBoxAngolo { get { return _IsCheckBoxAngolo; } set { _IsCheckBoxAngolo = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxPendenza", Changed = true)]
        public bool IsChkBoxPendenza { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxMeshL", Changed = true)]
        public bool IsChkBoxMeshL { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxMeshT", Changed = true)]
        public bool IsChkBoxMeshT { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("ThicknessBallast", Changed = true)]
        public float ThicknessBallast { get { return _TicknessBallast; } set { _TicknessBallast = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("ThicknessRiempimento", Changed = true)]
        public float ThicknessRiempimento { get { return _TicknessRiempimento; } set { _TicknessRiempimento = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("DynamicCoefficientProcedure", Changed = true)]
        public VelocityAssessmentEnum DynamicCoefficientProcedure { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Mode", Changed = true)]
        public int Mode { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Velocity", Changed = true)]
        public float Velocity { get { return _Velocity; } set { _Velocity = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("LineaType", Changed = true)]
        public int LineaType { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("HeightCheckVelocity", Changed = true)]
        public float HeightCheckVelocity { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("SpanLengthCheckVelocity", Changed = true)]
        public float SpanLengthCheckVelocity { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("Zlevel", Changed = true)]
        public float Zlevel { get { return _Zlevel; } set { _Zlevel = value; } }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxThickBallast", Changed = true)]
        public bool IsChkBoxThickBallast { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxHtot", Changed = true)]
        public bool IsChkBoxHtot { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxLbL", Changed = true)]
        public bool IsChkBoxLbL { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxAL", Changed = true)]
        public bool IsChkBoxAL { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxML", Changed = true)]
        public bool IsChkBoxML { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsCheckBoxWallLasLoad", Changed = true)]
        public bool IsCheckBoxWallLasLoad { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxLbR", Changed = true)]
        public bool IsChkBoxLbR { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxAR", Changed = true)]
        public bool IsChkBoxAR { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsChkBoxMR", Changed = true)]
        public bool IsChkBoxMR { get; set; }
        [SavedToDb("dbo.BridgeDefinition"), Serialize("IsCheckBoxWallRasLoad", Changed = true)]
        public bool IsCheckBoxWallRasLoad { get; set; }
        /// <summary>
        /// Field defaults that apply even with the parameterless constructor. init sets most of
        /// them again.
        /// </summary>
        private float _width = 600;
        private float _LengthLuceR = 600;
        private float _LengthLuceO = 600;

        private bool _IsCheckBoxLuceR = true;
        private bool _IsCheckBoxAngolo = true;
        /// <summary>
        /// 100*1000*100/3600 evaluates to about 2777.78. GetRealDynamicCoefficent multiplies the
        /// velocity by 0.01, which gives 27.78. That is above its threshold of 22, so alpha becomes
        /// 1 with this default.
        /// </summary>
        private float _Velocity = 100f * 1000f * 100f / 3600f;
        /// <summary>
        /// init replaces this with 500 before setZlevel runs.
        /// </summary>
        private float _Zlevel = 400f;

        /// <summary>
        /// Read by the RailBridge2 branches. Positions come from UpdateBinaryPositions, and in
        /// RailBridge2 ReorderId renumbers keys and names.
        /// </summary>
        [SerializeList("Binaries", false, false, 0, "Binary", false, false)]
        public List<Binary> Binaries = new List<Binary>();

        /// <summary>
        /// The RailBridge2 methods index [0] as the left wall and [1] as the right wall directly,
        /// so both entries must exist whenever the model's wizard is RailBridge2.
        /// </summary>
        [SerializeList("MasonryBridgeWalls", false, false, 0, "MasonryBridgeWall", false, false)]
        public List<MasonryBridgeWall> MasonryBridgeWalls = new List<MasonryBridgeWall>();

        /// <summary>
        /// Only field initializers run here: no trunk, lane, binary or wall is created, and init
        /// and setZlevel are not called.
        /// </summary>
        public BridgeDefinition()
        {
        }

        /// <summary>
        /// The parameter Wizard hides the Wizard property. The branches test the argument, while
        /// init and the other methods later read the model's wizard, and the two can differ. Every
        /// branch adds one default BridgeTrunk keyed by its own Key.
        /// </summary>
        public BridgeDefinition(WizardEnum Wizard = WizardEnum.RailBridge)
        {
            // Rail bridge with binaries: one binary at position 0, plus left and right walls of
            // width 30 and height 0. Width is not derived from lanes here, so init's 600 stays.
            if (Wizard == WizardEnum.RailBridge2)
            {
                BridgeTrunk trunk = new BridgeTrunk();
                Trunks.Add(trunk.Key, trunk);

                //Creates the default binaries for train bridge
                Binaries.Add(new Binary() { Name = NameBinaryDefault + " 1", Key = 0, Position = 0 });

                //Creates a left Wall foe each example 
                MasonryBridgeWalls.Add(new MasonryBridgeWall() { Name = "Left wall", Key = 0, Width = 30, Height = 0, MaterialKey = 0 });

                //Creates a right wall for each example 
                MasonryBridgeWalls.Add(new MasonryBridgeWall() { Name = "Right wall", Key = 1, Width = 30, Height = 0, MaterialKey = 0 });

                //Weather we need the left impost in the 2d section
                AsLeftWall = true;
            }
            else if (Wizard == WizardEnum.RailBridge)
            {
                // Five lanes whose widths add up to 530, the value Width returns when the model's
                // wizard is not RailBridge2.
                BridgeTrunk trunk = new BridgeTrunk();
                Trunks.Add(trunk.Key, trunk);

                //Creates the default corsie 
                wn.Add(new Corsia(0, "Left spandrel wall", 40, "Left spandrel wall", false, 0));
                wn.Add(new Corsia(1, "Unloaded area 1", 150, "Unloaded area", false, 0));
                wn.Add(new Corsia(2, "Binary 1", 150, "Binary 1", true, 0));
                wn.Add(new Corsia(3, "Unloaded area 2", 150, "Unloaded area", false, 0));
                wn.Add(new Corsia(4, "Right spandrel wall", 40, "Right spandrel wall", false, 0));
            }
            else
            {
                // Seven lanes of width 100 each, so the summed Width is 700. cont++ gives keys 0
                // to 6 in insertion order.
                BridgeTrunk trunk = new BridgeTrunk();
                Trunks.Add(trunk.Key, trunk);

                //Creates the default corsie 
                int cont = 0;
                wn.Add(new Corsia(cont++, "Lane 1 q", 100, "Lane 1: area load q", 133, 0, 136));
                wn.Add(new Corsia(cont++, "Lane 1 Q+q", 100, "Lane 1: vehicle load Q + area load q", 133, 13, 136));
                wn.Add(new Corsia(cont++, "Lane 1 q", 100, "Lane 1: area load q", 133, 0, 136));
                wn.Add(new Corsia(cont++, "Lane 2 q", 100, "Lane 2: area load q", 134, 0, 136));
                wn.Add(new Corsia(cont++, "Lane 2 Q+q", 100, "Lane 2: vehicle load Q + area load q", 134, 14, 136));
                wn.Add(new Corsia(cont++, "Lane 2 q", 100, "Lane 2: area load q", 134, 0, 136));
                wn.Add(new Corsia(cont++, "Remaining area", 100, "Remaining area: area load qr", 137, 0, 136));
            }
            // Runs last so that setZlevel sees the trunk and lanes created above.
            init();
        }

        /// <summary>
        /// Width2 = Width goes through the Width getter. Unless the model's wizard is RailBridge2,
        /// Width2 therefore gets the lane sum (530 or 700 with the default lanes), not the 600 just
        /// assigned. setZlevel reads Model.WizardData as WizardBridge, so that object must be in
        /// place before construction.
        /// </summary>
        private void init()
        {
            Nl = 100;
            Nt = 20000;
            Freccia = 300;
            Width = 600;
            Width2 = Width;
            LengthLuceR = 600;
            LengthLuceO = 600;
            Zlevel = 500;
            setZlevel();
        }

        /// <summary>
        /// True for both rail variants. GetVehicleLoads uses it to decide whether to build any
        /// list.
        /// </summary>
        public bool IsRailBridge()
        {
            return this.Wizard == WizardEnum.RailBridge || this.Wizard == WizardEnum.RailBridge2;
        }

        /// <summary>
        /// Count of binaries. It is meaningful for RailBridge2, the only variant that creates them.
        /// </summary>
        public int NumberBinaries { get { return Binaries.Count; } }

        /// <summary>
        /// Not stored on the instance. Two definitions in the same model always report the same
        /// wizard, and a change of wizard in the model changes the behaviour of every method here.
        /// </summary>
        public WizardEnum Wizard { get { return Model.GetIstance().Wizard; } }

        /// <summary>
        /// Builds a two-point profile: height Zlevel at abscissa 0, and at the bridge length the
        /// height rises by length times Slope. For example, Zlevel 500, length 2000 and Slope 0.01
        /// give 500 and 520. After Clear the keys are 1 and then Max()+1 = 2.
        /// </summary>
        public void setZlevel()
        {
            WizardBridge wizardData = Model.GetIstance().WizardData as WizardBridge;
            zLevels.Clear();
            BridgeZlevel zLevel = new BridgeZlevel(0, Zlevel);
            zLevels.Add(1, zLevel);
            zLevel = new BridgeZlevel(wizardData.getLenghtBridge(), Zlevel + wizardData.getLenghtBridge() * Slope);
            zLevels.Add(zLevels.Keys.Max() + 1, zLevel);
        }

        /// <summary>
        /// Keeps at least one binary and removes only the last one. The surviving binaries are then
        /// respaced across the width and renumbered.
        /// </summary>
        public bool RemoveBinary()
        {
            bool retValue = false;
            if (Binaries.Count > 1)
            {
                Binaries.RemoveAt(Binaries.Count - 1);
                // Positions depend only on count and list order, so they are recomputed before
                // ReorderId. ReorderId renames binaries only when the model's wizard is
                // RailBridge2.
                UpdateBinaryPositions();
                ReorderId();
            }
            return (retValue);
        }

        /// <summary>
        /// Appends at the end of the list.
        /// </summary>
        public void AddBinary()
        {
            AddBinary(Binaries.Count);
        }

        /// <summary>
        /// Looks for the first free name "Binario n", starting at n = 1 and comparing
        /// case-insensitively. With "Binario 1" and "Binario 3" present it picks "Binario 2". The
        /// binary is then inserted at index i. In RailBridge2, ReorderId then renames every binary
        /// in sequence anyway.
        /// </summary>
        public void AddBinary(int i)
        {
            try
            {
                var cont = 1;
                var newname = NameBinaryDefault + " " + cont.ToString();

                while (CheckSameName(newname))
                {
                    cont++;
                    newname = NameBinaryDefault + " " + cont.ToString();
                }

                // An out-of-range i makes Insert throw. The catch below absorbs the exception, and
                // the list keeps its previous contents.
                Binaries.Insert(i, new Binary(i, newname, 0));
                UpdateBinaryPositions();
                ReorderId();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Comparison ignores case. When ExcludeCurrentSelected is set, the binary whose Key equals
        /// SelectedIndex is skipped, so a binary renamed to its own name does not clash with
        /// itself.
        /// </summary>
        public bool CheckSameName(string name, bool ExcludeCurrentSelected = false, int SelectedIndex = 0)
        {
            name = name.ToLower();
            if (ExcludeCurrentSelected)
                return Binaries.Where(x => x.Name.ToLower() == name && x.Key != SelectedIndex).Count() > 0;
            else
                return Binaries.Where(x => x.Name.ToLower() == name).Count() > 0;
        }

        /// <summary>
        /// Places the binaries symmetrically about 0, with equal gaps dim between the deck edges
        /// and neighbouring binaries. For example, with Width 600, two binaries and a Binary.Width
        /// of 150: dim = (600-300)/3 = 100, and the centres are -300+100+75 = -125 and -125+250 =
        /// 125. If the binaries are wider in total than the deck, dim is negative.
        /// </summary>
        public void UpdateBinaryPositions()
        {
            var nb = Binaries.Count;
            var w = Width;
            var wb = Binary.Width;
            var dim = (w - nb * wb) / (nb + 1);
            for (int i = 0; i < nb; i++)
                Binaries[i].Position = -w * 0.5f + (dim + wb * 0.5f) + (dim + wb) * i;
        }

        /// <summary>
        /// Riordina gli Id delle corsie o dei binari secondo il loro indice sulla lista.
        /// </summary>
        public void ReorderId()
        {
            // RailBridge renumbers lane keys only. RoadBridge lanes are left unchanged by this
            // method.
            if (this.Wizard == WizardEnum.RailBridge)
            {
                for (int index = 0; index < wn.Count; index++)
                {
                    // Imposta l'Id della corsia in base al suo indice nella lista
                    wn[index].Key = index;
                }
            }
            else if (this.Wizard == WizardEnum.RailBridge2)
            {
                for (int index = 0; index < Binaries.Count; index++)
                {
                    // Imposta l'Id della corsia in base al suo indice nella lista e aggiorna il nome secondo a ciò
                    Binaries[index].Key = index;
                    // Any name given to a binary earlier is replaced by the sequential default
                    // name.
                    Binaries[index].Name = NameBinaryDefault + " " + (index + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Returns 1/cos of the angle in degrees. For example, 0 gives 1 and 60 gives 2. As the
        /// angle nears 90 the value grows without bound.
        /// </summary>
        public float GetScaleFactorInclinationAngle()
        {
            float n = InclinationAngle * (float)Math.PI / 180.0f;
            return 1.0f / (float)Math.Cos(n);
        }

        /// <summary>
        /// Stacks lanes downward from the top edge at +Width/2. Ymax of lane j is Ymin of lane j-1.
        /// With the default RailBridge lanes (Width 530), lane 0 spans 265 to 225 with Ymed 245,
        /// and lane 2 spans 75 to -75 with Ymed 0. It reads wn for every wizard.
        /// </summary>
        public void GetOrdinateCorsia(int i, out float Ymax, out float Ymed, out float Ymin)
        {
            Ymax = Width / 2f;
            Ymin = Ymax;
            for (int j = 0; j <= i; j++)
            {
                if (j > 0)
                    Ymax = Ymin;
                Ymin -= wn[j].Width;
            }
            Ymed = (Ymax + Ymin) / 2f;
        }

        /// <summary>
        /// For RailBridge2, index 0 is the left wall, 1 is the strip between the walls, and 2 is
        /// the right wall. With Width 600 and walls of 30, the middle strip is 540. Other indices,
        /// and wizards not listed, give 0.
        /// </summary>
        public float GetCorsieWidth(int i)
        {
            var retValue = 0f;
            switch (Wizard)
            {
                case WizardEnum.RailBridge:
                case WizardEnum.RoadBridge:
                    retValue = wn[i].Width;
                    break;
                case WizardEnum.RailBridge2:
                    switch (i)
                    {
                        case 0:
                            retValue = MasonryBridgeWalls[0].Width;
                            break;
                        case 1:
                            retValue = Width - (MasonryBridgeWalls[0].Width + MasonryBridgeWalls[1].Width);
                            break;
                        case 2:
                            retValue = MasonryBridgeWalls[1].Width;
                            break;
                    }
                    break;
            }
            return (retValue);
        }

        /// <summary>
        /// For RailBridge2 only indices 1 and 3 return a wall height: [0] and [1] respectively.
        /// Index 2 and every other index give 0.
        /// </summary>
        public float GetCorsieHeight(int i)
        {
            var retValue = 0f;
            switch (Wizard)
            {
                case WizardEnum.RailBridge:
                case WizardEnum.RoadBridge:
                    retValue = wn[i].Height;
                    break;
                case WizardEnum.RailBridge2:
                    switch (i)
                    {
                        case 1:
                            retValue = MasonryBridgeWalls[0].Height;
                            break;
                        case 2:
                            break;
                        case 3:
                            retValue = MasonryBridgeWalls[1].Height;
                            break;
                    }
                    break;
            }
            return (retValue);
        }

        /// <summary>
        /// Sum of lane widths. An empty list gives 0.
        /// </summary>
        private float calculateWidth()
        {
            float m = 0f;
            foreach (var item in wn)
                m += item.Width;
            return (m);
        }

        /// <summary>
        /// Returns the lane count as a float.
        /// </summary>
        private float CountList()
        {
            return (wn.Count);
        }

        /// <summary>
        /// Calcola la coordinata Y di una corsia specifica in base alla sua larghezza.
        /// </summary>
        /// <param name="index">Indice della corsia per la quale calcolare la coordinata Y.</param>
        /// <returns>Coordinata Y calcolata.</returns>
        public float calculateYCorsia(int index)
        {
            // Unlike GetOrdinateCorsia, this measures from the left edge at 0 upward. For lanes it
            // is the sum of the widths before index, so index 3 of the default RailBridge lanes
            // gives 40+150+150 = 340. For RailBridge2 indices 1 to 3 return the wall and deck
            // boundaries, and index 0 returns 0. These are the same values GetAbscissa lists.
            var retValue = 0f;
            switch (this.Wizard)
            {
                case WizardEnum.RailBridge:
                case WizardEnum.RoadBridge:
                    for (int i = 0; i < index; i++)
                        retValue += wn[i].Width;
                    break;
                case WizardEnum.RailBridge2:
                    switch (index)
                    {
                        case 1:
                            retValue = MasonryBridgeWalls[0].Width;
                            break;
                        case 2:
                            retValue = Width - MasonryBridgeWalls[1].Width;
                            break;
                        case 3:
                            retValue = Width;
                            break;
                    }
                    break;
            }
            return (retValue);
        }

        /// <summary>
        /// Converts the angle to radians and returns (sin, cos, 0). Angle 0 gives the Y axis and 90
        /// gives the X axis.
        /// </summary>
        public Vector3 GetNormal()
        {
            float r = InclinationAngle * (float)Math.PI / 180.0f;
            return new Vector3(sin(r), cos(r), 0f);
        }

        /// <summary>
        /// Returns the angle between the x axis and the normal. For metalic bridge is equel to the inclination angle
        /// </summary>
        /// <returns></returns>
        public float GetNormalAngle()
        {
            // The complement of the inclination in degrees. For example, 30 gives 60.
            return 90 - InclinationAngle;
        }

        /// <summary>
        /// Float and double overloads both return float. A float argument binds to the float
        /// overload, and a double argument, such as Math.Acos output, binds to the double one.
        /// </summary>
        private static float sin(float x)
        {
            return (float)Math.Sin(x);
        }

        private static float cos(float x)
        {
            return (float)Math.Cos(x);
        }

        private static float sin(double x)
        {
            return (float)Math.Sin(x);
        }

        private static float cos(double x)
        {
            return (float)Math.Cos(x);
        }

        /// <summary>
        /// For lanes, counts entries with AllowVehicle set. For RailBridge2, each binary counts as
        /// one vehicle track. Any other wizard gives 0.
        /// </summary>
        public int CountAllowVehicle()
        {
            var retValue = 0;
            switch (Wizard)
            {
                case WizardEnum.RailBridge:
                case WizardEnum.RoadBridge:
                    for (int i = 0; i < wn.Count; i++)
                        if (wn[i].AllowVehicle)
                            retValue++;
                    break;
                case WizardEnum.RailBridge2:
                    retValue = Binaries.Count;
                    break;
            }
            return (retValue);
        }

        /// <summary>
        /// Counts lanes only on the generic arc wizard. Scheme 1 (groups 1 and 2a) uses
        /// AllowVehicle, and schemes 2 to 4 use their own schema load value. Other wizards always get 0.
        /// </summary>
        public int CountAllowVehicle(TypeSchemaEnum TypeSchema)
        {
            // Schema values not listed in the switch return 0. For schemes 2 to 4 a lane counts
            // only if its load value is strictly positive, so zero and negative values are
            // excluded.
            var retValue = 0;
            if (Wizard == WizardEnum.RoadBridge)
                switch (TypeSchema)
                {
                    case TypeSchemaEnum.Gr1Schema1:
                    case TypeSchemaEnum.Gr2aSchema1:
                        for (int i = 0; i < wn.Count; i++)
                            if (wn[i].AllowVehicle)
                                retValue++;
                        break;
                    case TypeSchemaEnum.Gr1Schema2:
                    case TypeSchemaEnum.Gr2aSchema2:
                        for (int i = 0; i < wn.Count; i++)
                            if (wn[i].LaneLoadsSchema2 > 0)
                                retValue++;
                        break;
                    case TypeSchemaEnum.Gr1Schema3:
                    case TypeSchemaEnum.Gr2aSchema3:
                        for (int i = 0; i < wn.Count; i++)
                            if (wn[i].LaneLoadsSchema3 > 0)
                                retValue++;
                        break;
                    case TypeSchemaEnum.Gr1Schema4:
                    case TypeSchemaEnum.Gr2aSchema4:
                        for (int i = 0; i < wn.Count; i++)
                            if (wn[i].LaneLoadsSchema4 > 0)
                                retValue++;
                        break;
                }
            return (retValue);
        }

        /// <summary>
        /// Returns the boundary abscissas of the strips, starting at 0 and measured from the left
        /// edge. The default RailBridge lanes give 0, 40, 190, 340, 490, 530. RailBridge2 with
        /// Width 600 and walls of 30 gives 0, 30, 570, 600. An empty lane list gives just 0, and
        /// other wizards give an empty list.
        /// </summary>
        public List<double> GetAbscissa()
        {
            List<double> x = new List<double>();
            double xk;
            switch (Wizard)
            {
                case WizardEnum.RailBridge:
                case WizardEnum.RoadBridge:
                    xk = 0;
                    x.Add(xk);
                    for (int i = 0; i < wn.Count; i++)
                    {
                        xk += wn[i].Width;
                        x.Add(xk);
                    }
                    break;
                case WizardEnum.RailBridge2:
                    xk = 0;
                    x.Add(xk);
                    xk = MasonryBridgeWalls[0].Width;
                    x.Add(xk);
                    xk = Width - MasonryBridgeWalls[1].Width;
                    x.Add(xk);
                    xk = Width;
                    x.Add(xk);
                    break;
            }
            return (x);
        }

        /// <summary>
        /// Calcola la correzione della curvatura in funzione del raggio di curvatura e del punto passato come argomento.
        /// La coordinata y del punto sarà la distanza dall'asse del ponte. Se y = 0 il punto è sull'asse.
        /// La coordinata x rappresenta l'ascissa rispetto all'inizio del ponte. Se x = 0 il punto è in corrispondenza della spalla sinistra
        /// </summary>
        /// <param name="Ro"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public Vector3 GetCurvaturaCorrezione(Vector3 n)
        {
            // Discards the radius and normal that the full overload reports.
            Vector3 normal;
            float R;
            return (GetCurvaturaCorrezione(n, out R, out normal));
        }

        /// <summary>
        /// Calcola la correzione della curvatura in funzione del raggio di curvatura e del punto passato come argomento.
        /// La coordinata y del punto sarà la distanza dall'asse del ponte. Se y = 0 il punto è sull'asse.
        /// La coordinata x rappresenta l'ascissa rispetto all'inizio del ponte. Se x = 0 il punto è in corrispondenza della spalla sinistra
        /// </summary>
        /// <param name="Ro"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public Vector3 GetCurvaturaCorrezione(Vector3 n, out float R, out Vector3 normal)
        {
            // These defaults are what callers get for points before the start (negative X) and for
            // points that match no trunk.
            R =float.PositiveInfinity;
            normal = Vector3.UnitY;
            if (n.X < 0)
                return (n); // Rispetto alle spalle non corregge nulla

            // The frame is moved to each passed trunk's curved end, so a point in a later trunk is
            // mapped relative to where the previous arcs finished.
            var local = new ReferenceSystem(); // sistema di riferimento locale

            float normalAngle;
            Vector3 d, localPoint;
            Vector3 origin = Vector3.Zero;
            //passaggio sommario da un sistema di coordinate cartesiane ad uno di coordinate curve
            float[] trunksX = Trunks.Values.Select(x => x.X).ToArray(); //Lascissa iniziale dello spinto i-esimo

            float x1, x2;
            int n_trunks = Trunks.Count;
            int k = 0;
            foreach (var trunk in Trunks.Values)
            {
                x1 = trunksX[k];
                // The last trunk has no end, so any X at or beyond its start falls in it.
                if (k + 1 < trunksX.Length)
                    x2 = trunksX[k + 1];
                else
                    x2 = float.PositiveInfinity;

                // The interval is half-open: a point exactly at a trunk boundary belongs to the
                // next trunk.
                if (x1 <= n.X && n.X < x2)
                {
                    // The abscissa is shifted so the trunk's own start is at local X = 0. The
                    // offset and height are kept.
                    localPoint = new Vector3(n.X - x1, n.Y, n.Z);
                    normal = GetNormalAtPointCurvaturaCorrezione(trunk.Ro, localPoint);

                    // The normal is only rotated, while the mapped point is also translated,
                    // because a direction must not pick up the frame origin.
                    normal = local.GetVector3RotatedToGlobalReferenceSystem(normal);
                    localPoint = GetCurvaturaCorrezione(trunk.Ro, localPoint);
                    localPoint = local.GetVector3InGlobalReferenceSystem(localPoint);
                    R = trunk.Ro;
                    return (localPoint);
                }
                k++;
                if (k < n_trunks) //Se non sono arrivato all'ultimo nodo
                {
                    // The straight trunk length is mapped onto its arc to find where the next
                    // trunk starts. For example, Ro 1000 and length 500 give an angle of 0.5 rad,
                    // an end at about (479.4, -122.4) and a new axis e2 of about (0.479, 0.878).
                    // e1 is then rebuilt as e2 × e3 so the frame stays orthogonal.
                    d = new Vector3(x2 - x1, 0, 0);
                    if (!float.IsInfinity(trunk.Ro))
                    {
                        normalAngle = d.X / trunk.Ro;
                        var z = 1;
                        normal = new Vector3(z * sin(normalAngle), z * cos(normalAngle), 0);
                    }
                    else
                    {
                        var z = 1;
                        normal = new Vector3(0, z, 0);
                    }
                    normal = local.GetVector3RotatedToGlobalReferenceSystem(normal);
                    d = GetCurvaturaCorrezione(trunk.Ro, d); //localPoint = Ro
                    origin = local.GetVector3InGlobalReferenceSystem(d);

                    local.Origin = origin;
                    local.e2 = normal;
                    local.e1 = Vector3.Cross(local.e2, local.e3);
                }
            }
            return n;
        }

        /// <summary>
        /// Inverts GetCurvaturaCorrezione. The line through n along normal_n is intersected with
        /// each trunk's arc to recover the abscissa along the axis and the offset from it. It
        /// returns null when no trunk contains the point. It reads Model.WizardData as WizardBridge
        /// for the bridge length.
        /// </summary>
        public Vector3? GetInvertCurvaturaCorrezione(Vector3 n, Vector3 normal_n)
        {
            var Model = ModelLibrary.Model.GetIstance();
            var wData = Model.WizardData as WizardBridge;
            int n_trunks = Trunks.Count;
            // A single straight trunk needs no mapping, so the point is returned as it is.
            if (n_trunks == 1)
            {
                var t = Trunks.First(); //determinare il solo trunk del ponte
                if (float.IsInfinity(t.Value.Ro))
                    return (n); //se è un ponte rettilineo non ho correzione del dominio
            }

            float Ro = float.PositiveInfinity;
            Vector3 normalAngle = Vector3.UnitY;
            Vector3 d, right_d, left_d, localPoint, p_left, p_right, p_target;
            Vector3 _n;
            var local = new ReferenceSystem(); // Sistema di riferimento locale
            Vector3 origin = Vector3.Zero; // Origine del sistema globale

            float[] trunksX = Trunks.Values.Select(x => x.X).ToArray();

            Vector2 i1 = default(Vector2), i2 = default(Vector2);
            int k = 0;
            foreach (var trunk in Trunks.Values)
            {
                float x1, x2;
                x1 = trunksX[k];
                if (k + 1 < trunksX.Count())
                    x2 = trunksX[k + 1];
                else
                    x2 = wData.getLenghtBridge() * 1.2f;

                //Per ogni trunk del ponte effettuo il controllo per capire su quale trunk sia stato cliccato
                Vector2 left_ph, right_ph, ph;
                Vector3 normal;
                Vector3 point = new Vector3(0f, 0f, 0f); ;
                d = new Vector3(x2 - x1, 0, 0);
                d = GetCurvaturaCorrezione(trunk.Ro, d);

                // Two points one normal_n on either side of n define the search line. They are
                // moved into the current trunk's frame together with n.
                p_left = n + normal_n;
                p_right = n - normal_n;

                _n = local.GetVector3InLocalReferenceSystem(n);
                p_left = local.GetVector3InLocalReferenceSystem(p_left);
                p_right = local.GetVector3InLocalReferenceSystem(p_right);
                if (!float.IsInfinity(trunk.Ro))
                {

                    left_ph = new Vector2(p_left.X, p_left.Y);
                    right_ph = new Vector2(p_right.X, p_right.Y);
                    ph = new Vector2(_n.X, _n.Y);

                    // In the local frame the arc's centre is at (0, -Ro), as in the forward
                    // mapping. The points are shifted so the circle is centred at the origin, with
                    // both ellipse radii equal to |Ro|, for the intersection call.
                    Vector2 ctr = -Vector2.UnitY * trunk.Ro;
                    left_ph -= ctr;
                    right_ph -= ctr;
                    Ro = Math.Abs(trunk.Ro);
                    // A positive return is taken as at least one intersection, and i1 and i2 are
                    // then moved back by ctr.
                    if (Operations.FindIntersectionLineAndEllipse(left_ph, right_ph, Ro, Ro, out i1, out i2) > 0)
                    {
                        left_ph += ctr;
                        right_ph += ctr;
                        i1 += ctr;
                        i2 += ctr;

                        float dist;
                        // When the line cuts the circle twice, the cut closer to the picked point
                        // is kept.
                        dist = (i1 - ph).Length();
                        var _dist = (i2 - ph).Length();
                        if (_dist < dist)
                            i1 = i2;

                        // Projects onto the outward radial direction to get the signed distance of
                        // the point from the arc. That distance becomes the offset in the result.
                        var dn = Vector2.Dot(ph - i1, Vector2.Normalize(i1 - ctr));
                        Ro = trunk.Ro + dn;

                        double alfa1, alfa2;
                        double cosAlfa;
                        // A point on the arc satisfies Y = -Ro + Ro·cos(angle), so (Y + Ro)/Ro is
                        // the cosine of the angle swept from the trunk start. The value is clamped
                        // to [-1, 1] so rounding cannot push Acos out of its domain. For example,
                        // Ro 1000 and Y -122.4 give a cosine of about 0.8776 and an angle of 0.5.
                        cosAlfa = (i1.Y + trunk.Ro) / trunk.Ro;
                        if (cosAlfa > 1)
                            cosAlfa = 1;
                        else if (cosAlfa < -1)
                            cosAlfa = -1;
                        alfa1 = Math.Acos(cosAlfa);
                        cosAlfa = (d.Y + trunk.Ro) / trunk.Ro;
                        if (cosAlfa > 1)
                            cosAlfa = 1;
                        else if (cosAlfa < -1)
                            cosAlfa = -1;
                        alfa2 = Math.Acos(cosAlfa);

                        // The point belongs to this trunk if its angle does not exceed the angle
                        // of the trunk end. The abscissa is then the trunk start plus the arc
                        // length: 0.5·1000 = 500 in the example.
                        if (alfa1 <= alfa2)
                        {
                            var dw = (float)alfa1 * Math.Abs(trunk.Ro);
                            _n = new Vector3(x1 + dw, dn, n.Z); //i'm on the circle
                            return (_n); //Correggo la coordinata
                        }
                    }
                }
                else
                {
                    Vector2 left_ph_ = new Vector2(0, 0);
                    Vector2 right_ph_ = new Vector2(d.X, d.Y);
                    // For a straight trunk the local X is compared with the trunk length. Inside
                    // it, the local coordinates are kept and only the trunk start is added to X.
                    if (_n.X <= d.X)
                    {
                        _n = new Vector3(x1, 0, 0) + _n;
                        return (_n);
                    }
                }

                k++;
                // Advances the frame with the same steps as the forward mapping, so the two
                // methods agree trunk by trunk. A change to one frame update must be made to both.
                if (k < n_trunks) //Se non sono arrivato all'ultimo trunk
                {
                    d = new Vector3(x2 - x1, 0, 0);
                    if (!float.IsInfinity(trunk.Ro))
                    {
                        var cc = d.X / trunk.Ro;
                        var z = 1;
                        normal = new Vector3(z * sin(cc), z * cos(cc), 0);
                    }
                    else
                    {
                        var z = 1;
                        normal = new Vector3(0, z, 0);
                    }
                    normal = local.GetVector3RotatedToGlobalReferenceSystem(normal);
                    d = GetCurvaturaCorrezione(trunk.Ro, d); //localPoint = Ro
                    origin = local.GetVector3InGlobalReferenceSystem(d);
                    local.Origin = origin;
                    local.e2 = normal;
                    local.e1 = Vector3.Cross(local.e2, local.e3);
                }
            }
            // Reached when the point falls on no trunk, or when the line misses every arc.
            return (null);
        }

        /// <summary>
        /// Returns the stored thickness directly, with no table lookup.
        /// </summary>
        public float GetDefaultRiempimento()
        {
            return (ThicknessRiempimento);
        }

        /// <summary>
        /// Wraps a straight point onto a circle of radius Ro centred at (0, -Ro). X becomes arc
        /// length and Y becomes radial offset. An infinite Ro leaves the point unchanged, and Z is
        /// never changed. For example, with Ro 1000, (500, 0) maps to about (479.4, -122.4), and
        /// (500, 10) lies 10 farther out along the same radius.
        /// </summary>
        public Vector3 GetCurvaturaCorrezione(float Ro, Vector3 n)
        {
            if (!float.IsInfinity(Ro))
            {
                float normalAngle;
                float x = n.X;
                float y = Ro + n.Y;
                normalAngle = x / Ro;
                n.X = y * sin(normalAngle);
                n.Y = -Ro + y * cos(normalAngle);
            }
            return (n);
        }

        /// <summary>
        /// Uses the same angle x/Ro as the point mapping. For example, Ro 1000 and x 500 give about
        /// (0.479, 0.878, 0). Z is set to 0 in both branches.
        /// </summary>
        public Vector3 GetNormalAtPointCurvaturaCorrezione(float Ro, Vector3 n)
        {
            if (!float.IsInfinity(Ro))
            {
                float normalAngle;
                float x = n.X;
                // The normal points along increasing y, as in the straight case and the frame
                // update, so curves to either side use the same orientation.
                var z = 1;
                normalAngle = x / Ro;
                n.X = z * sin(normalAngle);
                n.Y = z * cos(normalAngle);
                n.Z = 0;
            }
            else
            {
                n.X = 0;
                n.Y = 1;
                n.Z = 0;
            }
            return (n);
        }

        /// <summary>
        /// Two-stage lookup. LengthLuceR/100 is read against Interval in three tables, and the
        /// rise-to-span ratio then chooses among them. Small ratios use the B values and the
        /// largest ratio uses Z, and the result is scaled by 100. With the defaults, LengthLuceR
        /// 600 gives ll = 6, whose entries are Z 0.9, H 0.8 and B 0.8. The ratio 300/600 = 0.5 is
        /// the last Interval_f node, which pairs with i1.
        /// </summary>
        public float GetDefaultWidthTimpano()
        {
            float[] Interval = { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10, 12, 15 };
            float[] Z = { 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.8f, 0.8f, 0.9f, 0.9f, 1.0f, 1.0f, 1.0f, 1.0f, 1.1f, 1.2f }; //0.045
            float[] H = { 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.8f, 0.8f, 0.8f, 0.8f, 0.9f, 0.9f, 0.9f, 1.0f, 1.0f, 1.0f }; //0.090
            float[] B = { 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.9f, 0.9f, 0.9f }; //0.180
            var ll = LengthLuceR / 100;
            var i1 = Operations.Interpola(Interval, Z, ll);
            var i2 = Operations.Interpola(Interval, H, ll);
            var i3 = Operations.Interpola(Interval, B, ll);
            float[] res = { i3, i3, i3, i2, i2, i2, i1 };
            float[] Interval_f = { 0.1f, 0.125f, 1.0f / 6.0f, 0.2f, 0.25f, 1.0f / 3.0f, 0.5f };
            var _f = Freccia / LengthLuceR;
            return (Operations.Interpola(Interval_f, res, _f) * 100.0f);
        }

        /// <summary>
        /// Same two-stage scheme with five tables over Lr/100 and the ratio f/Lr. For Lr 600 the
        /// span-6 entries are 8, 8, 9, 11 and 18 for a0_31, a30_31, a18_30, a0_18 and d1_2. The
        /// ratio 0.5 pairs with the last of these, d1_2.
        /// </summary>
        public float GetDefaultBeta(float Lr, float f) //Alfa nelle norme
        {
            float[] Interval_Lr = { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10, 12, 15 };
            float[] d1_2 = { 18, 18.0f, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18 };
            float[] a0_18 = { 18, 16.5f, 15, 14, 13, 12.5f, 12, 11.5f, 11, 11, 10.5f, 10.5f, 10.5f, 10.5f, 10.5f };
            float[] a18_30 = { 18, 15, 13, 12, 11, 10.5f, 10, 9.5f, 9, 8.5f, 8.5f, 8.5f, 8, 8, 8 };
            float[] a30_31 = { 18, 14, 12, 11, 10, 9.5f, 9, 8.5f, 8, 8.0f, 7.5f, 7.5f, 7.5f, 7, 7 };
            float[] a0_31 = { 17, 14, 12, 11, 10, 9.5f, 9, 8.5f, 8, 7.5f, 7.5f, 7.5f, 7, 7, 7 };
            float _Lr = Lr / 100.0f;
            var res1_2 = Operations.Interpola(Interval_Lr, d1_2, _Lr);
            var res0_18 = Operations.Interpola(Interval_Lr, a0_18, _Lr);
            var res18_30 = Operations.Interpola(Interval_Lr, a18_30, _Lr);
            var res30_31 = Operations.Interpola(Interval_Lr, a30_31, _Lr);
            var res0_31 = Operations.Interpola(Interval_Lr, a0_31, _Lr);
            float[] y = { res0_31, res0_31, res0_31, res30_31, res18_30, res0_18, res1_2 };
            float[] x1 = { 0.1f, 0.125f, 1.0f / 6.0f, 0.2f, 0.25f, 1.0f / 3.0f, 0.5f };
            float _f = f / Lr;
            return (Operations.Interpola(x1, y, _f));
        }

        /// <summary>
        /// Returns the thickness of the span 
        /// </summary>
        /// <param name="Lr">L_r = L + 6 dove L è la luce teorica espressa in metri</param>
        /// <param name="f">Gradiente</param>
        /// <returns></returns>
        public float GetDefaultSpanTickness(float Lr, float f)
        {
            // One curve per Elevation node from 0 to 10. For each curve the D, C and B tables are
            // read at Lr/100 and then combined at _f. The six curves are finally read at
            // Zlevel/100 and the result scaled by 100. The tables for the higher curves stop at
            // shorter spans.
            float[] Ycurve = new float[6];
            float[] x, y_d, y_c, y_b;
            float[] Elevation = { 0, 2, 4, 6, 8, 10 };
            float _Lr = Lr / 100.0f;
            float[] Interval_gradiente = { 1, 2, 3 };

            // _f = 3 sits on the last node of Interval_gradiente, which pairs with the B entry in
            // res.
            float _f = 3;

            int _iter = 0;

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10, 12, 15 };
            y_d = new float[] { 0.41f, 0.43f, 0.45f, 0.47f, 0.5f, 0.52f, 0.54f, 0.59f, 0.63f, 0.68f, 0.73f, 0.77f, 0.82f, 0.91f, 1.05f }; //D
            y_c = new float[] { 0.34f, 0.36f, 0.38f, 0.4f, 0.42f, 0.44f, 0.46f, 0.5f, 0.54f, 0.58f, 0.62f, 0.65f, 0.69f, 0.77f, 0.89f }; //C
            y_b = new float[] { 0.28f, 0.3f, 0.31f, 0.33f, 0.35f, 0.36f, 0.38f, 0.41f, 0.44f, 0.47f, 0.5f, 0.54f, 0.57f, 0.63f, 0.73f }; //B

            float resX_d = Operations.Interpola(x, y_d, _Lr);
            float resX_c = Operations.Interpola(x, y_c, _Lr);
            float resX_b = Operations.Interpola(x, y_b, _Lr);

            float[] res = { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10, 12, 15 };
            y_d = new float[] { 0.45f, 0.47f, 0.5f, 0.52f, 0.55f, 0.57f, 0.6f, 0.63f, 0.7f, 0.75f, 0.8f, 0.85f, 0.9f, 1.0f, 1.16f }; //D
            y_c = new float[] { 0.38f, 0.4f, 0.42f, 0.44f, 0.47f, 0.49f, 0.51f, 0.55f, 0.59f, 0.64f, 0.68f, 0.72f, 0.77f, 0.85f, 0.98f }; //C
            y_b = new float[] { 0.31f, 0.33f, 0.35f, 0.36f, 0.38f, 0.4f, 0.42f, 0.45f, 0.49f, 0.52f, 0.56f, 0.59f, 0.68f, 0.7f, 0.8f }; //B

            resX_d = Operations.Interpola(x, y_d, _Lr);
            resX_c = Operations.Interpola(x, y_c, _Lr);
            resX_b = Operations.Interpola(x, y_b, _Lr);
            res = new float[] { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10, 12 };
            y_d = new float[] { 0.52f, 0.55f, 0.58f, 0.61f, 0.64f, 0.67f, 0.7f, 0.76f, 0.82f, 0.88f, 0.94f, 0.99f, 1.05f, 1.17f }; //D
            y_c = new float[] { 0.44f, 0.47f, 0.49f, 0.49f, 0.52f, 0.54f, 0.57f, 0.59f, 0.64f, 0.69f, 0.74f, 0.84f, 0.89f, 0.99f }; //C
            y_b = new float[] { 0.36f, 0.38f, 0.4f, 0.42f, 0.45f, 0.47f, 0.49f, 0.53f, 0.57f, 0.61f, 0.65f, 0.69f, 0.73f, 0.81f }; //B

            resX_d = Operations.Interpola(x, y_d, _Lr);
            resX_c = Operations.Interpola(x, y_c, _Lr);
            resX_b = Operations.Interpola(x, y_b, _Lr);
            res = new float[] { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9, 10 };
            y_d = new float[] { 0.59f, 0.62f, 0.65f, 0.69f, 0.72f, 0.75f, 0.79f, 0.85f, 0.92f, 0.99f, 1.05f, 1.12f, 1.18f }; //D
            y_c = new float[] { 0.50f, 0.53f, 0.55f, 0.58f, 0.61f, 0.64f, 0.67f, 0.72f, 0.78f, 0.84f, 0.89f, 0.95f, 1.0f }; //C
            y_b = new float[] { 0.41f, 0.43f, 0.45f, 0.48f, 0.50f, 0.52f, 0.55f, 0.59f, 0.64f, 0.68f, 0.73f, 0.78f, 0.82f }; //B

            resX_d = Operations.Interpola(x, y_d, _Lr);
            resX_c = Operations.Interpola(x, y_c, _Lr);
            resX_b = Operations.Interpola(x, y_b, _Lr);
            res = new float[] { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8, 9 };
            y_d = new float[] { 0.65f, 0.68f, 0.72f, 0.76f, 0.79f, 0.83f, 0.87f, 0.94f, 1.01f, 1.08f, 1.16f, 1.23f }; //D
            y_c = new float[] { 0.55f, 0.58f, 0.61f, 0.64f, 0.67f, 0.70f, 0.73f, 0.80f, 0.86f, 0.92f, 0.98f, 1.04f }; //C
            y_b = new float[] { 0.45f, 0.47f, 0.50f, 0.53f, 0.55f, 0.58f, 0.60f, 0.65f, 0.70f, 0.75f, 0.80f, 0.85f }; //B

            resX_d = Operations.Interpola(x, y_d, _Lr);
            resX_c = Operations.Interpola(x, y_c, _Lr);
            resX_b = Operations.Interpola(x, y_b, _Lr);
            res = new float[] { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);

            x = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8 };
            y_d = new float[] { 0.7f, 0.74f, 0.78f, 0.82f, 0.86f, 0.9f, 0.94f, 1.02f, 1.1f, 1.17f, 1.25f }; //D
            y_c = new float[] { 0.59f, 0.63f, 0.66f, 0.69f, 0.72f, 0.76f, 0.79f, 0.86f, 0.93f, 0.99f, 1.06f }; //C
            y_b = new float[] { 0.49f, 0.51f, 0.54f, 0.57f, 0.60f, 0.62f, 0.65f, 0.71f, 0.76f, 0.82f, 0.87f }; //B

            resX_d = Operations.Interpola(x, y_d, _Lr);
            resX_c = Operations.Interpola(x, y_c, _Lr);
            resX_b = Operations.Interpola(x, y_b, _Lr);
            res = new float[] { resX_d, resX_c, resX_b };
            Ycurve[_iter++] = Operations.Interpola(Interval_gradiente, res, _f);
            // Zlevel 500 gives 5, which lies between the Elevation nodes 4 and 6. The result
            // therefore comes from the third and fourth curves, whose B entries at span 6 are 0.57
            // and 0.64.
            return (Operations.Interpola(Elevation, Ycurve, Zlevel / 100.0f) * 100.0f);
        }

        public float GetDefaultSpanAlpha(float Lr, float f)
        {
            // Each angle is 2*atan(2f/L) for the matching ratio, so a ratio of 0.5 gives 90
            // degrees.
            float[] Yalpha = { DegreetoDecimal(22, 37, 11.3f), DegreetoDecimal(28, 4, 21.1f), DegreetoDecimal(36, 52, 11.7f), DegreetoDecimal(43, 36, 10.2f), DegreetoDecimal(53, 7, 48.5f), DegreetoDecimal(67, 22, 84.5f), DegreetoDecimal(90, 0, 0) };

            // The same ratio nodes as the other default tables, from 0.1 to 0.5.
            float[] Interval_f = { 0.1f, 0.125f, 1.0f / 6.0f, 0.2f, 0.25f, 1.0f / 3.0f, 0.5f };
            float _f = f / Lr;
            float _yalpha = Operations.Interpola(Interval_f, Yalpha, _f);
            //angolo pari a zero se trave verticale
            // e 90 gradi se trave orizzontale
            // se trave inclinata angolo compreso tra 0 e 60 gradi rispetto la normale 
            _yalpha = 90 - _yalpha;
            return (_yalpha);
        }

        /// <summary>
        /// Degrees, minutes and seconds to decimal degrees. For example, 53, 7, 48.5 gives 53 +
        /// 0.11667 + 0.01347 ≈ 53.1301.
        /// </summary>
        private float DegreetoDecimal(float d, float min, float sec)
        {
            return (d + min / 60.0f + sec / 3600f);
        }

        //(n_0 & LPhi) are fitted to a value between the limits.
        public float GetDynamicCoefficient(ref float n0, out string err, out string VerificaFuso, out double n0_min, out double n0_max, out float Lphi, out float phi1, out float phi2, out float K, out float alpha)
        {
            // Outputs are reset first, so the default case returns 0 with a null err and every out
            // value at zero. n0 is passed by ref because the chosen procedure may clamp it.
            err = null;
            VerificaFuso = null;
            n0_min = n0_max = Lphi = phi1 = phi2 = K = alpha = 0;

            switch (DynamicCoefficientProcedure)
            {
                case VelocityAssessmentEnum.RealDynamicCoefficient:
                    return GetRealDynamicCoefficent(SpanLengthCheckVelocity, ref n0, Velocity, LineaType, out err, out VerificaFuso, out n0_min, out n0_max, out Lphi, out phi1, out phi2, out K, out alpha);
                case VelocityAssessmentEnum.NTC18DynamicCoefficient:
                    return GetNTC18DynamicCoefficent(SpanLengthCheckVelocity, ref n0, HeightCheckVelocity, LineaType, out err, out VerificaFuso, out n0_min, out n0_max, out Lphi, out phi1, out phi2, out K, out alpha);
                default:
                    return (0);
            }
        }

        public float GetRealDynamicCoefficent(float Lr, ref float n0, float vel, int linee, out string err, out string VerificaFuso, out double n0_min, out double n0_max, out float Lphi, out float phi1, out float phi2, out float K, out float alpha)
        {
            VerificaFuso = "No";
            err = "";
            phi1 = phi2 = K = alpha = 0;

            // Lphi is twice Lr/100. It is clamped to [4, 100] only when FitNoAndLphiToLimitValues
            // is set.
            Lphi = 2 * Lr / 100.0f;
            if (FitNoAndLphiToLimitValues)
            {
                Lphi = Math.Max(4, Lphi);
                Lphi = Math.Min(100, Lphi);
            }
            // Frequency bounds for Lphi. For example, Lphi 20 gives n0_max ≈ 94.76/9.40 ≈ 10.08
            // and n0_min = 80/20 = 4. Below 4 or above 100 n0_min stays 0, which can happen only
            // when the clamp is off.
            n0_max = 94.76 * Math.Pow(Lphi, -0.748);
            n0_min = 0;

            if (4 <= Lphi && Lphi <= 20)
                n0_min = (80.0 / Lphi);
            else
            if (20 < Lphi && Lphi <= 100)
                n0_min = 23.58 * Math.Pow(Lphi, -0.592);

            // With the fit option n0 is moved into [n0_min, n0_max], and the caller's variable
            // changes through ref. The range check below then reports "Yes".
            if (FitNoAndLphiToLimitValues)
            {
                n0 = Convert.ToSingle(Math.Max(n0_min, n0));
                n0 = Convert.ToSingle(Math.Min(n0_max, n0));
            }

            if (n0 < n0_min)
            {
                err = "Warning: the frequency n0 = " + n0.ToString("F4") + " Hz is lower than n_min = " + n0_min.ToString("F4") + " Hz";
                VerificaFuso = "No";
            }
            else if (n0 > n0_max)
            {
                err = "Warning: the frequency n0 = " + n0.ToString("F4") + " Hz is higher than n_max = " + n0_max.ToString("F4") + " Hz";
                VerificaFuso = "No";
            }
            else
                VerificaFuso = "Yes";

            float result;


            // Worked case with Lphi 20, n0 5 and the default velocity: v = 27.78, so alpha = 1 and
            // K = 27.78/200 ≈ 0.139, which gives phi1 ≈ 0.161. exp1 = e^-4 ≈ 0.0183, exp2 = e^-1 ≈
            // 0.368 and _Lphi = 100/80 - 1 = 0.25, so phi2 ≈ 0.01·(1.026 + 4.599) ≈ 0.056. The
            // result is about 1.217 when linee is 0 and 1.189 otherwise.
            var exp1 = Math.Exp(-Math.Pow(Lphi / 10.0, 2));
            var exp2 = Math.Exp(-Math.Pow(Lphi / 20.0, 2));
            var _Lphi = Lphi * n0 / 80.0f - 1;
            var _v_km_h = vel * 0.01f;
            K = (_v_km_h) / (2.0f * Lphi * n0);
            // alpha rises linearly up to 22 and stays at 1 above it. For example, 11 gives 0.5.
            if (_v_km_h <= 22)
                alpha = _v_km_h / 22.0f;
            if (_v_km_h > 22)
                alpha = 1;
            phi2 = (float)(alpha / 100.0f * (56.0 * exp1 + 50.0 * _Lphi * exp2));
            // At K = 0.76 the formula gives 0.76/(0.24 + 0.334) ≈ 1.325, so the fixed value
            // continues the curve without a jump.
            if (K < 0.76)
                phi1 = (float)(K / (1 - K + Math.Pow(K, 4)));
            if (K >= 0.76)
                phi1 = 1.325f;
            float _k;
            // linee 0 takes the full phi2, and any other value takes half of it.
            if (linee == 0)
                _k = phi2;
            else
                _k = 0.5f * phi2;
            result = 1 + phi1 + _k;

            // Lphi is multiplied back by 100 for the caller. Lr 1000 therefore comes back as 2000,
            // or as the clamped value times 100.
            Lphi = Lphi * 100;

            return (result);
        }

        public float GetNTC18DynamicCoefficent(float Lr, ref float n0, float h, int linee, out string err, out string VerificaFuso, out double n0_min, out double n0_max, out float Lphi, out float phi1, out float phi2, out float K, out float alpha)
        {
            VerificaFuso = "No";
            err = "";
            float result = 0;
            phi1 = phi2 = K = alpha = 0;

            // Lphi, the n0 bounds and the clamp behave as in GetRealDynamicCoefficent. At exactly
            // Lphi 20 the first branch wins, giving n0_min 4.
            Lphi = 2 * (Lr / 100.0f);
            if (FitNoAndLphiToLimitValues)
            {
                Lphi = Math.Max(4, Lphi);
                Lphi = Math.Min(100, Lphi);
            }
            n0_max = 94.76 * Math.Pow(Lphi, -0.748);
            n0_min = 0;

            if (4 <= Lphi && Lphi <= 20)
                n0_min = (80.0 / Lphi);
            else
            if (20 <= Lphi && Lphi <= 100)
                n0_min = 23.58 * Math.Pow(Lphi, -0.592);

            if (FitNoAndLphiToLimitValues)
            {
                n0 = Convert.ToSingle(Math.Max(n0_min, n0));
                n0 = Convert.ToSingle(Math.Min(n0_max, n0));
            }

            if (n0 < n0_min)
            {
                err = "Warning: the frequency n0 = " + n0.ToString("F4") + " is lower than n_min = " + n0_min.ToString("F4") + " Hz";
                VerificaFuso = "No";
            }
            else if (n0 > n0_max)
            {
                err = "Warning: the frequency n0 = " + n0.ToString("F4") + " is higher than n_max = " + n0_max.ToString("F4") + " Hz";
                VerificaFuso = "No";
            }
            else
                VerificaFuso = "Yes";

            // linee 0 selects the coefficients 1.44 and 0.82. Any other value selects 2.16 and
            // 0.73.
            if (linee == 0)
                result = (1.44f / (Operations.sqrt(Lphi) - 0.2f)) + 0.82f;
            else
                result = (2.16f / (Operations.sqrt(Lphi) - 0.2f)) + 0.73f;

            // h/100 above 1 lowers the coefficient by a tenth per unit, and below 1 raises it. For
            // example, h 300 subtracts 0.2. The result is never allowed below 1.
            result -= ((h / 100f - 1.0f) / 10.0f);
            result = Math.Max(result, 1);

            Lphi = Lphi * 100;
            return (result);
        }

        /// <summary>
        /// Same piecewise lower bound as the coefficient methods, with 0 outside [4, 100]. For
        /// example, L 10 gives 8.
        /// </summary>
        public double GetMinFreq(double L)
        {
            double n = 0;
            if (4 <= L && L <= 20)
                n = (80.0 / L);
            else
            if (20 <= L && L <= 100)
                n = 23.58 * Math.Pow(L, -0.592);
            return (n);
        }

        /// <summary>
        /// Power-law upper bound. For example, L 20 gives about 10.08.
        /// </summary>
        public double GetMaxFreq(double L)
        {
            return (94.76 * Math.Pow(L, -0.748));
        }

        public string[] GetVehicleLoads(SortedList<int, TemplateBase> templates)
        {
            // Returns null when the model's wizard is not a rail variant.
            string[] retValue = null;
            if (IsRailBridge()) // sul ponte ferroviario
            {
                var newTemplates = new List<string>();
                var _PurposeType = PurposeTypeEnum.VehicleLoad;
                if (!IsVehicleLoad)  //la rete variabile da traffico 
                    _PurposeType = PurposeTypeEnum.VariableLoadOnNetwork;
                // A value of -1 switches the definition to the template-based list and sets
                // VehicleLoadsNew permanently.
                if (VehicleLoad == -1)
                    VehicleLoadsNew = true; //Prima di questa versione

                // The template list holds names of templates whose purpose matches the
                // IsVehicleLoad choice, excluding ZeroVehicleLoadName, in the templates' key
                // order. Otherwise a fixed list of fourteen names is used.
                if (VehicleLoadsNew)
                {
                    foreach (var item in templates.Values)
                        if (item.PurposeType == _PurposeType && item.Name != ZeroVehicleLoadName)
                            newTemplates.Add(item.Name);

                    retValue = null;
                    retValue = newTemplates.ToArray();
                }
                else
                    retValue = new[] { "E5", "E4", "D4", "D3", "D2", "C4", "C3", "C2", "B2", "B1", "A", "LM71", "SW0", "SW2" };

                // The current selection is turned into a name so that the index can be found again
                // in the rebuilt list.
                string template;
                if (VehicleLoad > -1 && VehicleLoad < retValue.Length)
                    template = retValue[VehicleLoad];
                else
                    template = "";

                var iter = -1;
                int _VehicleLoad = -1;

                // The loop keeps the last match. The old list matches with Contains, so an empty
                // template name matches every entry and selects the last one.
                foreach (var item in retValue)
                {
                    iter++;
                    if (VehicleLoadsNew)
                    {
                        if (item.Equals(template))
                            _VehicleLoad = iter;
                    }
                    else
                    {
                        if (item.Contains(template))
                            _VehicleLoad = iter;
                    }
                }

                // When nothing matches, the selection falls to the last template name, or to -1 if
                // there are none. For example, starting from -1, the empty template matches
                // nothing and VehicleLoad becomes Count - 1. With the fixed list newTemplates is
                // empty, so an unmatched index becomes -1.
                VehicleLoad = _VehicleLoad == -1 ? newTemplates.Count - 1 : _VehicleLoad;

                // The list in use is kept, so the stored index stays valid on later calls.
            }
            return retValue;
        }
    }
}
