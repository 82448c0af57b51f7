/*
 * Holds numeric settings for one analysis identified by AnalysisKey: a step size, caps on
 * iterations and steps, and a tolerance. The constructor calls Init, which sets the four numeric
 * values to fixed defaults. Init does not touch AnalysisKey, so the key is 0 after construction
 * and keeps its value on later Init calls.
 */
using System;

namespace Objects.Analyses
{

    internal class AnalysisOptions
    {

        private Int32 _analysisKey; private Single _step; private Int32 _maxIterations; private Int32 _maxSteps; private Single _tolerance;

        public Int32 AnalysisKey
        {
            get
            {
                return _analysisKey;
            }
            set
            {
                _analysisKey = value;
            }
        }
        public Single Step
        {
            get
            {
                return _step;
            }
            set
            {
                _step = value;
            }
        }
        public Int32 MaxIterations
        {
            get
            {
                return _maxIterations;
            }
            set
            {
                _maxIterations = value;
            }
        }
        public Int32 MaxSteps
        {
            get
            {
                return _maxSteps;
            }
            set
            {
                _maxSteps = value;
            }
        }
        public Single Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                _tolerance = value;
            }
        }
        public AnalysisOptions()
        {
            Init();
        }
        /// <summary>
        /// Sets Step to 0.01, MaxIterations to 100, MaxSteps to 1000 and Tolerance to 0.05
        /// (5.0e-2). Calling it again later discards any values set through the properties.
        /// </summary>
        public void Init()
        {
            _step = 0.01F;
            _maxIterations = 100;
            _maxSteps = 1000;
            _tolerance = 5.0e-2F;
        }
    }
}
