/*
 * Converts numbers between a chosen set of force, length, time and angle units and the base units
 * (kN, cm, s, deg, whose BaseFactor is 1), and builds the matching unit symbol. A public
 * conversion takes a DimensionalFigureEnum, gets its exponents from UnitsManagement, and passes
 * them to a private ConvertToBase or ConvertFromBase. That method multiplies or divides by the
 * product of each unit's BaseFactor raised to its exponent. The *ToString variants convert first,
 * then round through Operations.ArrotondaNumero and append the symbol from GetSymbol.
 * GetNumeroCifreSignificative and its recursive helper choose how many decimals the value and the
 * factor are rounded to before they are combined.
 */
using System;
using UtilityLibrary.Tipi;

namespace UtilityLibrary.Units
{
    /// <summary>
    /// Fields are public and mutable, and conversions read the four units at call time, so
    /// replacing one changes every later result from this instance.
    /// </summary>
    public class UnitSet
    {
        /// <summary>
        /// Holds a UnitSetEnum name such as kN_m_s_deg when built by UnitsManagement;
        /// GetUnitSetEnum parses it back.
        /// </summary>
        public string Name;
        public Unit Force;
        public Unit Len;
        public Unit Time;
        public Unit Angle;
        public UnitSet(string name, Unit force, Unit len, Unit time, Unit angle)
        {
            this.Name = name;
            this.Force = force;
            this.Len = len;
            this.Time = time;
            this.Angle = angle;
        }
        /// <summary>
        /// Angle is left out, so a kN_m_s_deg set prints as "kN, m, s".
        /// </summary>
        public override string ToString()
        {
            return Force.Name + ", " + Len.Name + ", " + Time.Name;
        }
        public UtilityLibrary.Tipi.UnitSetEnum GetUnitSetEnum()
        {
            return CustomConverter.StringToEnum<UtilityLibrary.Tipi.UnitSetEnum>(this.Name);
        }
        /// <summary>
        /// Fixed placeholder text; GetSymbol does not use it and returns an empty string for a
        /// dimensionless figure.
        /// </summary>
        public string Pure
        {
            get { return "-"; }
        }
        public string GetSymbol(Tipi.DimensionalFigureEnum dfEnum)
        {
            DimensionalFigure df=UnitsManagement.GetDimensionalFigure(dfEnum);
            return GetSymbol(df);
        }
        /// <summary>
        /// Example: on a kN_m_s_deg set, a figure with length exponent 1 and time exponent -1
        /// yields "m/s" followed by any superscript GetApex returns for the time exponent.
        /// </summary>
        public string GetSymbol(DimensionalFigure df)
        {
            string s = "";
            bool first = true;
            // Numerator: each positive exponent, in force, length, time, angle order, joined by
            // the middle dot.
            if (df.Force > 0)
            {
                s += Force.Name + GetApex(df.Force);
                first = false;
            }
            if (df.Len > 0)
            {
                if (!first)
                {
                    s += "∙";
                }
                s += Len.Name + GetApex(df.Len);
                first = false;
            }
            if (df.Time > 0)
            {
                if (!first)
                {
                    s += "∙";
                }
                s += Time.Name + GetApex(df.Time);
                first = false;
            }
            if (df.Angle > 0)
            {
                if (!first)
                {
                    s += "∙";
                }
                s += Angle.Name + GetApex(df.Angle);
                first = false;
            }
            // With no positive exponent the numerator becomes 1, so a lone divisor reads "1/s" and
            // not "/s".
            if (s == "")
            {
                s = "1";
            }
            // Denominator: the first negative exponent adds the slash, and each later one adds a
            // middle dot instead.
            bool firstNeg = true;
            first = true;

            if (df.Force < 0)
            {
                if (firstNeg)
                {
                    s += "/";
                }
                if (!first)
                {
                    s += "∙";
                }
                s += Force.Name + GetApex(df.Force);
                firstNeg = false;
                first = false;
            }
            if (df.Len < 0)
            {
                if (firstNeg)
                {
                    s += "/";
                }
                if (!first)
                {
                    s += "∙";
                }
                s += Len.Name + GetApex(df.Len);
                firstNeg = false;
                first = false;
            }
            if (df.Time < 0)
            {
                if (firstNeg)
                {
                    s += "/";
                }
                if (!first)
                {
                    s += "∙";
                }
                s += Time.Name + GetApex(df.Time);
                firstNeg = false;
                first = false;
            }
            if (df.Angle < 0)
            {
                if (firstNeg)
                {
                    s += "/";
                }
                if (!first)
                {
                    s += "∙";
                }
                s += Angle.Name + GetApex(df.Angle);
                firstNeg = false;
                first = false;
            }
            // All-zero exponents leave only "1", which becomes an empty symbol; the exact string
            // "1/s" becomes Hz, which a set whose time unit is h never produces.
            if (s == "1")
            {
                s = "";
            }
            if (s == "1/s")
            {
                s = "Hz";
            }
            // A per-cent or per-mille figure discards everything built above, so its symbol is
            // only that sign.
            if (df.OverallMultiplier == Tipi.OverallMultiplierEnum.PerCent)
            {
                s = "%";
            }
            if (df.OverallMultiplier == Tipi.OverallMultiplierEnum.PerMill)
            {
                s = "‰";
            }
            return s;
        }
        /// <summary>
        /// Double overloads narrow the value to float before converting, so any precision beyond
        /// float is lost.
        /// </summary>
        public float ConvertToBase(double val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional)
        {
            return ConvertToBase(Convert.ToSingle(val), Dimensional);
        }
        public float ConvertToBase(float val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional)
        {
            // GetDimensionalFigure returns null for enum values it does not list, and df is read
            // here without a check.
            DimensionalFigure df = UnitsManagement.GetDimensionalFigure(Dimensional);
            return ConvertToBase(val, df.Force, df.Len, df.Time, df.Angle, df.OverallMultiplier);
        }
        public float ConvertFromBase(double val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional)
        {
            return ConvertFromBase(Convert.ToSingle(val), Dimensional);
        }
        public float ConvertFromBase(float val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional)
        {
            DimensionalFigure df = UnitsManagement.GetDimensionalFigure(Dimensional);
            return ConvertFromBase(val, df.Force, df.Len, df.Time, df.Angle, df.OverallMultiplier);
        }
        /// <summary>
        /// Example: on a kN_m_s_deg set, 2.5 with a figure whose only exponent is length 1 becomes
        /// 250, is formatted with MaxDecimal and format, and is labelled with the cm symbol.
        /// </summary>
        public string ConvertToBaseToString(float val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional, bool HasDimensionString = true, int MaxDecimal = 2, string format = "F")
        {
            return UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg).ArrotondaValore(ConvertToBase(val, Dimensional), Dimensional, MaxDecimal, HasDimensionString, format);
        }
        /// <summary>
        /// The result is in this set's units, so the label also comes from this set.
        /// </summary>
        public string ConvertFromBaseToString(float val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional, bool HasDimensionString = true,int MaxDecimal=2,string format="F")
        {
            return ArrotondaValore(ConvertFromBase(val, Dimensional),Dimensional,MaxDecimal,HasDimensionString,format);
        }
        private string ArrotondaValore(float val, UtilityLibrary.Tipi.DimensionalFigureEnum Dimensional, int MaxDecimal, bool HasDimensionString,string format= "F")
        {
            // The symbol uses the units of the set it is called on: ConvertToBaseToString calls it
            // on the base set (kN, cm, s, deg), as its value is in base units.
            String str=UtilityLibrary.Matematics.Operations.ArrotondaNumero(val, MaxDecimal,format);
            // The symbol follows one space; a pure figure's empty symbol still leaves that
            // trailing space.
            if (HasDimensionString)
            {
                str += " " + GetSymbol(Dimensional);
            }
            return str;
        }
        /// <summary>
        /// Maps the angle unit's name to a display label; a name that parses to any other UnitEnum
        /// value gives an empty string.
        /// </summary>
        private string GetAngleName(Unit u)
        {
            string s = "";
            switch (CustomConverter.StringToEnum<UtilityLibrary.Tipi.UnitEnum>(u.Name))
            {
                case UnitEnum.deg:
                    s = "°";
                    break;
                case UnitEnum.rad:
                    s = "rad";
                    break;
                case UnitEnum.dec:
                    s = "dec";
                    break;
                case UnitEnum.cent:
                    s = "cent";
                    break;
            }
            return s;
        }
        /// <summary>
        /// The exponent is truncated toward zero and its sign is dropped, so 2.7 and -2 both give
        /// ², while 0, 1 and anything above 9 give no superscript.
        /// </summary>
        private string GetApex(float Val)
        {
            string s = "";
            switch (Math.Abs((int)Val))
            {
                case 2:
                    s = "²";
                    break;
                case 3:
                    s = "³";
                    break;
                case 4:
                    s = "⁴";
                    break;
                case 5:
                    s = "⁵";
                    break;
                case 6:
                    s = "⁶";
                    break;
                case 7:
                    s = "⁷";
                    break;
                case 8:
                    s = "⁸";
                    break;
                case 9:
                    s = "⁹";
                    break;
            }
            return s;
        }
        /// <summary>
        /// This is the same middle dot that GetSymbol writes between factors.
        /// </summary>
        public static string Per { get { return "∙"; } }
        /// <summary>
        /// Unlike the float overload, this one keeps the sign: -1 to -4 get a superscript minus, 2
        /// to 4 a plain superscript, and 1 or anything outside those ranges nothing.
        /// </summary>
        public static string GetApex(int esponente)
        {
            string s = "";
            switch (esponente)
            {
                case -1:
                    s = "ˉ¹";
                    break;
                case -2:
                    s = "ˉ²";
                    break;
                case -3:
                    s = "ˉ³";
                    break;
                case -4:
                    s = "ˉ⁴";
                    break;
                case 2:
                    s = "²";
                    break;
                case 3:
                    s = "³";
                    break;
                case 4:
                    s = "⁴";
                    break;
            }
            return s;
        }
        /// <summary>
        /// Counts multiplications by 10, starting at 1, until the last digit is 0. For example, 2.5
        /// gives 2 (2.5, then 25, stopping at 250), 12 gives 1, and any multiple of 10 gives 0. The
        /// result is the digit count passed to Math.Round.
        /// </summary>
        private int GetNumeroCifreSignificative(float val)
        {
            double x;
            // Passing through the string gives the double the float's printed digits rather than
            // its binary expansion, so 0.1f becomes 0.1; a failed parse gives 0.
            if (double.TryParse(val.ToString(), out x))
            {
                double mod = x % 10;
                int i = 0;
                if (mod == 0)
                {
                    return i;//NON passo per il calcolo
                }
                else
                {
                    i++;//esiste già una cifra
                    x *= 10;
                    GetNumeroCifreSignificativeLoop(x, ref i);
                    return i;
                }

            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Stops at a zero remainder, at infinity or NaN, or once n passes 14. n therefore ends at
        /// most at 15, the largest digit count Math.Round accepts for a double. Values whose digits
        /// never reach a zero remainder stop at that cap.
        /// </summary>
        private void GetNumeroCifreSignificativeLoop(double val, ref int n)
        {
            if (double.IsInfinity(val) || double.IsNaN(val))
            {
                return;
            }
            if (n > 14)
            {
                return;
            }
            double mod = val % 10;
            if (mod == 0)
            {
                return;//se arrivo a 0 mi fermo, non incremento
            }
            else
            {
                n++;
                val *= 10;
                GetNumeroCifreSignificativeLoop(val, ref n);
                return;
            }
        }


        /// <summary>
        /// Example: on a kN_m_s_deg set with length exponent 1, 2.5 rounds to 2 digits (still 2.5).
        /// The factor 100^1 = 100 counts 0 digits and stays 100, so the result is 250.
        /// </summary>
        private float ConvertToBase(float val, float f, float l, float t, float a,UtilityLibrary.Tipi.OverallMultiplierEnum OverallMultiplier = Tipi.OverallMultiplierEnum.Unit)
        {
            float res;
            // Zero, every negative value and positives below 1e-15 skip rounding and use the raw
            // factor; only the other branch rounds the value and the factor first.
            if (val < Math.Pow(10, -15))
            {
                double converted = Convert.ToDouble(val);
                double factor = Math.Pow(Force.BaseFactor, f) * Math.Pow(Len.BaseFactor, l) * Math.Pow(Time.BaseFactor, t) * Math.Pow(Angle.BaseFactor, a);
                converted *= factor;
                // A non-Unit multiplier divides by the enum's integer value, and ConvertFromBase
                // multiplies by it to undo this.
                if (OverallMultiplier != Tipi.OverallMultiplierEnum.Unit)
                {
                    converted /= (int)OverallMultiplier;

                }
                res =(float) converted;
            }
            else
            {
                int n = GetNumeroCifreSignificative(val);
                double converted = Math.Round(Convert.ToDouble(val), n);
                double factor = Math.Pow(Force.BaseFactor, f) * Math.Pow(Len.BaseFactor, l) * Math.Pow(Time.BaseFactor, t) * Math.Pow(Angle.BaseFactor, a);
                n = GetNumeroCifreSignificative(Convert.ToSingle(factor));
                factor = Math.Round(factor, n);
                converted *= factor;
                if (OverallMultiplier != Tipi.OverallMultiplierEnum.Unit)
                {
                    converted /=(int) OverallMultiplier;
                }
                res =(float) converted;
            }
            return res;
        }
        /// <summary>
        /// Inverse of ConvertToBase, with the same 1e-15 split between the raw and the rounded
        /// path. Example: 250 on a metre set with length exponent 1 counts 0 digits, divides by 100
        /// and returns 2.5.
        /// </summary>
        private float ConvertFromBase(float val, float f, float l, float t, float a, UtilityLibrary.Tipi.OverallMultiplierEnum OverallMultiplier = Tipi.OverallMultiplierEnum.Unit)
        {
            if (val < Math.Pow(10, -15))
            {
                double converted = Convert.ToDouble(val);
                double factor = Math.Pow(Force.BaseFactor, f) * Math.Pow(Len.BaseFactor, l) * Math.Pow(Time.BaseFactor, t) * Math.Pow(Angle.BaseFactor, a);
                // Multiplying by the reciprocal and dividing give the same quotient up to floating
                // rounding; the branch only picks which form is used.
                if (factor < 1)
                {
                    converted *= 1 / factor;
                }
                else
                {
                    converted /= factor;
                }
                if (OverallMultiplier != Tipi.OverallMultiplierEnum.Unit)
                {
                    converted *=(int) OverallMultiplier;
                }
                return (float)converted;

            }
            else
            {
                int n = GetNumeroCifreSignificative(val);
                double converted = Math.Round(Convert.ToDouble(val), n);
                double factor = Math.Pow(Force.BaseFactor, f) * Math.Pow(Len.BaseFactor, l) * Math.Pow(Time.BaseFactor, t) * Math.Pow(Angle.BaseFactor, a);
                n = GetNumeroCifreSignificative(Convert.ToSingle(factor));
                factor = Math.Round(factor, n);
                if (factor < 1)
                {
                    converted *= 1 / factor;
                }
                else
                {
                    converted /= factor;
                }
                if (OverallMultiplier != Tipi.OverallMultiplierEnum.Unit)
                {
                    converted *=(int) OverallMultiplier;
                }
                return (float)converted;
            }
        }
        /// <summary>
        /// These overloads take a DimensionalFigure directly and skip the enum lookup.
        /// </summary>
        private float ConvertToBase(float val, DimensionalFigure figure)
        {
            return ConvertToBase(val, figure.Force, figure.Len, figure.Time, figure.Angle, figure.OverallMultiplier);
        }
        private float ConvertFromBase(float val, DimensionalFigure figure)
        {
            return ConvertFromBase(val, figure.Force, figure.Len, figure.Time, figure.Angle, figure.OverallMultiplier);
        }




    }
}
