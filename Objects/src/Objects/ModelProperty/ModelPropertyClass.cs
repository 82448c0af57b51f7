/*
 * Holds a model's general, building, soil and nominal-life settings and uses them to keep two
 * caller-owned sorted lists in step: spectral responses and the seismic criteria built on them.
 * Init creates fresh sub-objects with starting location values. The three boolean flags read and
 * write straight through to BuildingInfo, so BuildingInfo must be non-null when they are used.
 * UpdateSpectralResponses rebuilds or refreshes the NTC2018 spectra, and AddSpectralResponse
 * appends a spectrum and then reruns that update. UpdateSeismicCriteria reads the spectrum list as
 * it stands, so it reflects only spectra already added.
 */
using Objects;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable]
    public class ModelPropertyClass
    {
        /// <summary>
        /// Each sub-object is serialized under the tag in its attribute; the public properties
        /// below carry no attribute and only expose these fields.
        /// </summary>
        [Serialize("GeneralInfo", null, false, int.MaxValue, false, 0, false, false, false)]
        private GeneralInfo _datigenerali;
        [Serialize("BuildingInfo", null, false, int.MaxValue, false, 0, false, false, false)]
        private BuildingInfo _datiEdificio;
        [Serialize("Soil", null, false, int.MaxValue, false, 0, false, false, false)]
        private Soil _suolo;
        [Serialize("VitaUtile", null, false, int.MaxValue, false, 0, false, false, false)]
        private VitaUtile _vitaUtile;

        public GeneralInfo GeneralInfo
        {
            get
            { return _datigenerali; }
            set
            { _datigenerali = value; }
        }

        public BuildingInfo BuildingInfo
        {
            get
            { return _datiEdificio; }
            set
            { _datiEdificio = value; }
        }

        public Soil Soil
        {
            get
            { return _suolo; }
            set
            { _suolo = value; }
        }

        public VitaUtile VitaUtile
        {
            get
            { return _vitaUtile; }
            set
            { _vitaUtile = value; }
        }

        /// <summary>
        /// Keeps no value of its own: both accessors go to BuildingInfo, so they throw
        /// NullReferenceException if BuildingInfo was set to null.
        /// </summary>
        public bool SeismicCriteriaDefault
        {
            get {
                return BuildingInfo.SeismicCriteriaDefault;
            }

            set {
                BuildingInfo.SeismicCriteriaDefault = value;
            }
        }

        public bool RegulationCheckCustom {
            get {
                return BuildingInfo.RegulationCheckCustom;
            }

            set {
                BuildingInfo.RegulationCheckCustom = value;
            }
        }

        public bool RegulationSpectralResponseCustom {
            get {
                return BuildingInfo.RegulationSpectralResponseCustom;
            }

            set {
                BuildingInfo.RegulationSpectralResponseCustom = value;
            }
        }


        

        /// <summary>
        /// Every new instance starts with non-null sub-objects because Init runs here.
        /// </summary>
        public ModelPropertyClass()
        {
            Init();
           
        }

        /// <summary>
        /// Replaces all four sub-objects, so settings made earlier, and references held elsewhere
        /// to the old objects, no longer affect this model.
        /// </summary>
        public void Init()
        {
            _datigenerali = new GeneralInfo();
            _datiEdificio = new BuildingInfo();
            _suolo = new Soil();
            _vitaUtile = new VitaUtile();

            BuildingInfo.Name = "Building";
            BuildingInfo.Owner = "";
            BuildingInfo.Country = "Italia";
            BuildingInfo.Region = "Lazio";
            BuildingInfo.City = "Roma";
            BuildingInfo.Province = "RO";
            BuildingInfo.Address = "Piazza Venezia, 5";
            BuildingInfo.CAP = "00187";
            // The coordinates are stored as float, so the double literals are narrowed with
            // Convert.ToSingle.
            double lat = 41.896704;
            double lon = 12.482111;
            BuildingInfo.Latitude = Convert.ToSingle(lat);
            BuildingInfo.Longitude = Convert.ToSingle(lon);

            // VitaUtile's constructor already ran SetValues(true); running it again with true
            // resets the nominal life to its type default and recomputes the reference period.
            VitaUtile.SetValues(true);
        }

        /// <summary>
        /// Only NTC2018 has an update path; for any other regulation, or when SetDefault is false,
        /// the list is left as it is and only the event flag toggles. The list is passed by ref but
        /// never reassigned, so every change lands in the caller's instance. SuspendEvents is set
        /// to false at the end, not restored to its earlier value.
        /// </summary>
        public void UpdateSpectralResponses(ref SortedList<int,SpectralResponse> _spectralResponses, bool SetDefault = true) {
            Element.SuspendEvents = true;
            if (SetDefault) {
                if (BuildingInfo.Regulation == RegulationEnum.ITA_NTC2018) UpdateSpectralResponsesITA2018(ref _spectralResponses);
            }
            Element.SuspendEvents = false;
        }

        /// <summary>
        /// Works in three steps: reset the custom flags, rebuild the standard four spectra if
        /// needed, then reinitialise every NTC2018 spectrum from the model's soil, damping,
        /// location, coordinates and reference period VN.
        /// </summary>
        private void UpdateSpectralResponsesITA2018(ref SortedList<int,SpectralResponse> _spectralResponses) {
            float Lat = BuildingInfo.Latitude;
            float Lon = BuildingInfo.Longitude;
            float VN = VitaUtile.PeriodoDiRiferimento;
            bool updated = false;
            SpectralResponseITA2018 SRSLO = null;
            // A lazy query, evaluated again at each use, so the Count below and the later ToList
            // each see the list as it is at that moment.
            IEnumerable<SpectralResponseITA2018> itaResponses = _spectralResponses.Values.Where(x => x is SpectralResponseITA2018).Select(x => (SpectralResponseITA2018)x);

            // When spectra are not customised, every NTC2018 entry is forced back to non-custom,
            // and the set is rebuilt whenever their count is not exactly 4: 3 or 5 entries trigger
            // it, 4 do not, whatever their keys. With custom spectra on, updated stays false and
            // nothing is rebuilt.
            if (!BuildingInfo.RegulationSpectralResponseCustom) {
                updated = itaResponses.Count() != 4;
                foreach (SpectralResponse s in _spectralResponses.Values) {
                    if (s is SpectralResponseITA2018) {
                        SRSLO = s as SpectralResponseITA2018;
                        SRSLO.SetCustom(false);
                    }
                }
            }

            if (updated) {
                
                // ToList takes a snapshot first, because removing from the SortedList while
                // enumerating its live Values would throw. Every NTC2018 entry is removed,
                // including ones added through AddSpectralResponse.
                foreach (SpectralResponseITA2018 s in itaResponses.ToList()) {
                    _spectralResponses.Remove(s.Key);
                }

                // The standard spectra take fixed keys 1 to 4, which AddSpectralResponseInner
                // keeps free under NTC2018; a spectrum of another type already at one of these
                // keys would make Add throw.
                SRSLO = new SpectralResponseITA2018();
                SRSLO.Key = 1;
                SRSLO.Name = "SLO - Operativity Limit State";
                _spectralResponses.Add(SRSLO.Key, SRSLO);

                SRSLO = new SpectralResponseITA2018();
                SRSLO.Key = 2;
                SRSLO.Name = "SLD - Damage Limit State";
                _spectralResponses.Add(SRSLO.Key, SRSLO);

                SRSLO = new SpectralResponseITA2018();
                SRSLO.Key = 3;
                SRSLO.Name = "SLV - Life Safety Limit State";
                _spectralResponses.Add(SRSLO.Key, SRSLO);

                SRSLO = new SpectralResponseITA2018();
                SRSLO.Key = 4;
                SRSLO.Name = "SLC - Collapse Limit State";
                _spectralResponses.Add(SRSLO.Key, SRSLO);

            }

            ModelPropertyClass model = this;

            // Non-custom spectra first take their Pvr from VitaUtile through SetPvr; custom ones
            // keep the Pvr they hold, 0.01 for those created by AddSpectralResponseInner.
            foreach (SpectralResponse s in _spectralResponses.Values) {
                if (s is SpectralResponseITA2018) {
                    SRSLO = s as SpectralResponseITA2018;
                    if (!SRSLO.Custom) SRSLO.SetPvr(VitaUtile);
                    SRSLO.Init(model.Soil, model.BuildingInfo.Damping, BuildingInfo.Location, BuildingInfo.LocationIndex, Lat, Lon, 1.0f, SRSLO.Pvr, VN);
                }
            }

        }

        /// <summary>
        /// Adds a spectrum that follows the active regulation; under any regulation other than
        /// NTC2018 nothing is added and no update runs.
        /// </summary>
        public void AddSpectralResponse(ref SortedList<int,SpectralResponse> _spectralResponses, string name) {
            AddSpectralResponseInner(ref _spectralResponses, name);
        }

        /// <summary>
        /// Adds a tabulated spectrum built from CustomValues, Tc and Tr under any regulation; a
        /// null CustomValues falls through to the regulation branch instead.
        /// </summary>
        public void AddSpectralResponse(ref SortedList<int, SpectralResponse> _spectralResponses, string name, SortedList<double,double> CustomValues, float Tc, float Tr) {
            AddSpectralResponseInner(ref _spectralResponses, name, CustomValues, Tc, Tr);
        }

        private void AddSpectralResponseInner(ref SortedList<int, SpectralResponse> _spectralResponses, string name, SortedList<double, double> CustomValues = null, float Tc = 0.0f, float Tr = 0.0f) {
            bool Add = false;
            // The new key is the highest existing key plus one, so keys of deleted spectra are not
            // reused. Under NTC2018 keys 1 to 4 stay free for the standard spectra that the update
            // rebuilds, so an empty list gives key 5 there and key 1 otherwise.
            int key = _spectralResponses.Count > 0 ? _spectralResponses.Keys.Max() : 0;
            // Worked case: keys {1,2} under NTC2018 give a maximum of 2, raised to 4, so the new
            // key is 5; keys {1,2,3,4,7} give 8 under any regulation.
            if (BuildingInfo.Regulation == RegulationEnum.ITA_NTC2018 && key < 4) key = 4;
            key++;

            // A repeated name gets the new key appended: a second "Custom" added at key 6 becomes
            // "Custom6". The suffixed name is not checked again.
            if (_spectralResponses.Values.Where(o => o.Name == name).Count() > 0) {
                name += key.ToString();
            }

            if (CustomValues != null) {
                SpectralResponseCustom customResponse = new SpectralResponseCustom();
                customResponse.Key = key;
                customResponse.Name = name;
                customResponse.Init(Tc, Tr, CustomValues);
                _spectralResponses.Add(customResponse.Key, customResponse);
                Add = true;
            } else {
                // Created as custom with Pvr 0.01 so the update keeps that Pvr instead of taking
                // one from VitaUtile. If the regulation spectra are not customised, the update
                // resets it to non-custom.
                if (BuildingInfo.Regulation == RegulationEnum.ITA_NTC2018) {
                    SpectralResponseITA2018 Response = new SpectralResponseITA2018();
                    Response.Key = key;
                    Response.Name = name;
                    Response.Pvr = 0.01f;
                    Response.Custom = true;
                    _spectralResponses.Add(Response.Key, Response);
                    Add = true;
                }
            }
            

            // The update runs only after an actual insertion, and with SetDefault left true, so a
            // new NTC2018 spectrum is initialised straight away.
            if (Add) {
                UpdateSpectralResponses(ref _spectralResponses);
            }
            
        }

        /// <summary>
        /// Criteria share the key of the spectrum they refer to. With default criteria and
        /// non-custom regulation checks, the list is cleared and rebuilt one per spectrum.
        /// Otherwise existing criteria are kept, missing ones are added and names are synced, and
        /// criteria whose spectrum key is gone stay in the list and are still initialised.
        /// </summary>
        public void UpdateSeismicCriteria(ref SortedList<int,SpectralResponse> SpectralResponses, ref SortedList<int,SeismicCriteria> seismicCriterias, bool setDefault) {

            if (SeismicCriteriaDefault && !RegulationCheckCustom) {

                SeismicCriteriaDefault = true;
                RegulationCheckCustom = false;
                seismicCriterias.Clear();

                foreach (SpectralResponse s in SpectralResponses.Values) {
                    SeismicCriteria c = new SeismicCriteria();
                    c.SpectrumResponseKey = s.Key;
                    c.Key = s.Key;
                    c.Name = s.Name;
                    
                    seismicCriterias.Add(c.Key, c);
                    c.Custom = s.Custom;
                }

            }

            // Fills gaps in either mode, so every spectrum key ends up with a criterion.
            foreach (SpectralResponse a in SpectralResponses.Values) {
                if (!seismicCriterias.ContainsKey(a.Key)) {
                    SeismicCriteria seismicAnalisys = new SeismicCriteria();
                    seismicAnalisys.SpectrumResponseKey = a.Key;
                    seismicAnalisys.Key = a.Key;
                    seismicAnalisys.Name = a.Name;
                    seismicCriterias.Add(seismicAnalisys.Key, seismicAnalisys);
                    seismicAnalisys.Custom = a.Custom;
                } else {
                    // Names follow their spectrum, so renaming a spectrum renames its criterion
                    // and changes which name-based preset below matches it.
                    if (seismicCriterias[a.Key].Name != a.Name) seismicCriterias[a.Key].Name = a.Name;
                }
            }

            // Each criterion is initialised against the whole spectrum list before any preset is
            // applied.
            foreach (SeismicCriteria s in seismicCriterias.Values) {
                s.init(SpectralResponses);

                // Every preset flag is cleared first, so a criterion whose name contains none of
                // the tags ends with all of them off. Tags are tested in the order SLC, SLV, SLD,
                // SLO, and the first match wins. Each displacement ratio points at the
                // lowest-keyed spectrum whose name has the paired tag: SLV to SLC at 0.75, SLD to
                // SLV at 1, SLO to SLD at 2/3. The ratio stays off when no such spectrum exists.
                if (SeismicCriteriaDefault){
                    if (BuildingInfo.Regulation == RegulationEnum.ITA_NTC2018) {
                        s.ShearReductionEnabled = false;
                        s.ShearReduction = 0.0f;
                        s.DisplRatioEnabled = false;
                        s.DisplRatio = 0.0f;
                        s.DisplRatioLimitState = "";
                        s.DisplRatioEnabled = false;
                        s.DisplRatio = 0.0f;
                        s.DisplRatioLimitState = "";
                        s.MaxShearForceEnabled = false;
                        s.YieldingPointEnabled = false;
                        s.DisplRatioEnabled = false;
                        s.DisplRatio = 0.0f;
                        s.DisplRatioLimitState = "";

                        if (s.Name.Contains("SLC")) {
                            s.ShearReductionEnabled = true;
                            s.ShearReduction = 0.8f;
                        } else if (s.Name.Contains("SLV")) {
                            IEnumerable<SpectralResponse> FoundSRs = SpectralResponses.Values.Where(x => x.Name.Contains("SLC"));
                            if (FoundSRs.Count() > 0) {
                                SpectralResponse SR = FoundSRs.First();
                                s.DisplRatioEnabled = true;
                                s.DisplRatio = 0.75f;
                                s.DisplRatioLimitState = SR.Name;
                            }
                        } else if (s.Name.Contains("SLD")) {
                            IEnumerable<SpectralResponse> FoundSRs = SpectralResponses.Values.Where(x => x.Name.Contains("SLV"));
                            if (FoundSRs.Count() > 0) {
                                SpectralResponse SR = FoundSRs.First();
                                s.DisplRatioEnabled = true;
                                s.DisplRatio = 1.0f;
                                s.DisplRatioLimitState = SR.Name;
                            }
                            s.MaxShearForceEnabled = true;
                            s.YieldingPointEnabled = true;
                        } else if (s.Name.Contains("SLO")) {
                            IEnumerable<SpectralResponse> FoundSRs = SpectralResponses.Values.Where(x => x.Name.Contains("SLD"));
                            if (FoundSRs.Count() > 0) {
                                SpectralResponse SR = FoundSRs.First();
                                s.DisplRatioEnabled = true;
                                s.DisplRatio = 2.0f / 3.0f;
                                s.DisplRatioLimitState = SR.Name;
                            }

                        }
                    }
                }

                // Applied whenever the checks are not customised, whatever SeismicCriteriaDefault
                // says. PGA and displacement checks go on for every criterion. The force check is
                // on for SLC (max 4) and SLV (max 3) and off for SLD and SLO. A name with no tag
                // keeps its previous force settings.
                if (!RegulationCheckCustom) {
                    if (BuildingInfo.Regulation == RegulationEnum.ITA_NTC2018) {
                        s.PgaCheckEnabled = true;
                        s.DisplCheckEnabled = true;

                        if (s.Name.Contains("SLC")) {
                            s.ForceCheckEnabled = true;
                            s.MaxForceCheck = 4;
                        } else if (s.Name.Contains("SLV")) {
                            s.ForceCheckEnabled = true;
                            s.MaxForceCheck = 3;
                        } else if (s.Name.Contains("SLD")) {
                            s.ForceCheckEnabled = false;
                            s.MaxForceCheck = 0;
                        } else if (s.Name.Contains("SLO")) {
                            s.ForceCheckEnabled = false;
                            s.MaxForceCheck = 0;
                        }
                    }
                }
            }

        }
       

       
    }
}
