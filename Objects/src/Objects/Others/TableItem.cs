/*
 * Represents a table row for an analysis: key, name, selection flag, analysis, state and a step.
 * The step is kept as the integer StepValue, and Step is text derived from it.
 */
using Microsoft.Xna.Framework;
using System;
using Objects.Analyses;
using Objects.Loads;

namespace Objects.Others
{
    [Serializable]

    public class TableItem
    {
        public static string GetStepString(int _stepVal)
        {
            // Only -1, -2 and -3 have labels. Every other value prints as a number; for example, 5
            // gives "5" and -4 gives "-4".
            switch (_stepVal)
            {
                case -1:
                    return "First step";

                case -2:
                    return "Last step";

                case -3:
                    return "All steps";

                default:
                    return _stepVal.ToString();
            }

        }
        public int Key
        {
            get;
            set;
        }
        
        public bool isSelected
        {
            get;
            set;
        }
        
        public string Name
        {
            get;
            set;
        }
        
        public Analysis Analysis
        {
            get;
            set;
        }
        
        public AnalysisState State
        {
            get;
            set;
        }

        public string Step
        {
            get => GetStepString(StepValue);
            // The value is discarded, so Step always reflects StepValue; assign StepValue to
            // change it.
            set //lasciato vuoto per permettere serializzazione.
            {
                
            }
        }
        
        public int StepValue
        {
            get;
            set;
        }
    }
}
