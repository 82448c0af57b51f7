using System;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using System.Globalization;
using TeltaZo;
using UtilityLibrary.Units;

namespace Objects.Loads
{
    /// <summary>
    /// carico
    /// </summary>
    [Serializable]
    public class LoadDynamicFunctionItem 
    {
        #region Proprieta'
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [IndexDb(true)]
        [Serialize]
        public int Key
        {
            get;
            set;
        }
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [IndexDb(true)]
        [Serialize]
        public int ParentKey
        {
            get;
            set;
        }
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [Serialize]
        public float Time
        {
            get;
            set;
        }
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [Serialize]
        public float Value1
        {
            get;
            set;
        }
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [Serialize]
        public float Value2
        {
            get;
            set;
        }
        [SavedToDb(DbTable.LoadDynamicFunctionItem)]
        [Serialize]
        public float Value3
        {
            get;
            set;
        }

        /// <summary>
        /// Valore primo in unità di misura dell'interfaccia
        /// </summary>
        public float V1 //valore in unità di misura dell'interfaccia
        {
            // The getter converts the stored base-unit Value1 to interface units and the setter
            // converts back, so Value1 always holds base units and V1 only exists for display and
            // input.
            get { return UnitsManagement.ConvertFromBase(Value1, DimensionalFigureEnum.ForcePerLen); }
            set { Value1 = UnitsManagement.ConvertToBase(value, DimensionalFigureEnum.ForcePerLen); }
        }

        /// <summary>
        /// Valore secondo in unità di misura dell'interfaccia
        /// </summary>
        public float V2 //valore in unità di misura dell'interfaccia
        {
            get { return UnitsManagement.ConvertFromBase(Value2, DimensionalFigureEnum.ForcePerLen); }
            set { Value2 = UnitsManagement.ConvertToBase(value, DimensionalFigureEnum.ForcePerLen); }
        }

        /// <summary>
        /// Valore terzo in unità di misura dell'interfaccia
        /// </summary>
        public float V3 //valore in unità di misura dell'interfaccia
        {
            get { return UnitsManagement.ConvertFromBase(Value3, DimensionalFigureEnum.ForcePerLen); }
            set { Value3 = UnitsManagement.ConvertToBase(value, DimensionalFigureEnum.ForcePerLen); }
        }
        #endregion

        /// <summary>
        /// Ritorna il valore i-esimo della funzione
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public float GetValue(int i)
        {
            // Index 0, 1 and 2 select Value1, Value2 and Value3 in base units; any other index,
            // including negative ones, yields 0 instead of throwing.
            switch (i)
            {
                case 0:
                    return Value1;
                case 1:
                    return Value2;
                case 2:
                    return Value3;
            }
            return 0;
        }

        /// <summary>
        /// Ritorna una stringa del valore i-esimo
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ScaleFactor"></param>
        /// <returns></returns>
        public string GetValueString(int i, float ScaleFactor)
        {
            // ScaleFactor is not applied here; the base value is multiplied by 10 and written in
            // invariant-culture scientific notation, e.g. 1.5 becomes "1.5000000E+01".
            return (GetValue(i) * 10f).ToString("0.0000000E+00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Ritorna una stringa del tempo
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public string GetTimeString(double t)
        {
            // Invariant culture keeps the decimal point a dot whatever the machine locale, so the
            // text matches the value strings written beside it.
            return (t).ToString("0.0000000E+00", CultureInfo.InvariantCulture);
        }
    }
}
