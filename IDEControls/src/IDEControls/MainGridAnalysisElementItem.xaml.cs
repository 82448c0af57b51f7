/*
 * Row model for an analysis grid: plain auto-properties that carry an analysis's keys, name, type,
 * direction and angle, distribution, linked load combination and execution or restart state. It
 * also holds flags and Visibility values for cell editability and visibility. The class holds no
 * logic and declares no change notification.
 */
using System.Windows.Input;
using System.ComponentModel;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    public class MainGridAnalysisElementItem
    {

        public int Key { get; set; }
        public int AnalysisKey { get; set; }
        public bool isItemEditable { get; set; }
        public bool IsDirectionEditable { get; set; }
        /// <summary>
        /// VisibilityDirection and VisibilitaDistribuzione are set independently of
        /// IsDirectionEditable and IsDistributionComboEditable. Nothing here keeps the matching
        /// values consistent.
        /// </summary>
        public System.Windows.Visibility VisibilityDirection { get; set; }
        public string Name { get; set; }
        public bool IsSeismic { get; set; }
        public bool IsExecuted { get; set; }
        public int InitialAnalysisKey { get; set; }
        public string InitialAnalysis { get; set; }
        public string Direction { get; set; }
        public string Distribution { get; set; }
        public bool IsDistributionComboEditable { get; set; }
        public System.Windows.Visibility  VisibilitaDistribuzione { get; set; }
        public string Description { get; set; }
        public string LoadCombinationName { get; set; }
        public LimitStateEnum LoadCombinationLimitState { get; set; }
        public int LoadCombinationKey { get; set; }
        public TypeAnalysisEnum TypeAnalysis { get; set; }
        public bool IsRestartExecutedNotCompleted { get; set; }
        public bool IsRestartExecutedNotCompletedEnabled { get; set; }

        /// <summary>
        /// the value of earthquake direction
        /// </summary> 
        public float DirectionAngle { get; set; }
    }
}
