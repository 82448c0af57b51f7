/*
 * Converts limit-state and data-type enum values to and from text. The limit-state pair maps ten
 * enum members to fixed labels and back, so both switches must be edited together to keep round
 * trips exact.
 */
using System;

namespace UtilityLibrary.Tipi
{
    public static class LimitStateMethods
    {

        /// <summary>
        /// Returns the member name, which getTypeDataEnum can parse back into the same value.
        /// </summary>
        public static string getTypeDataToString(TypeDataEnum TypeData)
        {
            return TypeData.ToString();
        }

        /// <summary>
        /// Trova l'elemento nell'enum a partire dalla stringa.
        /// </summary>
        public static TypeDataEnum getTypeDataEnum(string t)
        {

            // Null or empty input falls back to Number instead of throwing.
            if (string.IsNullOrEmpty(t))
                return TypeDataEnum.Number;

            // Matching ignores case, so "number" parses. A name that is not in the enum makes
            // Enum.Parse throw ArgumentException. Numeric strings are also accepted, even values
            // that match no defined member.
            return (TypeDataEnum)System.Enum.Parse(typeof(TypeDataEnum), t, true);
        }

        public static string LimitStateEnumToLimitStateString(LimitStateEnum LimitState)
        {
            // A member not handled below leaves the empty string as the result.
            string result = "";

            switch (LimitState)
            {
                case LimitStateEnum.SLU_STR:
                    result = "SLU.STR";
                    break;
                case LimitStateEnum.SLU_STR_BASE:
                    result = "SLU.STR.BASE";
                    break;
                case LimitStateEnum.SLU_GEO:
                    result = "SLU.GEO";
                    break;
                case LimitStateEnum.SLU_GEO_BASE:
                    result = "SLU.GEO.BASE";
                    break;
                case LimitStateEnum.SLE_rara:
                    result = "SLE.Rare";
                    break;
                case LimitStateEnum.SLE_quasi_permanente:
                    result = "SLE.Quasi-Static";
                    break;
                case LimitStateEnum.SLE_frequente:
                    result = "SLE.Frequent";
                    break;
                case LimitStateEnum.Seismic:
                    result = "SEISMIC";
                    break;
                case LimitStateEnum.Eccezionale:
                    result = "EXTRAORDINARY";
                    break;
                case LimitStateEnum.Custom:
                    result = "CUSTOM";
                    break;
                default:
                    break;
            }

            return result;

        }


        public static LimitStateEnum LimitStateStringToLimitStateEnum(string txt)
        {
            // SLU_STR is both the starting value and the result for any text that no case matches.
            // So an unknown, null or differently cased label, such as "slu.str" or "Seismic",
            // quietly becomes SLU_STR.
            LimitStateEnum result = LimitStateEnum.SLU_STR;

            // The string switch compares ordinally and with case, so labels must match exactly
            // those produced by LimitStateEnumToLimitStateString.
            switch (txt)
            {
                case "SLU.STR.BASE":
                    result = LimitStateEnum.SLU_STR_BASE;
                    break;
                case "SLU.GEO.BASE":
                    result = LimitStateEnum.SLU_GEO_BASE;
                    break;
                case "SLU.STR":
                    result = LimitStateEnum.SLU_STR;
                    break;
                case "SLU.GEO":
                    result = LimitStateEnum.SLU_GEO;
                    break;
                case "SLE.Rare":
                    result = LimitStateEnum.SLE_rara;
                    break;
                case "SLE.Quasi-Static":
                    result = LimitStateEnum.SLE_quasi_permanente;
                    break;
                case "SLE.Frequent":
                    result = LimitStateEnum.SLE_frequente;
                    break;
                case "SEISMIC":
                    result = LimitStateEnum.Seismic;
                    break;
                case "EXTRAORDINARY":
                    result = LimitStateEnum.Eccezionale;
                    break;
                case "CUSTOM":
                    result = LimitStateEnum.Custom;
                    break;
            }

            return result;

        }


        
    }
}
