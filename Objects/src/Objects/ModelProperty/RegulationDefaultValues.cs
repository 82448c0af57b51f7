/*
 * Gives a decimal factor for a regulation and knowledge-level pair.
 */
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    public static class RegulationDefaultValues
    {
        public static decimal GetFCvalueByLC(RegulationEnum Regulation, LivelloConoscenza LC)
        {
            // 1 is the fallback returned for any regulation other than ITA_NTC2018, and for any
            // level outside LC1–LC3. Under ITA_NTC2018, LC1 gives 1.35, LC2 gives 1.20 and LC3
            // gives 1.
            decimal res = 1;
            if (Regulation == RegulationEnum.ITA_NTC2018)
            {
                switch (LC)
                {
                    case LivelloConoscenza.LC1:
                        res = 1.35m;
                        break;
                    case LivelloConoscenza.LC2:
                        res = 1.20m;
                        break;
                    case LivelloConoscenza.LC3:
                        res = 1m;
                        break;
                    default:
                        break;
                }
            }
            return res;
        }
    }
}
