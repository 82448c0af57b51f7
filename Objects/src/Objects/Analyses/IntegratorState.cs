/*
 * Declares two plain data holders. IntegratorState carries the load multipliers, the step and
 * iteration counters, and the analysis and combination in progress. Accelerogram pairs a time
 * array with an acceleration array.
 */
using UtilityLibrary;
namespace Objects.Analyses
{
    public class IntegratorState
    {
        public double IncrMult;
        public double Mult;
        //loop steps
        public int Step;
        public int Iteration;

        public Analysis Analysis;
        public int Combination;

    }

    public class Accelerogram
    {
        #region Variables
        private float[] _time;
        private float[] _acc;
        #endregion

        #region Properties
        public float[] Time
        {
            get { return _time; }
            set { _time = value; }
        }
        public float[] Acc
        {
            get { return _acc; }
            set { _acc = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Both arrays stay null until they are assigned.
        /// </summary>
        public Accelerogram()
        {
        }
        #endregion
    }
}
