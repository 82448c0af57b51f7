/*
 * Translates a LivelloConoscenza level into the float returned by GetFC: 1.35 for LC1, 1.2 for
 * LC2, 1.0 for LC3.
 */
namespace UtilityLibrary
{
    public static class RegulationNTC08
    {
        public static float GetFC(Tipi.LivelloConoscenza LC)
        {
            float result = 0;
            switch (LC)
            {
                case Tipi.LivelloConoscenza.LC1:
                    result = 1.35f;
                    break;
                case Tipi.LivelloConoscenza.LC2:
                    result = 1.2f;
                    break;
                case Tipi.LivelloConoscenza.LC3:
                    result = 1f;
                    break;
                // Any other level falls through and returns 0.
                default:
                    break;
            }
            return result;
        }
    }
}
