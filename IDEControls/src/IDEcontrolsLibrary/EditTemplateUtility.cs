/*
 * Builds and maintains the default load templates of a bridge session. It loads defaults from the
 * database, regenerates the non-custom load-distribution schemes for road or rail bridges, and
 * rebuilds the scheme combination entries held in Model.wizardBridge. Scheme generation runs in
 * two steps: an AddSchemaDefault1 method chooses direction variations per lane, then an
 * AddSchemaDefault2 method creates one Schema per variation, keys it above the current maximum and
 * passes it to a SetPathAndPositions method, which builds one VehiclePath per lane and asks the
 * scheme for positions along the bridge. Methods read the bridge definition and the combination
 * list from the shared Model.wizardBridge and change the passed SortedList in place. Schemes must
 * be regenerated before SetDefaultSchemaCombinationData so that entries refer to the new keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Template;
using DBModelManager;
using System.Windows;
using UtilityLibrary.Tipi;
using Objects.Loads;
using UtilityLibrary;
using UtilityLibrary.Combinatorics;
namespace IDEcontrolsLibrary
{
    /// <summary>
    /// Declares no fields; every call works only on the templates list passed in and on the shared
    /// Model.wizardBridge state, so any instance behaves the same.
    /// </summary>
    public class EditTemplateUtility
    {
        public SortedList<int, TemplateBase> GetDefaultTemplates(String SessionDirPathAbsolute, PurposeTypeEnum purpose, RegulationEnum _regulation, bool IsExistent)
        {
            // A new dbModelManager is created for each call, and the arguments are passed to it
            // unchanged.
            return new dbModelManager().GetDefaultTemplateListFromDB(SessionDirPathAbsolute,purpose, _regulation, IsExistent);
        }

        public void SaveTemplates(String PathSessionDir, SortedList<int, TemplateBase> items, UtilityLibrary.Tipi.PurposeTypeEnum PurposeType)
        {
            // Validation runs before any database work, so for schemes the shared combination list
            // is already pruned when SaveTemplatesOnDB is called, and stays pruned whatever the
            // save does.
            this.CheckBeforeSave(items, PurposeType);
            dbModelManager db = new dbModelManager();
            db.OpenConnection();
            db.SaveTemplatesOnDB(PathSessionDir,items);
            db.CloseConnection();
        }

        /// <summary>
        /// Acts only on scheme lists; lists of other purposes are not touched. Every value is cast
        /// to Schema, so a scheme list is expected to hold only Schema objects.
        /// </summary>
        private void CheckBeforeSave(SortedList<int, TemplateBase> _templates, UtilityLibrary.Tipi.PurposeTypeEnum _purposeType)
        {
            if (_purposeType == PurposeTypeEnum.Schema)
            {
                foreach (TemplateBase schema in _templates.Values)
                {
                    (schema as ModelLibrary.Wizard.Bridge.Schema).Name=schema.Name;
                }

                // delete schemaCombinationData of schemaTemplate that dosen't exist


                for (int i = ModelLibrary.Model.wizardBridge.SchemaCombinationDataList.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so that RemoveAt(i) only shifts entries that were
                    // already visited. Example: entries for keys 5, 7 and 9 with templates holding
                    // 5 and 9; the scan starts at index 2 (kept), removes index 1 (key 7) and ends
                    // at index 0 (kept).
                    SchemaCombinationDefinitionData currentSchemaComb =ModelLibrary.Model.wizardBridge.SchemaCombinationDataList[i];

                       if (!_templates.ContainsKey(currentSchemaComb.Schema))
                       {
                           ModelLibrary.Model.wizardBridge.SchemaCombinationDataList.RemoveAt(i);    // don't exist the schema 
                       }

                }


            }
        }

        /// <summary>
        /// The RFI argument only matters when no bridge definition exists yet; otherwise the
        /// definition's own rail flag replaces it. With the default of true, a model without a
        /// definition is treated as a rail bridge.
        /// </summary>
        public void SetDefaultSchemaTemplate(ref SortedList<int, TemplateBase> templates, Boolean RFI = true)
        {
            if (ModelLibrary.Model.wizardBridge.GetBridgeDefinition() != null)
            {
                RFI = ModelLibrary.Model.wizardBridge.GetBridgeDefinition().IsRailBridge();
            }

            if (RFI)
            {
                this.SetDefaultSchemaTemplate_RFI(ref templates);
            }else
            {
                this.SetDefaultSchemaTemplate_ROAD(ref templates);
            }
            
        }

        /// <summary>
        /// Drops all non-custom schemes, then rebuilds them for each road load group enabled on the
        /// bridge definition. Custom schemes stay, and the new schemes take keys above the highest
        /// key that remains.
        /// </summary>
        public void SetDefaultSchemaTemplate_ROAD(ref SortedList<int, TemplateBase> templates)
        {
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();

            // The matches are copied into a list before removal, because removing from the
            // SortedList while its Values are enumerated would throw. The PurposeType test runs
            // first, so the Custom cast is only applied to schemes.
            List<TemplateBase> x = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.Schema && !(x as Schema).Custom).ToList();

            for (int i = 0; i < x.Count; i++)
            {
                templates.Remove(x[i].Key);
            }

            // Each enabled group adds its schemes in a fixed order. A single call may add two
            // cases, one scheme or nothing, depending on the lane data in the bridge definition.
            if (bridgeDefinition.RoadGroupAction1)
            {
                this.AddSchemaDefault1_ROAD(ref templates, "G1-Schema1", "Group 1 - Schema 1 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr1Schema1);
                this.AddSchemaDefault1_ROAD(ref templates, "G1-Schema2", "Group 1 - Schema 2 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr1Schema2);
                this.AddSchemaDefault1_ROAD(ref templates, "G1-Schema3", "Group 1 - Schema 3 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr1Schema3);
                this.AddSchemaDefault1_ROAD(ref templates, "G1-Schema4", "Group 1 - Schema 4 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr1Schema4);
            }

            if (bridgeDefinition.RoadGroupAction2a)
            {
                this.AddSchemaDefault1_ROAD(ref templates, "G2a-Schema1", "Group 2a - Schema 1 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr2aSchema1);
                this.AddSchemaDefault1_ROAD(ref templates, "G2a-Schema2", "Group 2a - Schema 2 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr2aSchema2);
                this.AddSchemaDefault1_ROAD(ref templates, "G2a-Schema3", "Group 2a - Schema 3 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr2aSchema3);
                this.AddSchemaDefault1_ROAD(ref templates, "G2a-Schema4", "Group 2a - Schema 4 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr2aSchema4);

            }

            if (bridgeDefinition.RoadGroupAction3)
            {
                this.AddSchemaDefault1_ROAD(ref templates, "G3-Schema5", "Group 3 - Schema 5 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr3Schema5);
            }

            if (bridgeDefinition.RoadGroupAction4)
            {
                // Group 4 builds scheme 5 as group 3 does, under its own type.
                this.AddSchemaDefault1_ROAD(ref templates, "G4-Schema5", "Group 4 - Schema 5 load distribution (NTC18, Tabella 5.1.IV)", TypeSchemaEnum.Gr4Schema5);
            }
        }

        /// <summary>
        /// Returns, in path order, width times NumVehicles for each path whose Vehicle key is
        /// positive. Paths with 0 (road lane without a vehicle) or -1 (rail lane without a vehicle)
        /// are skipped. Example: two paths using a vehicle 2.5 wide, with 1 and 3 vehicles, give
        /// [2.5, 7.5].
        /// </summary>
        double[] GetLengthVehicles(ref SortedList<int, TemplateBase> templates, Schema sc)
        {
            var paths = sc.Paths.Values.Where(p => p.Vehicle > 0);
            float width=0, height=0;
            // paths is a deferred query that is enumerated twice, once by Count() and once by the
            // foreach. The array size and the loop agree because Paths is not changed in between.
            double[] par = new double[paths.Count()];
            int i = 0;
            foreach (VehiclePath p in paths)
            {
                (templates[p.Vehicle] as LoadTemplate).GetVehicleDimension(out width, out height);
                // The key p.Vehicle must exist in templates and refer to a LoadTemplate, otherwise
                // the lookup or the cast fails.
                par[i] = Convert.ToDouble(width * p.NumVehicles);
                i++;
            }

      
            return par;
        }

        /// <summary>
        /// Rail schemes are regenerated only when at least one lane allows a vehicle and the model
        /// holds a load to put on it (a new rail bridge holds none). Otherwise the existing
        /// schemes, including the non-custom ones, are left in place.
        /// </summary>
        public void SetDefaultSchemaTemplate_RFI(ref SortedList<int, TemplateBase> templates)
        {
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            if (bridgeDefinition.CountAllowVehicle() > 0 && bridgeDefinition.VehicleLoads.Length > 0)
            {
                // Same removal as in the road version: matches are gathered into a list first, and
                // the Custom cast runs only after the PurposeType test passes.
                List<TemplateBase> x = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.Schema && !(x as Schema).Custom).ToList();

                for (int i = 0; i < x.Count; i++)
                {
                    templates.Remove(x[i].Key);
                }

                // VehicleLoad is an index into VehicleLoads, so it must lie between 0 and Length -
                // 1. The selected name becomes the base of every new scheme name and its
                // description.
                String load = bridgeDefinition.VehicleLoads[bridgeDefinition.VehicleLoad];

                this.AddSchemaDefault1_RFI(ref templates, load);
            }
        }

        /// <summary>
        /// custom is fixed to false. Each coefficient local starts at the value used by every type
        /// that the first switch leaves unchanged.
        /// </summary>
        private void AddSchemaDefault1_ROAD(ref SortedList<int, TemplateBase> templates, String Name, String description, TypeSchemaEnum TypeSchema)
        {
            bool custom = false;
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            int countAllowVehicle;

            float vehicleCoeff = 1.0f;
            TypeDataEnum vehicleCoeffTypeData= TypeDataEnum.none;

            float frenaturaCoeff = 0.0f;
            TypeDataEnum trenaturaCoeffTypeData = TypeDataEnum.none;

            float serpeggioCoeffCoeff = 0.0f;
            TypeDataEnum serpeggioCoeffTypeData = TypeDataEnum.none;

            float centrifugaCoeffCoeff = 0.0f;
            TypeDataEnum centrifugaCoeffTypeData = TypeDataEnum.none;

            // Only groups 2a (braking) and 2b (centrifugal) change the defaults. All other types
            // keep a vehicle coefficient of 1 with no type data and zero for brake, skew and
            // centrifugal.
            // SetPathAndPositions_ROAD overwrites FrenaturaCoeff, but AddSchemaDefault2_ROAD then
            // sets it back to the value chosen here.
            switch (TypeSchema) {
                   case TypeSchemaEnum.Gr2aSchema1:
                   case TypeSchemaEnum.Gr2aSchema2:
                   case TypeSchemaEnum.Gr2aSchema3:
                   case TypeSchemaEnum.Gr2aSchema4:

                        vehicleCoeff = 1.0f;
                        vehicleCoeffTypeData = TypeDataEnum.percentage;

                        frenaturaCoeff = 1.0f;
                        trenaturaCoeffTypeData = TypeDataEnum.none;

                        serpeggioCoeffCoeff = 0.0f;
                        serpeggioCoeffTypeData = TypeDataEnum.none;

                        centrifugaCoeffCoeff = 0.0f;
                        centrifugaCoeffTypeData = TypeDataEnum.none;
                        break;

                    case TypeSchemaEnum.Gr2bSchema1:
                    case TypeSchemaEnum.Gr2bSchema2:
                    case TypeSchemaEnum.Gr2bSchema3:
                    case TypeSchemaEnum.Gr2bSchema4:

                        vehicleCoeff = 1.0f;
                        vehicleCoeffTypeData = TypeDataEnum.percentage;

                        frenaturaCoeff = 0.0f;
                        trenaturaCoeffTypeData = TypeDataEnum.none;

                        serpeggioCoeffCoeff = 0.0f;
                        serpeggioCoeffTypeData = TypeDataEnum.none;

                        centrifugaCoeffCoeff = 1.0f;
                        centrifugaCoeffTypeData = TypeDataEnum.none;

                        break;

                    case TypeSchemaEnum.Gr1Schema1:
                    case TypeSchemaEnum.Gr1Schema2:
                    case TypeSchemaEnum.Gr1Schema3:
                    case TypeSchemaEnum.Gr1Schema4:
                    case TypeSchemaEnum.TresponteROAD:

                        break;

                    case TypeSchemaEnum.Gr3Schema5:
                    case TypeSchemaEnum.Gr4Schema5:

                        break;
            }

            switch (TypeSchema)
            {
                case TypeSchemaEnum.Gr1Schema1:
                case TypeSchemaEnum.Gr1Schema2:
                case TypeSchemaEnum.Gr1Schema3:
                case TypeSchemaEnum.Gr1Schema4:
                case TypeSchemaEnum.Gr2aSchema1:
                case TypeSchemaEnum.Gr2aSchema2:
                case TypeSchemaEnum.Gr2aSchema3:
                case TypeSchemaEnum.Gr2aSchema4:

                    // The count from CountAllowVehicle(TypeSchema) sets the variation length.
                    // SetPathAndPositions_ROAD reads one entry for each lane that receives a
                    // vehicle.
                    countAllowVehicle =bridgeDefinition.CountAllowVehicle(TypeSchema);

                    // With custom false this test holds for every positive count, and it yields
                    // exactly two cases: all entries 1 and all entries 2. The prefix ++countCase
                    // gives the suffixes -Case1 and -Case2. Example: 3 lanes give G1-Schema1-Case1
                    // with [1,1,1] and G1-Schema1-Case2 with [2,2,2].
                    if ( (custom==false && countAllowVehicle > 0) || (countAllowVehicle == 1) )
                    {
                        int countCase = 0;
                        List<int> variation = new List<int>();
                        for (int i = 0; i < countAllowVehicle; i++)
                        {
                            variation.Add(1);
                        }
                        this.AddSchemaDefault2_ROAD(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), description, variation, TypeSchema, vehicleCoeff, vehicleCoeffTypeData, frenaturaCoeff, trenaturaCoeffTypeData, serpeggioCoeffCoeff, serpeggioCoeffTypeData, centrifugaCoeffCoeff, centrifugaCoeffTypeData);
                        variation = new List<int>();
                        for (int i = 0; i < countAllowVehicle; i++)
                        {
                            variation.Add(2);
                        }
                        this.AddSchemaDefault2_ROAD(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), description, variation, TypeSchema, vehicleCoeff, vehicleCoeffTypeData, frenaturaCoeff, trenaturaCoeffTypeData, serpeggioCoeffCoeff, serpeggioCoeffTypeData, centrifugaCoeffCoeff, centrifugaCoeffTypeData);
                    }
                    else
                    {
                        if (countAllowVehicle > 1)
                        {
                            // Create 3 ^ countAllowVehicle combination
                            var variations = new Variations<int>(new int[] { 1, 2, 3 }, countAllowVehicle, GenerateOption.WithRepetition);
                            int countCase = 0;
                            foreach (var variation in variations)
                            {
                                int count = variation.Sum();
                                if (count < (3 * variation.Count)) // escludo il caso 3*3*3*3*3
                                {
                                    this.AddSchemaDefault2_ROAD(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), description, variation, TypeSchema, vehicleCoeff, vehicleCoeffTypeData, frenaturaCoeff, trenaturaCoeffTypeData, serpeggioCoeffCoeff, serpeggioCoeffTypeData, centrifugaCoeffCoeff, centrifugaCoeffTypeData);
                                }
                            }
                        }
                    }
                    break;
                case TypeSchemaEnum.Gr3Schema5:
                case TypeSchemaEnum.Gr4Schema5:
                    // Load distribution canonical scheme 5 are only 1.
                    int countLaneSchema5 = 0;
                    // Counts the lanes whose LaneLoadsSchema5 key is positive. One such lane is
                    // enough to add the single scheme, which keeps the bare Name with no Case
                    // suffix.
                    for (int i = 0; i < bridgeDefinition.wn.Count; i++)
                    {
                        if (bridgeDefinition.wn[i].LaneLoadsSchema5 > 0)
                        {
                            countLaneSchema5++;
                        }
                    }
                    if (countLaneSchema5 > 0)
                    {
                        // A null variation is passed; the scheme 5 branch of
                        // SetPathAndPositions_ROAD never reads a variation.
                        this.AddSchemaDefault2_ROAD(ref templates, bridgeDefinition, Name, description, null, TypeSchema, vehicleCoeff, vehicleCoeffTypeData, frenaturaCoeff, trenaturaCoeffTypeData, serpeggioCoeffCoeff, serpeggioCoeffTypeData, centrifugaCoeffCoeff, centrifugaCoeffTypeData);
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets an existing scheme t to rail defaults in place. It gives t the next free key,
        /// marks it non-custom and rebuilds its paths with a null variation, so lane directions are
        /// not taken from any variation.
        /// </summary>
        public void SetDefaultThisSchemaTemplate_RAIL(ref SortedList<int, TemplateBase> templates, TemplateBase t)
        {

            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            Schema schema = t as Schema;
            // Max() throws on an empty list. t gets Max + 1 but is not inserted into templates by
            // this method.
            t.Key = templates.Keys.Max() + 1;
            schema.Custom = false;
            schema.SchemaPosition = SchemaPositionEnum.all;
            schema.NumPositions = 0;

            this.SetPathAndPositions_RAIL(ref templates, t, bridgeDefinition, null);
        }



        //set default template for realize the default schema loads distribution (posizioni)
        private void SetDefaultThisSchemaTemplate_ROAD(ref SortedList<int, TemplateBase> templates, TemplateBase t)
        {

            // Road counterpart of the rail reset, which also copies the name into Description.
            // Unlike the rail path builder, SetPathAndPositions_ROAD calls SetDefaultPositions
            // every time, even for a scheme that already has positions.
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            Schema schema = t as Schema;
            t.Key = templates.Keys.Max() + 1;
            schema.Custom = false;
            schema.Name = t.Name;
            schema.Key = t.Key;
            schema.Description = t.Name;
            schema.SchemaPosition = SchemaPositionEnum.all;
            schema.NumPositions = 0;

            this.SetPathAndPositions_ROAD(ref templates, t, bridgeDefinition, null);
        }

        /// <summary>
        /// Creates one road scheme, inserts it into templates, builds its paths and positions, and
        /// only then assigns the eight coefficient values. These last assignments are what the new
        /// scheme finally holds.
        /// </summary>
        private void AddSchemaDefault2_ROAD
            (
            ref SortedList<Int32, TemplateBase> templates, BridgeDefinition def, String Name, String Description, IList<int> variation
            ,UtilityLibrary.Tipi.TypeSchemaEnum TypeSchema
            ,float VehicleCoeff
            ,UtilityLibrary.Tipi.TypeDataEnum VehicleCoeffTypeData
            ,float FrenaturaCoeff
            ,UtilityLibrary.Tipi.TypeDataEnum FrenaturaCoeffTypeData
            ,float SerpeggioCoeff
            ,UtilityLibrary.Tipi.TypeDataEnum SerpeggioCoeffTypeData
            ,float CentrifugaCoeff
            ,UtilityLibrary.Tipi.TypeDataEnum CentrifugaCoeffTypeData
            )
        {


            Schema schema = new Schema();
            schema.Name = Name;
            // Every generated scheme gets the first default brush, so schemes are not told apart
            // by color when they are created.
            schema.Color = DefaultValues.ColorBrushes[0];
            schema.PurposeType = PurposeTypeEnum.Schema;
            // The key is one above the current maximum, and the scheme is added at once, so the
            // next call in the same loop gets a higher key. Example: keys 1 to 40 give 41, then
            // 42. Max() throws if templates is empty.
            schema.Key = templates.Keys.Max() + 1;
            schema.Description = Description;
            schema.SchemaPosition = SchemaPositionEnum.all;
            schema.NumPositions = 0;
            // A fresh empty Paths means its count differs from the lane count whenever the bridge
            // has lanes, so paths are always built for a new scheme.
            schema.Paths = new SortedList<int, VehiclePath>();
            schema.Positions = new SortedList<int, VehiclePosition>();
            schema.TypeSchema= TypeSchema;

            templates.Add(schema.Key, schema);

            this.SetPathAndPositions_ROAD(ref templates,schema, def, variation);
            schema.VehicleCoeff=VehicleCoeff;
            schema.VehicleCoeffTypeData=VehicleCoeffTypeData;
            schema.FrenaturaCoeff=FrenaturaCoeff;
            schema.FrenaturaCoeffTypeData=FrenaturaCoeffTypeData;
            schema.SerpeggioCoeff=SerpeggioCoeff;
            schema.SerpeggioCoeffTypeData=SerpeggioCoeffTypeData;
            schema.CentrifugaCoeff=CentrifugaCoeff;
            schema.CentrifugaCoeffTypeData=CentrifugaCoeffTypeData;
        }

        #region RFI
        /// <summary>
        /// Rail case generation. A count of 1 from CountAllowVehicle gives two cases, [1] and [2].
        /// A larger count n gives every length-n sequence over {1,2,3} except the one made only of
        /// 3s. A count below 1 adds nothing. Example: n = 2 gives 9 sequences; [3,3] is dropped,
        /// leaving Case1 to Case8.
        /// </summary>
        private void AddSchemaDefault1_RFI(ref SortedList<int, TemplateBase> templates, String Name)
        {
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            int countAllowVehicle = bridgeDefinition.CountAllowVehicle();
            if (countAllowVehicle == 1)
            {
                int countCase = 0;
                List<int> variation = new List<int>();
                for (int i = 0; i < countAllowVehicle; i++)
                {
                    variation.Add(1);
                }
                // Name is passed both as the base of the scheme name and as the load type, so
                // every case carries the load name in its description.
                this.AddSchemaDefault2_RFI(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), Name, variation);
                variation = new List<int>();
                for (int i = 0; i < countAllowVehicle; i++)
                {
                    variation.Add(2);
                }
                this.AddSchemaDefault2_RFI(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), Name, variation);
            }
            else
            {
                if (countAllowVehicle > 1)
                {
                    // Create 3 ^ countAllowVehicle combination
                    var variations = new Variations<int>(new int[] { 1, 2, 3 }, countAllowVehicle, GenerateOption.WithRepetition);
                    // Cases are numbered in the order Variations yields them. The counter only
                    // advances for kept sequences, so numbers have no gaps. Example: n = 4 gives
                    // 81 sequences and 80 cases.
                    int countCase = 0;
                    foreach (var variation in variations)
                    {
                        // Each entry is at most 3, so the sum reaches 3 * Count only when every
                        // entry is 3. That one sequence, which would leave every lane without the
                        // selected load, is skipped.
                        int count = variation.Sum();
                        if (count < (3 * variation.Count)) // escludo il caso 3*3*3*3*3
                        {
                            this.AddSchemaDefault2_RFI(ref templates, bridgeDefinition, Name + "-Case" + (++countCase).ToString(), Name, variation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one rail scheme. Rail schemes always use the Gr1Schema1 type; the load name goes
        /// into Description, and the name gets a "Schema-" prefix.
        /// </summary>
        private void AddSchemaDefault2_RFI(ref SortedList<Int32, TemplateBase> templates, BridgeDefinition def, String Name,String TypeLoad, IList<int> variation)
        {
            Schema schema = new Schema();
            schema.Name = "Schema-"+Name;
            schema.Color = DefaultValues.ColorBrushes[0];
            schema.PurposeType = PurposeTypeEnum.Schema;
            // As in the road version, the key is one above the maximum and the scheme is inserted
            // before its paths are built, so each path's Schema value refers to a key already in
            // templates.
            schema.Key = templates.Keys.Max() + 1;
            schema.Description = TypeLoad;
            schema.SchemaPosition = SchemaPositionEnum.all;
            schema.NumPositions = 0;
            schema.Paths = new SortedList<int, VehiclePath>();
            schema.Positions = new SortedList<int, VehiclePosition>();
            schema.TypeSchema = UtilityLibrary.Tipi.TypeSchemaEnum.Gr1Schema1;
            templates.Add(schema.Key, schema);
            this.SetPathAndPositions_RAIL(ref templates,schema, def, variation);
            
        }


        /// <summary>
        /// Builds rail lane paths. With IsVehicleLoad, the selected VehicleLoads entry is a vehicle
        /// and no line load is used. Otherwise lanes carry the zero vehicle and the selected entry
        /// is a line load. Variation entries mean: 1 forward, 2 Opposite, 3 keep only the zero
        /// vehicle with no line load.
        /// </summary>
        private void SetPathAndPositions_RAIL(ref SortedList<Int32, TemplateBase> templates, TemplateBase t, BridgeDefinition def, IList<int> variation)
        {
            Schema schema = t as Schema;
            string ZeroVehicleLoadName = def.ZeroVehicleLoadName;
            string VehicleName;
            string LineLoadName;
            if (def.IsVehicleLoad)
            {
                VehicleName = def.VehicleLoads[(def.VehicleLoad)];
                LineLoadName = "none";
            }else
            {
                VehicleName = ZeroVehicleLoadName;
                LineLoadName = def.VehicleLoads[(def.VehicleLoad)];
            }
           

            // Loads are found by purpose and name. First() throws if the zero vehicle or the
            // selected vehicle is missing. In line-load mode it also throws if the line load named
            // by VehicleLoads is missing.
            IEnumerable<TemplateBase> loads0 = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.VehicleLoad && x.Name== ZeroVehicleLoadName);
            IEnumerable<TemplateBase> loads1 = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.VehicleLoad && x.Name==VehicleName);
            IEnumerable<TemplateBase> loadsA = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.AreaLoad);
            IEnumerable<TemplateBase> loadsL = templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.LineLoad && x.Name==LineLoadName);

            int idload0= loads0.First().Key;
            int idload1 = loads1.First().Key;
            VehicleName=loads1.First().Name;


            int idAreaLoad = 0;
            int idLineLoad=0;
            bool excludeAreaLoad = false;
            bool excludeLineLoad = true;

            if (def.IsVehicleLoad)
            {
               idLineLoad=0;
            }else
            {
                idLineLoad= loadsL.First().Key;
            }

            // countVariation indexes variation and advances only on lanes that receive a load, in
            // lane order, so variation needs one entry per such lane. The length test below only
            // writes to the console and does not stop the method.
            int countVariation = 0;
            if (variation != null && (variation.Count != def.wn.Count))
            {
                Console.WriteLine("Error in AddSchemaDefault");
            }

                // Paths are rebuilt only when their count differs from the lane count. Otherwise
                // the existing paths keep their loads and are only renumbered from 1, renamed from
                // the lanes in order, and relinked to the scheme key.
                if (schema.Paths.Count != def.wn.Count)
                {   //per il treno non ho nessun carico da via perchè comanda il treno. In schema vendono inventate tutte le vie. ogni stack ha i 2 carichi di default 
                    schema.Paths.Clear();
                    for (int i = 0; i < def.wn.Count; i++)
                    {
                        VehiclePath p = new VehiclePath();
                        p.Key = i + 1;
                        p.Name = def.wn[i].Name;
                        p.Corsia = i + 1;
                        p.Schema = schema.Key;


                        // A lane gets a load only if it allows vehicles and the selected vehicle
                        // key is positive. Any other lane gets Vehicle -1, which GetLengthVehicles
                        // skips.
                        if (def.wn[i].AllowVehicle && idload1 > 0)
                        {
                            if (variation != null)
                            {
                                if (variation[countVariation] == 1)
                                {
                                    p.Opposite = false;
                                }
                                else if (variation[countVariation] == 2)
                                {
                                    p.Opposite = true;
                                }
                                else if (variation[countVariation] == 3)
                                {
                                    p.Opposite = false;
                                }
                            }

                     
                            p.Vehicle = idload0; //i carichi 0 corrisponde al nullo (carico treno vuoto)
                            p.VehicleName = ZeroVehicleLoadName;

                            // The zero vehicle set just above is the default. The selected mode
                            // then either replaces it with the chosen vehicle or keeps it and adds
                            // a line load.
                            if (def.IsVehicleLoad)
                            {
                                // Entry 3 keeps the zero vehicle; entries 1 and 2, or a null
                                // variation, put NumVehicles of the selected vehicle on the lane.
                                if (idload1 > 0 && (variation == null || variation[countVariation] < 3))
                                {
                                    p.Vehicle = idload1;
                                    p.VehicleName = VehicleName; //nome mezzo
                                    p.NumVehicles = def.NumVehicles;
                                }
                            }else
                            {
                                if (idLineLoad > 0)
                                {
                                    if (variation == null || variation[countVariation] < 3)
                                    {
                                        p.LineLoad = idLineLoad;
                                        // The line load is unbounded on one side only: forward
                                        // lanes set L1 to infinity and L2 to 0, and opposite lanes
                                        // do the reverse.
                                        if (!p.Opposite)
                                        {
                                            p.LineLoadL1 = float.PositiveInfinity;
                                            p.LineLoadL2 = 0.0f;
                                        }
                                        else
                                        {
                                            p.LineLoadL2 = float.PositiveInfinity;
                                            p.LineLoadL1 = 0.0f;
                                        }
                                        p.excludeLineLoadInVehicleArea = excludeLineLoad;
                                    }
                                }

                            }

                            countVariation++;
                        }
                        else
                        {
                            p.Vehicle = -1;
                            p.VehicleName = "none";
                        }

                        if (def.wn[i].Height == 0 && idAreaLoad > 0)
                        {
                            p.AreaLoad = loadsA.First().Key;
                            p.AreaLoadName = loadsA.First().Name;
                            p.AreaLoadL1 = float.PositiveInfinity;
                            p.AreaLoadL2 = float.PositiveInfinity;
                            p.excludeAreaLoadInVehicleArea = excludeAreaLoad;
                        }


                        schema.Paths.Add(p.Key, p);
                    }
                }else
                {
                     int count = 0;
                    foreach (VehiclePath p in schema.Paths.Values)
                    {
                        p.Key = count + 1;
                        p.Name = def.wn[count].Name;
                        p.Corsia = count + 1;
                        p.Schema = schema.Key;
                        count++;
                    }
                }

                double lengthBridge=Model.wizardBridge.getLenghtBridge();
                List<double> worthAbscissaBridge = Model.wizardBridge.getWorthAbscissaBridge();
                schema.SchemaPosition = SchemaPositionEnum.all;
              

                // Vehicle lengths are computed after the paths are final, because
                // SetDefaultPositions uses them together with the bridge length and the abscissas.
                double[] parameters = this.GetLengthVehicles(ref templates, schema);
                // Positions are generated only when the scheme has none. Existing positions are
                // kept and only pointed at the scheme's current key.
                if (schema.Positions.Count == 0)
                {
                    schema.SetDefaultPositions(lengthBridge, parameters, worthAbscissaBridge);
                }else  // aggiorno il riferimento allo shcema.
                {
                    foreach (VehiclePosition vp in schema.Positions.Values)
                    {
                        vp.Schema = schema.Key;
                    }
                }
            
   
        }
        #endregion

        /// <summary>
        /// Builds road lane paths from each lane's load keys for the scheme type, then calls
        /// SetDefaultPositions and sets FrenaturaCoeff from the type. A lane key is used only if
        /// templates contains it; otherwise the lane gets Vehicle 0 and the name none.
        /// </summary>
        private void SetPathAndPositions_ROAD(ref SortedList<Int32, TemplateBase> templates, TemplateBase t, BridgeDefinition def, IList<int> variation)
        {
            Schema schema = t as Schema;
 
            if (schema.Paths.Count != def.wn.Count)
            {
                // NumPositions is read for the scheme's current SchemaPosition, before
                // SchemaPosition is set to all further down.
                schema.NumPositions = Model.wizardBridge.getNumOfPositions(schema.SchemaPosition);

                //the position on the bridge for the generously vehicles
                bool excludeAreaLoad = false;

                // VehicleCount counts the lanes that have received a vehicle so far. It is
                // incremented before SetVehicleLoadDirection, which reads variation[VehicleCount -
                // 1]. Example: lanes A and C have vehicles, B has none, variation [1,2]: A uses
                // entry 0 (forward), B is cleared, C uses entry 1 (opposite).
                int VehicleCount = 0;
                schema.Paths.Clear();
                VehiclePath p;
                for (int i = 0; i < def.wn.Count; i++)
                {
                    p = new VehiclePath();
                    p.Key = i + 1;
                    p.Name = def.wn[i].Name;
                    p.Corsia = i + 1; //La partenza e da 1 a numCorsie e non 0 a numCorsie -1. Perchè deve corrisponde al numero degli sternamenti menon uno (l'ultimo deve essere sempre a zero)
                    p.Schema = schema.Key;
                    switch (schema.TypeSchema)
                    {
                        case TypeSchemaEnum.Gr2aSchema1:
                        case TypeSchemaEnum.Gr1Schema1:

                            // Scheme 1 is the only vehicle scheme that also places an area load.
                            // The load comes from LaneLoadsSchema1 and is unbounded on both sides.
                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema1))
                            {
                                p.AreaLoad = def.wn[i].LaneLoadsSchema1;
                                p.AreaLoadL1 = float.PositiveInfinity;
                                p.AreaLoadL2 = float.PositiveInfinity;
                                p.excludeAreaLoadInVehicleArea = excludeAreaLoad;
                            }
                            // VehicleCount is incremented whenever a vehicle key is found. The
                            // lane's AllowVehicle flag is only checked afterwards, inside
                            // SetVehicleLoadDirection.
                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema1Vehicle))
                            {
                                p.Vehicle = def.wn[i].LaneLoadsSchema1Vehicle;
                                p.VehicleName = templates[p.Vehicle].Name;
                                VehicleCount++;
                            }else
                            {
                                p.Vehicle = 0; //è come dire non ho ho mezzi su quella via (nell'etabs lascia vuoto)
                                p.VehicleName = "none";
                            }
                           
                            SetVehicleLoadDirection(def, variation, p, VehicleCount, i);
                            break;
                        case TypeSchemaEnum.Gr2aSchema2:
                        case TypeSchemaEnum.Gr1Schema2:

                            // Schemes 2 to 4 take only a vehicle, from the lane key for their own
                            // scheme number, and set no area load.
                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema2))
                            {
                                p.Vehicle = def.wn[i].LaneLoadsSchema2;
                                p.VehicleName = templates[p.Vehicle].Name;
                                VehicleCount++;
                            }
                            else
                            {
                                p.Vehicle = 0;
                                p.VehicleName = "none";
                                p.NumVehicles = 0;
                            }

                            SetVehicleLoadDirection(def, variation, p, VehicleCount, i);
                            break;
                        case TypeSchemaEnum.Gr2aSchema3:
                        case TypeSchemaEnum.Gr1Schema3:

                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema3))
                            {
                                p.Vehicle = def.wn[i].LaneLoadsSchema3;
                                p.VehicleName = templates[p.Vehicle].Name;
                                VehicleCount++;
                            }
                            else
                            {
                                p.Vehicle = 0;
                                p.VehicleName = "none";
                                p.NumVehicles = 0;
                            }

                            SetVehicleLoadDirection(def, variation, p, VehicleCount, i);
                            break;
                        case TypeSchemaEnum.Gr2aSchema4:
                        case TypeSchemaEnum.Gr1Schema4:

                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema4))
                            {
                                p.Vehicle = def.wn[i].LaneLoadsSchema4;
                                p.VehicleName = templates[p.Vehicle].Name;
                                VehicleCount++;
                            }
                            else
                            {
                                p.Vehicle = 0;
                                p.VehicleName = "none";
                                p.NumVehicles = 0;
                            }

                            SetVehicleLoadDirection(def, variation, p, VehicleCount, i);
                            break;
                        case TypeSchemaEnum.Gr3Schema5:
                        case TypeSchemaEnum.Gr4Schema5:
                            // Scheme 5 puts only the area load on the lane and never a vehicle.
                            // SetVehicleLoadDirection is not called, so no variation entry is
                            // read.
                            if (templates.ContainsKey(def.wn[i].LaneLoadsSchema5))
                            {
                                p.AreaLoad = def.wn[i].LaneLoadsSchema5;
                                p.AreaLoadL1 = float.PositiveInfinity;
                                p.AreaLoadL2 = float.PositiveInfinity;
                                p.excludeAreaLoadInVehicleArea = excludeAreaLoad;
                            }
                            p.Vehicle = 0;
                            p.VehicleName = "none";
                            p.NumVehicles = 0;
                            break;
                    }
                    schema.Paths.Add(p.Key, p);
                }
            }

            // SetDefaultPositions is called every time, even when the scheme already has
            // positions; the rail version only calls it when there are none.
            double lengthBridge = Model.wizardBridge.getLenghtBridge();
            List<double> worthAbscissaBridge = Model.wizardBridge.getWorthAbscissaBridge();
            schema.SchemaPosition = SchemaPositionEnum.all;
           
            double[] parameters = this.GetLengthVehicles(ref templates, schema);
            schema.SetDefaultPositions(lengthBridge, parameters, worthAbscissaBridge);

            // Callers that reset a scheme in place, such as SetDefaultThisSchemaTemplate_ROAD,
            // keep the FrenaturaCoeff set here because they assign no coefficient afterwards.
            TypeSchemaEnum ts = schema.TypeSchema;  
            switch (ts) {
                   case TypeSchemaEnum.Gr2aSchema1:
                   case TypeSchemaEnum.Gr2aSchema2:
                   case TypeSchemaEnum.Gr2aSchema3:
                   case TypeSchemaEnum.Gr2aSchema4:

                        schema.FrenaturaCoeff = 1.0f;
                        break;
                    default:
                        schema.FrenaturaCoeff = 0.0f;
                        break;
            }
        }

        /// <summary>
        /// Applies one variation entry to a lane path. A lane that disallows vehicles, or whose
        /// path has Vehicle 0, is cleared to no vehicle and forward direction. With a vehicle and a
        /// null variation, the path is left as it is. Entries 1, 2 and 3 mean forward, opposite and
        /// remove the vehicle.
        /// </summary>
        private void SetVehicleLoadDirection(BridgeDefinition def, IList<int> variation, VehiclePath path, int countVehicles, int i)
        {
             if (def.wn[i].AllowVehicle && path.Vehicle != 0)
            {
                if (variation != null)
                {
                    // countVehicles is at least 1 here: on a new path, Vehicle becomes nonzero
                    // only right after the caller has incremented its counter.
                    if (variation[countVehicles - 1] == 1)
                    {
                        path.Opposite = false;
                    }
                    else if(variation[countVehicles - 1] == 2)
                    {
                        path.Opposite = true;
                    }
                    else if (variation[countVehicles - 1] == 3)
                    {
                        path.Opposite = false;
                        path.Vehicle = 0;
                        path.VehicleName = "none";
                        path.NumVehicles= 0;
                    }
                }
            }
            else
            {
                path.Opposite = false;//il veicolo è inutile metterlo di dietro
                path.Vehicle = 0;
                path.VehicleName = "none";
                path.NumVehicles = 0;
            }
        }
        
        public void SetDefaultTemplate(ref SortedList<int, TemplateBase> templates, ref TemplateBase t)
        {
            // Schemes are reset to default paths for the current bridge type. Vehicle loads get
            // fresh item keys. The listed load kinds have their items linked to the template key.
            // Other purposes are left unchanged.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.Schema:
                    if (Model.wizardBridge.GetBridgeDefinition().IsRailBridge())
                    {
                        this.SetDefaultThisSchemaTemplate_RAIL(ref templates, t);
                    }else
                    {
                        this.SetDefaultThisSchemaTemplate_ROAD(ref templates, t);
                    }
                    break;
                case PurposeTypeEnum.VehicleLoad:
                    this.SetDefaultVehicle(ref templates, ref t);
                    break;
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.loadCentrifugal:
                case PurposeTypeEnum.loadBrake:
                case PurposeTypeEnum.loadThermic:
                    LoadTemplate l = t as LoadTemplate;
                    l.Key = t.Key;
                    // Every item is pointed at this template's current key through IdLoadTemplate.
                    foreach (LoadTemplateItem item in l.LoadtemplateItemList.Values)
                    {
                        item.IdLoadTemplate = l.Key;
                    }
                    break;
                default: break;
            }
        }
   
        /// <summary>
        /// Gives every item of t a new key above all item keys used by templates in the vehicle
        /// load group, so item keys stay unique across that group. Example: a highest item key of
        /// 12 and three items in t give keys 13, 14 and 15. If no template in the group has items,
        /// numbering starts at 1.
        /// </summary>
        private void SetDefaultVehicle(ref SortedList<int, TemplateBase> templates, ref TemplateBase t)
        {
            int key = 0;
            // The foreach casts each matching template to LoadTemplate, so every template in the
            // vehicle load group must be a LoadTemplate.
            foreach (LoadTemplate lt in (from x in templates.Values where PurposeTypeManager.SamePurposeTypeGroup(PurposeTypeEnum.VehicleLoad, x.PurposeType) select x))
            {
                if (lt.LoadtemplateItemList.Count > 0)
                {
                    foreach (LoadTemplateItem item in lt.LoadtemplateItemList.Values)
                    {
                        key = Math.Max(key, item.Key);
                    }
                }
            }

            LoadTemplate loadT = t as LoadTemplate;
            SortedList<Int32, LoadTemplateItem> _lList = loadT.LoadtemplateItemList;
            // t's item list is replaced by a new list built from clones, each re-keyed and linked
            // to t. The clones are stored under their Chiave, not under the new Key.
            loadT.LoadtemplateItemList = new SortedList<Int32, LoadTemplateItem>();
            foreach (LoadTemplateItem item in _lList.Values)
            {
                LoadTemplateItem New = item.Clone() as LoadTemplateItem;
                New.Key = ++key;
                New.IdLoadTemplate = loadT.Key;
                loadT.LoadtemplateItemList.Add(New.Chiave, New);
            }
        }


        /// <summary>
        /// Drops the combination entries of non-custom schemes and of schemes that no longer exist.
        /// It then adds one entry per scheme for each limit state of the four standard load
        /// combinations (SLU.STR, SLE.Rare, SLE.Frequent, SLE.Quasi-Static, whose limit state
        /// LoadTemplateManager matches with an entry's TypeCombination). Entries of
        /// custom schemes are kept and get these new ones added alongside them, so they may appear
        /// twice.
        /// </summary>
        public void SetDefaultSchemaCombinationData(SortedList<int, TemplateBase> Templates)
        {

            // Entries are collected first and removed afterwards, because the Where query reads
            // the same list that the removal changes.
            List<SchemaCombinationDefinitionData> x = Model.wizardBridge.SchemaCombinationDataList.Where(x => (Templates.ContainsKey(x.Schema) && (Templates[x.Schema] as ModelLibrary.Wizard.Bridge.Schema).Custom == false)
                                                                    || !Templates.ContainsKey(x.Schema)).ToList();

            for (int i = 0; i < x.Count; i++)
            {
                Model.wizardBridge.SchemaCombinationDataList.Remove(x[i]);
            }


            // Enum names are converted back to values, so every LimitStateEnum member is visited;
            // only the four cases below add entries. Example: 3 schemes give 12 new entries, four
            // per scheme, grouped by limit state.
            String[] Names = Enum.GetNames(typeof(LimitStateEnum));
            foreach (String Name in Names)
            {
                LimitStateEnum t = UtilityLibrary.CustomConverter.StringToEnum<LimitStateEnum>(Name);
                switch (t)
                {
                    case LimitStateEnum.SLU_STR:
                    case LimitStateEnum.SLE_rara:
                    case LimitStateEnum.SLE_frequente:
                    case LimitStateEnum.SLE_quasi_permanente:
                        foreach (TemplateBase schema in Templates.Values)
                        {
                            // The PurposeType test runs first, so the Schema cast only reaches
                            // scheme templates. Schemes of type None get no entries.
                            if (schema.PurposeType == PurposeTypeEnum.Schema && (schema as ModelLibrary.Wizard.Bridge.Schema).TypeSchema != TypeSchemaEnum.None)
                            {
                                SchemaCombinationDefinitionData datanew = new SchemaCombinationDefinitionData();
                                datanew.Schema = schema.Key;
                                datanew.SchemaName = schema.Name;
                                datanew.TypeCombination = t;
                                Model.wizardBridge.SchemaCombinationDataList.Add(datanew);
                            }
                        }
                        break;
                    default:
                      
                        break;
                }
            }
        }


        /// <summary>
        /// Clones each template with CustomConverter.DeepClone and keys the copy by the clone's own
        /// Key, not by the input key. Two clones with the same Key make SortedList.Add throw an
        /// ArgumentException.
        /// </summary>
        public SortedList<int, TemplateBase> CopyFrom(SortedList<int, TemplateBase> input)
        {

            SortedList<int, TemplateBase> templates = new SortedList<int, TemplateBase>();

            foreach (var de in input)
            {
                TemplateBase t1 = CustomConverter.DeepClone(de.Value) as TemplateBase;
                templates.Add(t1.Key,t1);
            }
            return templates;
        }

        public void SetDefaultSchemaTemplate(SortedList<int, TemplateBase> templates, string PathSessionDir)
        {
            // Schemes are regenerated first, then the combination entries are rebuilt against the
            // resulting keys. In the other order, entries would be built for non-custom schemes
            // that regeneration then removes. The list is changed in place and never replaced, so
            // the caller sees the changes.
            this.SetDefaultSchemaTemplate(ref templates); 
            this.SetDefaultSchemaCombinationData(templates);
        }
    }
}
