/*
 * Lets the user pick an executed analysis state, move through its saved steps, and animate or
 * record the deformed model as an animated GIF. init fills the combo box from the executed
 * analyses. A selection sets _selectedAnalysisState, picks its step by analysis type, and calls
 * ShowSelectedAnalysis, which sets up the slider and step box. GetObjectStatus then asks the
 * output manager for results only when the state, the response type or the envelope flag has
 * changed, and UpdateGUI shows either the modal values list or the push-over curve. For animation,
 * a background loop raises UpdateThreadEvent every _timeIncr milliseconds, and the handler queues
 * UpdateResponse on the dispatcher; the _suspendThread handshake keeps at most one update pending.
 * Captured frames are first taken step by step or phase by phase, then replayed from memory, and
 * can be written to a GIF; AnalysisChanged, StepChangedEvent and ScaleFactorChangedEvent tell the
 * host what changed.
 */
using AnimatedGif;
using EventLoggerAndDebug;
using IDEcontrols.CustomStandard;
using IDEcontrols.XNA;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Loads;
using Objects.Others;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace IDEcontrols.ToolBarControl
{
    public partial class ResponseControl : UserControl
    {
        /// <summary>
        /// Set by init; when false, the combo box is not filled and UserControl_Loaded neither
        /// hides the legend nor redraws.
        /// </summary>
        private bool _hasResponse;
        private Collections _collections;
        private string _pathSessionDir;
        private ResponseTypeEnum _responseType;
        /// <summary>
        /// Response type used at the last mapping; with the Histra solver, GetObjectStatus compares
        /// it with _responseType to decide whether remapping can be skipped.
        /// </summary>
        private ResponseTypeEnum _previousResponseType;
        public AnalysisState _selectedAnalysisState;
        /// <summary>
        /// Separate instance holding a copy of the last mapped state, compared with Equals in
        /// GetObjectStatus; it is set to null when "None" is chosen, so the next real selection
        /// always remaps.
        /// </summary>
        public AnalysisState _previousSelectedAnalysisState;
        /// <summary>
        /// Executed analyses keyed by analysis key; reloaded from _collections in init and on every
        /// selection, and indexed by _selectedAnalysisState.Key throughout the file.
        /// </summary>
        private SortedList<int, Analysis> _analysesExecuted;
        private userControlModel _userControlModel;
        /// <summary>
        /// Set to true on each new selection and cleared after the first PlotPushOverCurve.Draw, so
        /// only the first curve drawn for a selection uses default settings.
        /// </summary>
        private bool _defaultSettings = true;

        public ResponseControl()
        {
            InitializeComponent();
            // Runs the graph control's load handler at construction with null arguments, so the
            // graph is set up before this control's own Loaded event.
            graphichsUserControl1.UserControl_Loaded(null, null);
            // The Tag holds the envelope flag used at the last mapping; starting it at false lets
            // the (bool) casts in GetObjectStatus and CheckBoxEnvelope_Click succeed before any
            // click.
            CheckBoxEnvelope.Tag = false;
        }

        private void  UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            graphichsUserControl1.UserControl_Loaded(sender, e);
            // The graph Tag carries the curve type that graphichsUserControl1_MouseClickOnPoint
            // reads back; init and ShowSelectedAnalysis reset it to null.
            graphichsUserControl1.Tag = PushOverCurveType.ForceDisp;

            // With a response but no curves there is nothing to redraw; with curves, the legend is
            // hidden and the graph redrawn.
            if (_hasResponse == true && graphichsUserControl1.CurveList.Count == 0)
                return;

            if (_hasResponse == true && graphichsUserControl1.CurveList.Count > 0)
            {                
                graphichsUserControl1.ShowLegend(false);
                graphichsUserControl1.Redraw(sender, null);                
            }

        }

        public event UpdateThreadEventHandler UpdateThreadEvent;
        public event AnalysisChangedEventHandler AnalysisChanged;
        public event StepChangedEventHandler StepChangedEvent;
        
        public event ScaleFactorChangedEventHandler ScaleFactorChangedEvent;
        
        /// <summary>
        /// Recomputes the modal auto scale first, so handlers see the updated scale factor, and
        /// then raises StepChangedEvent; the arguments are null when no state is selected, so
        /// handlers get a null e in that case.
        /// </summary>
        public void StepChanged()
        {
            AutoScaleFactor();

            StepChangedEventArgs e = null;
            if (_selectedAnalysisState != null)
            {
                e = new StepChangedEventArgs(_selectedAnalysisState.Key, _selectedAnalysisState.Combination, _selectedAnalysisState.Step);
            }

            if (StepChangedEvent != null)
            {
                StepChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Raised by the undeformed check box, the transparency slider, the scale factor box (only
        /// while a state is selected) and each modal animation frame.
        /// </summary>
        private void ScaleFactorChanged()
        {
            if (ScaleFactorChangedEvent != null)
            {
                ScaleFactorChangedEvent(this, EventArgs.Empty);
            }

        }
               
        /// <summary>
        /// Clearing _selectedAnalysisState makes later UpdateResponse and ShowSelectedAnalysis
        /// calls return at once; DisposeImages also blanks the model view.
        /// </summary>
        public void Dispose()
        {
            StopThreadUpdateResponse();
            comboBoxAnalysis.Items.Clear();
            _selectedAnalysisState = null;
            DisposeImages();
        }

        /// <summary>
        /// Stores the session context before checking the response type, so a None response keeps
        /// the new values but leaves the combo box and controls untouched.
        /// </summary>
        public void init(ref Collections Collections, string PathSessionDir, bool HasResponse, ResponseTypeEnum ResponseType, userControlModel userControlModel)
        {            
            //reset flag for updatelegend, in this way the case of switch push over curve by list of analyses and
            //seismic curve are possible.
            graphichsUserControl1.Tag = null;

            _responseType = ResponseType;
            _pathSessionDir = PathSessionDir;          
            _collections = Collections;
            _hasResponse = HasResponse;
            _userControlModel = userControlModel;

            if (ResponseType == ResponseTypeEnum.None)
                return;

            if (Software.Solver == SolverEnum.OpenSees)
            {
                graphichsUserControl1.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            init();
        }
        
        private void init()
        {
            // A range symmetric around zero allows negative scale factors, which mirror the
            // deformed shape.
            DecimalUpDownScaleFactor.Minimum = -DecimalUpDownScaleFactor.Maximum;
            DecimalUpDownScaleFactor.FormatString = "F3";

            //update list of analysisexecuted
            _analysesExecuted = _collections.GetAnalysesExecuted();
            SortedList<int, LoadCombination> LoadCombinations = _collections.LoadCombinations;

            //expected number of items of the comboBox
            int itemsAccordingtoUserLoad = 1;

            // The expected item count starts at 1 for the "None" entry and adds one per executed
            // state; for example, two analyses with 3 and 2 executed states give 6.
            foreach (Analysis an in _analysesExecuted.Values)
            {                
                foreach (AnalysisState sAnalysis in an.States.Values)
                {
                    if (sAnalysis.IsExecuted() == false)
                        continue;

                    itemsAccordingtoUserLoad++;
                }
            }

            //if there is no change in the analyses, no update is required.
            if (comboBoxAnalysis.Items != null && comboBoxAnalysis.Items.Count == itemsAccordingtoUserLoad && _selectedAnalysisState != null)
            {
                // Only the item count is compared, so if the executed states change but their
                // number stays the same, the existing items are kept and the current selection is
                // just remapped and redrawn.
                GetObjectStatus();
                UpdateGUI();
                SetEnabled(true);
            }
            else
            {
                // Rebuilding clears the selection; when there is no response or no executed
                // analysis, the box stays empty.
                comboBoxAnalysis.Items.Clear();

                //if there is no response, don't fill up the combobox
                if (_hasResponse == true)
                {
                    if (_analysesExecuted.Count > 0)
                    {
                        //add an item for none
                        ComboBoxItem item = new ComboBoxItem() { Content = "None", Tag = null };
                        comboBoxAnalysis.Items.Add(item);

                        //add items relative to analyses executed 
                        foreach (Analysis an in _analysesExecuted.Values)
                        {
                            foreach (AnalysisState sAnalysis in an.States.Values)
                            {
                                if (sAnalysis.IsExecuted() == false)
                                    continue;

                                LoadCombination loadCombination = LoadCombinations[an.LoadCombinationKey];

                                // The display text comes from the analysis and the combination;
                                // comboBoxAnalysisSetSelection later matches on this exact text.
                                string analysisName = an.GetName(LoadCombinations, sAnalysis.Combination);

                                // The Tag gets a separate AnalysisState instance filled by
                                // CopyFrom, so later Step writes from the slider go to this
                                // instance, not to the one stored in an.States.
                                AnalysisState analState = new AnalysisState();
                                analState.CopyFrom(sAnalysis);

                                item = new ComboBoxItem() { Content = analysisName, Tag = analState};                    
                                comboBoxAnalysis.Items.Add(item);                    
                            }
                        }

                        if (comboBoxAnalysis.Items.Count > 0)
                        {
                            // Selecting the first item ("None", Tag null) raises SelectionChanged,
                            // which takes the null path and disables the response controls until
                            // the user picks an analysis.
                            comboBoxAnalysis.SelectedItem = comboBoxAnalysis.Items[0];
                        }
                    }

                    // Starts the scale factor box from the drawer's current value; its
                    // ValueChanged handler writes the value back to ModelDrawer.
                    DecimalUpDownScaleFactor.Value = Convert.ToDecimal(ModelDrawer.ScaleFactorResponse);
                }
            }
            
            //init screenshots if the animation is running
            if (_hasResponse == true && _runThread)            
                initScreenShots();
        }

        /// <summary>
        /// True while the selection is set from code, so comboBoxAnalysis_SelectionChanged does not
        /// run the full selection logic.
        /// </summary>
        private bool suspendEvent;
        /// <summary>
        /// Matches items by their display text; the loop does not stop at the first match, so if
        /// names repeat the last one wins, and an unknown name leaves the selection as it was.
        /// </summary>
        public void comboBoxAnalysisSetSelection(string _analysisName)
        {
            suspendEvent = true;

            if (comboBoxAnalysis.Items.Count > 0)
            {
                //comboBox items are already sorted.
                foreach (ComboBoxItem item in comboBoxAnalysis.Items)
                {
                    if ((string)item.Content == _analysisName)
                    {
                        comboBoxAnalysis.SelectedItem = item;
                    }
                }
            }

            suspendEvent = false;
        }

        private void comboBoxAnalysis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (suspendEvent)            
                return;
            
            if (comboBoxAnalysis.SelectedItem == null)
                return;

            comboBoxAnalysisSelectionChanged(false);
        }

        /// <summary>
        /// With fromReport the state and step come from the arguments instead of the combo box; a
        /// null anState behaves like choosing "None".
        /// </summary>
        public void comboBoxAnalysisSelectionChanged(bool fromReport, AnalysisState anState = null, int _step = -1)
        {
            if (!fromReport)
            {
                ComboBoxItem item = (ComboBoxItem)comboBoxAnalysis.SelectedItem;
                _selectedAnalysisState = item.Tag as AnalysisState;
            }
            else
            {
                _selectedAnalysisState = anState;
            }

            if (_selectedAnalysisState != null)
            {
                //update list of analysisexecuted
                _analysesExecuted = _collections.GetAnalysesExecuted();
                SortedList<int, LoadCombination> LoadCombinations = _collections.LoadCombinations;

                // If the selected key or combination is no longer among the executed analyses, the
                // step is left as it is, and ShowSelectedAnalysis returns early when the key is
                // missing.
                if (_analysesExecuted.ContainsKey(_selectedAnalysisState.Key) &&
                    _analysesExecuted[_selectedAnalysisState.Key].States.ContainsKey(_selectedAnalysisState.Combination))
                {
                    //set selected analysis
                    Analysis an = _analysesExecuted[_selectedAnalysisState.Key];

                    switch (an.AnalysisTypeEnum)
                    {
                        //if selected analysis is linear or nonlinear static, 
                        //set Step to end and get the available response
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticIMK:
                            // Static analyses open at the last stored step, or at the step the
                            // caller passes; with fromReport and no _step given, the default -1 is
                            // used.
                            int step = fromReport ? _step : an.States[_selectedAnalysisState.Combination].Step;
                            _selectedAnalysisState.Step = step;

                            // When the model has bridges, the vehicle load schema and position for
                            // this combination are passed to the drawer before drawing.
                            if (_collections.Bridges.Count > 0)
                            {
                                int schema, pos;

                                BridgeOperations.GetPositionVehicleLoad(_collections, LoadCombinations[an.LoadCombinationKey], _selectedAnalysisState.Combination, out schema, out pos);

                                ModelDrawer.Schema = schema;
                                ModelDrawer.PositionVehicle = pos;
                            }

                            break;
                        //for all other analyses, set step to at most 1
                        default:
                            // Other analysis types open at step 1, or at the stored step if it is
                            // lower: a stored step of 500 gives 1, and a stored step of 0 gives 0.
                            _selectedAnalysisState.Step = Math.Min(1, _analysesExecuted[_selectedAnalysisState.Key].States[_selectedAnalysisState.Combination].Step);
                            break;
                    }
                    
                }

                _defaultSettings = true;

                ShowSelectedAnalysis();                
                SetEnabled(_selectedAnalysisState != null);
                            
                StepChanged();
                return;
            }

            // Reached only when nothing is selected, so this stores null and forces a full remap
            // on the next selection.
            _previousSelectedAnalysisState = _selectedAnalysisState;

            SetEnabled(_selectedAnalysisState != null);

            StepChanged();
        }

        

        private void buttonNextAnalysis_Click(object sender, RoutedEventArgs e)
        {
            // Changing SelectedIndex raises SelectionChanged, so the normal selection path runs;
            // at the last item nothing happens.
            if (comboBoxAnalysis.SelectedIndex < comboBoxAnalysis.Items.Count - 1)
            {
                comboBoxAnalysis.SelectedIndex++;
            }
        }

        private void buttonPreviousAnalysis_Click(object sender, RoutedEventArgs e)
        {
            if (comboBoxAnalysis.SelectedIndex > 0)
            {
                comboBoxAnalysis.SelectedIndex--;
            }
        }

        /// <summary>
        /// Disabling collapses the graph, but enabling does not make it visible again; UpdateGraph
        /// does that.
        /// </summary>
        public void SetEnabled(bool enabled)
        {            
            graphichsUserControl1.IsEnabled = enabled;
            if (enabled == false)
            {
                graphichsUserControl1.Visibility = System.Windows.Visibility.Collapsed;
            }

            ListView1.IsEnabled = enabled;
           
            slider1.IsEnabled = enabled;
            DecimalUpDownStep.IsEnabled = enabled;

            DecimalUpDownScaleFactor.IsEnabled = enabled;
            CheckBoxUndeformed.IsEnabled = enabled;
            sliderTransparencyUndeformed.IsEnabled = enabled;


            buttonAnimation.IsEnabled = enabled;
            buttonMovie.IsEnabled = enabled;

           
            //chk for envelope
            CheckBoxEnvelope.IsEnabled = _selectedAnalysisState != null && _analysesExecuted != null &&
                                         _analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal
                                         ? false : enabled;
            // Resetting both the check state and the Tag to false means no forced envelope remap
            // is pending after a change of selection.
            CheckBoxEnvelope.Tag = false;
            CheckBoxEnvelope.IsChecked = false;

            // With the controls disabled, the drawer shows no response at all.
            ModelDrawer.ResponseType = enabled ? _responseType : ResponseTypeEnum.None;            
        }
        
        /// <summary>
        /// True while the slider is set up from code or dragged by the user; ValueChanged is
        /// ignored then, and DragCompleted does a single load at the end of a drag.
        /// </summary>
        bool slider1_SuspendEvents;
        public void ShowSelectedAnalysis()
        {
            //New analysis restore slider//
            if (_selectedAnalysisState == null)
                return;

            if (!_analysesExecuted.ContainsKey(_selectedAnalysisState.Key))
                return;

            // Stops any running animation before the slider range changes under it.
            StopThreadUpdateResponse();

            Analysis an = _analysesExecuted[_selectedAnalysisState.Key];
            int step = an.States[_selectedAnalysisState.Combination].Step;
            // Rounds the last step down to a multiple of StepSave, for example 103 with StepSave
            // 10 gives 100, so the slider maximum falls on a saved step.
            step = step / an.StepSave * an.StepSave;
            slider1_SuspendEvents = true;            
            DecimalUpDownStep.Maximum = step;
            DecimalUpDownStep.Increment = an.StepSave ;
            slider1.Maximum = step;
            slider1.LargeChange = an.StepSave;           

            // Loads results before the slider value is set; since slider1_SuspendEvents is true,
            // setting the slider does not trigger a second load.
            GetObjectStatus();
                        
            slider1.Value = _selectedAnalysisState.Step;
            
            //set frequency
            slider1.TickFrequency = an.StepSave;
            DecimalUpDownStep.Value = _selectedAnalysisState.Step;


            //fix plot error for push-over and others
            graphichsUserControl1.Tag = null;

            //update graph or list
            UpdateGUI();
            
            slider1_SuspendEvents = false;

            //update view
            AnalysisChangedEventArgs e = new AnalysisChangedEventArgs(_selectedAnalysisState.Key, _selectedAnalysisState.Combination, _selectedAnalysisState.Step);
            
            // Lets the host update its view for the new analysis, combination and step.
            if (AnalysisChanged != null)
            {
                AnalysisChanged(this, e);
            }
        }
       
        //load and remap all vertex of the selected analysis
        private void GetObjectStatus()
        {
            
            // Both ShowSelectedAnalysis and init call this with a selected state; a null state is
            // only logged.
            if (_selectedAnalysisState == null)
            {
                Logger.Log("Error in ResponseControl>GetObjectStatusFromDB: SelectedAnalysisState is null", DebugLevel.Errors);
                return;
            }

            //for modal analysis nothing to do here
            if (_analysesExecuted != null && 
                _selectedAnalysisState != null &&
                _analysesExecuted.ContainsKey(_selectedAnalysisState.Key) &&
                _analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal)                                
                return;

            //re-map only if required
            bool mapOnlyShape = true;
            // Full remapping (mapOnlyShape false) is asked for only while the animation runs, that
            // is, while buttonAnimation.Tag is 1.
            if (buttonAnimation.Tag != null)
            {
                if ((int)buttonAnimation.Tag == 1)
                    mapOnlyShape = false;
            }

            bool MappingRequired = true;

            // With the Histra solver, remapping is skipped only if both the state and the response
            // type family are unchanged; with other solvers the state alone decides.
            if (Software.IsHistraSolver())
            {
                //compare selected analysis state and response type
                if (_previousSelectedAnalysisState != null && _previousSelectedAnalysisState.Equals(_selectedAnalysisState) &&
                    DefaultValues.SameResponseType(_responseType, _previousResponseType))
                {
                    MappingRequired = false;
                }
                //If _responseType is None, no mapping required
                else if (_responseType == ResponseTypeEnum.None)
                {
                    MappingRequired = false;
                }
            }
            else
            {
                //compare selected analysis state
                if (_previousSelectedAnalysisState != null && _previousSelectedAnalysisState.Equals(_selectedAnalysisState))
                {
                    MappingRequired = false;
                }
                //If _responseType is None, no mapping required
                else if (_responseType == ResponseTypeEnum.None)
                {
                    MappingRequired = false;
                }               
            }
                 
            // A change of the envelope flag since the last mapping always forces a remap, whatever
            // the comparisons above decided.
            if(CheckBoxEnvelope.IsChecked.Value != (bool)CheckBoxEnvelope.Tag)
                MappingRequired = true;

            if (MappingRequired)
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                // An envelope request uses the last stored step of the combination and the
                // envelope flag, not the step chosen on the slider.
                if (CheckBoxEnvelope.IsChecked.Value == true)
                {
                    DBModelManager.dbOutputManager.GetObjectStatusRequest(_selectedAnalysisState.Key, _selectedAnalysisState.Combination, _analysesExecuted[_selectedAnalysisState.Key].States[_selectedAnalysisState.Combination].Step, _responseType, mapOnlyShape, true);
                }
                else
                {
                    DBModelManager.dbOutputManager.GetObjectStatusRequest(_selectedAnalysisState.Key, _selectedAnalysisState.Combination, _selectedAnalysisState.Step, _responseType, mapOnlyShape,false);
                }

                watch.Stop();                    
                // The animation wait grows to the request time plus 10 ms, for example 37 ms gives
                // 47; it is never lowered here, and initScreenShots resets it to 5.
                _timeIncr = Math.Max(_timeIncr, Convert.ToInt32(watch.Elapsed.TotalMilliseconds) + 10);

                watch = null;
            }
            
            //update colormap
            ModelDrawer.UpdateColorMap_RaiseEvent(true, true);
                       
            // Copying into a separate instance keeps later Step changes on the selected state from
            // also changing the comparison value.
            if(_previousSelectedAnalysisState == null)
                _previousSelectedAnalysisState = new AnalysisState();

            _previousSelectedAnalysisState.CopyFrom(_selectedAnalysisState);
            _previousResponseType = _responseType;
        }

        /// <summary>
        /// The curve plots displacement against force, or against the load factor λ when IsCb is
        /// set; the unit symbols come from the default unit set.
        /// </summary>
        private void graphichsUserControl1_SetAxisLabelEvent(object sender, EventArgs e)
        {
            //reset labels
            string dimU = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);
            string dimF = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);

            if (graphichsUserControl1.IsCb == false)            
                graphichsUserControl1.SetAxisLabels("U [" + dimU + "]", "F [" + dimF + "]", DimensionalFigureEnum.Len, DimensionalFigureEnum.Force);
            
            else
                graphichsUserControl1.SetAxisLabels("U [" + dimU + "]", "λ", DimensionalFigureEnum.Len, DimensionalFigureEnum.Pure);
        }
        
        /// <summary>
        /// The Histra layout is taller to make room for the push-over graph.
        /// </summary>
        public void UpdateGUI()
        {
            //update height
            if (Software.IsHistraSolver() == false)
            {
                Height = 185;
            }
            else
            {
                Height = 450;
            }
            
            if (DecimalUpDownScaleFactor.Value != null)
            {
                // A zero scale factor (set while the envelope is shown) is not copied here, so the
                // drawer keeps the value last written by DecimalUpDownScaleFactor_ValueChanged.
                if ((decimal)DecimalUpDownScaleFactor.Value != 0)
                {
                    ModelDrawer.ScaleFactorResponse = Convert.ToSingle(DecimalUpDownScaleFactor.Value);
                }
            }

            // Modal analyses show a table of mode values; every other type goes to the curve view.
            if (_analysesExecuted != null &&
                _selectedAnalysisState != null &&
                _analysesExecuted.ContainsKey(_selectedAnalysisState.Key) &&
                _analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal)
            {
                UpdateListView();
            }
            else
            {
                UpdateGraph();
            }
                        
        }                
      
        /// <summary>
        /// For modal analyses the step number is the mode number; the values are read for that mode
        /// and the mode shape is mapped with mapOnlyShape true and no envelope.
        /// </summary>
        private void UpdateListView()
        {
            graphichsUserControl1.Visibility = System.Windows.Visibility.Collapsed;
            label1.Content = "Mode";
            ListView1.Visibility = System.Windows.Visibility.Visible;

            List<ItemListView> result = new List<ItemListView>();

            ModalValues values;
            DBModelManager.dbOutputManager.GetModalValues(_selectedAnalysisState.Key, _selectedAnalysisState.Step, out values);

            // With no modal values the list is emptied and no object status is requested.
            if (values != null)
            {
                result.Add(new ItemListView() { Parameter = "Tn", Value = Math.Round(values.Tn, 4).ToString(), Unit = "s" });
                result.Add(new ItemListView() { Parameter = "fn", Value = Math.Round(values.Fn, 4).ToString(), Unit = "Hz" });
                result.Add(new ItemListView() { Parameter = "Wn", Value = Math.Round(values.Wn, 4).ToString(), Unit = "rad/s" });
                result.Add(new ItemListView() { Parameter = "GammaX", Value = values.Gammax.ToString("E4"), Unit = "-" });
                result.Add(new ItemListView() { Parameter = "GammaY", Value = values.Gammay.ToString("E4"), Unit = "-" });
                result.Add(new ItemListView() { Parameter = "GammaZ", Value = values.Gammaz.ToString("E4"), Unit = "-" });
                result.Add(new ItemListView() { Parameter = "MassX", Value = (values.Massax * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassY", Value = (values.Massay * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassZ", Value = (values.Massaz * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassTotX", Value = (values.MtotX * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassTotY", Value = (values.MtotY * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassTotZ", Value = (values.MtotZ * 100000).ToString("E4"), Unit = "kg" });
                result.Add(new ItemListView() { Parameter = "MassX", Value = values.Mx_pcent.ToString("E4"), Unit = "%" });
                result.Add(new ItemListView() { Parameter = "MassY", Value = values.My_pcent.ToString("E4"), Unit = "%" });
                result.Add(new ItemListView() { Parameter = "MassZ", Value = values.Mz_pcent.ToString("E4"), Unit = "%" });
                result.Add(new ItemListView() { Parameter = "UmaxX", Value = values.Umax.X.ToString("E4"), Unit = "cm" });
                result.Add(new ItemListView() { Parameter = "UmaxY", Value = values.Umax.Y.ToString("E4"), Unit = "cm" });
                result.Add(new ItemListView() { Parameter = "UmaxZ", Value = values.Umax.Z.ToString("E4"), Unit = "cm" });

                DBModelManager.dbOutputManager.GetObjectStatusRequest(values.AnalysisKey, values.Combination, values.Step, _responseType, true,false);
            }

            // Setting ItemsSource to null first makes the ListView take the new list.
            ListView1.ItemsSource = null;
            ListView1.ItemsSource = result;
        }

        /// <summary>
        /// Only the Histra solver draws a push-over curve; OpenSees collapses the graph, and other
        /// solvers leave its visibility as it is.
        /// </summary>
        private void UpdateGraph()
        {           
            label1.Content = "Step";
            
            if (Software.IsHistraSolver())
            {
                graphichsUserControl1.Visibility = System.Windows.Visibility.Visible;
                ListView1.Visibility = System.Windows.Visibility.Collapsed;

                PlotPushOverCurve push = new PlotPushOverCurve();     
                // Draws the curve for the whole analysis and marks the selected combination and
                // step; _defaultSettings applies only to this first draw after a selection.
                push.Draw(_analysesExecuted[_selectedAnalysisState.Key], ref _collections , ref graphichsUserControl1, _pathSessionDir, _defaultSettings, _selectedAnalysisState.Key, _selectedAnalysisState.Combination, _selectedAnalysisState.Step);
                _defaultSettings = false;

                graphichsUserControl1.SetSize(0,0);
            }
            else
            {
                if(Software.Solver == SolverEnum.OpenSees)
                {
                    graphichsUserControl1.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }
            } 
        }                
        
        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (slider1_SuspendEvents)
                return;

            // Runs only for changes made while not dragging and not set up from code, for example
            // keyboard moves or clicks on the track.
            slider1_ValueChanged();
        }

        private void slider1_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            slider1_SuspendEvents = true;            
        }

        private void slider1_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Loads the step the drag ended on, once, and only then clears the flag the drag set.
            slider1_ValueChanged();
            slider1_SuspendEvents = false;
        }

        /// <summary>
        /// Syncs the step box, stores the slider value truncated to an int as the step, then
        /// reloads results and redraws. Because the slider already has this value, the step box's
        /// own handler sets the slider to the same value, which raises no further change.
        /// </summary>
        private void slider1_ValueChanged()
        {
            if(_selectedAnalysisState == null)
                return;

            if (DecimalUpDownStep.Value != Convert.ToDecimal(slider1.Value))
                DecimalUpDownStep.Value = Convert.ToDecimal(slider1.Value);
            _selectedAnalysisState.Step = (int)slider1.Value;            

            GetObjectStatus();
            UpdateGUI();

            // During a running modal animation, a change of mode restarts the capture so frames of
            // two modes are not mixed.
            if(_runThread && _selectedAnalysisState != null &&
                _analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal)                           
                initScreenShots();
            
            StepChanged();
        }
        
        /// <summary>
        /// Only modal analyses are rescaled: the factor becomes 50 × LoadSize ÷ Umax, for example
        /// LoadSize 2 and Umax 0.5 give 200. A Umax of 0 leaves the value unchanged.
        /// </summary>
        private void AutoScaleFactor()
        {
            if (_selectedAnalysisState == null)
                return;

            if (_analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal && DBModelManager.dbOutputManager.Umax != 0)
            {
                DecimalUpDownScaleFactor.Value = Convert.ToDecimal(50 * ModelManagement.ModelDrawer.LoadSize() / DBModelManager.dbOutputManager.Umax);
            }
        }

        private void CheckBoxUndeformed_Checked(object sender, RoutedEventArgs e)
        {
            ModelManagement.ModelDrawer.DrawUndeformed = (bool)CheckBoxUndeformed.IsChecked;

            ScaleFactorChanged();
        }
        
        private void sliderTransparencyUndeformed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ModelManagement.ModelDrawer.AlphaUndeformed = Convert.ToSingle(sliderTransparencyUndeformed.Value);
            ScaleFactorChanged();
        }

        /// <summary>
        /// Setting the slider passes the step on through slider1_ValueChanged, which reloads
        /// results unless slider events are suspended.
        /// </summary>
        private void DecimalUpDownStep_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_selectedAnalysisState == null)
                return;

            slider1.Value = Convert.ToDouble(DecimalUpDownStep.Value);
        }

        private void DecimalUpDownScaleFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The drawer always takes the new value, including 0, but listeners are told only
            // while a state is selected.
            ModelDrawer.ScaleFactorResponse = Convert.ToSingle(DecimalUpDownScaleFactor.Value);
            if(_selectedAnalysisState != null)
                ScaleFactorChanged();
        }

        /// <summary>
        /// When checked, the step, animation and movie controls are disabled and the scale factor
        /// is set to 0, so no deformed shape is drawn over the envelope.
        /// </summary>
        private void CheckBoxEnvelope_Click(object sender, RoutedEventArgs e)
        {            
            if (CheckBoxEnvelope.IsChecked == true)
            {
                DecimalUpDownStep.IsEnabled = false;
                slider1.IsEnabled = false;

                buttonAnimation.IsEnabled = false;
                buttonMovie.IsEnabled = false;

                //display no deformed shape
                DecimalUpDownScaleFactor.Value = 0;
                DecimalUpDownScaleFactor.IsEnabled = false;
            }
            else
            {
                DecimalUpDownStep.IsEnabled = true;
                slider1.IsEnabled = true;

                DecimalUpDownScaleFactor.IsEnabled = true;

                buttonAnimation.IsEnabled = true;
                buttonMovie.IsEnabled = true;
            }

            
            // The Tag still holds the flag from the last mapping at this point, so GetObjectStatus
            // sees the change and remaps; it must be updated only afterwards.
            if (CheckBoxEnvelope.IsChecked.Value != (bool)CheckBoxEnvelope.Tag)
            {
                GetObjectStatus();
            }
                
            CheckBoxEnvelope.Tag = CheckBoxEnvelope.IsChecked.Value;
            UpdateGUI();
            StepChanged();
        }
        
        /// <summary>
        /// CODE FOR SCREEN SHOT
        /// </summary>
        #region CODE FOR SCREEN SHOT

        bool _saveGif;
        /// <summary>
        /// Target GIF path chosen in buttonMovie_MouseClick.
        /// </summary>
        string _fileNameGif = "";
        /// <summary>
        /// Frame delay in milliseconds given to the GIF; SaveGif overwrites it for each analysis
        /// type.
        /// </summary>
        int delay = 20;
        /// <summary>
        /// Counts the screenshots written to disk in the current capture, including ones not kept
        /// in memory; SaveGif reads the PNG files 1..NumImages.
        /// </summary>
        int NumImages = 0;
        /// <summary>
        /// Converts the clicked point index to a step, for example index 7 with StepSave 10 gives
        /// step 70, and shows it with the point's coordinates in a tooltip.
        /// </summary>
        private void graphichsUserControl1_MouseClickOnPoint(object sender, GraphichsUserControl.MouseClickOnPointEventArgs e)
        {
            Microsoft.Xna.Framework.Vector2 mousePosition = e.MousePosition;
            int Step = e.PointIndex * _analysesExecuted[_selectedAnalysisState.Key].StepSave;

            //check if there is a negative value
            double roundedX;
            double.TryParse(mousePosition.X.ToString("F3"), out roundedX);
            if (roundedX == 0)
            {
                mousePosition.X.ToString("E");
            }
            string dimU = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);

            //get curvetype
            PushOverCurveType pushOverCurve = (PushOverCurveType)graphichsUserControl1.Tag;



            if (graphichsUserControl1.IsCb == false)
            {
                string dimF = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);

                graphichsUserControl1.ToolTipInMouseClick = "{Step=" + Step.ToString() + ", U=" + mousePosition.X.ToString("F3") + " " + dimU + " , F=" + mousePosition.Y.ToString("F3") + " " + dimF + "}";
            }
            else
            {
                graphichsUserControl1.ToolTipInMouseClick = "{Step=" + Step.ToString() + ", U=" + mousePosition.X.ToString("F3") + " " + dimU + " , λ=" + mousePosition.Y.ToString("F3") + "}";
            }

            // On a real click, and not while the envelope is shown, the step box jumps to that
            // step, which flows through the slider and reloads results.
            if(graphichsUserControl1.IsClicked)
            {
                if (CheckBoxEnvelope.IsChecked == false)
                {
                    DecimalUpDownStep.Value = Step;
                }
            }
        }

        private void buttonMovie_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Asks for a GIF path, opening in the user's file folder when one is set. If frames are
        /// already captured it writes the GIF at once; otherwise it sets _saveGif and toggles the
        /// animation, which stops it if it is already running.
        /// </summary>
        private void buttonMovie_MouseClick(object sender, RoutedEventArgs e)
        {
            //set filename
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "gif files (*.gif)|*.gif|All files (*.*)|*.*";
            sfd.FilterIndex = 1;

            string dir = Model.GetIstance().UserFilePath;
            if (!String.IsNullOrEmpty(dir))
            {
                sfd.InitialDirectory = dir;
            }

            sfd.RestoreDirectory = true;
            sfd.Title = "Save a gif animated file";

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            _fileNameGif = sfd.FileName;

            if (ImagesCaptured())
            {
                SaveGif();
            }
            else
            {
                _saveGif = true;
                buttonAnimation_Click(sender, e);
            }
        }

        //images created?
        private bool ImagesCaptured()
        {
            // Modal: capture is complete after one full cycle of _modalFactor (2π). Other types:
            // complete once the step box is at its maximum or the animation is not running. Both
            // also need at least one frame.
            bool ret = false;

            if (_analysesExecuted[_selectedAnalysisState.AnalysisKey].AnalysisTypeEnum == TypeAnalysisEnum.Modal)
            {
                if(_modalFactor >= (float)(Math.PI * 2))
                {
                    ret = NumImages > 0;
                }
            }
            else
            {
                //animation reached the last step or is not running
                if (!(DecimalUpDownStep.Value < DecimalUpDownStep.Maximum) || buttonAnimation.Tag == null || (int)buttonAnimation.Tag != 1)
                {
                    ret = NumImages > 0;
                }
            }

            return ret;
        }

        private void SaveGif()
        {
            if (ImagesCaptured())
            {
                // finalDelay -1 keeps the normal delay for the last frame; static and dynamic
                // types hold the last frame three times as long, for example 150 ms frames with a
                // 450 ms last frame.
                int finalDelay = -1;
                switch (_analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticIMK:
                        delay = 150;
                        finalDelay = 3 * delay;
                        break;
                    case TypeAnalysisEnum.ResponseSpectrum:
                    case TypeAnalysisEnum.TimeHistoryIMK:
                        delay = 20;
                        finalDelay = 3 * delay;
                        break;
                    case TypeAnalysisEnum.Modal:
                    default:
                        delay = 100;
                        break;
                }
                
                
                // In-memory frames are used when there are any; otherwise the frames are read from
                // the numbered PNG files, which happens when _saveGif kept them out of memory.
                if (images.Count > 0)
                {
                    using (var gif = global::AnimatedGif.AnimatedGif.Create(_fileNameGif, delay))
                    {
                        for (int i = 0; i < images.Count; i++)
                            gif.AddFrame(images[i], i == images.Count - 1 ? finalDelay : -1, GifQuality.Bit8);
                    }

                    //open animated gif file
                    Software.StartProgram(_fileNameGif, string.Empty, false);
                }
                else if(NumImages > 0)
                {
                    //read single png and create gif
                    using (var gif = global::AnimatedGif.AnimatedGif.Create(_fileNameGif, delay))
                    {
                        for (int i = 1; i <= NumImages; i++)
                        {
                            string s = Model.ImagesScreenshotDir + string.Format("{0}.png", i);
                            gif.AddFrame(s, i == NumImages ? finalDelay : -1, GifQuality.Bit8);
                        }
                    }

                    //reset number of images for future screenshots
                    NumImages = 0;
                    
                    //open animated gif file
                    Software.StartProgram(_fileNameGif, string.Empty, false);
                }
                
            }
        }

        /// <summary>
        /// This mouse-button variant only stops a running animation; it never starts one.
        /// </summary>
        private void buttonAnimation_Click1(object sender, MouseButtonEventArgs e)
        {
            if(_runThread == true)
                buttonAnimation_Click(sender, e);
        }

        private void buttonAnimation_Click(object sender, RoutedEventArgs e)
        {

            // For 2000 ms after a stop, clicks are ignored, so one gesture cannot stop and then
            // restart the animation.
            if (_suspendEvents_buttonAnimation == true)
                return;
            
            if (_runThread == true)
            {                
                RunThreadSuspendEvents_buttonAnimation();//suspend responsecontrol for some seconds
                
                StopThreadUpdateResponse();
                buttonAnimation.FontSize = 13;
                buttonAnimation.Content = "►";
                // Tag 0 marks the animation as stopped; GetObjectStatus, ImagesCaptured and
                // UpdateResponseCapture read this flag.
                buttonAnimation.Tag = 0;

                DisposeImages();                
            }
            else
            {
                buttonAnimation.Tag = 1;
                if (_analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {                   
                    //initialize DecimalUpDownStep
                    if (DecimalUpDownStep.Value >= _analysesExecuted[_selectedAnalysisState.Key].States[_selectedAnalysisState.Combination].Step)                   
                        DecimalUpDownStep.Value = 0;

                    initScreenShots();
                }
                else
                {
                    // A phase step of π/10 gives about 20 frames per 2π cycle of the mode shape.
                    _modalFactorIncr = (float)(Math.PI / 10);
                    initScreenShots();
                }
                
                //start animation
                RunThreadUpdateResponse();                

                buttonAnimation.FontSize = 15;
                buttonAnimation.FontFamily = new System.Windows.Media.FontFamily("Arial");
                buttonAnimation.Content = "■";
            }

            
        }

        /// <summary>
        /// Shared counter: during capture it numbers the PNG files, and during playback it is the
        /// index of the frame shown; DisposeImages resets it to 0.
        /// </summary>
        int count_img = 0;

        /// <summary>
        /// Resets the loop delay and discards earlier frames; NumImages is cleared here, not in
        /// DisposeImages.
        /// </summary>
        private void initScreenShots()
        {
            //screenshot
            _timeIncr = _timeIncrDefault;            
            DisposeImages();            
            NumImages = 0;
        }
        private void buttonAnimation_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void buttonAnimation_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moving the mouse over the button stops a running animation, except during the
            // suspension window.
            buttonAnimation_ClickAndSuspendEvents(sender, e);
        }

        private void buttonAnimation_GotFocus(object sender, RoutedEventArgs e)
        {
            //added to prevent press ENTER Key
            buttonAnimation_ClickAndSuspendEvents(sender, e);
        }
        
        /// <summary>
        /// Stops a running animation and opens a 2000 ms window during which animation button
        /// events are ignored.
        /// </summary>
        private void buttonAnimation_ClickAndSuspendEvents(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents_buttonAnimation)
                return;

            if (_runThread == true)
            {
                buttonAnimation_Click(sender, e);
                RunThreadSuspendEvents_buttonAnimation();//suspend responsecontrol for some seconds
            }
        }
        /// <summary>
        /// Handshake with RunThread: the loop sets it true before raising the event, and
        /// UpdateResponseCapture or ShowImages set it back to false when the UI work is done. Until
        /// then, no new event is raised.
        /// </summary>
        private bool _suspendThread = false;
        private bool _suspendEvents_buttonAnimation = false;
        int _time_suspendEvents_buttonAnimation = 2000;
        System.Threading.Thread _thread;
        /// <summary>
        /// A separate short-lived thread clears the flag after the wait, so the UI thread is never
        /// blocked.
        /// </summary>
        private void RunThreadSuspendEvents_buttonAnimation()
        {
            _suspendEvents_buttonAnimation = true;
            System.Threading.Thread suspendThread = new System.Threading.Thread(RunSuspendEvents_buttonAnimation);
            suspendThread.SetApartmentState(System.Threading.ApartmentState.STA);
            suspendThread.Start();
        }
        private void RunSuspendEvents_buttonAnimation()
        {
            System.Threading.Thread.Sleep(_time_suspendEvents_buttonAnimation);
            _suspendEvents_buttonAnimation = false;
        }



        /// <summary>
        /// Loop condition for RunThread; StopThreadUpdateResponse sets it to false.
        /// </summary>
        bool _runThread;
        
        private void RunThreadUpdateResponse()
        {
            // The handler is added on every start and removed again in StopThreadUpdateResponse.
            UpdateThreadEvent += new UpdateThreadEventHandler(ResponseControl_UpdateThreadEvent);
            
            _runThread = true;
            _thread = new System.Threading.Thread(RunThread);
            _thread.SetApartmentState(System.Threading.ApartmentState.STA);
            _thread.Start();
        }

        void ResponseControl_UpdateThreadEvent(object sender, EventArgs e)
        {
            // RunThread raises the event on its background thread, so the work is queued on the UI
            // thread at ContextIdle priority, after pending layout and input work.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new NoArgDelegate(UpdateResponse));
        }

        /// <summary>
        /// Update response creating images
        /// </summary>
        void UpdateResponse()
        {
            if (_analysesExecuted == null ||
            _selectedAnalysisState == null)
                return;

            // Modal: capture frames until the phase has completed a cycle, then replay them. Other
            // types: capture until the last step or until ImagesCaptured reports done, then
            // replay.
            if (_analysesExecuted[_selectedAnalysisState.AnalysisKey].AnalysisTypeEnum == TypeAnalysisEnum.Modal)
            {
                if(_modalFactor < (float)(Math.PI * 2))
                {
                    UpdateResponseCapture();
                    _modalFactor += _modalFactorIncr;
                }
                else
                {
                    ShowImages();
                }
            }
            else
            {
                //capture until the animation reaches the last step
                if (DecimalUpDownStep.Value < DecimalUpDownStep.Maximum && 
                    buttonAnimation.Tag != null &&
                    (int)buttonAnimation.Tag == 1 &&
                    !ImagesCaptured())
                {
                    UpdateResponseCapture();
                }
                else
                {
                    ShowImages();
                }
            }

            //create gif
            if (_saveGif && ImagesCaptured())
            {
                _saveGif = false;
                SaveGif();
            }
        }

        void ShowImages()
        {
            // With no frames in memory there is nothing to replay, so the animation stops.
            if (images.Count == 0)
            {
                StopThreadUpdateResponse();
                return;
            }

            Stopwatch watch = new Stopwatch();
            watch.Start();

            // Advances the frame index and wraps to 0 after the last frame.
            if ((count_img + 1) >= images.Count)
            {
                count_img = 0;
            }
            else
            {
                count_img++;
            }
            
            _userControlModel.ShowBitmapImage(images[count_img]);

            watch.Stop();

            int timeIncr = 0;
            // For non-modal types, the wait after showing index Count-2 is 1000 ms and 60 ms after
            // the other frames; with 10 frames the long wait follows index 8. Modal replay only
            // waits the draw time plus 10 ms.
            if (_analysesExecuted[_selectedAnalysisState.AnalysisKey].AnalysisTypeEnum != TypeAnalysisEnum.Modal)
            {
                //pause on the last frame before restarting
                if ((count_img == images.Count - 2))
                {
                    timeIncr = 1000;
                }
                else
                {
                    timeIncr = 60;
                }
            }
                       
            // Unlike during capture, the delay is replaced rather than only raised, so replay
            // speed does not depend on how slow capture was.
            _timeIncr = Math.Max(timeIncr, Convert.ToInt32(watch.Elapsed.TotalMilliseconds) + 10);

            watch = null;

            //allow continue UpdateResponse()
            _suspendThread = false;
        }

        /// <summary>
        /// Resets the frame index and modal phase, clears the bitmap shown over the model, and
        /// disposes every kept frame before emptying the list.
        /// </summary>
        public void DisposeImages()
        {
            count_img = 0;
            _modalFactor = 0;

            if (_userControlModel != null)
                _userControlModel.ShowBitmapImage(null);


            if (images == null)
                return;

            foreach (System.Drawing.Image im in images)
            {
                im.Dispose();
            }
            images.Clear();
        }

        List<System.Drawing.Image> images = new List<System.Drawing.Image>();
        /// <summary>
        /// In non-modal captures, only frames whose step is below this limit are kept in memory;
        /// later PNG files are still written and counted.
        /// </summary>
        int MaxStepsForCapture = 200;
        /// <summary>
        /// Current phase of the modal oscillation, in radians; it advances by _modalFactorIncr per
        /// frame until it reaches 2π.
        /// </summary>
        float _modalFactor = 0.0f;
        float _modalFactorIncr = (float)Math.PI / 10;
        private const int _timeIncrDefault = 5;
        /// <summary>
        /// Milliseconds RunThread sleeps between events; raised by slow loads and draws, and reset
        /// to the default by initScreenShots.
        /// </summary>
        int _timeIncr = _timeIncrDefault;
        /// <summary>
        /// Moves the animation forward one frame, renders the model to a numbered PNG, and keeps
        /// the bitmap in memory unless a GIF save is pending or the step is over the limit.
        /// </summary>
        void UpdateResponseCapture()
        {
            bool saveImage = false;

            //modal analysis: the deformed shape oscillates with the modal factor
            if (_selectedAnalysisState != null &&
                _analysesExecuted[_selectedAnalysisState.Key].AnalysisTypeEnum == TypeAnalysisEnum.Modal)
            {
                if(buttonAnimation.Tag != null && (int)buttonAnimation.Tag == 1)//animation
                {                    
                    // The mode shape oscillates as base × cos(phase), for example a base of 200 at
                    // phase π/10 gives about 190.2.
                    ModelDrawer.ScaleFactorResponse = Convert.ToSingle(DecimalUpDownScaleFactor.Value) * (float)Math.Cos(_modalFactor);//animation
                }                
                else
                {
                    ModelDrawer.ScaleFactorResponse = Convert.ToSingle(DecimalUpDownScaleFactor.Value);
                }

                if (_selectedAnalysisState != null)
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    ScaleFactorChanged();

                    watch.Stop();

                    _timeIncr = Math.Max(_timeIncr, Convert.ToInt32(watch.Elapsed.TotalMilliseconds) + 10);

                    watch = null;
                }
                
                saveImage= true;
            }
            else
            {
                //animation active: go to the next step, otherwise restart from the first one
                if (DecimalUpDownStep.Value < DecimalUpDownStep.Maximum &&
                    buttonAnimation.Tag != null &&
                    (int)buttonAnimation.Tag == 1)//animation
                {
                    // Moving the step box by StepSave flows through the slider and reloads results
                    // for the new step before the screenshot is taken.
                    DecimalUpDownStep.Value = DecimalUpDownStep.Value + _analysesExecuted[_selectedAnalysisState.Key].StepSave;
                }
                else if ((int)buttonAnimation.Tag == 1)
                {
                    DecimalUpDownStep.Value = 0;
                }

                //keep images only for a limited number of steps
                if (_selectedAnalysisState.Step < MaxStepsForCapture)
                    saveImage = true;
            }

            ImageInfo imageInfo = new ImageInfo();
            count_img++;
            imageInfo.step = count_img;
            imageInfo.filePath = ModelLibrary.Model.ImagesScreenshotDir + imageInfo.step.Value.ToString() + ".png";

            // Renders the drawer's current device and camera to the PNG file and returns its size.
            ImageOperations.Save(ModelDrawer.Dev, ModelDrawer.Camera, imageInfo.filePath, out imageInfo.width, out imageInfo.heigth);

            System.Drawing.Image im = System.Drawing.Image.FromFile(imageInfo.filePath);

            // With a GIF save pending, frames are not kept in memory; SaveGif then rebuilds the
            // GIF from the PNG files.
            if (_saveGif == false && saveImage)
            {
                images.Add(im);
            }
            else
            {
                im.Dispose();
            }

            NumImages++;

            //allow continue UpdateResponse()
            _suspendThread = false;
        }

        /// <summary>
        /// Ends the loop and the thread, detaches the handler, restores the play symbol and stops
        /// the sound. Exceptions are ignored, and _thread stays set, so later calls repeat these
        /// steps.
        /// </summary>
        private void StopThreadUpdateResponse()
        {
            if (_thread == null)
                return;
            
            try
            {
                _runThread = false;
                _thread.Abort();

                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in RunThreadUpdateResponse.
                UpdateThreadEvent -= new UpdateThreadEventHandler(ResponseControl_UpdateThreadEvent);
                buttonAnimation.FontSize = 13;
                buttonAnimation.Content = "►";                

                if (player != null)
                    player.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Created in RunThread only when sound is on, and stopped when the animation stops.
        /// </summary>
        SoundPlayer player;

        public delegate void UpdateThreadEventHandler(object sender, EventArgs e);
        private delegate void NoArgDelegate();

        /// <summary>
        /// Runs on the background thread: it loops the sound file from the application folder when
        /// sound is enabled, then raises an update whenever the previous one has finished.
        /// </summary>
        private void RunThread()
        {
            string soundFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rithm.wav");
            if (DefaultValues.Sound == true)
            {
                player = new SoundPlayer(soundFile);
                player.PlayLooping();
            }

            _suspendThread = false;

            while (_runThread)
            {
                //to resume update response without interleaving
                if (_suspendThread == false)
                {
                    _suspendThread = true;

                    if (UpdateThreadEvent != null)
                        UpdateThreadEvent(this, EventArgs.Empty);
                }

                // The sleep uses the current _timeIncr, which capture and replay adjust to match
                // how long rendering takes.
                System.Threading.Thread.Sleep(_timeIncr);
            }
        }

        /// <summary>
        /// Read-only arguments for AnalysisChanged; the private constructor means callers must
        /// supply key, combination and step.
        /// </summary>
        public class AnalysisChangedEventArgs : EventArgs
        {
            public int AnalysisKey { get; private set; }            
            public int CombinationKey { get; private set; }
            public int Step { get; private set; }

            private AnalysisChangedEventArgs()
            {
            }

            public AnalysisChangedEventArgs(int AnalysisKey, int CombinationKey, int Step)
            {
                this.AnalysisKey = AnalysisKey;                
                this.CombinationKey = CombinationKey;
                this.Step = Step;
            }
        }

        /// <summary>
        /// Same shape as AnalysisChangedEventArgs, passed with StepChangedEvent.
        /// </summary>
        public class StepChangedEventArgs : EventArgs
        {
            public int AnalysisKey { get; private set; }
            public int CombinationKey { get; private set; }
            public int Step { get; private set; }

            private StepChangedEventArgs()
            {
            }

            public StepChangedEventArgs(int AnalysisKey, int CombinationKey, int Step)
            {
                this.AnalysisKey = AnalysisKey;
                this.CombinationKey = CombinationKey;
                this.Step = Step;
            }
        }


        public delegate void AnalysisChangedEventHandler(object sender, AnalysisChangedEventArgs e);
        public delegate void StepChangedEventHandler(object sender, StepChangedEventArgs e);

        
        public delegate void ScaleFactorChangedEventHandler(object sender, EventArgs e);


        public class itemComboBox
        {
            public string Label;

            public Analysis Analysis;
            
            public itemComboBox()
            {
            }
        }

        /// <summary>
        /// Row of the modal values table; these are properties rather than fields because WPF data
        /// binding reads properties.
        /// </summary>
        public class ItemListView
        {
            public string Parameter { get; set; }
            public string Value { get; set; }
            public string Unit { get; set; }

            public ItemListView()
            {
            }
        }

        #endregion
    }

    
}
