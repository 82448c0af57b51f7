/*
 * Holds the site's soil category, topographic category, area context and slope measures, all
 * marked for the Soil table. St turns the topographic category into a numeric factor each time it
 * is read.
 */
using System;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable, SqlClassTypeAttribute(typeof(SqlClassiAttribute_ModelProperty))]
    public class Soil
    {
        [SavedToDb(DbTable.Soil)] public CatSuoloIta18Enum CatSuolo { get => _categoriaSuolo; set => _categoriaSuolo = value; }

        //condizione topografica
        [SavedToDb(DbTable.Soil)]
        public CatTopoIta18Enum CatTopo { get => _condizTopografica; set => _condizTopografica = value; }

        public float St
        {
            get
            {
                // T1 gives 1, T2 and T3 give 1.2, and T4 gives 1.4. Any other enum value also
                // gives 1.
                switch (CatTopo)
                {
                    case CatTopoIta18Enum.T1: return 1;
                    case CatTopoIta18Enum.T2: return 1.2f;
                    case CatTopoIta18Enum.T3: return 1.2f;
                    case CatTopoIta18Enum.T4: return 1.4f;
                    default: return 1;
                }
            }
        }

        /// <summary>
        /// Only this property has a DefaultVal. SlopeHeight and SlopeLevel below have none, so they
        /// start at 0.
        /// </summary>
        [SavedToDb(DbTable.Soil), DefaultVal(AreaContextEnum.tratteggio)]
        public AreaContextEnum AreaContext { get; set; }

        [SavedToDb(DbTable.Soil)]
        public float SlopeHeight { get; set; }

        [SavedToDb(DbTable.Soil)]
        public float SlopeLevel { get; set; }

        private CatSuoloIta18Enum _categoriaSuolo;
        private CatTopoIta18Enum _condizTopografica;
    }
}
