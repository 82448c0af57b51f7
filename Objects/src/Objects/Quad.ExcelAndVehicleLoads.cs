/*
 * Builds the rows behind the quad result sheets and computes vehicle point loads on quads. Each
 * sheet uses up to three parallel lists that must keep the same column order: column headers, unit
 * symbols per column, and one row of values per result. Values are converted from base units to
 * the default unit set so they agree with the symbols in the dimension row. The file also tells
 * whether a template is used by any quad, and it turns the vehicle positions of a load combination
 * into point loads on the quads found under each vehicle.
 */
using EventLoggerAndDebug;
using ExcelLibrary.Excel;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Loads;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Units.UnitsManagement;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// The dimension row has two unitless cells for the analysis and quad name, then three
        /// length symbols and three angle symbols. This is the same order that GetExcelValuesGDispl
        /// uses for U1–U3 and U4–U6.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionGDispl()
        {
            string stringdim1 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);
            string stringdim2 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Angle);

            List<object> ll = new List<object>()
            {
                DefaultValues.Unitless, DefaultValues.Unitless,
                stringdim1, stringdim1,stringdim1,
                stringdim2, stringdim2, stringdim2



            };
            return ll;
        }
        /// <summary>
        /// The row has eight cells. U1–U3 are converted as lengths and U4–U6 as angles, so they
        /// match the symbols returned by GetExcelHeadersDimensionGDispl.
        /// </summary>
        public static List<object> GetExcelValuesGDispl(string Analysis, Quad n)
        {
            var l = new List<object>()
                {
                    Analysis, n.Name,


                    UnitSetDefault.ConvertFromBase(n.U1,DimensionalFigureEnum.Len),
                    UnitSetDefault.ConvertFromBase(n.U2,DimensionalFigureEnum.Len),
                    UnitSetDefault.ConvertFromBase(n.U3,DimensionalFigureEnum.Len),

                    UnitSetDefault.ConvertFromBase(n.U4,DimensionalFigureEnum.Angle),
                    UnitSetDefault.ConvertFromBase(n.U5,DimensionalFigureEnum.Angle),
                    UnitSetDefault.ConvertFromBase(n.U6,DimensionalFigureEnum.Angle),


                };

            return l;

        }




        /// <summary>
        /// There are six columns per node: three identifying cells, then the displacement
        /// components. Every header is typed as String, including the numeric ones.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersNodeDispl()
        {
            List<ExcelHeader> ll = new List<ExcelHeader>()
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Quad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node", ExcelHeaderTypeEnum.String),

                new ExcelHeader("Ux", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uy", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uz", ExcelHeaderTypeEnum.String)

            };
            return ll;
        }
        /// <summary>
        /// The analysis, quad and node-number cells are unitless, and the three displacement
        /// components take the length symbol.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionNodeDispl()
        {
            string stringdim1 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);

            List<object> ll = new List<object>()
            {

                DefaultValues.Unitless, DefaultValues.Unitless,DefaultValues.Unitless,
                stringdim1, stringdim1,stringdim1


            };
            return ll;
        }
        /// <summary>
        /// i is a zero-based index into points and must be in range. It is written as i + 1, so i =
        /// 0 appears as node 1. points is passed by ref but only read here.
        /// </summary>
        public List<object> GetExcelValuesNodeDispl(string Analysis, int i, ref Vector3[] points)
        {
            
                var l = new List<object>()
                {
                    Analysis, Name, i + 1,
                    UnitSetDefault.ConvertFromBase(points[i].X, DimensionalFigureEnum.Len),
                    UnitSetDefault.ConvertFromBase(points[i].Y, DimensionalFigureEnum.Len),
                    UnitSetDefault.ConvertFromBase(points[i].Z, DimensionalFigureEnum.Len)

                };
            
            return l;

        }

        #region Excel tratta auto translate
        /// <summary>
        /// There are ten columns per edge interface: analysis, quad, edge and interface, then the
        /// global force and moment components.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersStressEdges()
        {
            List<ExcelHeader> ll = new List<ExcelHeader>()
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Quad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Edge", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Interface", ExcelHeaderTypeEnum.String),

                new ExcelHeader("Fx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Fy", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Fz", ExcelHeaderTypeEnum.String),

                new ExcelHeader("Mx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("My", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Mz", ExcelHeaderTypeEnum.String)

            };
            return ll;
        }
        /// <summary>
        /// Four unitless identifying cells come first, then three force symbols and three moment
        /// symbols, matching the order in GetExcelValuesStressEdges.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionStressEdges()
        {
            string stringdim1 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);
            string stringdim2 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment);

            List<object> ll = new List<object>()
            {

                DefaultValues.Unitless, DefaultValues.Unitless ,DefaultValues.Unitless
                ,DefaultValues.Unitless,
                stringdim1, stringdim1,stringdim1,
                stringdim2, stringdim2, stringdim2

            };
            return ll;
        }
        /// <summary>
        /// The forces and moments come from the interface's current Status in global axes. The edge
        /// number is written one-based, so i = 2 becomes edge 3. The quad name is passed in rather
        /// than read from a Quad.
        /// </summary>
        public static List<object> GetExcelValuesStressEdges(string Analysis,string quadName, int i,Interface _interf)
        {
            var fff = _interf.Status.GlobalForces;
            var mmm = _interf.Status.GlobalBendingMoments;
            var l = new List<object>
                {
                    Analysis, quadName,i+1,_interf.Name,
                    UnitSetDefault.ConvertFromBase(fff.X,DimensionalFigureEnum.Force),
                    UnitSetDefault.ConvertFromBase(fff.Y,DimensionalFigureEnum.Force),
                    UnitSetDefault.ConvertFromBase(fff.Z,DimensionalFigureEnum.Force),

                    UnitSetDefault.ConvertFromBase(mmm.X,DimensionalFigureEnum.Moment),
                    UnitSetDefault.ConvertFromBase(mmm.Y,DimensionalFigureEnum.Moment),
                    UnitSetDefault.ConvertFromBase(mmm.Z,DimensionalFigureEnum.Moment)
                   
                };

            return l;

        }
        /// <summary>
        /// There are five columns: analysis, quad, shear strain, then the spring force V and normal
        /// force N.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersQuadShear()
        {
            List<ExcelHeader> ll = new List<ExcelHeader>()
{
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Quad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Shear strain", ExcelHeaderTypeEnum.String),
                new ExcelHeader("V", ExcelHeaderTypeEnum.String),
                new ExcelHeader("N", ExcelHeaderTypeEnum.String)


            };
            return ll;
        }
        /// <summary>
        /// Shear strain is unitless, while V and N both take the force symbol.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionQuadShear()
        {
            string Stringdim1 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);
            
            List<object> ll = new List<object>()
            {
               DefaultValues.Unitless, DefaultValues.Unitless,DefaultValues.Unitless,
                 Stringdim1,Stringdim1

              

            };
            return ll;
        }
        public static List<object> GetExcelValuesQuadShear(string analysis, Quad n)
        {
             
            List<object> ll = new List<object>();
            ll.Add(analysis);
            ll.Add(n.Name);
            // Shear strain is U7 divided by the spring length. A zero length gives infinity or
            // NaN, since this is not guarded. This value is written as it is; F, like N below, is
            // converted to the header's force unit.
            ll.Add(n.U7/n.Spring.Length);
            ll.Add(UnitSetDefault.ConvertFromBase(n.Spring.F, DimensionalFigureEnum.Force));
            // Only the two Coulomb spring types carry N. Every other type writes "-", so the row
            // keeps five cells to match the headers. The Type value has to agree with the concrete
            // spring class, because the as-cast yields null otherwise and reading N would then
            // throw.
            switch (n.Spring.Type)
            {
                case SpringTypeEnum.Coulomb02:
                    var spring = n.Spring as SpringCoulomb02;
                    ll.Add(UnitSetDefault.ConvertFromBase(spring.N, DimensionalFigureEnum.Force));
                    break;

                case SpringTypeEnum.Coulomb03:
                    var spring2 = n.Spring as SpringCoulomb03;
                    ll.Add(UnitSetDefault.ConvertFromBase(spring2.N, DimensionalFigureEnum.Force));
                    break;
                default:
                    ll.Add("-");

                    break;

            }

            
            return ll;

        }
        /// <summary>
        /// There are six columns: analysis, quad, the point's three coordinates, and the main
        /// compressive stress at that point.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersQuadMainCompression()
        {
            List<ExcelHeader> ll = new List<ExcelHeader>()
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Quad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("X", ExcelHeaderTypeEnum.String),
                new ExcelHeader("y", ExcelHeaderTypeEnum.String),
                new ExcelHeader("z", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Main Compressive Stress", ExcelHeaderTypeEnum.String)

            };
            return ll;
        }
        /// <summary>
        /// The stress column uses the symbol of the Tension dimension.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionQuadMainCompression()
        {
            string stringdim1 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);

            string stringdim2 = UnitSetDefault.GetSymbol(DimensionalFigureEnum.Tension);

            List<object> ll = new List<object>()
            {
                DefaultValues.Unitless, DefaultValues.Unitless,
                 stringdim1, stringdim1,stringdim1,


                 stringdim2

            };
            return ll;
        }
        /// <summary>
        /// Coordinates are converted to the header's length units. Index i must be valid in both
        /// arrays.
        /// </summary>
        public static List<object> GetExcelValuesQuadMainCompression(string analysis, Quad q, float[] value, Vector3[] vectemp, int i)
        {

            // The stress value[i] is added as given, without the unit conversion that is applied
            // to the coordinates.
            List<object> ll = new List<object>
                {
                    analysis, q.Name,
                    UnitSetDefault.ConvertFromBase(vectemp[i].X, DimensionalFigureEnum.Len),
                    UnitSetDefault.ConvertFromBase(vectemp[i].Y, DimensionalFigureEnum.Len),
                   UnitSetDefault.ConvertFromBase(vectemp[i].Z, DimensionalFigureEnum.Len),

                    value[i]


                };

            return ll;

        }
        #endregion

        /// <summary>
        /// The per-quad check runs over all quads with PLINQ. It counts every match instead of
        /// stopping at the first, and returns true for a count of one or more. With no quads the
        /// result is false.
        /// </summary>
        public static bool CatchIfTemplateIsUsedAll(TemplateBase t)
        {
            int n = Model.GetIstance().Collections.Quads.Collection.Values.AsParallel().Cast<Quad>().Where(q =>
            q.CatchIfTemplateIsUsed(t)).Count();

            if (n > 0) return true;
            else return false;
        }
        /// <summary>
        /// For a masonry material template, the result depends on this quad's MaterialKey. For
        /// line, point or area load templates, it returns the load elements' own check, which does
        /// not depend on the quad. So every quad gives the same answer, and the static method
        /// reports true whenever at least one quad exists. Any other purpose type gives false.
        /// </summary>
        private bool CatchIfTemplateIsUsed(TemplateBase t)
        {
            Quad q = this;
            var modelManager = Model.GetIstance().Collections;
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    if (q.MaterialKey == t.Key) return true;
                    else break;

                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.AreaLoad:
                    return modelManager.LoadElements.CatchIfTemplateIsUsed(t);
            }

            return false;
        }


        /// <summary>
        /// Turns each positioned vehicle of a load combination into a point load on the quad
        /// beneath it. A missing combination key logs a warning and returns null, not an empty
        /// list. The template and condition are looked up by the vehicle's ids with the indexer, so
        /// an absent id throws. For a seismic analysis the given direction is used for every
        /// vehicle. Otherwise the direction is replaced for each vehicle by its own direction,
        /// computed from the curvature ray and normal at its center.
        /// </summary>
        public static List<Element> ComputePointLoadVehicle(Analysis an ,int LoadCombinationKey, int subKey, Vector3 dirAnalisi, bool isSeismicAnalysis, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, float? Xdyn)
        {
            var modelManager = Model.GetIstance().Collections;

            //calcolo le posizioni dei carichi
           List<Element> returnValue = new List<Element>();

            
            Quad q;
            float? tt;

           
            // A single array is reused for every vehicle, so each load is given its own copy of
            // the value.
            Microsoft.Xna.Framework.Vector3[] values = new Microsoft.Xna.Framework.Vector3[1];
            

            int SchemaLoadKey = 0, VehicleOfsetPositionLoadKey = 0;
            LoadCombination combofCase = null;

            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                combofCase = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputePointLoad: LoadCombinationKey not found", DebugLevel.Warning);

                return null;
            }

            BridgeOperations.GetPositionVehicleLoad(modelManager, combofCase, subKey, out SchemaLoadKey, out VehicleOfsetPositionLoadKey);
            // The method stops with an empty list only when there is no schema (-1) and no
            // positive offset position. For example, schema -1 with offset 3 still goes on.
            if (SchemaLoadKey == -1 && VehicleOfsetPositionLoadKey <= 0) return returnValue; 

            List<LoadTemplateItem> vehiclesDyn;
            List<PointAndCurvatureRay> pointsCenterOfVehicleLoadsDyn;

            BridgeOperations.GetVehiclesPositionLoads(modelManager, SchemaLoadKey, VehicleOfsetPositionLoadKey, Xdyn, out pointsCenterOfVehicleLoadsDyn, out vehiclesDyn);

            // index pairs each vehicle with the center point at the same position. It advances
            // once per vehicle, whether or not a quad is hit, so the pairing stays aligned.
            int index = 0;
            // The chosen schema and position are stored in static ModelDrawer state, which the
            // drawing code reads.
            ModelDrawer.Schema = SchemaLoadKey;
            ModelDrawer.PositionVehicle = VehicleOfsetPositionLoadKey;
            foreach (var vei in vehiclesDyn)
            {
                var td = LoadTemplates[vei.IdLoadTemplate];
                var lc = LoadConditions[vei.IdLoadCondition];

                var pc = pointsCenterOfVehicleLoadsDyn[index];

                var p0_dyn = new Microsoft.Xna.Framework.Vector3[] { (pc.p) };
                //starting from the center


                // il vecttore di inerzia giace sul piano dell'impalcato:
                if (!isSeismicAnalysis) dirAnalisi = vei.DirVehicleLoad(pc.R, pc.normal);


                // A ray starts 100 units above the vehicle center along Z and points straight down
                // to find the quad under it. If no quad is hit, the vehicle adds no load. The hit
                // distance tt is not used.
                if (CatchNearRayIntersectedBridge(
                    ViewDirectionEnum.XY, ViewTypeEnum.Prospecting,
                    new Ray(p0_dyn[0] + 100f * Microsoft.Xna.Framework.Vector3.UnitZ,
                    -Microsoft.Xna.Framework.Vector3.UnitZ), false,

                    out q, out tt))
                {
                    // The load vector is the combination coefficient times the load value times
                    // the template's dynamic coefficient times the direction. For example, a
                    // coefficient of 1.5, a load value of 100, a dynamic factor of 1.2 and
                    // direction (0,0,1) give (0,0,180).
                    values[0] = CommonObjectManagement.LoadTemplateManager.GetCoefficient(combofCase, subKey, lc, vei)
                                                                                    * vei.LoadValue* td.DynamicCoefficient * dirAnalisi;

                    // A zero vector, for instance from a zero combination coefficient, produces no
                    // load.
                    if (values[0].Length() > 0)
                    {
                        // ComputeMassNodalForce rewrites values[0] in place for this analysis and
                        // load condition, and the rewritten value is what the load receives.
                        CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref values[0], an, lc);
                        // StaticLoad keeps the array it is given, and values is overwritten on the
                        // next hit, so each load gets a snapshot of it.
                        returnValue.Add(new StaticLoad(LoadDistributionEnum.Point,
                              ElementTypeEnum.Quad, q.Key, new Microsoft.Xna.Framework.Vector3[] { values[0] }, null, p0_dyn));
                    }
                }
                index++;
            }
            // The list holds one load per vehicle that hit a quad with a non-zero vector, and it
            // may be empty.
            return returnValue;
        }
    }
}
