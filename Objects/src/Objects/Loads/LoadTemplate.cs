using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using ModelLibrary;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;
using Microsoft.Xna.Framework;


namespace Objects.Loads
{
    [Serializable]
    [Serialize("HiStrA.Objects.LoadTemplate")]
    public class LoadTemplate : TemplateBase, ICloneable
    {
        #region Proprieta'
        [SavedToDb(DbTable.LoadTemplateItem)]
        [SerializeDictionary("LoadTemplateItem","Id")]
        public SortedList<int, LoadTemplateItem> LoadtemplateItemList
        {
            get;
            set;
        }

        [SavedToDb(DbTable.LoadTemplate)]
        [Serialize]
        public bool SelfWeight
        {
            get;
            set;
        }
        /// <summary>
        /// Serve come filtro per mostrare i carichi in apposita tabella
        /// </summary>
        [SavedToDb(DbTable.LoadTemplate)]
        [Serialize]
        public int IdTemplateType
        {
            get;
            set;
        }

        [Category("Common")]
        [DisplayName("Schema")]
        [Description("Default Vehicle for schema")]
        [Browsable(true)]
        [SavedToDb(DbTable.LoadTemplate)]
        [Serialize]
        public int Schema
        {
            get;
            set;
        }

        /// <summary>
        /// Four extents, indexed through LoadDimensionIndexEnum; the D1 to D4 properties read and
        /// write this same array, so replacing it through D also replaces what they serialize.
        /// </summary>
        private float[] _d = new float[4];
        /// <summary>
        /// Dimensioni relative al veicolo descritto da questo template
        /// nel verso [1 = avanti X, 2 = sinistra Y, 3 = dietro X, 4 = destra Y]
        /// </summary>
        [SavedToDb(DbTable.LoadTemplate)]
        [Name("D")]
        public float[] D
        {
            get { return _d; }
            set { _d = value; }
        }

        /// <summary>
        /// Dimensione 1 relativa al veicolo descritto da questo template
        /// verso [avanti X]
        /// </summary>
        [Serialize("D1")]
        private float _d1 {
            get {
                return _d[0];
            }
            set {
               _d[0] = value;
            }
        }

        /// <summary>
        /// Dimensione 2 relativa al veicolo descritto da questo template
        /// verso [sinistra Y]
        /// </summary>
        [Serialize("D2")]
        private float _d2
        {
            get
            {
                return _d[1];
            }
            set
            {
                _d[1] = value;
            }
        }

        /// <summary>
        /// Dimensione 3 relativa al veicolo descritto da questo template
        /// verso [ dietro X]
        /// </summary>
        [Serialize("D3")]
        private float _d3
        {
            get
            {
                return _d[2];
            }
            set
            {
                _d[2] = value;
            }
        }        

        /// <summary>
        /// Dimensione 4 relativa al veicolo descritto da questo template
        /// verso [destra Y]
        /// </summary>
        [Serialize("D4")]
        private float _d4
        {
            get
            {
                return _d[3];
            }
            set
            {
                _d[3] = value;
            }
        }
            
        /// <summary>
        /// Defaults to 1 so a template that never sets it leaves load values unchanged.
        /// </summary>
        private float _DynamicCoefficient = 1;

        /// <summary>
        /// Coefficiente dinamico
        /// </summary>
        [SavedToDb(DbTable.LoadTemplate)]
        [Serialize]
        public float DynamicCoefficient
        {
            get { return _DynamicCoefficient; }
            set { _DynamicCoefficient = value; }
        }

        #endregion

        /// <summary>
        /// Costruttore
        /// </summary>
        public LoadTemplate()
        {
            LoadtemplateItemList = new SortedList<int, LoadTemplateItem>();
        }

        /// <summary>
        /// Trova e ritorna le dimensioni L e W del veicolo descritto da
        /// questo LoadTemplate.
        /// Le ruote sono considerate come dei punti (non ingombranti).
        /// </summary>
        /// <param name="L"></param>
        /// <param name="W"></param>
        public void GetVehicleDimension(out float L, out float W)
        {
            float Xmin, Xmax, Ymin, Ymax;
            GetVehicleDimension(out L, out W, out Xmin, out Xmax, out Ymin, out Ymax);
        }

        /// <summary>
        /// Trova e ritorna le dimensioni L e W del veicolo descritto da
        /// questo LoadTemplate.
        /// Le ruote sono considerate come dei punti (non ingombranti).
        /// </summary>
        /// <param name="L"></param>
        /// <param name="W"></param>
        public void GetVehicleDimension(out float L, out float W, out float Xmin, out float Xmax, out float Ymin, out float Ymax)
        {
            // With an empty item list the extremes stay at 0, so L and W come out as the sum of
            // the opposite D extents alone.
            L = W = 0;
            Xmin = 0; Xmax = 0; Ymin = 0; Ymax = 0;

            bool isFirst = true;
            foreach (LoadTemplateItem item in LoadtemplateItemList.Values)
            {
                // Wheel size is taken as zero, so each item adds only its own position to the
                // bounding box; Width and Length of the items are ignored.
                float w = 0;
                float l = 0;
                float Y = item.Y;
                float X = item.X;
                if (isFirst)
                {
                    Xmin = X - l;
                    Xmax = X + l;
                    Ymin = Y - w;
                    Ymax = Y + w;
                    isFirst = false;
                }
                else
                {
                    Xmin = Math.Min(Xmin, X - l);
                    Xmax = Math.Max(Xmax, X + l);
                    Ymin = Math.Min(Ymin, Y - w);
                    Ymax = Math.Max(Ymax, Y + w);
                }
            }
            // The extents in D enlarge the box around the items, e.g. items at X 0 and 3 with
            // Avanti 1 and Indietro 0.5 give Xmin -0.5, Xmax 4 and L 4.5.
            Xmin = Xmin - D[(int)LoadDimensionIndexEnum.Indietro];
            Xmax = Xmax + D[(int)LoadDimensionIndexEnum.Avanti];
            Ymin = Ymin - D[(int)LoadDimensionIndexEnum.Sinistra];
            Ymax = Ymax + D[(int)LoadDimensionIndexEnum.Destra];

            L = Math.Abs(Xmax - Xmin);
            W = Math.Abs(Ymax - Ymin);
        }

        /// <summary>
        /// Clona 
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Deep copy through binary serialization, so every object reachable from this template
            // must be marked Serializable or the clone throws.
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memStream, this);
            memStream.Position = 0;
            object tmp = binaryFormatter.Deserialize(memStream);
            memStream.Close();
            memStream = null;

            return tmp;
        }

        public void CopyFrom(LoadTemplate l)
        {
            // Copies the public properties with a public setter and the NameBradevia field; Key and
            // Name are skipped so the target keeps its own identity.
            CopyPropertiesFrom(l, typeof(LoadTemplate));
            NameBradevia = l.NameBradevia;
        }

    }
}
