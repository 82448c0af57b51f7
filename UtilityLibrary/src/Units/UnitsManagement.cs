/*
 * Holds the program-wide current UnitSet and builds units, unit sets and dimensional figures from
 * their enums. UnitSetDefault starts as kN_m_s_deg and is replaced by
 * SetUnitSetDefaultByUnitSetEnum. The static Convert* wrappers read the field at each call, so
 * they follow later changes. GetUnitByUnitEnum gives each unit its factor to base units,
 * GetUnitSetByUnitSetEnum assembles four units from an enum name, and GetDimensionalFigure
 * supplies the exponents UnitSet converts and labels with.
 */
using System;
using UtilityLibrary.Tipi;

namespace UtilityLibrary.Units
{
    public static class UnitsManagement
    {
        /// <summary>
        /// The initializer depends only on GetUnitByUnitEnum, which reads no static state, so the
        /// order of static initialization does not affect it.
        /// </summary>
        public static UnitSet UnitSetDefault = new UnitSet(UtilityLibrary.Tipi.UnitSetEnum.kN_m_s_deg.ToString(), GetUnitByUnitEnum(UnitEnum.kN), GetUnitByUnitEnum(UnitEnum.m), GetUnitByUnitEnum(UnitEnum.s), GetUnitByUnitEnum(UnitEnum.deg));
        public static float ConvertFromBase(float val, Tipi.DimensionalFigureEnum Dimensional)
        {
            return UnitSetDefault.ConvertFromBase(val,Dimensional);
        }
        public static float ConvertToBase(float val, Tipi.DimensionalFigureEnum Dimensional)
        {
            return UnitSetDefault.ConvertToBase(val, Dimensional);
        }
        /// <summary>
        /// These wrappers expose no format argument, so UnitSet's default "F" is always used.
        /// </summary>
        public static string ConvertToBaseToString(float val, Tipi.DimensionalFigureEnum Dimensional, bool HasDimensionString=true,int MaxDecimal=2)
        {
            return UnitSetDefault.ConvertToBaseToString(val, Dimensional, HasDimensionString,MaxDecimal);
        }
        public static string ConvertFromBaseToString(float val, Tipi.DimensionalFigureEnum Dimensional, bool HasDimensionString = true, int MaxDecimal = 2)
        {
            return UnitSetDefault.ConvertFromBaseToString(val, Dimensional, HasDimensionString, MaxDecimal);
        }
        /// <summary>
        /// Double input is narrowed to float before it reaches UnitSet.
        /// </summary>
        public static string ConvertFromBaseToString(double val, Tipi.DimensionalFigureEnum Dimensional, bool HasDimensionString = true, int MaxDecimal = 2)
        {
            return UnitSetDefault.ConvertFromBaseToString(Convert.ToSingle(val), Dimensional, HasDimensionString, MaxDecimal);
        }
        /// <summary>
        /// Passing Default returns the current set and reassigns it to itself.
        /// </summary>
        public static void SetUnitSetDefaultByUnitSetEnum(UnitSetEnum u)
        {
            UnitSetDefault = GetUnitSetByUnitSetEnum(u);
        }
        public static UtilityLibrary.Tipi.UnitSetEnum GetUnitSetEnumFromUnitSet(UnitSet u)
        {
            return CustomConverter.StringToEnum<UtilityLibrary.Tipi.UnitSetEnum>(u.Name);
        }
        /// <summary>
        /// Default returns the shared instance, not a new one. Other names are split on '_', and
        /// the first four parts are read as force, length, time and angle, so kN_cm_s_deg gives kN,
        /// cm, s and deg. Fewer parts throw IndexOutOfRangeException, and a part that is not a
        /// UnitEnum name makes Enum.Parse throw.
        /// </summary>
        public static UnitSet GetUnitSetByUnitSetEnum(UnitSetEnum u)
        {
            if (u == UnitSetEnum.Default)
            {
                return UnitSetDefault;
            }
            string[] parts = u.ToString().Split('_');
            UnitEnum force = (UnitEnum)Enum.Parse(typeof(UnitEnum), parts[0]);
            UnitEnum len = (UnitEnum)Enum.Parse(typeof(UnitEnum), parts[1]);
            UnitEnum time = (UnitEnum)Enum.Parse(typeof(UnitEnum), parts[2]);
            UnitEnum angle = (UnitEnum)Enum.Parse(typeof(UnitEnum), parts[3]);
            Unit u_1 = GetUnitByUnitEnum(force);
            Unit u_2 = GetUnitByUnitEnum(len);
            Unit u_3 = GetUnitByUnitEnum(time);
            Unit u_4 = GetUnitByUnitEnum(angle);
            return new UnitSet(u.ToString(), u_1, u_2, u_3, u_4);
        }
        /// <summary>
        /// BaseFactor is how many base units (kN, cm, s, deg) one of this unit equals, since
        /// ConvertToBase multiplies by it: m is 100, mm 0.1, h 3600. The rad factor comes from
        /// Operations.rad2deg. Each call returns a new Unit.
        /// </summary>
        public static Unit GetUnitByUnitEnum(UnitEnum unitEnum)
        {
            switch (unitEnum)
            {
                case UnitEnum.deg:
                    return new Unit(UnitEnum.deg.ToString(), 1);
                case UnitEnum.rad:
                    return new Unit(UnitEnum.rad.ToString(), Matematics.Operations.rad2deg);
                case UnitEnum.dec:
                    return new Unit(UnitEnum.dec.ToString(), 1);
                case UnitEnum.cent:
                    return new Unit(UnitEnum.cent.ToString(), 0.9f);
                case UnitEnum.Kip:
                    return new Unit(UnitEnum.Kip.ToString(), 4.4482217f);
                case UnitEnum.Lbf:
                    return new Unit(UnitEnum.Lbf.ToString(), 0.0044482215f);
                case UnitEnum.kN:
                    return new Unit(UnitEnum.kN.ToString(), 1f);
                case UnitEnum.N:
                    return new Unit(UnitEnum.N.ToString(), 0.001f);
                case UnitEnum.kgf:
                    return new Unit(UnitEnum.kgf.ToString(), 0.01f);
                case UnitEnum.inch:
                    return new Unit(UnitEnum.inch.ToString(), 2.54f);
                case UnitEnum.mm:
                    return new Unit(UnitEnum.mm.ToString(), 0.1f);
                case UnitEnum.cm:
                    return new Unit(UnitEnum.cm.ToString(), 1f);
                case UnitEnum.m:
                    return new Unit(UnitEnum.m.ToString(), 100f);
                case UnitEnum.km:
                    return new Unit(UnitEnum.km.ToString(), 100000f);
                case UnitEnum.Ton:
                    return new Unit(UnitEnum.Ton.ToString(), 10f);
                case UnitEnum.s:
                    return new Unit(UnitEnum.s.ToString(), 1f);
                case UnitEnum.h:
                    return new Unit(UnitEnum.h.ToString(), 3600f);
                // Any unlisted value, Pure included, yields a unit named Pure with factor 1, which
                // leaves conversions unchanged.
                default:
                    return new Unit(UnitEnum.Pure.ToString(), 1f);
            }
        }
        /// <summary>
        /// Each case passes the exponents in the DimensionalFigure constructor's order, plus an
        /// optional overall multiplier. Some figures share identical exponents, so they convert and
        /// print alike: OneOverLen and Curvature, Moment and RotationalStiffness, Stiffness and
        /// ForcePerLen, Tension and ForcePerSurface.
        /// </summary>
        public static DimensionalFigure GetDimensionalFigure(UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional)
        {
            switch (Dimensional)
            {
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Pure:
                    return new DimensionalFigure(0, 0, 0, 0);
                // Per-cent and per-mille have all-zero exponents; only the multiplier changes
                // their conversion and symbol.
                case UtilityLibrary.Tipi.DimensionalFigureEnum.PerCent:
                    return new DimensionalFigure(0, 0, 0, 0, Tipi.OverallMultiplierEnum.PerCent);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.PerMill:
                    return new DimensionalFigure(0, 0, 0, 0, Tipi.OverallMultiplierEnum.PerMill);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Force:
                    return new DimensionalFigure(0, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Moment:
                    return new DimensionalFigure(1, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Len:
                    return new DimensionalFigure(1, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Velocity:
                    return new DimensionalFigure(1, 0, -1, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Acceleration:
                    return new DimensionalFigure(1, 0, -2, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.OneOverLen:
                    return new DimensionalFigure(-1, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Len2:
                    return new DimensionalFigure(2, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Len3:
                    return new DimensionalFigure(3, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Len4:
                    return new DimensionalFigure(4, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Curvature:
                    return new DimensionalFigure(-1, 0, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Time:
                    return new DimensionalFigure(0, 0, 1, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Mass:
                    return new DimensionalFigure(-1, 1, 2, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.MassPerLen:
                    return new DimensionalFigure(-2, 1, 2, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Density:
                    return new DimensionalFigure(-4, 1, 2, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Grammar:
                    return new DimensionalFigure(-3, 1, 2, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Tension:
                    return new DimensionalFigure(-2, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Stiffness:
                    return new DimensionalFigure(-1, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.RotationalStiffness:
                    return new DimensionalFigure(1, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.FlexuralStiffness:
                    return new DimensionalFigure(2, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.ForcePerLen:
                    return new DimensionalFigure(-1, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.ForcePerSurface:
                    return new DimensionalFigure(-2, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.ForcePerVolume:
                    return new DimensionalFigure(-3, 1, 0, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.AngularFrequency:
                    return new DimensionalFigure(0, 0, -1, 0);
                case UtilityLibrary.Tipi.DimensionalFigureEnum.Angle:
                    return new DimensionalFigure(0, 0, 0, 1);
                // Unlisted figures give null, and UnitSet reads the result's fields without
                // checking.
                default:
                    return null;
            }
        }

        /// <summary>
        ///formatta il numero
        /// </summary>
        public static string Format(float val, int cifreDecimali = -1,UtilityLibrary.Tipi.OverallMultiplierEnum Overall = Tipi.OverallMultiplierEnum.Unit)
        {
            string s = "";
            // Infinity is printed with the current culture's symbols, and NaN as a fixed string.
            if (float.IsInfinity(val))
            {
                return val.ToString();
            }
            if (float.IsNaN(val))
            {
                return "NaN";
            }
            // With -1 the current culture's default text is used, so the decimal separator can
            // differ from the fixed-decimal path, which always uses the invariant culture's dot;
            // Format(3.14159f, 2) gives "3.14".
            if (cifreDecimali == -1)
            {
                s = val.ToString();
            }
            else
            {
                s = val.ToString("F" + cifreDecimali, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Only the sign, after a space, is added; the value is not scaled the way
            // ConvertFromBase scales it for these multipliers.
            if (Overall == Tipi.OverallMultiplierEnum.PerCent)
            {
                s += " %";
            }
            else if (Overall == Tipi.OverallMultiplierEnum.PerMill)
            {
                s += " ‰";
            }
            return s;
        }

    }

}
