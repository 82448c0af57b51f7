/*
 * Holds the stored settings of one building: general data, regulation choices, knowledge level and
 * damping, location, and analysis factors. Each stored property carries SavedToDb for the
 * BuildingInfo table, and most also carry a DefaultVal. A few read-only properties are worked out
 * from the stored fields each time they are read and carry no SavedToDb: the typology and
 * regulation labels and the damping factor. The class is a plain property bag with no required
 * call order. Only the q setter changes a value: it turns 0 into 1.
 */
using static Objects.ModelProperty.SpectralResponseITA2018;
using System;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable, SqlClassTypeAttribute(typeof(SqlClassiAttribute_ModelProperty))]
    public class BuildingInfo
    {
        #region generalInfo
        /// <summary>
        /// The backing field starts as true, so a new instance matches this DefaultVal without any
        /// default-filling step.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(true)] public bool ExistingBuilding { get => _existingBuilding; set => _existingBuilding = value; }

        [SavedToDb(DbTable.BuildingInfo), DefaultVal("Via Esempio, 1")] public string Address { get => _address; set => _address = value; }

        [SavedToDb(DbTable.BuildingInfo), DefaultVal(StructureTypologyEnum.Masonry)] public StructureTypologyEnum StructureTypology { get => _StructureTypology; set => _StructureTypology = value; }

        /// <summary>
        /// Gives the enum member's name of the stored typology. It has no SavedToDb attribute, so
        /// it is not one of the stored columns.
        /// </summary>
        public string StructureTypologyToString { get => _StructureTypology.ToString(); }

        [SavedToDb(DbTable.BuildingInfo), DefaultVal(RegulationEnum.ITA_NTC2018)]
        public RegulationEnum Regulation { get => _regulation; set { _regulation = value; } }
        /// <summary>
        /// Maps three regulation values to fixed display labels. Any other enum value falls to the
        /// default branch and reads "Custom".
        /// </summary>
        public string RegulationToString { get { string res = ""; switch (_regulation) { case RegulationEnum.ITA_NTC2018: res = "DM. 17.01.2018"; break; case RegulationEnum.EU_EUROCODE_CEN: res = "Eurocode"; break; case RegulationEnum.DM2008: res = "FEMA"; break; default: res = "Custom"; break; } return res; } }
        #endregion

        #region regulation info
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(false)] public bool RegulationSpectralResponseCustom { get => _RegulationSpectralResponseCustom; set => _RegulationSpectralResponseCustom = value; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(true)] public bool SeismicCriteriaDefault { get => _seismicCriteriaDefault; set => _seismicCriteriaDefault = value; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(false)] public bool RegulationCheckCustom { get => _RegulationCheckCustom; set => _RegulationCheckCustom = value; }
        #endregion

        #region knowledgeInfo
        /// <summary>
        /// Starts at LC2 through its backing field. GetFCvalueByLC in RegulationDefaultValues takes
        /// a level of this enum together with a regulation.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(LivelloConoscenza.LC2)] public LivelloConoscenza LC { get => _lC; set => _lC = value; }
        /// <summary>
        /// Damping is a fraction, where 0.05 means 5 %. EtaDamping multiplies it by 100 before
        /// using it.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(0.05f)] public float Damping { get => _Damping; set => _Damping = value; }
        /// <summary>
        /// With damping 0.05 the value is sqrt(10/(5+5)) = 1, and with 0.10 it is sqrt(10/15) ≈
        /// 0.816. The result is floored at 0.55, which this formula reaches once damping goes above
        /// about 0.28. Zero damping gives sqrt(2) ≈ 1.414.
        /// </summary>
        public float EtaDamping { get { float eta = UtilityLibrary.Matematics.Operations.sqrt(10 / (5 + _Damping * 100)); if (eta < 0.55f) eta = 0.55f; return eta; } }
        #endregion

        #region location
        [SavedToDb(DbTable.BuildingInfo)] public string Name { get; set; }
        [SavedToDb(DbTable.BuildingInfo)] public string Owner { get; set; }
        [SavedToDb(DbTable.BuildingInfo),DefaultVal("Italy")] public string Country { get; set; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal("Sicilia")] public string Region { get; set; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal("CT")] public string Province { get; set; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal("Catania")] public string City { get; set; }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal("95100")] public string CAP { get; set; }
        /// <summary>
        /// Latitude and Longitude are plain floats with no DefaultVal, so a new instance starts at
        /// 0 for both.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo)] public float Latitude { get; set; }
        [SavedToDb(DbTable.BuildingInfo)] public float Longitude { get; set; }
        [SavedToDb(DbTable.BuildingInfo)] public string Notes { get; set; }
        /// <summary>
        /// Determina le coordinate partendo dalla posizione
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(false)] public bool AutoCoordinates { get => false; set => _AutoCoordinates = false; }

        /// <summary>
        /// Determina il risultato ottenuto dalla risposta sismica secondo il criterio scelto
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(LocationITA18Enum.ByCoordinates)] public LocationITA18Enum Location { get => _Location; set => _Location = value; }
        /// <summary>
        /// An auto-property with no initializer, so a new instance starts at 0, which matches its
        /// DefaultVal.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(0)] public int LocationIndex { get; set; }
        /// <summary>
        /// Datum in Etir/Eref. In caso di struttura esistente allora datum muratura.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(DatumEnum.MassimaQuotaElevazione)] public DatumEnum Datum { get; set; }
        #endregion

        #region per analizi lineari (elastico, dinamico, pushover)
        /// <summary>
        /// Fattore di struttura in CdL. 
        /// Per analisi Elastiche e Pushover deve essere 1. Per analisi dinamiche varia tra 1.5 a 5.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(1)] public float q { get => _q; set { if (value == 0) _q = 1f; else _q = value; } }
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(1)] public CapacitaDissipativaEnum CapacitaDissipativa { get => _capacitaDissipativa; set => _capacitaDissipativa = value; }
        /// <summary>
        /// Set to 1 both in code and in DefaultVal, so a new instance and a default-filled one
        /// agree.
        /// </summary>
        [SavedToDb(DbTable.BuildingInfo), DefaultVal(1)] public double CapacitaDissipativa_k { get; set; } = 1;
        #endregion

        private StructureTypologyEnum _StructureTypology;
        private bool _RegulationSpectralResponseCustom;
        private bool _AutoCoordinates;
        private LocationITA18Enum _Location;
        private bool _RegulationCheckCustom;
        /// <summary>
        /// These starting values give a fresh instance the same existing-building flag, regulation,
        /// knowledge level, damping, q and seismic-criteria flag that the matching DefaultVal
        /// attributes declare.
        /// </summary>
        private bool _existingBuilding = true;
        private string _address = "Via Aurelia, 2";
        private RegulationEnum _regulation = RegulationEnum.ITA_NTC2018;
        private LivelloConoscenza _lC = LivelloConoscenza.LC2;
        private float _Damping = 0.05f;
        /// <summary>
        /// The q setter turns 0 into 1, so a zero written through q never reaches this field. Every
        /// other value, negative ones included, is stored unchanged.
        /// </summary>
        private float _q = 1;
        private CapacitaDissipativaEnum _capacitaDissipativa = CapacitaDissipativaEnum.elevata;
        private bool _seismicCriteriaDefault = true;
    }
}
