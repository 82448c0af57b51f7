/*
 * Records the outcome of one analysis run for one combination: its state, the exit reason, the
 * last step, the reference load Fo, the peak load Fmax and a multi-line exit description. The two
 * public SetExitDescription overloads turn solver results into State or Exit values and a list of
 * message lines. The first takes a count of modal frequencies and the second takes a step with an
 * iterations status code. The private overload joins those lines with "@" into ExitDescription,
 * and GetExitDescription splits them back into new lines for display. The SetNotExecuted methods
 * clear the run data but keep the key and the combination.
 */
using System;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using TeltaZo;
namespace Objects.Analyses
{
    [Serializable()]

    public class AnalysisState
    {

        private Int32 _key;
        private Int32 _combination;
        private Int32 _step;
        private AnalysisStateEnum _state;
        private AnalysisStateExitEnum _Exit;
        /// <summary>
        /// Chooses a headline from _Exit. Both not-executed values give "not executed". Converged
        /// gives "on running" when isOnRunning is set, and "completed" otherwise. A user stop has
        /// its own line, and every other exit value, such as LargeDisplacement, gives "executed but
        /// not completed". When AddDescription is true, the stored description follows on new
        /// lines. For example, a description of "A@B" yields the headline, then A, then B on
        /// separate lines.
        /// </summary>
        public string GetExitDescription(bool AddDescription = true, bool isOnRunning = false)
        {
            string retOut = "";
            switch (_Exit)
            {
                case AnalysisStateExitEnum.Enumerator_NotExecuted_Not_To_be_Executed:
                case AnalysisStateExitEnum.NotExecuted:
                    retOut= "Analysis not executed";
                    break;
                case AnalysisStateExitEnum.Converged:
                    if (isOnRunning)
                    {
                        retOut= "Analysis on running";
                    }
                    else
                    {
                        retOut = "Analysis executed and completed";
                    }
                    break;
                case AnalysisStateExitEnum.byUser:
                    retOut = "Analysis stopped by user";
                    break;
                default:
                    retOut= "Analysis executed but not completed";
                    break;

            }
            if (AddDescription)
                {
                // The "@" separators written by the private SetExitDescription are turned back
                // into line breaks here.
                retOut += Environment.NewLine;
                retOut+= _ExitDescription.Replace("@", Environment.NewLine);
            }
            return retOut;
        }
        private Single _Fo;
        /// <summary>
        /// Starts as an empty string so that GetExitDescription can append it before any run has
        /// set it.
        /// </summary>
        private string _ExitDescription = "";
        /// <summary>
        /// This public field has no persistence attributes. CopyFrom does not copy it, while Clone
        /// does, because MemberwiseClone copies every field.
        /// </summary>
        public double Fmax = 0;

        [SavedToDb("dbo.AnalysisStates"), IndexDb(true), Serialize("Key")]
        public Int32 Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        /// <summary>
        /// Works as a second name for Key: both read and write _key, so setting either one changes
        /// the other.
        /// </summary>
        public Int32 AnalysisKey { get => _key; set => _key = value; }

        [SavedToDb("dbo.AnalysisStates"), IndexDb(true), Serialize("Combination")]
        public Int32 Combination
        {
            get
            {
                return _combination;
            }
            set
            {
                _combination = value;
            }
        }

        [SavedToDb("dbo.AnalysisStates"), Serialize("Step")]
        public Int32 Step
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


        /// <summary>
        /// Uses integer division of the stored step by an.StepSave. For example, step 25 with
        /// StepSave 10 gives 2, and step 9 gives 0. A StepSave of 0 throws DivideByZeroException.
        /// </summary>
        public Int32 StepId(Analysis an)
        {
            return _step/an.StepSave;
        }
        [SavedToDb("dbo.AnalysisStates"), Serialize("State")]
        public AnalysisStateEnum State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
        [SavedToDb("dbo.AnalysisStates"), Serialize("Fo")]
        public Single Fo
        {
            get
            {
                return _Fo;
            }
            set
            {
                _Fo = value;
            }
        }
        
        [SavedToDb("dbo.AnalysisStates"), Serialize("Exit")]
        public AnalysisStateExitEnum Exit
        {
            get
            {
                return _Exit;
            }
            set
            {
                _Exit = value;
            }
        }

        [SavedToDb("dbo.AnalysisStates"), Serialize("ExitDescription")]
        public string ExitDescription
        {
            get
            {
                return _ExitDescription;
            }
            set
            {
                _ExitDescription = value;
            }
        }


        public AnalysisState()
        {
        }

        /// <summary>
        /// Only ExecutedCompleted and ExecutedNotCompleted count as executed. ExecutedNotStarted
        /// and both not-executed states return false.
        /// </summary>
        public bool IsExecuted()
        {
            return (_state == AnalysisStateEnum.ExecutedCompleted || _state == AnalysisStateEnum.ExecutedNotCompleted);
        }
        /// <summary>
        /// Marks the state to be run and clears Exit, the description, Step, Fo and Fmax, so stale
        /// results do not carry into the next run. Key and Combination are kept.
        /// </summary>
        public void SetNotExecutedToBeExecute()
        {
            State = AnalysisStateEnum.NotExecutedToBeExecute;
            Exit = AnalysisStateExitEnum.NotExecuted;
            ExitDescription = "";
            Step = 0;
            Fo = 0;
            Fmax = 0;
        }
        /// <summary>
        /// Clears the same run data as SetNotExecutedToBeExecute but marks the state as not to be
        /// run.
        /// </summary>
        public void SetNotExecutedNotToBeExecuted()
        {
            State = AnalysisStateEnum.NotExecutedNotToBeExecuted;
            Exit = AnalysisStateExitEnum.NotExecuted;
            ExitDescription = "";
            Step = 0;
            Fo = 0;
            Fmax = 0;
        }
        public override string ToString()
        {
            return $"AnalysisKey={_key}, Combination={_combination}, Step={_step}, Fo={_Fo}";
        }
        /// <summary>
        /// Compares only Key, Combination, Step and State. Two states that differ only in Fo, Exit,
        /// ExitDescription or Fmax are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var f = false;
            if (obj is AnalysisState o)
                f = ((this.Key == o.Key) && (_combination == o._combination) && (_step == o._step) && (_state == o.State));
            return f;
        }
        /// <summary>
        /// Copies every field except Fmax, which keeps this object's current value. The other
        /// object must not be null, because its properties are read directly.
        /// </summary>
        public void CopyFrom(AnalysisState other)
        {
            _key = other.Key;
            _combination = other.Combination;
            _step = other.Step;
            _state = other.State;
            _Fo = other.Fo;
            _Exit = other.Exit;
            _ExitDescription = other.ExitDescription;
        }
        /// <summary>
        /// Handles the modal case, where nm is the number of frequencies evaluated and nev is the
        /// number requested. Step always becomes nm. If nm equals nev, the run is completed and
        /// converged. If nm is not equal to nev but positive, the state becomes not completed and
        /// the message depends on the Exit value set beforehand. Any Exit value not listed adds no
        /// line. An nm of 0 or less resets the state to not executed. In that case no line is
        /// added, so ExitDescription becomes empty. For example, nm 8, nev 12 and Exit byUser give
        /// "stopped by user: 8 frequencies evaluated".
        /// </summary>
        public List<String> SetExitDescription(int nm, int nev)
        {
            Step = nm;
            List<string> ret = new List<string>();
            if (nm == nev)
            {
                State = AnalysisStateEnum.ExecutedCompleted;
                Exit = AnalysisStateExitEnum.Converged;
                ret.Add(string.Format("Modal analysis completed: {0} frequencies evaluated", nm));
            }
            else
            {
                // This branch also covers nm greater than nev, because only equality counts as
                // completed.
                if (nm > 0)
                {
                    State = AnalysisStateEnum.ExecutedNotCompleted;
                    switch (Exit)
                    {
                        case AnalysisStateExitEnum.Enumerator_Executed_Not_Completed_IterationError:
                            ret.Add(string.Format("Modal analysis not completed due to large iterations: {0} frequencies evaluated", nm));
                            break;
                        case AnalysisStateExitEnum.MassEqualZero:
                            ret.Add(string.Format("Modal analysis not executed because no mass defined"));
                            break;
                        case AnalysisStateExitEnum.byUser:
                            ret.Add(string.Format("Modal analysis stopped by user: {0} frequencies evaluated", nm));
                            break;
                        case AnalysisStateExitEnum.LargeIterations:
                            ret.Add(string.Format("Modal analysis not completed: {0} frequencies evaluated", nm));
                            break;
                    }
                    
                }
                else
                {
                    State = AnalysisStateEnum.NotExecutedToBeExecute;
                    Exit = AnalysisStateExitEnum.NotExecuted;
                }
            }
            SetExitDescription(ret);
            return ret;
        }

        /// <summary>
        /// Puts "@" before every line after the first. For example, ["A","B"] becomes "A@B", and an
        /// empty list leaves ExitDescription as "".
        /// </summary>
        private void SetExitDescription(List<string> ret)
        {
            ExitDescription = "";
            for (int i = 0; i < ret.Count; i++)
            {
                ExitDescription += i == 0 ? ret[i] : "@"+ret[i];
            }
        }
        /// <summary>
        /// Passes v, d (default 4) and "F" to ArrotondaNumero to build the strings used in the
        /// messages below.
        /// </summary>
        private string arr(double v, int d=4)
        {
            return UtilityLibrary.Matematics.Operations.ArrotondaNumero(v, d, "F");
        }
 
        /// <summary>
        /// This float overload lets single-precision values, such as Fo and the analysis
        /// tolerances, go through the same call.
        /// </summary>
        private string arr(float v, int d = 4)
        {
            return UtilityLibrary.Matematics.Operations.ArrotondaNumero(v, d, "F");
        }
        /// <summary>
        /// The iterations argument works as a status code: -2 means the iteration cap was exceeded,
        /// -3 means a large displacement, -4 means a user stop, -10 means a zero reference load and
        /// -11 means imaginary arc-length roots. Any other value means the step converged. Each
        /// branch sets Exit and builds message lines. State is never changed in this overload. The
        /// full list is stored in ExitDescription, but for a converged step only the headline is
        /// returned.
        /// </summary>
        public List<string> SetExitDescription(ModelLibrary.Collections collections
            ,Analysis an, int step,double iterations, int CurrentIter,double MaxU
            ,Int32 ElemMaxUKey,  ElementTypeEnum ElemMaxUType
            ,double error, double Fmax = 0, double Fmax_ratio = 0, double Fo_ratio=0, double disp = 0)
        {
            // NaN here, and infinity a few lines below, are both replaced by 0, so the printed F
            // and F/Fo show 0 instead of NaN or Infinity.
            if (Double.IsNaN(Fo_ratio))
                Fo_ratio = 0;
            // Fmax is stored on every path, including the failure codes.
            this.Fmax = Fmax;
            List<string> ret = new List<string>();
            // The backing field is set before any messages are built, so every line that reads
            // Step or _step shows the new step.
            _step = step;
            if (Double.IsInfinity(Fo_ratio))
                Fo_ratio = 0;
            if (iterations == -2)
            {
                Exit = AnalysisStateExitEnum.Enumerator_Executed_Not_Completed_IterationError;
                ret.Add(String.Format("Analysis interrupted at step {0} due to large iterations in Newton-Rapshon algorithm", Step));
                ret.Add(String.Format(" > Iterations={0} > {1}, error={2}, toll={3}", CurrentIter, an.MaxIterations,
                arr(error), arr(an.ConvergenceTolerance)));
                ret.Add(" >");
                ret.Add(" > NOTES:");
                ret.Add(" >");
                ret.Add(" > If you want to get further steps and push the analysis change the value of the Max Iterations allowed for this analysis:");
                ret.Add(" > In order to do it go to main menu:");
                ret.Add(" > Define > Analysis > Iterative strategy > Max Iterations");
            }
            else if (iterations == -3)
            {
                Exit = AnalysisStateExitEnum.LargeDisplacement;
                // The element is looked up by key and type only to print its name in the
                // displacement message.
                var elem = collections.TryGetElement(ElemMaxUKey, ElemMaxUType);
                ret.Add(String.Format("Analysis interrupted at step {0} due to large displacements", Step));
                ret.Add(String.Format(" > Displacement={0} cm > Max displacement={1} cm at element {2} ({3})", 
                    arr(MaxU,2), 
                    arr(an.maxU,2), 
                    ElemMaxUType, elem.Name));
                ret.Add(String.Format(" > Iterations={0} < Max Iterations={1}, error={2}, toll={3}", CurrentIter, 
                    an.MaxIterations, arr(error), arr(an.ConvergenceTolerance) ));
                ret.Add(" >");
                ret.Add(" > NOTES:");
                ret.Add(" >");
                ret.Add(" > If you want to get further steps and push the analysis");
                ret.Add(" > change the value of the Max displacements allowed for this analysis:");
                ret.Add(" > In order to do it go to main menu:");
                ret.Add(" > Define > Analysis > Convergence criteria > Max displacement");
            }
            else if (iterations == -4)
            {
                Exit = AnalysisStateExitEnum.byUser;
                ret.Add(String.Format("Analysis stopped at step {0} by user.", Step));
                ret.Add(String.Format(" > Iterations={0} < Max Iterations={1}, error={2}, toll={3}", CurrentIter,
                an.MaxIterations, arr(error), arr(an.ConvergenceTolerance)));
            }
            else if (iterations == -10)
            {
                // A zero reference load counts as not executed. Whether notes follow depends on
                // the load distribution type, and any other distribution gets only the headline.
                Exit = AnalysisStateExitEnum.NotExecuted;
                ret.Add("Analysis not executed because zero reference load.");
                if (an.TypeLoadDistribution == TypeOfLoadDistribution.LoadCombination )
                {
                    ret.Add(" >");
                    ret.Add(" > NOTES:");
                    ret.Add(" >");
                    ret.Add(" > This issue can be due to zero loads applied or zero values assigned to combination coefficients");
                    ret.Add(" > Check the Load combination named '"+ collections.LoadCombinations[an.LoadCombinationKey].Name + "'");
                    ret.Add(" > In order to do it go to main menu: Define > Load Combinations");
                }
                else if (an.TypeLoadDistribution == TypeOfLoadDistribution.Load_Modal_Combination)
                {
                    switch (an.PushModal_Type)
                    {
                        case PushModalTypeEnum.Mass:
                            // Notes are added only when the modal mass ratio is below the required
                            // minimum. Both ratios are scaled by 100 to read as percentages, so
                            // 0.85 is shown as 85.
                            if (an.PushModalMass < an.PushModalMassMin)
                            {
                                string d = arr(100 * an.PushModalMass, 2);
                                string d2 = arr(100 * an.PushModalMassMin, 2);
                                ret.Add(" >");
                                ret.Add(" > NOTES:");
                                ret.Add(" >");
                                ret.Add(" > This issue is due to the lower value of " +
                                    "the modal mass partecipating ratio " + "(" + d + " %) about " +
                                    "the " + an.GetDirectionAsString() + " direction");
                                ret.Add(" > than minimum value (" + d2 + " %) " +
                                    "required for the modal load combination, " +
                                    "as defined in the Define Analysis Window.");
                                ret.Add(" > Please increase the number of eigen modes to obtain a larger value of the modal mass partecipating ratio");
                                ret.Add(" > for the modal analysis associated to this analysis.");
                                ret.Add(" > In order to check it go to main menu: Define > Analysis" +
                                    " > "+ collections.Analyses[an.PushModal_ModalAnalysisKey].Name + " > Number of eigenmodes");
                                
                             }
                            break;
                        // Single and Custom share the same notes, which point to the modal
                        // analysis that has not been run.
                        case PushModalTypeEnum.Single:
                        case PushModalTypeEnum.Custom:
                            ret.Add(" >");
                            ret.Add(" > NOTES:");
                            ret.Add(" >");
                            ret.Add(" > This issue is due to the not execution of the modal analysis");
                            ret.Add(" > Please run the modal analysis associated to this analysis.");
                            ret.Add(" > In order to check it go to main menu:");
                            ret.Add(" > Define > Analysis > " + an.Name + " > Multi-Modal Pushover analysis");
                            break;
                    }
                }
            }
            else if (iterations == -11)
            {
                Exit = AnalysisStateExitEnum.ErrorArcLengthImmaginaryRoots;
                ret.Add(string.Format("Analysis interrupted because the arcLength quadratic equation returns imaginary roots"));
                ret.Add(" > Unable to get real roots from the arcLength quadratic equation.");
                ret.Add(" >");
                ret.Add(" > NOTES:");
                ret.Add(" >");
                ret.Add(" > This issue can be due to multiple instability load directions.");
                ret.Add(" > Please select a larger value of the arcLength ray adopted");
                ret.Add(" > In order to do it go to main menu:");
                ret.Add(" > Define > Analysis > Iterative Strategy > Arc lengh ray, dr");
                ret.Add(" > current value: dr = "+arr(an.dr,4)+" cm");
                ret.Add(string.Format(" > iterations={0} < max iterations={1}, error={2}, toll={3}", CurrentIter, 
                    an.MaxIterations, arr(error), arr(an.ConvergenceTolerance)));
             }
            else
            {
                Exit = AnalysisStateExitEnum.Converged;
                ret.Add(String.Format("Step {0} converged at iteration {1}, error = {2} < tol = {3}", 
                    _step, CurrentIter, arr(error, 7), arr(an.ConvergenceTolerance, 7)));
                // Displacement and load lines are added only for displacement-control and
                // arc-length analyses. Other analysis types return just the convergence headline.
                if (an.AnalysisTypeEnum == TypeAnalysisEnum.Displacement_Control || an.AnalysisTypeEnum == TypeAnalysisEnum.Arc_Length)
                {
                    if (!an.ForceControl)
                    {
                        ret.Add(" > displ = " + arr(disp) + " cm, Target displ = " + arr(an.TargetDisplacement) + " cm");
                        // F is computed as Fo_ratio times this state's Fo. For example, Fo 200 and
                        // a ratio of 0.35 give F 70 and a load multiplier of 35 %.
                        ret.Add(" > F = " + arr(Fo_ratio*Fo,2) + " kN, reference load Fo=" + arr(Fo, 2) + " kN");

                    }
                    else
                    {
                        ret.Add(" > F = " + arr(Fo_ratio * Fo, 2) + " kN, target load Fo=" + arr(Fo, 2) + " kN");

                    }
                    ret.Add(" > Load multiplier F/Fo=" + arr(100*Fo_ratio, 2) + " %");
                    // When the stop check is enabled, a ratio below the threshold adds an
                    // "interrupted" line. For example, 0.7 against 0.8 shows 70 % < 80 %. Exit
                    // still stays Converged.
                    if (an.LoadReductionRatioToStop)
                    {
                        if (Fmax_ratio < an.LoadReductionRatioToStopValue)
                        {
                            ret.Add("Analysis interrupted due to large load reduction ratio:");
                            ret.Add(" > Load reduction ratio, F/Fmax=" +
                                arr(100 * Fmax_ratio, 2) + " % < min(F/Fmax)=" +
                                arr(100 * an.LoadReductionRatioToStopValue, 2) + " %, Fmax=" + arr(Fmax, 2) + " kN");
                        }
                        else
                        {
                            ret.Add(" > Load reduction ratio, F/Fmax=" +
                                arr(100 * Fmax_ratio, 2) + " % > min(F/Fmax)=" +
                                arr(100 * an.LoadReductionRatioToStopValue, 2) + " %, Fmax=" + arr(Fmax, 2) + " kN");
                        }
                    }
                }
            }
            // The description is saved before trimming, so ExitDescription keeps every line.
            SetExitDescription(ret);
            // For a converged step the returned list keeps only its first line. Failure codes
            // return all their lines.
            if (Exit == AnalysisStateExitEnum.Converged && ret.Count > 1)
            {
                ret.RemoveRange(1, ret.Count - 1);
            }
            return ret;
        }

        /// <summary>
        /// Returns null for a null source. Otherwise it makes a shallow MemberwiseClone that,
        /// unlike CopyFrom, also carries Fmax.
        /// </summary>
        public static AnalysisState Clone(AnalysisState source)
        {
            // Don't copy a null object, simply return null
            if (object.ReferenceEquals(source, null))
            {
                return null;
            }

            return (AnalysisState)source.MemberwiseClone();
        }

        /// <summary>
        /// With simple set, it returns a short code such as "E" or "NR". Otherwise it returns a
        /// phrase. A State value not listed in the switch yields an empty string.
        /// </summary>
        public string AnalysisStateToString(bool simple)
        {
            string ret = "";
            switch (State)
            {
                case AnalysisStateEnum.ExecutedCompleted:
                    ret = simple ? "E" : "Executed and completed";
                    break;
                case AnalysisStateEnum.ExecutedNotCompleted:
                    ret = simple ? "I" : "Executed and not completed";
                    break;
                case AnalysisStateEnum.ExecutedNotStarted:
                    ret = simple ? "NS" : "Executed and not started";
                    break;
                case AnalysisStateEnum.NotExecutedNotToBeExecuted:
                    ret = simple ? "NR" : "Not executed and not to be executed";
                    break;
                case AnalysisStateEnum.NotExecutedToBeExecute:
                    ret = simple ? "NE" : "Not Executed";
                    break;
            }
            return ret;
        }
    }
}
