/*
 * Computes the parameters of an elastic response spectrum for one site and evaluates acceleration,
 * displacement and velocity curves from them. A site's base values (ag, f0, tc at nine return
 * periods) come from fixed tables for islands and Sardinia, or from two binary files searched for
 * the nearest grid point in each of four quadrants around the given coordinates. Those values are
 * interpolated at the return period Tr and then adjusted for soil and slope in Init, which derives
 * S, Tb, Tc, Td, Te, Tf and Eta. The Custom flags keep any value the user set from being
 * overwritten by these recomputations, and Element.SuspendEvents makes the setters skip both the
 * flags and the change notification. Init has to run before A, D, V or GetT give meaningful
 * results, because they read the fields it derives.
 */
using System;
using System.IO;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using System.ComponentModel;


namespace Objects.ModelProperty
{
    /// <summary>
    /// Most float parameters have a Custom flag; the setters of Tr, Ag, Eta, Fo, TcStar, Tb, Tc,
    /// Td, Te and Tf raise their own flag, and the Init paths recompute a parameter only while its
    /// flag is false.
    /// </summary>
    [TeltaZo.Serialize("HiStrA.Objects.SpectralResponseITA2018")]
    [Serializable]
    public class SpectralResponseITA2018:SpectralResponse
    {
        /// <summary>
        /// Any value other than MinorIslands or Sardinia, ByCoordinates included, takes the
        /// coordinate-search branch of GetLocationSettings.
        /// </summary>
        public enum LocationITA18Enum { ByCoordinates = 0, MinorIslands = 1, Sardinia = 2 }

        /// <summary>
        /// Key and Name only forward to the base and carry the persistence and serialization
        /// attributes for this table.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [IndexDb(true)]
        [TeltaZo.Serialize]
        public override int Key { get => base.Key; 
            set => base.Key = value;
        }

        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public override string Name { get => base.Name; set => base.Name = value; }
        /// <summary>
        /// The first three characters of Name select the Pvr source in SetPvr; Substring throws if
        /// Name has fewer than three characters.
        /// </summary>
        public string NameSmall
        {
            get
            {
                return Name.Substring(0, 3);
            }
          
        }

        /// <summary>
        /// Sets all twelve flags in one call; CustomPvr needs no line of its own because it reads
        /// and writes the same base.Custom.
        /// </summary>
        public void SetCustom(bool v)
        {
            this.Custom = v;
            this.CustomAg = v;
            this.CustomEta = v;
            this.CustomFo = v;
            this.CustomTb = v;
            this.CustomTc = v;
            this.CustomTcStar = v;
            this.CustomTd = v;
            this.CustomTe = v;
            this.CustomTf = v;
            this.CustomTr = v;
            this.CustomS = v;

        }
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public override bool Custom { get => base.Custom; set => base.Custom = value; }
        /// <summary>
        /// Alias of Custom: both go through base.Custom, so setting either one changes the other.
        /// </summary>
        public bool CustomPvr { get => base.Custom; set => base.Custom = value; }
        /// <summary>
        /// When true, the Pvr/Vr overload of Init keeps the current Tr instead of calling
        /// ComputeTr.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTr { get; set; } = false;
        /// <summary>
        /// When true, UpdateLocationSettings leaves Ag as it is instead of interpolating it from
        /// the location tables.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomAg { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomFo { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTcStar { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTb { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTc { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTd { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTe { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomTf { get; set; } = false;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomEta { get; set; } = false;
        /// <summary>
        /// When true, Init keeps the current _S instead of writing a·b into it.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public bool CustomS { get; set; } = false;

        #region ATTRIBUTE
        private float _Pvr;
        /// <summary>
        /// Stores a fraction, for example 0.1, without raising a flag or notifying; SetPvr and Init
        /// use it.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Pvr {
            get => _Pvr;
            set => _Pvr = value;

       }
        /// <summary>
        /// Percent view of Pvr: assigning 10 stores 0.1, then raises Custom (which CustomPvr also
        /// reads) and notifies unless events are suspended.
        /// </summary>
        public float PvrPerc
        {
            get => _Pvr * 100;
            set
            {
                _Pvr = value / 100;
                Custom = true;
                IsModified();
            }
        }

        private float _Tr;
        /// <summary>
        /// The value is always stored; under SuspendEvents only the flag and the notification are
        /// skipped. Any other assignment raises CustomTr, including the ones made by
        /// UpdateLocationSettings and by Init.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Tr
        {
            get => _Tr;
            set
            {
                _Tr = value;
                if (Element.SuspendEvents) return;
                CustomTr = true;
                IsModified();
            }

        }
        /// <summary>
        /// Same pattern as Tr; because Init assigns Ag through this setter, CustomAg is true after
        /// any Init run while events are active.
        /// </summary>
        private float _Ag;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Ag { get => _Ag; 
            set {
                _Ag = value;
                if (Element.SuspendEvents) return;
                CustomAg= true;
                IsModified(); 
                } }
        private float _S;
        /// <summary>
        /// Unlike the other setters, this one raises no flag and passes false for updSpectrum.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float S { get => _S; set { _S = value;IsModified(false); } }
        private float _Eta;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Eta { get => _Eta; 
            set { 
                _Eta = value;
                if (Element.SuspendEvents) return;
                CustomEta = true;
                IsModified(); 
                } }
        private float _csi;
        /// <summary>
        /// Plain storage with no flag or notification; SetDamping writes _csi directly and derives
        /// _Eta from it.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Csi { get => _csi; set =>_csi = value;  }
        private float _Fo;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Fo { get => _Fo; 
            set { 
                _Fo = value;
                if (Element.SuspendEvents) return;
                CustomFo = true;
                IsModified(); 
                } }
        private float _TcStar;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float TcStar { get => _TcStar; 
            set { 
                _TcStar = value;
                if (Element.SuspendEvents) return;
                CustomTcStar = true;
                IsModified(); 
            } }
        /// <summary>
        /// Tb is given in seconds; Init writes _Tb directly as Tc/3, so that path raises no flag.
        /// </summary>
        private float _Tb;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Tb {
            get => _Tb; 
            set { 
                _Tb = value;
                if (Element.SuspendEvents) return;
                CustomTb = true;
                IsModified(); } }//in secondi

        /// <summary>
        /// Every notification in this class goes through here, so nothing reaches the base while
        /// Element.SuspendEvents is true.
        /// </summary>
        protected override void IsModified(bool updSpectrum = true)
        {
            if (Element.SuspendEvents) return;
            base.IsModified(updSpectrum);
        }
            
        private float _Tc;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Tc { get => _Tc; 
            set {
                _Tc = value;
                if (Element.SuspendEvents) return;
                CustomTc = true;
                IsModified(); 
                } }//in secondi
        /// <summary>
        /// Reads the matching probability from vitaUtile by the first three letters of Name; any
        /// other prefix leaves _Pvr unchanged. Writes the field, so no flag or notification
        /// follows.
        /// </summary>
        internal void SetPvr(VitaUtile vitaUtile)
        {
            switch (NameSmall)
            {
                case "SLC": _Pvr = vitaUtile.PvrSLC; break;
                case "SLV": _Pvr = vitaUtile.PvrSLV; break;
                case "SLD": _Pvr = vitaUtile.PvrSLD; break;
                case "SLO": _Pvr = vitaUtile.PvrSLO; break;

                default:
                    break;
            }
        }

        private float _Td;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Td {
            get => _Td; 
            set { 
                _Td = value;
                if (Element.SuspendEvents) return;
                CustomTd = true;
                IsModified(); } }//in secondi
        private float _Te;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Te {
            get => _Te; 
            set {
                _Te = value;
                if (Element.SuspendEvents) return;
                CustomTe = true;
                IsModified(); } }//in secondi
        private float _Tf;
        [Browsable(false)]
        [SavedToDb("dbo.SpectrumResponseITA2018")]
        [TeltaZo.Serialize]
        public float Tf {
            get => _Tf; 
            set {
                _Tf = value;
                if (Element.SuspendEvents) return;
                CustomTf = true;
                IsModified(); } }//in secondi
        #endregion
        /// <summary>
        /// Nine ascending return periods; slot j of the ag, f0 and tc arrays belongs to TReturn[j].
        /// The ends 30 and 2475 are also the clamping bounds in ComputeTr and ComputePvr.
        /// </summary>
        private float[] TReturn = { 30, 50, 72, 101, 140, 201, 475, 975, 2475 };
        public SpectralResponseITA2018()
        {
        }


        /// <summary>
        /// Fills three nine-slot arrays, one value per TReturn entry, from a fixed table (islands,
        /// Sardinia) or from the coordinate search. PGAAmplifier is applied only in the coordinate
        /// branch.
        /// </summary>
        private void GetLocationSettings(LocationITA18Enum location,
            int MinorIslandIndex, float latitudine, float longitudine, float PGAAmplifier, out float[] ag, out float[] f0, out float[] tc)
        {
            ag = new float[9];
            f0 = new float[9];
            tc = new float[9];
            float gravity = 9.806f;

            switch (location)
            {
                // The islands are grouped by index: 0–7, 8–9, 10–11 and 12–13 share tables, and
                // any other value, negatives included, falls to the default table.
                case LocationITA18Enum.MinorIslands:
                    switch (MinorIslandIndex)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            // Each ag entry is divided by gravity, while f0 and tc are stored as
                            // written; this group uses the same nine rows as the Sardinia case.
                            ag[0] = 0.186f / gravity; f0[0] = 2.610f; tc[0] = 0.273f;
                            ag[1] = 0.235f / gravity; f0[1] = 2.670f; tc[1] = 0.296f;
                            ag[2] = 0.274f / gravity; f0[2] = 2.700f; tc[2] = 0.303f;
                            ag[3] = 0.314f / gravity; f0[3] = 2.730f; tc[3] = 0.307f;
                            ag[4] = 0.351f / gravity; f0[4] = 2.780f; tc[4] = 0.313f;
                            ag[5] = 0.393f / gravity; f0[5] = 2.820f; tc[5] = 0.322f;
                            ag[6] = 0.500f / gravity; f0[6] = 2.880f; tc[6] = 0.340f;
                            ag[7] = 0.603f / gravity; f0[7] = 2.980f; tc[7] = 0.372f;
                            ag[8] = 0.747f / gravity; f0[8] = 3.090f; tc[8] = 0.401f;
                            break;
                        case 8:
                        case 9:
                            ag[0] = 0.239f / gravity; f0[0] = 2.610f; tc[0] = 0.245f;
                            ag[1] = 0.303f / gravity; f0[1] = 2.610f; tc[1] = 0.272f;
                            ag[2] = 0.347f / gravity; f0[2] = 2.610f; tc[2] = 0.298f;
                            ag[3] = 0.389f / gravity; f0[3] = 2.660f; tc[3] = 0.326f;
                            ag[4] = 0.430f / gravity; f0[4] = 2.690f; tc[4] = 0.366f;
                            ag[5] = 0.481f / gravity; f0[5] = 2.710f; tc[5] = 0.401f;
                            ag[6] = 0.600f / gravity; f0[6] = 2.920f; tc[6] = 0.476f;
                            ag[7] = 0.707f / gravity; f0[7] = 3.070f; tc[7] = 0.517f;
                            ag[8] = 0.852f / gravity; f0[8] = 3.270f; tc[8] = 0.564f;
                            break;
                        case 10:
                        case 11:
                            ag[0] = 0.429f / gravity; f0[0] = 2.500f; tc[0] = 0.400f;
                            ag[1] = 0.554f / gravity; f0[1] = 2.500f; tc[1] = 0.400f;
                            ag[2] = 0.661f / gravity; f0[2] = 2.500f; tc[2] = 0.400f;
                            ag[3] = 0.776f / gravity; f0[3] = 2.500f; tc[3] = 0.400f;
                            ag[4] = 0.901f / gravity; f0[4] = 2.500f; tc[4] = 0.400f;
                            ag[5] = 1.056f / gravity; f0[5] = 2.500f; tc[5] = 0.400f;
                            ag[6] = 1.500f / gravity; f0[6] = 2.500f; tc[6] = 0.400f;
                            ag[7] = 1.967f / gravity; f0[7] = 2.500f; tc[7] = 0.400f;
                            ag[8] = 2.725f / gravity; f0[8] = 2.500f; tc[8] = 0.400f;

                            break;
                        case 12: //Lampedusa
                        case 13://Linosa
                            ag[0] = 0.350f / gravity; f0[0] = 2.700f; tc[0] = 0.400f;
                            ag[1] = 0.558f / gravity; f0[1] = 2.700f; tc[1] = 0.400f;
                            ag[2] = 0.807f / gravity; f0[2] = 2.700f; tc[2] = 0.400f;
                            ag[3] = 1.020f / gravity; f0[3] = 2.700f; tc[3] = 0.400f;
                            ag[4] = 1.214f / gravity; f0[4] = 2.700f; tc[4] = 0.400f;
                            ag[5] = 1.460f / gravity; f0[5] = 2.700f; tc[5] = 0.400f;
                            ag[6] = 2.471f / gravity; f0[6] = 2.700f; tc[6] = 0.400f;
                            ag[7] = 3.212f / gravity; f0[7] = 2.700f; tc[7] = 0.400f;
                            ag[8] = 4.077f / gravity; f0[8] = 2.700f; tc[8] = 0.400f;
                            break;
                        default: //sicilia
                            ag[0] = 0.618f / gravity; f0[0] = 2.450f; tc[0] = 0.287f;
                            ag[1] = 0.817f / gravity; f0[1] = 2.480f; tc[1] = 0.290f;
                            ag[2] = 0.983f / gravity; f0[2] = 2.510f; tc[2] = 0.294f;
                            ag[3] = 1.166f / gravity; f0[3] = 2.520f; tc[3] = 0.290f;
                            ag[4] = 1.354f / gravity; f0[4] = 2.560f; tc[4] = 0.290f;
                            ag[5] = 1.580f / gravity; f0[5] = 2.560f; tc[5] = 0.290f;
                            ag[6] = 2.200f / gravity; f0[6] = 2.560f; tc[6] = 0.292f;
                            ag[7] = 2.823f / gravity; f0[7] = 2.650f; tc[7] = 0.316f;
                            ag[8] = 3.746f / gravity; f0[8] = 2.760f; tc[8] = 0.324f;
                            break;
                    }
                    break;
                // Same table as islands 0–7; coordinates, the island index and PGAAmplifier are
                // not used here.
                case LocationITA18Enum.Sardinia:
                    ag[0] = 0.186f / gravity; f0[0] = 2.610f; tc[0] = 0.273f;
                    ag[1] = 0.235f / gravity; f0[1] = 2.670f; tc[1] = 0.296f;
                    ag[2] = 0.274f / gravity; f0[2] = 2.700f; tc[2] = 0.303f;
                    ag[3] = 0.314f / gravity; f0[3] = 2.730f; tc[3] = 0.307f;
                    ag[4] = 0.351f / gravity; f0[4] = 2.780f; tc[4] = 0.313f;
                    ag[5] = 0.393f / gravity; f0[5] = 2.820f; tc[5] = 0.322f;
                    ag[6] = 0.500f / gravity; f0[6] = 2.880f; tc[6] = 0.340f;
                    ag[7] = 0.603f / gravity; f0[7] = 2.980f; tc[7] = 0.372f;
                    ag[8] = 0.747f / gravity; f0[8] = 3.090f; tc[8] = 0.401f;
                    break;
                // Coordinate search: keep the closest index point in each of four quadrants around
                // the site, read their values from spe.dat, and average them by inverse distance.
                default:
                    int newParameter;
                    float distanza;
                    // Starting minDist at 100 means a point becomes a quadrant candidate only if
                    // DistanceBetween returns less than 100. A quadrant with no candidate keeps
                    // lat and lon at 0, record index 0 and geo id 0.
                    float[] minDist = new float[4];
                    int pos = 0, j, geoPointMin;
                    float lonMin, latMin;
                    float[] lon = new float[4];
                    float[] lat = new float[4];
                    int[] posMinimaDistanza = new int[4];
                    int[] geoPointList = new int[4];

                    // One row per quadrant and one column per TReturn slot.
                    float[,] agT = new float[4, 9];
                    float[,] f0T = new float[4, 9];
                    float[,] tcT = new float[4, 9];
                    int nValue;
                    for (j = 0; j <= 8; j++)
                    {
                        ag[j] = 0;
                        f0[j] = 0;
                        tc[j] = 0;
                    }
                    for (j = 0; j <= 3; j++)
                    {
                        minDist[j] = 100;
                        lon[j] = 0;
                        lat[j] = 0;
                    }
                    pos = 0;//count item
                    // As read here, each record of spe_idx.dat is three Int32 values (an id and
                    // two coordinates scaled by 100000, so 4512345 becomes 45.12345). A record
                    // with id 0 ends the list.
                    string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "geo", "spe_idx.dat");

                    using (FileStream fs = File.Open(sPath, FileMode.Open, FileAccess.Read))
                    using (BinaryReader reader = new BinaryReader(fs))
                    {

                        // The loop stops only at a zero id or an exception. If the stream ends
                        // without a zero record, ReadInt32 throws; the error is logged and the
                        // method returns with ag, f0 and tc still all zero.
                        while (true)
                        {
                            try
                            {
                                // Read values from the stream
                                newParameter = reader.ReadInt32();
                                if (newParameter == 0)
                                    break;
                                // The first integer goes into latMin and the second into lonMin,
                                // each divided by 100000.
                                int lon1 = reader.ReadInt32();
                                int lat1 = reader.ReadInt32();
                                latMin = Convert.ToSingle(lon1) / 100000;
                                lonMin = Convert.ToSingle(lat1) / 100000;
                                distanza = UtilityLibrary.Matematics.Operations.DistanceBetween(latMin, lonMin, latitudine, longitudine);

                                // Quadrant code: 0 when the point's longitude and latitude are
                                // both below the site's, 1 for lower longitude only, 2 for lower
                                // latitude only, and 3 otherwise. This lets the four kept points
                                // surround the site.
                                if (lonMin < longitudine)
                                {
                                    if (latMin < latitudine)
                                        nValue = 0;
                                    else
                                        nValue = 1;
                                }
                                else
                                {
                                    if (latMin < latitudine)
                                        nValue = 2;
                                    else
                                        nValue = 3;
                                }
                                if (distanza < minDist[nValue])
                                {
                                    minDist[nValue] = distanza;
                                    lon[nValue] = lonMin;
                                    lat[nValue] = latMin;
                                    posMinimaDistanza[nValue] = pos;
                                    geoPointList[nValue] = newParameter;
                                }
                                // pos counts every record read, so posMinimaDistanza holds the
                                // record's ordinal, which is also its position in spe.dat.
                                pos += 1;
                            }
                            catch (Exception ex)
                            {
                                EventLoggerAndDebug.Logger.Log(ex.ToString() + "Errore nella lettura del file spe_idx.dat. Contatore di flusso: " + pos.ToString() + ". Contattare il servizio tecnico Contoso Engineering. ", EventLoggerAndDebug.DebugLevel.Error);
                                return;
                            }
                        }
                    }

                    // Each spe.dat record holds 27 four-byte integers: nine return periods times
                    // ag, f0 and tc.
                    int nByte = 27;

                    int val, iFile;
                    sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "geo", "spe.dat");
                    val = 0;
                    // FreeFile gives a file number not in use, which the VisualBasic FileGet calls
                    // need.
                    iFile = Microsoft.VisualBasic.FileSystem.FreeFile();
                    Microsoft.VisualBasic.FileSystem.FileOpen(iFile, sPath, Microsoft.VisualBasic.OpenMode.Binary, Microsoft.VisualBasic.OpenAccess.Read, Microsoft.VisualBasic.OpenShare.Default);

                    for (geoPointMin = 0; geoPointMin <= 3; geoPointMin++)
                    {
                        // FileGet positions are 1-based, so record pos starts at byte 4·27·pos + 1
                        // (pos 2 gives 217). Later calls without a position read on sequentially:
                        // ag, f0, tc for slot 0, then for slots 1 to 8.
                        Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val, 4 * posMinimaDistanza[geoPointMin] * nByte + 1);
                        // ag is stored scaled by 100000 (10000 and then 10); f0 and tc are stored
                        // scaled by 10000.
                        agT[geoPointMin, 0] = Convert.ToSingle(val) / 10000 / 10;
                        Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val);
                        f0T[geoPointMin, 0] = Convert.ToSingle(val) / 10000;
                        Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val);
                        tcT[geoPointMin, 0] = Convert.ToSingle(val) / 10000;
                        for (pos = 1; pos <= 8; pos++)
                        {
                            Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val);
                            agT[geoPointMin, pos] = Convert.ToSingle(val) / 10000 / 10;
                            Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val);
                            f0T[geoPointMin, pos] = Convert.ToSingle(val) / 10000;
                            Microsoft.VisualBasic.FileSystem.FileGet(iFile, ref val);
                            tcT[geoPointMin, pos] = Convert.ToSingle(val) / 10000;

                        }
                    }
                    Microsoft.VisualBasic.FileSystem.FileClose(new int[] { iFile });

                    // Site and neighbour coordinates are rounded to three decimals first, so a
                    // neighbour within that rounding of the site gets a distance of exactly zero.
                    float[] dis = new float[4];
                    //Arrotonda Lattitudine e Longitudine puntuale
                    latitudine = (float)Math.Round(latitudine, 3);
                    longitudine = (float)Math.Round(longitudine, 3);
                    for (int i = 0; i < 4; i++)
                    {
                        lat[i] = (float)Math.Round(lat[i], 3);
                        lon[i] = (float)Math.Round(lon[i], 3);
                        // Haversine distance in km. If it is zero, the planar distance over the
                        // same rounded degrees with z = 0 is used in its place.
                        dis[i] = DistanceBetweenGeoPoint_Haversine(lat[i], lon[i], latitudine, longitudine);
                        if (dis[i] == 0)
                        {
                            dis[i] = DistanceBetween(lat[i], lon[i], 0, latitudine, longitudine, 0);
                        }
                    }
                    //media per valori geopoint
                    for (j = 0; j <= 8; j++)
                    {
                        // Inverse-distance weighting. For distances 1, 1, 2, 2 and ag 0.2, 0.2,
                        // 0.1, 0.1, the numerator is 0.5 and the denominator is 3, giving 0.1667.
                        ag[j] = (agT[0, j] / dis[0] + agT[1, j] / dis[1] + agT[2, j] / dis[2] + agT[3, j] / dis[3]) / (1 / dis[0] + 1 / dis[1] + 1 / dis[2] + 1 / dis[3]);
                        f0[j] = (f0T[0, j] / dis[0] + f0T[1, j] / dis[1] + f0T[2, j] / dis[2] + f0T[3, j] / dis[3]) / (1 / dis[0] + 1 / dis[1] + 1 / dis[2] + 1 / dis[3]);
                        tc[j] = (tcT[0, j] / dis[0] + tcT[1, j] / dis[1] + tcT[2, j] / dis[2] + tcT[3, j] / dis[3]) / (1 / dis[0] + 1 / dis[1] + 1 / dis[2] + 1 / dis[3]);
                    }
                    // A zero distance makes its weight infinite and the average above undefined,
                    // so that neighbour's nine values are copied as they stand.
                    int exact = Array.IndexOf(dis, 0f);
                    if (exact >= 0)
                    {
                        for (j = 0; j <= 8; j++)
                        {
                            ag[j] = agT[exact, j];
                            f0[j] = f0T[exact, j];
                            tc[j] = tcT[exact, j];
                        }
                    }
                    // Only ag is scaled, and a factor of 1 skips the loop.
                    if (PGAAmplifier!=1)
                    {
                        var amp = PGAAmplifier;
                        for (int i = 0; i <= ag.Length - 1; i++)
                        {
                            ag[i] *= amp;
                        }
                    }
                    break;
            }
           
               
        }

        /// <summary>
        /// Euclidean distance over three coordinates; the one caller passes 0 for both z values, so
        /// it reduces to a planar distance.
        /// </summary>
        private float DistanceBetween(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            return (float)Math.Sqrt(sq(x1 - x2) + sq(y1 - y2) + sq(z1 - z2));
        }
        private double sq(double x)
        { return x * x; }

        /// <summary>
        /// Taking the absolute value of the differences changes nothing, since they only enter
        /// through squared sines. The result is in km because r is the Earth radius in km.
        /// </summary>
        private float DistanceBetweenGeoPoint_Haversine(float lat1_, float lon1_, float lat2_, float lon2_)
        {
            double r;
            double lat1;
            double lat2;
            double dLat;
            double dLon;
            double a;
            double c;
            r = 6371.01;
            lat1 = (double)lat1_ * Math.PI / 180;
            lat2 = (double)lat2_ * Math.PI / 180;
            dLat = (double)Math.Abs(lat1_ - lat2_) * Math.PI / 180;
            dLon = (double)Math.Abs(lon1_ - lon2_) * Math.PI / 180;
            a = sq(Math.Sin(dLat / 2)) + Math.Cos(lat1) * Math.Cos(lat2) * sq(Math.Sin(dLon / 2));
            c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return Convert.ToSingle(r * c); // out result in Kms
        }

        /// <summary>
        /// Eta is derived from 10/(5+100·csi) through Operations.sqrt and floored at 0.55. With csi
        /// 0.05 the ratio is 1 and Eta is 1; with csi 0.5 the ratio is 0.18, and its root of 0.43
        /// is raised to 0.55.
        /// </summary>
        public void SetDamping(float csi)
        {
            _csi = csi;
            this._Eta = UtilityLibrary.Matematics.Operations.sqrt(10 / (5 + _csi * 100));
            if (this._Eta <0.55)
            {
                this._Eta = 0.55f;
            }
        }

        /// <summary>
        /// The parameter Tr, which shadows the property, drives the interpolation. Ag, Fo and
        /// TcStar are each interpolated over TReturn unless its flag is set, and the assignments go
        /// through the setters, so they raise their own flags while events are active.
        /// </summary>
        private void UpdateLocationSettings(LocationITA18Enum location,
            int MinorIslandIndex, float latitudine, float longitudine, float PGAAmplifier,float Tr)
         {
            GetLocationSettings(location, MinorIslandIndex, latitudine, longitudine,PGAAmplifier, out float[] ag, out float[] f0, out float[] tc);
            this.Tr = Tr;
            
            if (!this.CustomAg)
                Ag = Operations.InterpolaLog(TReturn, ag, Tr);

            if (!this.CustomFo)
                Fo = Operations.InterpolaLog(TReturn, f0, Tr);

            if (!this.CustomTcStar)
                TcStar = Operations.InterpolaLog(TReturn, tc, Tr);


        }

        /// <summary>
        /// Location first, so that Ag, Fo and TcStar hold the site values that the soil overload of
        /// Init then reads.
        /// </summary>
        public void Init(Soil soil, float xi,
            LocationITA18Enum location,
            int MinorIslandIndex, float latitudine,
            float longitudine, float PGAAmplifier,
            float Tr)
        {
            UpdateLocationSettings(location, MinorIslandIndex, latitudine, longitudine,PGAAmplifier, Tr);
            Init(soil, Ag, Fo, TcStar, xi);

        }


        /// <summary>
        /// Tr is derived from Pvr and Vr unless CustomTr is set; after that the flow is the same as
        /// the Tr overload.
        /// </summary>
        public void Init(Soil soil, float damping,
            LocationITA18Enum location,
            int MinorIslandIndex, float latitudine,
            float longitudine,float PGAAmplifier,
            float Pvr, float Vr)
        {
            this.Pvr = Pvr;
            if (!this.CustomTr)
                this.Tr = ComputeTr(Pvr, Vr);

            UpdateLocationSettings(location, MinorIslandIndex, latitudine, longitudine,PGAAmplifier, Tr);
            Init(soil, Ag, Fo, TcStar, damping);
        }
        /// <summary>
        /// Tr = −Vr / ln(1 − Pvr), rounded and clamped to 30..2475. For Pvr 0.1 and Vr 50: ln 0.9 =
        /// −0.10536, which gives 474.6 and rounds to 475. Pvr 0 or 1 gives an infinite value or 0,
        /// which clamps to 30.
        /// </summary>
        private float ComputeTr(float Pvr,float Vr)
        {
            float tr= -Vr /(float) Math.Log(1f - Pvr);
            tr = (float)Math.Round(tr);
            if (tr < 30) tr = 30;
            if (tr > 2475) tr = 2475;
            return tr;
        }
        /// <summary>
        /// Inverse of ComputeTr, with Tr clamped first; Tr 475 and Vr 50 give 1 − e^−0.10526, about
        /// 0.0999.
        /// </summary>
        private float ComputePvr(float Tr, float Vr)
        {
            if (Tr<30) Tr = 30;
            if (Tr > 2475) Tr = 2475;
            float pvr= 1f - (float)Math.Exp(-Vr / Tr);
            return pvr;
        }

        /// <summary>
        /// Sets Ag and Fo through their setters, then derives a and c from the soil category. An
        /// unlisted category keeps a = c = 1 and leaves Te and Tf unchanged.
        /// </summary>
        public void Init(Soil soil, float Ag, float Fo, float TcStar, float damping)
        {
            this.Ag = Ag;
            this.Fo = Fo;
            float a = 1, b, c = 1;
            switch (soil.CatSuolo)
            {
                case CatSuoloIta18Enum.A:
                    a = 1;
                    c = 1;
                    if (!this.CustomTe) Te = 4.5f;
                    if (!this.CustomTf) Tf = 10;
                    break;
                case CatSuoloIta18Enum.B:
                    // Category B example: Fo 2.5 and Ag 0.2 give 1.4 − 0.2 = 1.2, the upper bound.
                    a = 1.4f - 0.4f * Fo * Ag;
                    if (a < 1) a = 1;
                    if (a > 1.2) a = 1.2f;

                    c = 1.1f * (float)Math.Pow(TcStar, -0.2);
                    if (!this.CustomTe) Te = 5;
                    if (!this.CustomTf) Tf = 10;
                    break;
                case CatSuoloIta18Enum.C:
                    a = 1.7f - 0.6f * Fo * Ag;
                    if (a < 1) a = 1;
                    if (a > 1.5) a = 1.5f;
                    c = 1.05f * (float)Math.Pow(TcStar, -0.33);
                    if (!this.CustomTe) Te = 6;
                    if (!this.CustomTf) Tf = 10;
                    break;
                case CatSuoloIta18Enum.D:
                    a = 2.4f - 1.5f * Fo * Ag;
                    if (a < 0.9) a = 0.9f;
                    if (a > 1.8) a = 1.8f;
                    c = 1.25f * (float)Math.Pow(TcStar, -0.5);
                    if (!this.CustomTe) Te = 6;
                    if (!this.CustomTf) Tf = 10;

                    break;
                case CatSuoloIta18Enum.E:
                    a = 2 - 1.1f * Fo * Ag;
                    if (a < 1) a = 1;
                    if (a > 1.6) a = 1.6f;
                    c = 1.15f * (float)Math.Pow(TcStar, -0.4);
                    if (!this.CustomTe) Te = 6;
                    if (!this.CustomTf) Tf = 10;
                    break;
                default:
                    break;
            }

            // Slope factor by topographic category: T1 and unlisted values give 1, T2 and T3 give
            // 1.2, T4 gives 1.4.
            float amplSlope;
            switch (soil.CatTopo)
            {
                case CatTopoIta18Enum.T1:
                    amplSlope = 1;
                    break;
                case CatTopoIta18Enum.T2:
                    amplSlope = 1.2f;
                    break;
                case CatTopoIta18Enum.T3:
                    amplSlope = 1.2f;
                    break;
                case CatTopoIta18Enum.T4:
                    amplSlope = 1.4f;
                    break;
                default:
                    amplSlope = 1;
                    break;
            }


            // b blends from 1 up to amplSlope by min(1, Si/Sh). For T4 with Si 5 and Sh 10, b = 1
            // + 0.4·0.5 = 1.2. When Sh is zero, b is 1.
            float Si = (float)Math.Abs(soil.SlopeLevel);
            float Sh = (float)Math.Abs(soil.SlopeHeight);

            if (Sh > 0)
            {
                b = 1 + (amplSlope - 1) * Math.Min(1f, Si / Sh);
            }
            else
            {
                b = 1;
            }
            // These lines write fields directly, so no flag is raised and no notification sent. Tb
            // uses the _Tc from the line before, so a custom Tc carries into Tb. With Ag 0.2, Td =
            // 2.4.
            if (!this.CustomTc) this._Tc = c * TcStar;
            if (!this.CustomTb) this._Tb = this._Tc / 3;
            if (!this.CustomTd) this._Td = 4 * Ag + 1.6f;

            // Derives Eta from the damping unless Eta was set by hand.
            if (!CustomEta)
                SetDamping(damping);

            // S is the soil factor times the slope factor; with a = 1.2 and b = 1.2 it is 1.44.
            if (!this.CustomS) this._S = a * b;
        }

        /// <summary>
        /// Piecewise spectrum: at T = 0 it gives Ag·S, it rises linearly to the plateau Ag·S·Eta·Fo
        /// at Tb, holds it to Tc, then falls as 1/T up to Td and as 1/T² after. The branches meet
        /// at Tb, Tc and Td.
        /// </summary>
        public override float A(float T)
        {
            float val_A = 0;
            if (T < Tb)
            {
                val_A = Ag * S * Eta * Fo * (T / Tb + (1 - T / Tb) / (Eta * Fo));
            }
            else if (T < Tc)
            {
                val_A = Ag * S * Eta * Fo;
            }
            else if (T < Td)
            {
                val_A = Ag * S * Eta * Fo * (Tc / T);
            }
            else
            {
                val_A = Ag * S * Eta * Fo * (Tc * Td / (T * T));
            }
            return val_A;
        }

        /// <summary>
        /// Same curve as A(T) with PGA taking the place of Ag·S.
        /// </summary>
        public override float A(float T, float PGA)//not ag but pga
        {
            float val_A = 0;
            if (T < Tb)
            {
                val_A = PGA * Eta * Fo * (T / Tb + (1 - T / Tb) / (Eta * Fo));
            }
            else if (T < Tc)
            {
                val_A = PGA * Eta * Fo;
            }
            else if (T < Td)
            {
                val_A = PGA * Eta * Fo * (Tc / T);
            }
            else
            {
                val_A = PGA * Eta * Fo * (Tc * Td / (T * T));
            }
            return val_A;
        }


        /// <summary>
        /// Below Te the base result is used. Between Te and Tf the value moves linearly from
        /// 0.025·Ag·S·Tc·Td·Fo·Eta at Te to 0.025·Ag·S·Tc·Td at Tf, and stays constant after.
        /// </summary>
        public override float D(float T)
        {
            if (T < Te)
            {
                return base.D(T);
            }
            if (T < Tf)
            {
                return 0.025f * Ag * S * Tc * Td * (Fo * Eta + ((1 - Fo * Eta) * (T - Te)) / (Tf - Te));
            }

            return 0.025f * Ag * S * Tc * Td;
        }

        /// <summary>
        /// Same branches as D(T) with PGA taking the place of Ag·S.
        /// </summary>
        public override float D(float T, float PGA)
        {
            if (T < Te)
            {
                return base.D(T, PGA);
            }
            if (T < Tf)
            {
                return 0.025f * PGA * Tc * Td * (Fo * Eta + ((1 - Fo * Eta) * (T - Te)) / (Tf - Te));
            }

            return 0.025f * PGA * Tc * Td;
        }

        /// <summary>
        /// Takes the larger of the base velocity and the floor 0.16·Ag·S·Tc.
        /// </summary>
        public override float V(float T)
        {
            double val_V1 = 0.16f * Ag * S * Tc;
            double val_V2 = base.V(T);
            return (float)Math.Max(val_V1, val_V2);
        }

        /// <summary>
        /// Same as V(T) with PGA taking the place of Ag·S.
        /// </summary>
        public override float V(float T, float PGA)
        {
            double val_V1 = 0.16f * PGA * Tc;
            double val_V2 = base.V(T, PGA);
            return (float)Math.Max(val_V1, val_V2);
        }

        /// <summary>
        /// Returns the field set by Init or the setter, with no recomputation.
        /// </summary>
        public override double GetTb()
        {
            return _Tb;
        }

        public override double GetTc()
        {
            return _Tc;
        }

        public override double GetTd()
        {
            return _Td;
        }

        /// <summary>
        /// 203 periods: 0, Tb, Tc, then 100 equal steps from Tc to Td (slots 3–102) and 100 from Td
        /// to 4 (slots 103–202). With Tc 0.5 and Td 2.4 the first step is 0.019, T[102] = 2.4 and
        /// T[202] = 4.
        /// </summary>
        public override double[] GetT()
        {
            double[] T = new double[203];
            T[0] = 0;
            T[1] = Tb;
            T[2] = Tc;
            double deltaT = (Td - Tc) / 100f;
            for (int i = 1; i <= 100; i++)
            {
                T[i + 2] = deltaT + T[i + 1];
            }
            deltaT = (4 - Td) / 100f;
            for (int i = 1; i <= 100; i++)
            {
                T[i + 102] = deltaT + T[i + 101];
            }

            return T;
        }
        /// <summary>
        /// Peak ground acceleration on this site, the spectral value at T = 0.
        /// </summary>
        public override float PGA()
        {
            return _Ag * S;
        }

        /// <summary>
        /// Ag shown with three decimals.
        /// </summary>
        public override string AgToString()
        {
            return Operations.ArrotondaNumero(_Ag, 3);
        }

      
        /// <summary>
        /// Tr shown with no decimals.
        /// </summary>
        public override string TrToString()
        {
            return Operations.ArrotondaNumero(_Tr, 0);
        }

        /// <summary>
        /// A fraction of 0.1 is passed as 10 with zero decimals and given a "%" suffix.
        /// </summary>
        public override string PvrToString()
        {
            return Operations.ArrotondaNumero(_Pvr * 100, 0) + "%";
        }

        public override float getTr()
        {
            return _Tr;
        }

        /// <summary>
        /// While Element.SuspendEvents is true, every setter in this class skips its flag and
        /// IsModified; the flag is then set to false.
        /// </summary>
        public SpectralResponseITA2018 Clone()
        {
            Element.SuspendEvents = true;  //Ensures events suspended until operation is fully concluded
            SpectralResponseITA2018 ret= this.Clone(this);//Deep copy
            Element.SuspendEvents = false;
            return ret;
        }

        /// <summary>
        /// Deep copy by a BinaryFormatter round trip through memory. The IsSerializable check runs
        /// on the static type T, and every object reachable from source must also be serializable
        /// or Serialize throws.
        /// </summary>
        private T Clone<T>(T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

    }
}
