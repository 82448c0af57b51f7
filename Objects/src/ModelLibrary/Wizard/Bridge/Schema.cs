/*
 * Describes one moving-load schema of the bridge wizard: the vehicle paths on the lanes, the load
 * coefficients and the list of vehicle positions along the span. SetDefaultPositions rebuilds
 * Positions from the span length, the vehicle lengths and, for customized layouts, a list of
 * abscissas, adding each entry through AddPosition with a key shared across all lanes.
 * GetAbscissa, GetAbscissaFirstCorsia and the DataTable pair then read or rewrite those entries by
 * position number and lane index. Lane indexes count only the paths whose Vehicle is greater than
 * zero, so Paths and Positions must keep the same lane order for these lookups to agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Objects.Template;
using UtilityLibrary.Tipi;
using UtilityLibrary;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Scalar settings are persisted as columns of dbo.Schemas and through TeltaZo serialization,
    /// while Positions and Paths are serialized as dictionaries only and carry no SavedToDb
    /// attribute.
    /// </summary>
    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.Schema")]
    public class Schema : TemplateBase
    {
        /// <summary>
        /// Keyed by VehiclePosition.Key; AddPosition and SetPositionsFromDataTable number keys from
        /// 1 after clearing the list, so key order is the order in which entries were added.
        /// </summary>
        SortedList<int, VehiclePosition>  _positions = new SortedList<int, VehiclePosition>();
        /// <summary>
        /// IsSchemaTemplateInitialized reads this list by keys 1 to n, one per lane of the bridge
        /// definition, so paths are expected to be keyed consecutively from 1.
        /// </summary>
        SortedList<int, VehiclePath> _paths = new SortedList<int, VehiclePath>();
        /// <summary>
        /// Starts at 1.0, while the other three coefficients start at the float default of 0.
        /// </summary>
        private float _VehicleCoeff = 1.0F;
        private TypeSchemaEnum _TypeSchema;
        private float _SerpeggioCoeff;
        private float _FrenaturaCoeff;
        private float _CentrifugaCoeff;
        /// <summary>
        /// When true, ContainsDefaultLineLoads and ContainsDefaultVehicleLoads return false without
        /// looking at the paths.
        /// </summary>
        private bool _Custom;

        /// <summary>
        /// Numero di posizioni intermedie lungo la campata
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("NumPositions")]
        public int NumPositions { get; set; }

        /// <summary>
        /// Numero di posizioni effettivamente definite per corsia
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("NumPositionsDefined")]
        public int NumPositionsDefined { get; set; }

        /// <summary>
        /// Velocita treni, nota è fissa a 10 km/h
        /// </summary>
        public float Velocity { get; set; } = 2777.7777777F;

        /// <summary>
        ///TypeSchema enumerazione
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [DefaultVal(TypeSchemaEnum.None)]
        [TeltaZo.Serialize("TypeSchema")]
        public TypeSchemaEnum TypeSchema { get => _TypeSchema; set => _TypeSchema = value; }

        /// <summary>
        ///SchemaPosition enumerazione
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("SchemaPosition")]
        public SchemaPositionEnum SchemaPosition { get; set; }

        /// <summary>
        /// Coefficiente per il carico mobile ferroviario secondo N.T. 14/1/2008
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("VehicleCoeff")]
        public float VehicleCoeff { get => _VehicleCoeff; set => _VehicleCoeff = value; }

        /// <summary>
        /// Coefficiente per il carico mobile ferroviario secondo N.T. 14/1/2008-Serpeggio
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("SerpeggioCoeff")]
        public float SerpeggioCoeff { get => _SerpeggioCoeff; set => _SerpeggioCoeff = value; }

        /// <summary>
        /// Coefficiente per il carico mobile ferroviario secondo N.T. 14/1/2008-Frenatura
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("FrenaturaCoeff")]
        public float FrenaturaCoeff { get => _FrenaturaCoeff; set => _FrenaturaCoeff = value; }

        /// <summary>
        /// Coefficiente per il carico mobile ferroviario secondo N.T. 14/1/2008-Centrifuga
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("CentrifugaCoeff")]
        public float CentrifugaCoeff { get => _CentrifugaCoeff; set => _CentrifugaCoeff = value; }

        /// <summary>
        /// Custom se il carico è definito dell'utente
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("Custom")]
        public bool Custom { get => _Custom; set => _Custom = value; }

        /// <summary>
        /// Posizioni
        /// </summary>
        [TeltaZo.SerializeDictionary("Positions", false, false, 0, "Position", "Id")]
        public SortedList<int, VehiclePosition> Positions { get => _positions; set => _positions = value; }

        /// <summary>
        /// Percorsi sulle varie corsie
        /// </summary>
        [TeltaZo.SerializeDictionary("Paths", false, false, 0, "Path", "Key")]
        public SortedList<int, VehiclePath> Paths { get => _paths; set => _paths = value; }

        /// <summary>
        /// Nel caso il coefficiente sia definito manualmente sape continene il tipo di carico
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("VehicleCoeffTypeData")]
        public TypeDataEnum VehicleCoeffTypeData { get; set; }

        /// <summary>
        /// Nel caso il coefficiente sia definito manualmente sape continene il tipo di carico
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("SerpeggioCoeffTypeData")]
        public TypeDataEnum SerpeggioCoeffTypeData { get; set; }

        /// <summary>
        /// Nel caso il coefficiente sia definito manualmente sape continene il tipo di carico
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("FrenaturaCoeffTypeData")]
        public TypeDataEnum FrenaturaCoeffTypeData { get; set; }

        /// <summary>
        /// Nel caso il coefficiente sia definito manualmente sape continene il tipo di carico
        /// </summary>
        [SavedToDb("dbo.Schemas")]
        [TeltaZo.Serialize("CentrifugaCoeffTypeData")]
        public TypeDataEnum CentrifugaCoeffTypeData { get; set; }

        /// <summary>
        /// Fields keep their initializers, so Positions and Paths start as empty lists and
        /// VehicleCoeff at 1.0.
        /// </summary>
        public Schema()
        {
        }

        /// <summary>
        /// verifica se nel definizione dello schema i path definiti hanno linelodas di default
        /// </summary>
        /// <returns></returns>
        public bool ContainsDefaultLineLoads()
        {
            if (Custom)
                return false;
            // Returns true on the first path whose LineLoad is a key of the model's template
            // collection; with no paths, or no match, the result is false.
            foreach (var item in this._paths.Values)
            {
                if (Model.GetIstance().Collections.Templates.ContainsKey(item.LineLoad))
                    return true;//fa parte di quelli di default
            }
            return false;

        }

        /// <summary>
        /// verifica se nel definizione dello schema i path definiti hanno vehicles di default
        /// </summary>
        /// <returns></returns>
        public bool ContainsDefaultVehicleLoads()
        {
            if (Custom)
                return false;
            foreach (var item in this._paths.Values)
            {
                // Same test as ContainsDefaultLineLoads applied to Vehicle, except that a template
                // whose Name equals the bridge definition's ZeroVehicleLoadName does not count, so
                // a path carrying only that zero load leaves the result false.
                if (Model.GetIstance().Collections.Templates.ContainsKey(item.Vehicle) && Model.GetIstance().Collections.Templates[item.Vehicle].Name != Model.wizardBridge.GetBridgeDefinition().ZeroVehicleLoadName)
                    return true;//fa parte di quelli di default
            }
            return false;

        }

        /// <summary>
        /// restituisce l'asscissa come lato cassone in base alla posizione del mezzo e alla corsia
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public double GetAbscissaFirstCorsia(int position)
        {
            // Averages the abscissas of every lane-0 entry with this position number, e.g. entries
            // at 10 and 14 give 12; the query is deferred, so each Count call runs the filter
            // again.
            IEnumerable<double> result = this.Positions.Values.Where(x => x.Position == position && x.Corsia == 0).Select(x => x.Abscissa);
            if (result.Count() > 0)
            {
                double sum = 0;
                foreach (var item in result)
                {
                    sum += item;
                }
                sum /= result.Count();
                return sum;
            }
            // No lane-0 entry for the position gives 0.
            return 0;

        }

        /// <summary>
        /// With Xdyn null the stored abscissa for the position and lane is returned; otherwise
        /// Positions is not read and the value comes from Xdyn and the lane direction. For a lane
        /// that is not Opposite the result is the bridge length minus Xdyn, e.g. length 30 and Xdyn
        /// 5 give 25, while Opposite lanes return Xdyn unchanged. ElementAt throws when lane is not
        /// below the number of vehicle-carrying paths.
        /// </summary>
        public float GetAbscissa(int position, int lane, float? Xdyn)
        {
            if (Xdyn is null)
            {
                // Funzionamento normale
                IEnumerable<VehiclePosition> result = this.Positions.Values.Where(x => x.Position == position && x.Corsia == lane);
                // Only the first matching entry is used; AddPosition creates one entry per
                // position and lane. No match returns 0.
                if (result.Count() > 0)
                {
                    return Convert.ToSingle(result.First().Abscissa);
                }
                return 0;
            }
            else
            {
                //Funzionamento per linea contino
                // lane counts only the paths that carry a vehicle, as the lanes of Positions do.
                if (!this.Paths.Values.Where(x => x.Vehicle > 0).ElementAt(lane).Opposite)
                    return Model.wizardBridge.getLenghtBridge() - Xdyn.Value;
                else
                    return Xdyn.Value;
            }
        }

        /// <summary>
        /// Gives the transverse ordinate of a lane's centre, starting from half the deck width and
        /// moving across the lanes that come before it in wn.
        /// </summary>
        public float GetOrdinataCorsia(int lane)
        {
            BridgeDefinition bridgeDefinition = (Model.GetIstance().WizardData as WizardBridge).GetBridgeDefinition();
            if (bridgeDefinition != null && lane < bridgeDefinition.wn.Count)
            {
                // Width 10 with lane widths 3 and 3 gives 5 - 1.5 = 3.5 for lane 0 and 5 - 3 - 1.5
                // = 0.5 for lane 1.
                float center = bridgeDefinition.Width / 2;
                for (int i = 0; i < lane; i++)
                {
                    center -= bridgeDefinition.wn[i].Width;
                }
                center-=bridgeDefinition.wn[lane].Width/2;
                return center;
            }
            // Without a bridge definition, or for a lane past the last one in wn, the result is 0.
            return 0;


        }

        /// <summary>
        /// Builds a grid with one row per position number and, after the Position column, one Int32
        /// column per vehicle-carrying path; names are trimmed and a repeated name adds no second
        /// column.
        /// </summary>
        public System.Data.DataTable GetPositionsAsDataTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable("Positions");
            dt.Columns.Add(new System.Data.DataColumn("Position", typeof(System.Int32)));
            IEnumerable<VehiclePath> combinationDyna = Paths.Values.Where(x => x.Vehicle > 0);
            System.Data.DataRow dr;
            foreach (var item in combinationDyna)
            {
                if (!dt.Columns.Contains(item.Name.Trim()))
                    dt.Columns.Add(new System.Data.DataColumn(item.Name.Trim(), typeof(System.Int32)));
            }

            dr = null;
            // Entries are read in key order, so with keys laid out lane by lane the first lane
            // creates the rows and later lanes find theirs at Position - 1. An entry whose
            // Position exceeds the row count appends a row, so each lane must number its positions
            // from 1 without gaps.
            foreach (var item in Positions.Values)
            {

                if (dt.Rows.Count > 0 && item.Position <= dt.Rows.Count)
                {
                    dr = dt.Rows[item.Position-1];
                }
                else
                {
                    dr = dt.NewRow();
                    dt.Rows.Add(dr);
                    dr["Position"] = item.Position;
                }

                // Column 0 holds Position, so lane j is written to column j + 1; this lines up
                // only while every vehicle-carrying path has a distinct name and so its own
                // column.
                dr[item.Corsia + 1] = item.Abscissa;

            }
            return dt;
        }

        public void SetPositionsFromDataTable(System.Data.DataTable dt)
        {
            int lc = dt.Rows.Count;
            int lr = dt.Columns.Count - 1;
            Positions.Clear();
            int key = 0;
            for (int i = 0; i < lc; i++)
            {
                for (int j = 0; j < lr; j++)
                {
                    VehiclePosition position = new VehiclePosition() { Key = ++key, Position = i + 1, Corsia = j, Abscissa = Convert.ToDouble(dt.Rows[i][j + 1]),Schema=Key };

                    Positions.Add(position.Key, position);
                }
            }
        }

        /// <summary>
        /// Rebuilds Positions for every vehicle-carrying path. L is the span length, Lvehicles
        /// holds one length per vehicle-carrying path in the same order, and X lists the abscissas
        /// used only by the Customized layout; any other SchemaPosition leaves Positions empty.
        /// </summary>
        public void SetDefaultPositions(double L, double[] Lvehicles, List<double> X)
        {
            IEnumerable<VehiclePath> combinationDyna = Paths.Values.Where(p => p.Vehicle > 0);

            int nc = combinationDyna.Count();

            Positions.Clear();
            bool continuous = false;
            int ap = 0;
            double center = 0;
            int key = 0;
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            switch (SchemaPosition)
            {
                case SchemaPositionEnum.EquallySpaced:
                    // Standard
                    ap = nc > 0 ? NumPositions : 0;
                    NumPositionsDefined = ap;
                    // step0 splits the span into NumPositions + 1 equal parts, e.g. L 30 with
                    // NumPositions 2 gives 10, so interior points fall at 10 and 20; ap is 0 when
                    // no path carries a vehicle.
                    double step0 = L / (ap + 1);
                    // An empty Lvehicles ends here with Positions already cleared.
                    if (Lvehicles.Length == 0)
                        return;
                    // The longest vehicle selects, by its index, the path whose NumVehicles sets
                    // np; stepCarMax shares that length among its vehicles, e.g. 20 over 2
                    // vehicles gives 10.
                    double cMax = Lvehicles.Max();
                    var index = Array.IndexOf(Lvehicles, cMax);
                    var np = combinationDyna.ToList()[index].NumVehicles;
                    double stepCarMax = cMax / np;


                    int posIndex = 0;
                    int laneIndex = -1;
                    foreach (var path in combinationDyna)
                    {
                        laneIndex += 1;
                        posIndex = 0;
                        continuous = false;
                        // A single point goes at mid-span, and NumPositionsDefined stays at ap,
                        // that is 1, for such lanes.
                        if (ap == 1)
                        {
                            AddPosition(ref key, posIndex, laneIndex, L / 2);
                            posIndex++;
                        }

                        else
                        {
                            if (continuous)
                            {
                                if (path.Opposite)
                                    center = L;
                                else
                                    center = 0;
                                AddPosition(ref key, posIndex, laneIndex, center);
                                posIndex++;
                                continuous = false;
                            }
                            int start = 0;
                            int stop = ap;


                            // Opposite lanes run the same number of steps but move center
                            // backwards. center is reset for each lane, to L for opposite lanes
                            // and to 0 for forward ones.
                            center = path.Opposite ? L : 0;
                            // The loop index only counts the ap steps; center carries the
                            // abscissa, e.g. L 30 and ap 2 give 10 then 20 on a forward lane and
                            // 20 then 10 on an opposite lane.
                            for (int i = path.Opposite ? stop - 1 : start; (path.Opposite ? i >= start : i < stop); i += path.Opposite ? -1 : 1)
                            {
                                center += path.Opposite ? -step0 : step0;

                                AddPosition(ref key, posIndex, laneIndex, center);
                                posIndex++;
                            }
                            // On a rail bridge not set up as a vehicle load, one more point is
                            // placed at the far end of the span in the lane's direction of travel.
                            if (bridgeDefinition.IsRailBridge() && !bridgeDefinition.IsVehicleLoad)
                            {
                                if (path.Opposite)
                                    center = 0;
                                else
                                    center = L;
                                AddPosition(ref key, posIndex, laneIndex, center);
                                posIndex++;
                            }
                            // With more than one vehicle, np - 1 further points continue from the
                            // last center by stepCarMax, e.g. center 30, stepCarMax 10 and np 3
                            // add 40 and 50, moving the other way on opposite lanes, so these
                            // points can lie beyond the span.
                            if (np > 1)
                            {
                                for (int p = 0; p < np - 1; p++)
                                {
                                    if (path.Opposite)
                                        center -= stepCarMax;
                                    else
                                        center += stepCarMax;

                                    AddPosition(ref key, posIndex, laneIndex, center);
                                    posIndex++;
                                }
                            }
                            // Reassigned for every lane, so it ends as the point count of the last
                            // lane.
                            NumPositionsDefined = posIndex;
                        }
                    }


                    break;

                case SchemaPositionEnum.Customized:

                    // Unlike EquallySpaced, an empty Lvehicles does not stop the layout; it only
                    // turns off the extra vehicle steps.
                    if (Lvehicles.Length != 0)
                    {
                        cMax = Lvehicles.Max();
                        index = Array.IndexOf(Lvehicles, cMax);
                        np = combinationDyna.ToList()[index].NumVehicles;
                        stepCarMax = cMax / np;
                    }
                    else
                    {
                        np = 0;
                        stepCarMax = 0;
                    }

                    posIndex = 0;
                    laneIndex = -1;
                    foreach (var path in combinationDyna)
                    {

                        laneIndex += 1;
                        posIndex = 0;
                        if (continuous)
                        {
                            if (path.Opposite)
                                center = L;
                            else
                                center = 0;
                            AddPosition(ref key, posIndex, laneIndex, center);
                            posIndex++;
                        }
                        int start = 0;
                        int stop = X.Count;


                        // Forward lanes walk X from first to last and opposite lanes from last to
                        // first, adding each X value in turn before its intermediate points.
                        for (int i = path.Opposite ? stop - 1 : start; (path.Opposite ? i >= start : i < stop); i += path.Opposite ? -1 : 1)
                        {
                            center = X[i];
                            AddPosition(ref key, posIndex, laneIndex, center);
                            posIndex++;
                            // NumPositions equally spaced points are added between consecutive X
                            // values. For example, X = 0 and 12 with NumPositions 2 gives points
                            // at 4 and 8. On opposite lanes step0 is measured towards the previous
                            // value and is subtracted, so the points still fall between the two values.
                            if (NumPositions > 0 && (path.Opposite ? i > 0 : i < X.Count - 1))
                            {
                                step0 = path.Opposite ? X[i] - X[i - 1] : X[i + 1] - X[i];
                                step0 /= NumPositions + 1;
                                for (int j = 0; j < NumPositions; j++)
                                {
                                    center += path.Opposite ? -step0 : step0;
                                    AddPosition(ref key, posIndex, laneIndex, center);
                                    posIndex++;
                                }
                            }
                        }
                        // Same far-end point and vehicle steps as in the EquallySpaced layout,
                        // counted after the X points.
                        if (bridgeDefinition.IsRailBridge() && !bridgeDefinition.IsVehicleLoad)
                        {
                            if (path.Opposite)
                                center = 0;
                            else
                                center = L;
                            AddPosition(ref key, posIndex, laneIndex, center);
                            posIndex++;
                        }
                        if (np > 1)
                        {
                            for (int p = 0; p < np - 1; p++)
                            {
                                if (path.Opposite)
                                    center -= stepCarMax;
                                else
                                    center += stepCarMax;

                                AddPosition(ref key, posIndex, laneIndex, center);
                                posIndex++;
                            }
                        }
                        NumPositionsDefined = posIndex;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Appends one entry with the next key, a 1-based Position from i, lane j and this schema's
        /// Key as its owner. Callers clear Positions and start key at 0, so keys stay unique and
        /// SortedList.Add does not meet a repeated key.
        /// </summary>
        private void AddPosition(ref int key, int i, int j, double x)
        {
            VehiclePosition position = new VehiclePosition() { Key = ++key, Position = i + 1, Corsia = j, Abscissa = x, Schema = Key };
            Positions.Add(position.Key, position);
        }

        /// <summary>
        /// True only when there is one path per lane of the bridge definition and the path at key k
        /// has the name of the k-th lane, for keys 1 to n. With matching counts but a key in that
        /// range missing, Paths[++k] throws KeyNotFoundException.
        /// </summary>
        public bool IsSchemaTemplateInitialized()
        {
            BridgeDefinition definition = (Model.GetIstance().WizardData as WizardBridge).GetBridgeDefinition();
            bool result = (Paths.Count == definition.wn.Count);
            if (!result)
                return result;
            int k = 0;
            foreach (Corsia corsia in definition.wn)
                result = result && (corsia.Name == Paths[++k].Name);
            return result;
        }
    }
}
