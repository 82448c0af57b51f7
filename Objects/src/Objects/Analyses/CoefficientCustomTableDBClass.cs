/*
 * A plain data holder that pairs a key and the analysis key keyAnalisi with a coefficient value
 * stored as a string.
 */
namespace Objects.Analyses
{
    public class CoefficientCustomTableDBClass
    {
        public int keyAnalisi;
        public int key;
        public string ValueCoefficient;

        public CoefficientCustomTableDBClass()
        {
            
        }

    }
}
