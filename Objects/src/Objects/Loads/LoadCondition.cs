/*
 * Describes one load condition. It holds a name and description, masses in X, Y and Z, and flags
 * for main, favourable and unfavourable load. It also holds favourable and unfavourable Gamma
 * factors for EQU, STR and GEO, and an integer Action code. Properties carry attributes for the
 * dbo.LoadCondition table and the TeltaZo serializer. The Is methods classify the condition by
 * comparing Action with ActionLoadEnum values, and some build on others, so a ballast also counts
 * as a vehicle. AreNotEquals compares only the three flags, and Clone makes a deep copy through a
 * BinaryFormatter round trip.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    /// <summary>
    /// Condizione del carico (Permanebente, vento,...)
    /// </summary>
    [System.Serializable]
    public class LoadCondition
	{

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [UtilityLibrary.Tipi.IndexDb(true)]
        [TeltaZo.Serialize("Id", null, true)]
        public int Id { get; set; }

        /// <summary>
        /// LoadCombinationItem.SetDataTableFromList uses this as a coefficient column name, so two
        /// conditions with the same Name share one column of the combination tables.
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("Name", null, true)]
        public string Name { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("Description", null, true)]
        public string Description { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("MassInDirX", null, true)]
        public float MassInDirX { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("MassInDirY", null, true)]
        public float MassInDirY { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("MassInDirZ", null, true)]
        public float MassInDirZ { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("isMainLoad", null, true)]
        public bool isMainLoad { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("isFavourable", null, true)]
        public bool isFavourable { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("isUnFavourable", null, true)]
        public bool isUnFavourable { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaFavEQU", null, true)]
        public float GammaFavEQU { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaUnfavEQU", null, true)]
        public float GammaUnfavEQU { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaFavSTR", null, true)]
        public float GammaFavSTR { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaUnfavSTR", null, true)]
        public float GammaUnfavSTR { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaFavGEO", null, true)]
        public float GammaFavGEO { get; set; }


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("GammaUnfavGEO", null, true)]
        public float GammaUnfavGEO { get; set; }

        /// <summary>
        /// Carattere dell'azione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCondition")]
        [TeltaZo.Serialize("Action", null, true)]
        public int Action { get; set; }      

        /// <summary>
        /// Verifica se è un veicolo, serpeggio, frenatura o centrifuga
        /// </summary>
        /// <returns></returns>
        public bool IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga()
        {
            // Ballast also returns true here, through IsVehicle.
            if (IsVehicle() || IsfrenaturaAvviamento() || IsSerpeggio() || IsCentrifuga())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Verifica se è un ballast
        /// </summary>
        /// <returns></returns>
        public bool IsBallast()
        {
            // Action is stored as an int, so each check casts the ActionLoadEnum member before
            // comparing.
            if (this.Action == (int)ActionLoadEnum.BALLAST)
                return true;
            return false;
        }
        /// <summary>
        /// Verifica se è un veicolo
        /// </summary>
        /// <returns></returns>
        public bool IsVehicle()
        {
            // Ballast is checked first, so IsVehicle is true for both BALLAST and VEHICLE, while
            // IsBallast is true only for BALLAST.
            if (IsBallast())
                return true;
            if (this.Action == (int)ActionLoadEnum.VEHICLE)
                return true;
            return false;
        }

        public bool IsSerpeggio()
        {
            if (this.Action == (int)ActionLoadEnum.SERPEGGIO)
                return true;
            return false;
        }
        public bool isGravity()
        {
            // Unlike the other checks, this compares Action with the literal 1, not an
            // ActionLoadEnum member.
            if (this.Action == 1)
                return true;
            else
                return false;
        }

        public bool IsfrenaturaAvviamento()
        {
            if (this.Action == (int)ActionLoadEnum.FRENATURAAVVIAMENTO)
                return true;
            return false;
        }

        /// <summary>
        /// Neither this nor IsBallast appears directly in
        /// IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga.
        /// </summary>
        public bool IsWaterPressure()
        {
            if (this.Action == (int)ActionLoadEnum.WATERPRESSURE)
                return true;
            return false;
        }

        public bool IsCentrifuga()
        {
            if (this.Action == (int)ActionLoadEnum.CENTRIFUGA)
                return true;
            return false;
        }

        /// <summary>
        /// True when any of isMainLoad, isFavourable or isUnFavourable differs. Name, masses, Gamma
        /// factors and Action are ignored, so two conditions that differ only in GammaFavSTR give
        /// false. A null argument throws NullReferenceException.
        /// </summary>
        public bool AreNotEquals(LoadCondition LoadCondition)
        {
            bool _val = false;
            if ((this.isMainLoad != LoadCondition.isMainLoad) ||
            (this.isFavourable != LoadCondition.isFavourable) ||
            (this.isUnFavourable != LoadCondition.isUnFavourable))
            {
                _val = true;
            }
            return _val;
        }

        /// <summary>
        /// Restituisce il Name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return this.Name;
        }
        /// <summary>
        /// Restituisce un copia di un elemento LoadCondition
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static LoadCondition Clone(LoadCondition source)
        {
            // Deep copy: the result shares no objects with source, and a null source yields null.
            return Clone<LoadCondition>(source);
        }
        private static T Clone<T>(T source)
        {
            // Checks the static type T. LoadCondition carries [Serializable], so the check passes
            // for calls from Clone(LoadCondition).
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream stream = new System.IO.MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // Rewinds so deserialization reads the bytes just written from the start. The
                // stream is disposed when the using block ends, after the copy is built.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
