/*
 * Generates and evaluates the load-combination coefficient tables of a structural model, and keeps
 * analysis states in step with them. UpdateLoadCombinations and UpdateLoadCombination sort the
 * load conditions into main, favourable, unfavourable and two-way lists. They decode each
 * combination index into a main load and a side for each two-way load with SetListForCombination,
 * then fill one CombinationCoefficientData per load per row, chosen by action code, limit state
 * and, for bridge models, the schema type and schema coefficients. GetCoefficient later turns a
 * stored cell into a float, and its string overload prints the same cell as a formula. After the
 * tables change, UpdateAnalysisState rebuilds each analysis's states keyed 1..k.
 * ComputeMassNodalForce separately adjusts a nodal force for dynamic non-linear analyses.
 */
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UtilityLibrary.Tipi;


namespace CommonObjectManagement
{
    /// <summary>
    /// A stateless static class. The data it reads and changes lives in the Collections passed in
    /// and in the model returned by Model.GetIstance(). UpdateLoadCombination and
    /// CheckMainLoadCondition_ZeroCoefficient read that model directly.
    /// </summary>
    public static class LoadTemplateManager
    {
         
        /// <summary>
        /// Adjusts a nodal force in place through ref, for the load condition it belongs to. Only
        /// DynamicNonLinear analyses change it; every other analysis type leaves dF exactly as
        /// passed in. In a dynamic non-linear analysis a gravity condition zeroes the whole vector,
        /// and any other condition scales each axis by the condition's mass factor for that
        /// direction.
        /// </summary>
        public static void ComputeMassNodalForce(ref Vector3 dF , Analysis an,LoadCondition cond)
        {
            // eventuali modifiche alla forza in base alla masse inserite dall'utente
            // per analisi dinamica ad esempio
            // che dipendono dal tipo di analisi. permette di ridefinirle
            if (an.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
            {
                // The gravity test comes before the scaling, so a gravity condition never reaches
                // the mass factors, and the early return keeps the zeroed vector.
                if (cond.isGravity())
                {
                    // la forza di gravità viene calcolata da sargon solo nelle analisi dinamiche
                    dF = dF*0 ;
                    return ;

                }
                else
                {
                    // Each component is scaled on its own, so a direction with mass factor 0 drops
                    // out. For example, dF = (10, 4, -6) with MassInDirX = 0.5, MassInDirY = 1 and
                    // MassInDirZ = 0 becomes (5, 4, 0).
                    dF.X *= cond.MassInDirX;
                    dF.Y *= cond.MassInDirY;
                    dF.Z *= cond.MassInDirZ;

                }
            }

        }

        /// <summary>
        /// Evaluates one cell of a combination's coefficient table as a float. The cell is the one
        /// at sub-combination subLoadCombinationKey in the column named after load condition lc.
        /// Psi factors come from the load template item lti and gamma factors from lc. The first
        /// switch sets a base factor from TypeData; for the _GC kinds only, a second switch then
        /// multiplies in the factor named by SecondTypeData.
        /// </summary>
        public static float GetCoefficient( LoadCombination combo, int subLoadCombinationKey, LoadCondition lc, LoadTemplateItem lti)
        {
          

            float c = 0.0f;
            // subLoadCombinationKey is 1-based, like the 1..k keys of analysis states, so row key
            // - 1 is read. A key of 0, a key above the row count, or a load name with no column
            // makes the DataTable indexer throw instead of returning a value.
            var cellValue = combo.Coefficient.Rows[subLoadCombinationKey - 1][lc.Name] ;
            CombinationCoefficientData coefficientData;


            // An empty cell is logged at ERROR level with the combination, row, load, template and
            // template-item names, then treated as the plain number 0. The load then contributes
            // nothing to that sub-combination instead of stopping the evaluation.
            if (cellValue == System.DBNull.Value)
            {
                EventLoggerAndDebug.Logger.Log($"LoadCombination = {combo.Name}, subKey = {subLoadCombinationKey}, LoadCondition = {lc.Name}, LoadTemplate = {Model.GetIstance().Collections.Templates[lti.IdLoadTemplate].Name}, LoadTemplateItem = {lti.Name}: value is System.DBNull",EventLoggerAndDebug.DebugLevel.ERROR);
                coefficientData = new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);

            }
            else
            {
                // A non-null cell that is not a CombinationCoefficientData leaves coefficientData null, and
                // the switch below would then throw.
                coefficientData = combo.Coefficient.Rows[subLoadCombinationKey - 1][lc.Name] as CombinationCoefficientData;
            }

            // primo TypeData
            bool manySecondTypeData =false;
            // A TypeData that no case lists leaves c at 0.0f. Number returns the stored Value
            // itself, the Psi kinds read lti, the Gamma kinds read lc, and the _Psi0 kinds
            // multiply the two. For example, GammaUnfavSTR_Psi0 with GammaUnfavSTR 1.5 and Psi0
            // 0.6 gives 0.9.
            switch (coefficientData.TypeData)
            {
                case TypeDataEnum.Number:
                    c = coefficientData.Value;
                    break;
                case TypeDataEnum.Psi0:
                    c = lti.Psi0;
                    break;
                case TypeDataEnum.Psi1:
                    c = lti.Psi1;
                    break;
                case TypeDataEnum.Psi2:
                    c = lti.Psi2;
                    break;
                case TypeDataEnum.GammaFavSTR:
                    c = lc.GammaFavSTR;
                    break;
                case TypeDataEnum.GammaUnfavSTR:
                    c = lc.GammaUnfavSTR;
                    break;
                case TypeDataEnum.GammaFavSTR_Psi0:
                    c = lc.GammaFavSTR * lti.Psi0;
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi0:
                    c = lc.GammaUnfavSTR * lti.Psi0;
                    break;

                case TypeDataEnum.GammaFavGEO:
                    c = lc.GammaFavGEO;
                    break;
                case TypeDataEnum.GammaUnfavGEO:
                    c = lc.GammaUnfavGEO;
                    break;
                case TypeDataEnum.GammaFavGEO_Psi0:
                    c = lc.GammaFavGEO * lti.Psi0;
                    break;
                case TypeDataEnum.GammaUnfavGEO_Psi0:
                    c = lc.GammaUnfavGEO * lti.Psi0;
                    break;

                // caso speciale COMBINAZIONE RARA 

                case TypeDataEnum.GC:
                    // Each _GC kind sets the same base factor as its plain counterpart, with GC
                    // alone giving 1, and raises the flag so the second switch applies. The stored
                    // Value is not read by these cases; it enters only if SecondTypeData is
                    // Number.
                    manySecondTypeData = true;
                    c = 1.0f;
                    break;
                case TypeDataEnum.Psi0_GC:
                    manySecondTypeData = true;
                    c = lti.Psi0;
                    break;
                case TypeDataEnum.Psi1_GC:
                    manySecondTypeData = true;
                    c = lti.Psi1;
                    break;
                case TypeDataEnum.Psi2_GC:
                    manySecondTypeData = true;
                    c = lti.Psi2;
                    break;
                case TypeDataEnum.GammaFavSTR_GC:
                    manySecondTypeData = true;
                    c = lc.GammaFavSTR;
                    break;
                case TypeDataEnum.GammaUnfavSTR_GC:
                    manySecondTypeData = true;
                    c = lc.GammaUnfavSTR;
                    break;
                case TypeDataEnum.GammaFavSTR_Psi0_GC:
                    manySecondTypeData = true;
                    c = lc.GammaFavSTR * lti.Psi0;
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi0_GC:
                    manySecondTypeData = true;
                    c = lc.GammaUnfavSTR * lti.Psi0;
                    break;

                case TypeDataEnum.GammaFavGEO_GC:
                    manySecondTypeData = true;
                    c = lc.GammaFavGEO;
                    break;
                case TypeDataEnum.GammaUnfavGEO_GC:
                    manySecondTypeData = true;
                    c = lc.GammaUnfavGEO;
                    break;
                case TypeDataEnum.GammaFavGEO_Psi0_GC:
                    manySecondTypeData = true;
                    c = lc.GammaFavGEO * lti.Psi0;
                    break;
                case TypeDataEnum.GammaUnfavGEO_Psi0_GC:
                    manySecondTypeData = true;
                    c = lc.GammaUnfavGEO * lti.Psi0;
                    break;

                case TypeDataEnum.GammaFavSTR_Psi1_GC:
                    manySecondTypeData = true;
                    c = lc.GammaFavSTR * lti.Psi1;
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi1_GC:
                    manySecondTypeData = true;
                    c = lc.GammaUnfavSTR * lti.Psi1;
                    break;

            }


            // secondo TypeData
            // caso in cui il coefficiente nella combinazione è un vettore. serve a modellare il vento.
            // per cui la formula è per esempio gammaF*psi0*vento1 + gammeU*psi0*vento2
            if (manySecondTypeData)
            {
                // Number multiplies by the stored Value, which for cells built by
                // SetCombinationCoefficientDataBridge_GC is the schema coefficient. The other
                // kinds multiply by a psi or gamma factor and ignore Value. A SecondTypeData with
                // no case here, such as another _GC kind, leaves c unchanged.
                switch (coefficientData.SecondTypeData)
                {
                    case TypeDataEnum.Number:
                        c*= coefficientData.Value;
                        break;
                    case TypeDataEnum.Psi0:
                        c *= lti.Psi0;
                        break;
                    case TypeDataEnum.Psi1:
                        c *= lti.Psi1;
                        break;
                    case TypeDataEnum.Psi2:
                        c *= lti.Psi2;
                        break;
                    case TypeDataEnum.GammaFavSTR:
                        c *= lc.GammaFavSTR;
                        break;
                    case TypeDataEnum.GammaUnfavSTR:
                        c *= lc.GammaUnfavSTR;
                        break;
                    case TypeDataEnum.GammaFavSTR_Psi0:
                        c *= lc.GammaFavSTR * lti.Psi0;
                        break;
                    case TypeDataEnum.GammaUnfavSTR_Psi0:
                        c *= lc.GammaUnfavSTR * lti.Psi0;
                        break;

                    case TypeDataEnum.GammaFavGEO:
                        c *= lc.GammaFavGEO;
                        break;
                    case TypeDataEnum.GammaUnfavGEO:
                        c *= lc.GammaUnfavGEO;
                        break;
                    case TypeDataEnum.GammaFavGEO_Psi0:
                        c *= (lc.GammaFavGEO * lti.Psi0);
                        break;
                    case TypeDataEnum.GammaUnfavGEO_Psi0:
                        c *= (lc.GammaUnfavGEO * lti.Psi0);
                        break;


                }
            }


            // Worked example: a GammaFavSTR_Psi0_GC cell with GammaFavSTR 1.0, Psi0 0.6,
            // SecondTypeData Number and Value 0.8 gives 1.0 * 0.6 = 0.6 from the first switch,
            // then 0.6 * 0.8 = 0.48. A plain Number cell with Value 1.5 returns 1.5, whatever
            // SecondTypeData holds.
            return c;
        }

        /// <summary>
        /// Renders a coefficient cell as a readable formula for load condition LC, in the same two
        /// steps as the float overload. Gamma factors appear as their numeric values from LC. Psi
        /// factors stay symbolic as Psi0, Psi1 or Psi2, because no load template item is given. A
        /// TypeData that no case lists yields an empty string.
        /// </summary>
        public static  string GetCoefficient(LoadCondition LC, CombinationCoefficientData cc)
        {
            string c = "";
           
            bool manySecondTypeData = false;
            switch (cc.TypeData)
            {
                case TypeDataEnum.Number:
                    // Only this Number case swaps commas for dots, so a value that a decimal-comma
                    // culture formats as 0,5 prints as 0.5. The gamma values and the second-part
                    // Number below are printed by ToString without that swap.
                    c = cc.Value.ToString().Replace(",",".");
                    break;
                case TypeDataEnum.Psi0:
                case TypeDataEnum.Psi1:
                case TypeDataEnum.Psi2:
                    // The three plain psi kinds share one case and print the enum name itself.
                    c = cc.TypeData.ToString();
                    break;
                case TypeDataEnum.GammaFavSTR:
                    c = LC.GammaFavSTR.ToString();
                    break;
                case TypeDataEnum.GammaUnfavSTR:
                    c = LC.GammaUnfavSTR.ToString();
                    break;
                case TypeDataEnum.GammaFavSTR_Psi0:
                    c = LC.GammaFavSTR.ToString()+"*Psi0";
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi0:
                    c = LC.GammaUnfavSTR.ToString() + "*Psi0";
                    break;

                case TypeDataEnum.GammaFavGEO:
                    c = LC.GammaFavGEO.ToString();
                    break;
                case TypeDataEnum.GammaUnfavGEO:
                    c = LC.GammaUnfavGEO.ToString();
                    break;
                case TypeDataEnum.GammaFavGEO_Psi0:
                    c = LC.GammaFavGEO.ToString() + "*Psi0";
                    break;
                case TypeDataEnum.GammaUnfavGEO_Psi0:
                    c = LC.GammaUnfavGEO.ToString() + "*Psi0";
                    break;

                // caso speciale COMBINAZIONE RARA 

                case TypeDataEnum.GC:
                    manySecondTypeData = true;
                    // The _GC kinds print the same text as their plain counterparts, with GC
                    // printed as 1, and set the flag so that a second part is appended.
                    c = "1";
                    break;
                case TypeDataEnum.Psi0_GC:
                    manySecondTypeData = true;
                    c = "Psi0";
                    break;
                case TypeDataEnum.Psi1_GC:
                    manySecondTypeData = true;
                    c = "Psi1";
                    break;
                case TypeDataEnum.Psi2_GC:
                    manySecondTypeData = true;
                    c = "Psi2";
                    break;
                case TypeDataEnum.GammaFavSTR_GC:
                    manySecondTypeData = true;
                    c = LC.GammaFavSTR.ToString();
                    break;
                case TypeDataEnum.GammaUnfavSTR_GC:
                    manySecondTypeData = true;
                    c = LC.GammaUnfavSTR.ToString();
                    break;
                case TypeDataEnum.GammaFavSTR_Psi0_GC:
                    manySecondTypeData = true;
                    c = LC.GammaFavSTR.ToString() + "*Psi0";
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi0_GC:
                    manySecondTypeData = true;
                    c = LC.GammaUnfavSTR.ToString() + "*Psi0";
                    break;

                case TypeDataEnum.GammaFavGEO_GC:
                    manySecondTypeData = true;
                    c = LC.GammaFavGEO.ToString();
                    break;
                case TypeDataEnum.GammaUnfavGEO_GC:
                    manySecondTypeData = true;
                    c = LC.GammaUnfavGEO.ToString();
                    break;
                case TypeDataEnum.GammaFavGEO_Psi0_GC:
                    manySecondTypeData = true;
                    c = LC.GammaFavGEO.ToString() + "*Psi0";
                    break;
                case TypeDataEnum.GammaUnfavGEO_Psi0_GC:
                    manySecondTypeData = true;
                    c = LC.GammaUnfavGEO.ToString() + "*Psi0";
                    break;

                case TypeDataEnum.GammaFavSTR_Psi1_GC:
                    manySecondTypeData = true;
                    c = LC.GammaFavSTR.ToString() + "*Psi1";
                    break;
                case TypeDataEnum.GammaUnfavSTR_Psi1_GC:
                    manySecondTypeData = true;
                    c = LC.GammaUnfavSTR.ToString() + "*Psi1";
                    break;

            }

            if (manySecondTypeData)
            {
                // The second part is appended after a leading '*'. Number appends the stored
                // Value, which for _GC cells is the schema coefficient. A SecondTypeData that no
                // case lists appends nothing.
                switch (cc.SecondTypeData)
                {
                    case TypeDataEnum.Number:
                        c += "*" +cc.Value.ToString();
                        break;
                    case TypeDataEnum.Psi0:
                        c += "*Psi0";
                        break;
                    case TypeDataEnum.Psi1:
                        c += "*Psi1";
                        break;
                    case TypeDataEnum.Psi2:
                        c += "*Psi2";
                        break;
                    case TypeDataEnum.GammaFavSTR:
                        c += "*" + LC.GammaFavSTR.ToString();
                        break;
                    case TypeDataEnum.GammaUnfavSTR:
                        c += "*" + LC.GammaUnfavSTR.ToString();
                        break;
                    case TypeDataEnum.GammaFavSTR_Psi0:
                        c += "*" + LC.GammaFavSTR.ToString() + "*Psi0";
                        break;
                    case TypeDataEnum.GammaUnfavSTR_Psi0:
                        c += "*" + LC.GammaUnfavSTR.ToString() + "*Psi0";
                        break;

                    case TypeDataEnum.GammaFavGEO:
                        c += "*" + LC.GammaFavGEO.ToString();
                        break;
                    case TypeDataEnum.GammaUnfavGEO:
                        c += "*" + LC.GammaUnfavGEO.ToString();
                        break;
                    case TypeDataEnum.GammaFavGEO_Psi0:
                        c += "*" + LC.GammaFavGEO.ToString() + "*Psi0";
                        break;
                    case TypeDataEnum.GammaUnfavGEO_Psi0:
                        c += "*" + LC.GammaUnfavGEO.ToString() + "*Psi0";
                        break;


                }
            }





            // Worked example: GammaUnfavSTR_Psi0_GC with GammaUnfavSTR 1.5 and SecondTypeData Psi1
            // gives "1.5*Psi0" and then "1.5*Psi0*Psi1". With SecondTypeData Number and Value 0.75
            // it gives "1.5*Psi0*0.75" under a culture that prints a dot.
            return c;

        }

        /// <summary>
        /// Reports whether DT has a column named s. A table with no columns returns false before
        /// Contains is asked; otherwise the result is DataColumnCollection.Contains.
        /// </summary>
        public static  bool CheckColumn(DataTable DT, string s)
        {
            bool b = false;
            if(DT.Columns.Count >  0)
            {
                b = DT.Columns.Contains(s);
            }
            return b;
        }

        /// <summary>
        /// Rebuilds the coefficient table of every load combination in collections, then resets the
        /// states of every analysis. The load conditions are partitioned once, and the same four
        /// lists are handed to each UpdateLoadCombination call. Because mainLoadCondition is then
        /// not null, those calls skip their own first partition.
        /// </summary>
        public static  void UpdateLoadCombinations(Collections collections)
        {
            try
            {
                var _combinations = collections.LoadCombinations;
                var _loads = collections.LoadConditions;
                var _actions = collections.ActionTables;
                var _analyses = collections.Analyses;
                var schemas = collections.GetTemplates(PurposeTypeEnum.Schema);

                // load condition limits
                List<LoadCondition> mainLoadCondition, favourableLoadCondition, unfavourableLoadCondition, favAndUnfavourableLoadCondition;
                LoadCondition mainLoadToConsider = null;

                // Computed once for the batch. Each UpdateLoadCombination call partitions again
                // for every schema pass, so these lists only seed its first estimate of the
                // combination count.
                SetLoadConditionProperties(_loads, out mainLoadCondition, out favourableLoadCondition, out unfavourableLoadCondition, out favAndUnfavourableLoadCondition);
                


                foreach (LoadCombination comb in _combinations.Values)
                {
                    // Each combination is rebuilt from the model's current load conditions. Custom
                    // combinations keep their rows and only gain or lose load columns, while all
                    // others are regenerated from scratch.
                    UpdateLoadCombination(collections,comb,schemas, mainLoadCondition, favourableLoadCondition,
                        unfavourableLoadCondition, favAndUnfavourableLoadCondition, mainLoadToConsider);


                }

                // Runs after every combination has been rebuilt, with check left false. Every
                // analysis whose combination key exists therefore gets new states for the new
                // sub-combination count, and any execution state it held is reset.
                UpdateAnalysisState(ref _analyses, _combinations);
            }
            catch (Exception e)
            {
                // Any exception that escapes the loop or the state update is logged as CRITICAL
                // and swallowed. Combinations already rebuilt keep their new tables, later ones
                // keep their old tables, and analysis states are not reset.
                EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.CRITICAL);
            }
        }

        /// <summary>
        /// Returns true as soon as one non-Custom combination bears one of the eight standard names
        /// but holds a different LimitState from the one UpdateLoadCombination assigns to that
        /// name. A true result therefore means running UpdateLoadCombination on that combination
        /// would reassign its limit state. Combinations with other names are never counted.
        /// </summary>
        public static bool CheckLoadCombinations(Model model)
        {

            foreach (LoadCombination lc in model.Collections.LoadCombinations.Values)
            {
                // Custom combinations are skipped, as in UpdateLoadCombination, which never
                // reassigns the limit state of a Custom combination.
                if (lc.LimitState != LimitStateEnum.Custom)
                {
                    switch (lc.Name)
                    {
                        case "SLU.STR":
                            if (lc.LimitState != LimitStateEnum.SLU_STR)
                                return true;
                            break;
                        case "SLU.STR.BASE":
                            if (lc.LimitState != LimitStateEnum.SLU_STR_BASE)
                                return true;
                            break;
                        case "SLE.Rare":
                            if (lc.LimitState != LimitStateEnum.SLE_rara)
                                return true;
                            break;
                        case "SLE.Rare.BASE":
                            if (lc.LimitState != LimitStateEnum.SLE_rara_BASE)
                                return true;
                            break;
                        case "SLE.Frequent":
                            if (lc.LimitState != LimitStateEnum.SLE_frequente)
                                return true;
                            break;
                        case "SLE.Frequent.BASE":
                            if (lc.LimitState != LimitStateEnum.SLE_frequente_BASE)
                                return true;
                            break;
                        case "SLE.Quasi-Static":
                            if (lc.LimitState != LimitStateEnum.SLE_quasi_permanente)
                                return true;
                            break;
                        case "SLE.Quasi-Static.Base":
                            if (lc.LimitState != LimitStateEnum.SLE_quasi_permanente_BASE)
                                return true;
                            break;

                    }
                }
            }

            // Reached when every standard-named, non-Custom combination already holds the matching
            // limit state, or when there are no combinations at all.
            return false;
        }

        /// <summary>
        /// Rebuilds the Coefficient DataTable of one combination. It first sets the limit state
        /// from the combination's standard name. It then either patches a Custom table in place or,
        /// for any other limit state, replaces the table with generated rows, one per schema pass,
        /// combination index and schema position. When mainLoadCondition is null the lists are
        /// computed here. Exceptions are logged as CRITICAL and swallowed, leaving the table as far
        /// as it had been built.
        /// </summary>
        public static void UpdateLoadCombination(Collections collections, LoadCombination LoadCombo, 
            SortedList<int,TemplateBase> schemas = null,
            List<LoadCondition> mainLoadCondition = null, 
            List<LoadCondition> favourableLoadCondition = null, 
            List<LoadCondition> unfavourableLoadCondition = null, 
            List<LoadCondition> favAndUnfavourableLoadCondition = null, 
            LoadCondition mainLoadToConsider = null)
        {

            // A model counts as a bridge model when the singleton's WizardData is a WizardBridge.
            // That flag selects the bridge coefficient rules in SetCombinationCoefficientData and
            // allows more than one schema pass.
            var wizard_bridge = Model.GetIstance().WizardData as WizardBridge;
            bool isBridge = wizard_bridge != null;


            try
            {


                var _combinations = collections.LoadCombinations;
                var _loads = collections.LoadConditions;
                var _actions = collections.ActionTables;
                var _analyses = collections.Analyses;

                // Fetched only when the caller gave none. UpdateLoadCombinations passes its own
                // list, so a batch reads the schema templates once.
                if (schemas == null)
                {
                    schemas = collections.GetTemplates(PurposeTypeEnum.Schema);
                }
                // load condition limits

                if (mainLoadCondition == null)
                {
                    // Only mainLoadCondition is tested, so a caller that passes it must also pass
                    // the other three lists, because favAndUnfavourableLoadCondition.Count is read
                    // before the schema loop.
                    SetLoadConditionProperties(_loads, out mainLoadCondition, out favourableLoadCondition,
                        out unfavourableLoadCondition, out favAndUnfavourableLoadCondition);
                }

                // For any non-Custom combination the limit state is derived from its name, so
                // renaming a combination to a standard name changes how its rows are generated.
                // Names outside the eight listed keep their current limit state. The two
                // Quasi-Static names differ in case and must match exactly.
                if (LoadCombo.LimitState != LimitStateEnum.Custom)  // nuova
                    switch (LoadCombo.Name)
                    {
                        case "SLU.STR":

                            LoadCombo.LimitState = LimitStateEnum.SLU_STR;
                            break;
                        case "SLU.STR.BASE":

                            LoadCombo.LimitState = LimitStateEnum.SLU_STR_BASE;
                            break;
                        case "SLE.Rare":
                            LoadCombo.LimitState = LimitStateEnum.SLE_rara;
                            break;
                        case "SLE.Rare.BASE":
                            LoadCombo.LimitState = LimitStateEnum.SLE_rara_BASE;
                            break;
                        case "SLE.Frequent":
                            LoadCombo.LimitState = LimitStateEnum.SLE_frequente;
                            break;
                        case "SLE.Frequent.BASE":
                            LoadCombo.LimitState = LimitStateEnum.SLE_frequente_BASE;
                            break;
                        case "SLE.Quasi-Static":
                            LoadCombo.LimitState = LimitStateEnum.SLE_quasi_permanente;
                            break;
                        case "SLE.Quasi-Static.Base":
                            LoadCombo.LimitState = LimitStateEnum.SLE_quasi_permanente_BASE;
                            break;

                    }

               List<SchemaCombinationDefinitionData> listSchema = null;

               if (wizard_bridge !=null)
                {
                   // For a bridge model, this holds the wizard's schema definitions whose
                   // TypeCombination equals this combination's limit state; each one yields its
                   // own block of rows. listSchema stays null for other models.
                   listSchema= wizard_bridge.SchemaCombinationDataList.Where(x => x.TypeCombination == LoadCombo.LimitState).ToList();
                }

               // A bridge model with no matching schema definition still gets one pass, run
               // without a schema. For example, 3 matching definitions give 3 passes, each adding
               // its rows after those of the previous pass.
               int numSchema = isBridge ? Math.Max(1,listSchema.Count()) : 1; 

                // Custom tables hold user-entered coefficients, so they are kept and only made to
                // agree with the current load conditions. Stale columns are removed, missing load
                // columns are added with zero coefficients, and an empty table gets one zero row.
                if (LoadCombo.LimitState == LimitStateEnum.Custom)
                {
                    // The loop stops at column 1, because column 0 is taken to be SubComboName.
                    // Only columns that name no current load condition are removed. Schema,
                    // Position and Combination columns, if present, are removed by the same test.
                    for (int i = LoadCombo.Coefficient.Columns.Count - 1; i >= 1; i--)
                    {
                        var dc = LoadCombo.Coefficient.Columns[i];
                        if (_loads.Values.Where(x => x.Name == dc.ColumnName).Count() == 0)
                        {

                            // Walking the columns backwards means a removal never shifts the index
                            // of a column not yet visited.
                            LoadCombo.Coefficient.Columns.Remove(dc);

                        }

                    }


                    // aggiorno la datatable
                    List<LoadCondition> lcRimanenti = new List<LoadCondition>();
                    // Added only when missing. A newly added column goes to the end of the table,
                    // not to position 0, which the pruning loop above skips.
                    if (!CheckColumn(LoadCombo.Coefficient, "SubComboName"))
                    {

                        LoadCombo.Coefficient.Columns.Add("SubComboName", typeof(string));
                    }
                    // Each load condition with no column gets one of type
                    // CombinationCoefficientData, and is collected so its cells can be filled in
                    // existing rows. Loads that already had a column keep their values.
                    foreach (var lc in _loads.Values)
                    {
                        if (!CheckColumn(LoadCombo.Coefficient, lc.Name))
                        {
                            LoadCombo.Coefficient.Columns.Add(lc.Name, typeof(CombinationCoefficientData));
                            lcRimanenti.Add(lc);
                        }
                    }

                    if (lcRimanenti.Count() > 0)
                    {

                        // New columns in existing rows would otherwise hold DBNull, which
                        // GetCoefficient logs as an error. Filling them with Number 0 means a
                        // newly added load contributes nothing until the user sets a value. Each
                        // cell gets its own object.
                        foreach (DataRow dr in LoadCombo.Coefficient.Rows)
                        {
                            foreach (var lc in lcRimanenti)
                            {
                                var cc = new CombinationCoefficientData(TypeDataEnum.Number,0.0f,TypeDataEnum.Number);
                                dr[lc.Name] = cc;
                            }

                        }


                    }

                    // se tutte le righe vengono cancellate ricreo la prima riga;
                    if (LoadCombo.Coefficient.Rows.Count == 0)
                    {
                        // A Custom table must keep at least one row. The new row is named "1",
                        // gets placeholder Schema, Position and Combination values only when those
                        // columns exist, and gets a Number 0 coefficient for every load.
                        DataRow dr = LoadCombo.Coefficient.NewRow();
                        dr["SubComboName"] = "1";
                        if (LoadCombo.Coefficient.Columns.Contains("Schema"))
                        {
                            dr["Schema"] = "NoSchema";
                        }
                        if (LoadCombo.Coefficient.Columns.Contains("Position"))
                        {
                            dr["Position"] = "0";
                        }
                        if (LoadCombo.Coefficient.Columns.Contains("Combination"))
                        {
                            dr["Combination"] = "1";
                        }
                        foreach (var lc in _loads.Values)
                        {

                            var cc = new CombinationCoefficientData(TypeDataEnum.Number,0.0f,TypeDataEnum.Number);
                            dr[lc.GetName()] = cc;

                        }

                        LoadCombo.Coefficient.Rows.Add(dr);

                    }
                }
                else
                {

                    // creo da zero la datatable

                    LoadCombo.Coefficient = new DataTable();
                    // la prima colonna è SubCombinationName
                    LoadCombo.Coefficient.Columns.Add("SubComboName", typeof(string));
                    // Non-Custom tables are regenerated entirely, so any values edited by hand are
                    // discarded. Load columns follow the LoadConditions key order, between
                    // SubComboName, which comes first, and the three schema columns, which come
                    // last.
                    foreach (var lc in _loads.Values)
                    {
                        LoadCombo.Coefficient.Columns.Add(lc.Name, typeof(CombinationCoefficientData));
                    }
                    // Schema holds the schema name or NoSchema. Position holds the 1-based
                    // position within the schema, or 0 when no positions apply. Combination holds
                    // the 1-based combination index i + 1.
                    LoadCombo.Coefficient.Columns.Add("Schema", typeof(string));
                    LoadCombo.Coefficient.Columns.Add("Position", typeof(int));
                    LoadCombo.Coefficient.Columns.Add("Combination", typeof(int));

                    // A first estimate from the given or freshly computed lists. Inside the schema
                    // loop it is recomputed for each schema after the lists are rebuilt.
                    int Ncombination = SetNumberOfCombination(LoadCombo.LimitState, mainLoadCondition.Count, favAndUnfavourableLoadCondition.Count);
                   

                    // Running row counter across all schema passes. SubComboName values therefore
                    // run 1, 2, 3 … over the whole table instead of restarting for each schema.
                    int j = 0; // somma


                    for (int k = 0; k < numSchema; k++)
                    {

                       
                        // Defaults for a pass with no schema, or with a schema that has no defined
                        // positions. min -1 and max 0 make the position loop run once with jj =
                        // -1, which is written as Position 0.
                        string sched = "NoSchema";
                        int min = -1;
                        int max = 0;

                        

                      
                        Schema s_current = null;
                        if (listSchema != null && listSchema.Count()>0)
                        {
                            // listSchema[k].Schema is used as a key into the schema templates, and
                            // the template is cast to Schema. A missing key, or a template of
                            // another type, throws to the outer catch and ends the whole update.
                            s_current = (Schema)schemas[listSchema[k].Schema];
                            

                            // numero di posizioni definite
                            if (s_current.NumPositionsDefined > 0)
                            {
                                // With positions defined, jj runs from 0 to NumPositionsDefined -
                                // 1, giving Positions 1 to N. For example, 4 positions and
                                // Ncombination 2 give 8 rows for this schema.
                                min = 0;
                                max = s_current.NumPositionsDefined;
                            }

                            sched = s_current.Name;
                        }

                        // The lists are rebuilt for every schema because
                        // CheckMainLoadCondition_ZeroCoefficient removes loads from
                        // mainLoadCondition. The fresh partition keeps a removal made for one
                        // schema from carrying into the next. The out arguments replace only this
                        // method's parameter references, not the caller's lists.
                        SetLoadConditionProperties(_loads, out mainLoadCondition, out favourableLoadCondition,
                           out unfavourableLoadCondition, out favAndUnfavourableLoadCondition);
                        Ncombination = SetNumberOfCombination(LoadCombo.LimitState, mainLoadCondition.Count, favAndUnfavourableLoadCondition.Count);
                        if (s_current != null)
                        {
                            // After this call Ncombination is recomputed by SetNumberOfCombination
                            // from the main loads that have a non-zero coefficient for this schema.
                            CheckMainLoadCondition_ZeroCoefficient(isBridge, s_current, LoadCombo, _actions, ref mainLoadCondition, ref Ncombination);
                           // ricontrollo il numero di combinazioni
                        }







                        // Combination index is the outer loop and position the inner one. With 2
                        // combinations and 3 positions, SubComboName/Combination/Position read
                        // 1/1/1, 2/1/2, 3/1/3, 4/2/1, 5/2/2, 6/2/3.
                        for (int i = 0; i < Ncombination; i++)
                        {
                            for (int jj = min; jj < max; jj++)
                            {
                                try
                                {


                                    DataRow dr = LoadCombo.Coefficient.NewRow();
                                    // The counter advances before the row is filled. If filling
                                    // throws, the row is not added and its number is not reused;
                                    // the next row continues from the following number.
                                    j++;
                                    dr["SubComboName"] = j.ToString();
                                    dr["Schema"] = sched;
                                    dr["Position"] = (jj + 1).ToString();
                                    dr["Combination"] = (i + 1).ToString();

                                    // SetListForCombination decodes i into the main load and the
                                    // favourable and unfavourable lists for this row. The position
                                    // jj plays no part, so every position of one combination index
                                    // gets identical coefficients.
                                    LoadCondition mainLoadTOConsider;
                                    List<LoadCondition> favourableLoadConditionToConsider;
                                    List<LoadCondition> unfavourableLoadConditionToConsider;

                                    // setto le liste in base al tipo di combinazione
                                    SetListForCombination(i, Ncombination, LoadCombo, mainLoadCondition, favourableLoadCondition, unfavourableLoadCondition, favAndUnfavourableLoadCondition, out mainLoadTOConsider, out favourableLoadConditionToConsider, out unfavourableLoadConditionToConsider);

                                    // setto i coefficienti

                                    foreach (var l in _loads.Values)
                                    {

                                        // Every load's Action must be a key of the action tables.
                                        // A missing key throws, and the inner catch logs the error
                                        // and drops the row.
                                        ActionTable at = _actions[l.Action];
                                        bool ismain = false;
                                        bool isfavourable = false; bool isunfavourable = false;

                                        // Membership is tested by reference equality against the
                                        // lists for this row. A load found in neither list keeps
                                        // both flags false. Wherever the coefficient rules test
                                        // only isfavourable, such a load gets the unfavourable
                                        // factor.
                                        foreach (var lmain in favourableLoadConditionToConsider)
                                        {
                                            if (l == lmain)
                                            {
                                                isfavourable = true;
                                            }
                                        }

                                        foreach (var lmain in unfavourableLoadConditionToConsider)
                                        {
                                            if (l == lmain)
                                            {
                                                isunfavourable = true;
                                            }
                                        }


                                        if (mainLoadTOConsider == l)
                                        {
                                            ismain = true;
                                        }

                                        // Each cell receives a new CombinationCoefficientData
                                        // whose kind GetCoefficient later turns into a number.
                                        // s_current is null on passes without a schema, which
                                        // leaves vehicle-related loads without a schema
                                        // coefficient.
                                        dr[l.Name] = SetCombinationCoefficientData(at, LoadCombo, ismain, isfavourable, isunfavourable, isBridge, l, s_current);


                                    }
                                    LoadCombo.Coefficient.Rows.Add(dr);
                                }
                                catch (Exception e)
                                {
                                    // A failing row is logged as CRITICAL and skipped, so the
                                    // remaining rows and schemas are still generated.
                                    EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.CRITICAL);
                                }
                            }
                        }

                    }



                }
            }
            catch (Exception e)
            {
                // Errors outside the row loop, such as a missing schema key, end the update here;
                // rows already added stay in the new table.
                EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.CRITICAL);
            }



        }

        /// <summary>
        /// For each main load condition, counts how many of the Ncombination rows give it a
        /// constant zero coefficient under this schema. A load that is zero in every row is removed
        /// from mainLoadCondition. Ncombination is then recomputed from the main loads left.
        /// </summary>
        private static void CheckMainLoadCondition_ZeroCoefficient(bool isBridge, Schema schema, LoadCombination LoadCombo, SortedList<int, ActionTable> _actions, ref List<LoadCondition> mainLoadCondition, ref int Ncombination)
        {


            //  fa un ciclo per controllare se tutte le combinazioni per uno schema hanno un coefficiente
            // a zero. in quel caso la rimuove dalle Mainconditions


            var mainLoadCondition_2 = new List<LoadCondition>();
            // These three lists stay empty and are passed to SetListForCombination as the
            // favourable, unfavourable and two-way inputs. The test therefore varies only which
            // main load is chosen: every main load is evaluated with isfavourable and
            // isunfavourable both false.
            var favourableLoadCondition_2 = new List<LoadCondition>();
            var unfavourableLoadCondition_2 = new List<LoadCondition>();

            LoadCondition mainLoadTOConsider = null;
            List<LoadCondition> favourableLoadConditionToConsider, unfavourableLoadConditionToConsider;

            // Maps a load condition's Id to the number of combination indices in which its
            // coefficient was a plain Number 0 under this schema.
            SortedList<int, int> dicExclude = new SortedList<int, int>();  // condizioni di carico da escludere per quello schema (id,counter data)

            // Uses the Ncombination the caller computed for the full main list, so each main load
            // is scored once per combination index. Positions are not involved, because
            // coefficients do not depend on position.
            for (int i = 0; i < Ncombination; i++)
            {


                // setto le liste in base al tipo di combinazione
                SetListForCombination(i, Ncombination, LoadCombo, mainLoadCondition, mainLoadCondition_2, favourableLoadCondition_2, unfavourableLoadCondition_2,
                    out mainLoadTOConsider, out favourableLoadConditionToConsider, out unfavourableLoadConditionToConsider);

                // ciclo per mainLoad
                foreach (LoadCondition loadLoopA in mainLoadCondition)
                {
                    // A main load whose Action is not an action-table key throws here. This method
                    // has no catch of its own, so the exception reaches the outer catch of
                    // UpdateLoadCombination.
                    ActionTable at = _actions[loadLoopA.Action];
                    bool ismain = false;
                    bool isfavourable = false; bool isunfavourable = false;





                    // ciclo per condizioni favorable
                    foreach (var lmain in favourableLoadConditionToConsider)
                    {
                        if (loadLoopA == lmain)
                        {
                            isfavourable = true;
                        }
                    }

                    foreach (var lmain in unfavourableLoadConditionToConsider)
                    {
                        if (loadLoopA == lmain)
                        {
                            isunfavourable = true;
                        }
                    }


                    if (mainLoadTOConsider == loadLoopA)
                    {
                        ismain = true;
                    }

                    // The coefficient is built the same way a table row builds it for this schema,
                    // so the zero test reflects the real cell apart from the favourable flags
                    // described above.
                    CombinationCoefficientData cc = SetCombinationCoefficientData(at, LoadCombo, ismain, isfavourable, isunfavourable, isBridge, loadLoopA, schema);

                    // Only a Number kind with Value 0 counts. Gamma, psi and _GC kinds are never
                    // counted, even when they could evaluate to 0. The Number 0 that
                    // SetCombinationCoefficientDataBridge_GC returns for a zero schema coefficient
                    // does count.
                    if (cc.TypeData == TypeDataEnum.Number && cc.Value == 0.0f)
                    {
                        // contatore di zeri
                        if (dicExclude.Where(o => o.Key == loadLoopA.Id).Count() == 0)
                        {
                            dicExclude.Add(loadLoopA.Id, 1);
                        }
                        else
                        {
                            dicExclude[loadLoopA.Id]++;
                        }
                    }

                }
            }

            // rimuove le singole condizioni di carico dalle mainCOnditions
            foreach (var item in dicExclude)
            {
                // A load is removed only when it was zero in every combination index. For example,
                // with Ncombination 3, a load counted 3 times is removed, while one counted 2
                // times stays.
                if (item.Value == Ncombination) // se tutte le sottocombinazioni hanno coefficiente 0
                {
                    // The load is looked up by Id in the model singleton's LoadConditions, so this
                    // relies on a load's Id being its key there. List.Remove then removes nothing
                    // if that object is not in mainLoadCondition.
                    var loadzero = Model.GetIstance().Collections.LoadConditions[item.Key];

                    // lo rimuove dalle mainLoadCondnition
                    mainLoadCondition.Remove(loadzero);

                }
            }

            // Ncombination is recomputed from the main loads that are left. For example, 3 main
            // loads with one removed and no two-way loads gives 2 combinations for this schema.
            Ncombination = SetNumberOfCombination(LoadCombo.LimitState, mainLoadCondition.Count,
                Model.GetIstance().Collections.LoadConditions.Values.Count(x => x.isFavourable == true && x.isUnFavourable == true));
        }

        /// <summary>
        /// Resets the per-sub-combination states of analyses. With check false, every analysis goes
        /// to UpdateThisAnalysisState. With check true, only analyses with a non-negative key whose
        /// combination exists are examined. Their states are rebuilt only when the state count
        /// differs from the row count, or when a key in 1..rows is missing.
        /// </summary>
        public static  void UpdateAnalysisState(ref SortedList<int, Analysis> analyses, SortedList<int, LoadCombination> loadCombinations, bool check = false)
        {
            if (check)
            {
                foreach (Analysis an in analyses.Values)
                {
                    if (an.Key >= 0 && loadCombinations.ContainsKey(an.LoadCombinationKey))
                    {

                        LoadCombination lc = loadCombinations[an.LoadCombinationKey];

                        // For example, a combination with 4 rows and states keyed 1, 2, 3 differs
                        // in count and is rebuilt. States keyed 1, 2, 3, 5 match in count but miss
                        // key 4, which the loop below detects.
                        bool oneUpdate = (an.States.Count() != lc.Coefficient.Rows.Count);

                        for (int i = 1; i <= lc.Coefficient.Rows.Count; i++)
                        {
                            if (an.States.ContainsKey(i) == false)
                            {
                                oneUpdate = true;

                            }
                        }


                        if (oneUpdate)
                        {
                            UpdateThisAnalysisState(an, loadCombinations);

                        }
                    }
                }
            }

            else
            {

                // Without the test every analysis is rebuilt; those whose combination key is
                // unknown are left unchanged by UpdateThisAnalysisState.
                foreach (Analysis an in analyses.Values)
                {

                    UpdateThisAnalysisState(an, loadCombinations);

                }
            }
        }

        /// <summary>
        /// Replaces an analysis's States with a fresh list of k states keyed 1..k, where k is the
        /// combination's NumSubCombination. Existing states are discarded, including any execution
        /// status, and each new state is marked to be executed. Nothing changes when the analysis's
        /// combination key is not in loadCombinations.
        /// </summary>
        public static  void UpdateThisAnalysisState(Analysis an, SortedList<int, LoadCombination> loadCombinations)
        {
            if (loadCombinations.ContainsKey(an.LoadCombinationKey))
            {
                // qui devo inserirci la subcombinazione
                int k = loadCombinations[an.LoadCombinationKey].NumSubCombination();

                // A new list replaces the old one instead of clearing it, so any code still
                // holding the previous States list keeps the old states.
                an.States = new SortedList<int, AnalysisState>();

                for (int i = 1; i <= k; i++)
                {
                    // Each state stores the owning analysis's key and its 1-based combination
                    // index, which is also its key in States.
                    AnalysisState anState = new AnalysisState { Key = an.Key, Combination = i };
                    anState.SetNotExecutedToBeExecute();
                    an.States.Add(i, anState);
                }

            }
        }

        /// <summary>
        /// Copies a load function and all of its items under new keys, and returns the new
        /// function's key. It returns -1 when no item belongs to LoadFunctionKey, and then adds
        /// nothing, even if the function itself exists. When items exist, the function must exist
        /// in _loadFunctions, because it is read by key.
        /// </summary>
        public static  int CopyLoadFunction(ref SortedList<int, LoadFunction> _loadFunctions, ref SortedList<int, LoadFunctionItem> _loadFunctionItems, int LoadFunctionKey)
        {



            // Items are gathered before anything is added, so the copies added below are not
            // picked up again. Their order follows the items' key order.
            var items = _loadFunctionItems.Where(x => x.Value.loadFunctionKey == LoadFunctionKey).Select(x => x.Value).ToList();

            if (items.Count() > 0)
            {
                var l = _loadFunctions[LoadFunctionKey];

                // The new key is one above the largest existing key, not the lowest free one. For
                // example, functions keyed 1 and 4 give a copy keyed 5. Only DiscrVal and
                // typeDiscr are carried over.
                var newLf = new LoadFunction { key = _loadFunctions.Keys.Max() + 1, DiscrVal = l.DiscrVal, typeDiscr = l.typeDiscr };

                _loadFunctions.Add(newLf.key, newLf);

                for (int i = 0; i < items.Count(); i++)
                {
                    var item = items[i];

                    // The item key is recomputed after each Add, so the copies get consecutive
                    // keys. With item keys 2 and 7 and two items to copy, the copies get keys 8
                    // and 9, both pointing at the new function.
                    var newLfi = new LoadFunctionItem
                    {
                        key = _loadFunctionItems.Keys.Max() + 1,
                        loadFunctionKey = newLf.key,
                        multiplier = item.multiplier,
                        pseudoTime = item.pseudoTime
                    };

                    _loadFunctionItems.Add(newLfi.key, newLfi);
                }


                return newLf.key;
            }
            else
            {
                return -1;
            }



        }

        /// <summary>
        /// Returns how many combination indices a limit state needs. SLU_STR and SLU_GEO take every
        /// main load times every favourable/unfavourable choice of the two-way loads. SLE_rara and
        /// SLE_frequente take one index per main load. Every other state, including
        /// SLE_quasi_permanente and all BASE states, takes 1. Each result is at least 1.
        /// </summary>
        public static int SetNumberOfCombination(LimitStateEnum TypeCombination, int mainLoadCount, int favAndUnfavLoadCount)
        {
            switch (TypeCombination)
            {
                case LimitStateEnum.SLU_STR:
                // Example: 3 main loads and 2 two-way loads give 3 * 2^2 = 12 indices. With no
                // main loads the product is 0, and Math.Max lifts it to 1, so one index is still
                // generated, with no main load.
                case LimitStateEnum.SLU_GEO:
                    // per ogni combinazione mi moltiplica per le condizioni favorevoli e sfavorevolila lunghezza
                    // con due favorevoli e uno sfavorevole fa 2*2=4 combinazioni
                    return Math.Max(1, mainLoadCount * (int)Math.Pow(2, favAndUnfavLoadCount));

                case LimitStateEnum.SLE_rara:
                case LimitStateEnum.SLE_frequente:
                    // For example, 4 main loads give 4 indices, and no main load gives 1.
                    return Math.Max(1, mainLoadCount); // se la combinazione è SLE si considera 1 combinazione per carico principale. 

                default:
                    break;
            }

            // SetListForCombination also picks a main load by index for SLE_quasi_permanente, but
            // with the count of 1 returned here only index 0, the first main load, is ever
            // reached.
            return 1;
        }

        /// <summary>
        /// Splits load conditions into four lists, each in LoadConditions key order. The favourable
        /// and unfavourable lists take loads that have only that one flag set, and the two-way list
        /// takes loads with both flags. The main list takes every load with isMainLoad, regardless
        /// of the other flags, so a main load can also sit in one of the other three lists. A load
        /// with neither flag appears at most in the main list.
        /// </summary>
        private static  void SetLoadConditionProperties(SortedList<int, LoadCondition> LoadConditions, out List<LoadCondition> mainLoadCondition, out List<LoadCondition> favourableLoadCondition, out List<LoadCondition> unfavourableLoadCondition, out List<LoadCondition> favAndUnfavourableLoadCondition)
        {
            mainLoadCondition = new List<LoadCondition>();
            favourableLoadCondition = new List<LoadCondition>();
            unfavourableLoadCondition = new List<LoadCondition>();
            favAndUnfavourableLoadCondition = new List<LoadCondition>();


            foreach (var lc in LoadConditions.Values)
            {
                // Insert at Count appends, so each list keeps the iteration order of the sorted
                // list.
                if (lc.isFavourable == true && lc.isUnFavourable == false)
                {
                    favourableLoadCondition.Insert(favourableLoadCondition.Count, lc);
                }

                if (lc.isFavourable == false && lc.isUnFavourable == true)
                {
                    unfavourableLoadCondition.Insert(unfavourableLoadCondition.Count, lc);
                }

                if (lc.isMainLoad == true)
                {
                    mainLoadCondition.Insert(mainLoadCondition.Count, lc);
                }

                if (lc.isFavourable == true && lc.isUnFavourable == true)
                {
                    favAndUnfavourableLoadCondition.Insert(favAndUnfavourableLoadCondition.Count, lc);
                }

            }
        }

        /// <summary>
        /// Chooses the coefficient kind for one load in one row. Non-bridge models go straight to
        /// SetCombinationCoefficientDataFull, which looks only at the action code and the limit
        /// state. Bridge models first look up a schema coefficient for vehicle-related loads. The
        /// schema type may override the main flag, or return early for vehicles in SLU_STR. Loads
        /// with a schema coefficient then take the _GC rules, and all others the plain bridge
        /// rules.
        /// </summary>
        private static  CombinationCoefficientData SetCombinationCoefficientData(ActionTable at, LoadCombination Lcombo, bool ismain, bool isfavourable, bool isunfavourable, bool isBridge, LoadCondition lc, Schema schema)
        {

            if (isBridge)
            {
                // search if Vehicle

                TypeDataEnum _gcType = TypeDataEnum.Number;

                bool _isGC = false;
                float _GC = 0.0f;

                // The load categories are tested in the order vehicle, serpeggio,
                // frenatura/avviamento, centrifuga, and the first match wins, taking that schema
                // coefficient and its type. Without a schema, or for other loads, _isGC stays
                // false.
                if (schema != null)
                {
                    if (lc.IsVehicle())
                    {
                        _isGC = true;
                        _GC = schema.VehicleCoeff;
                        _gcType = schema.VehicleCoeffTypeData;
                    }
                    else if (lc.IsSerpeggio())
                    {
                        _isGC = true;
                        _GC = schema.SerpeggioCoeff;
                        _gcType = schema.SerpeggioCoeffTypeData;
                    }
                    else if (lc.IsfrenaturaAvviamento())
                    {
                        _isGC = true;
                        _GC = schema.FrenaturaCoeff;
                        _gcType = schema.FrenaturaCoeffTypeData;
                    }
                    else if (lc.IsCentrifuga())
                    {
                        _isGC = true;
                        _GC = schema.CentrifugaCoeff;
                        _gcType = schema.CentrifugaCoeffTypeData;
                    }

                }



                if (schema != null)
                {
                    // For schema types TS1 to TS4, the frenatura/avviamento load is treated as
                    // main in SLU_STR and in the three non-BASE SLE states. In those SLE states a
                    // vehicle load is never main. Other schema types, and the BASE states, keep
                    // the ismain passed in.
                    if (schema.TypeSchema == TypeSchemaEnum.TS1 ||
                    schema.TypeSchema == TypeSchemaEnum.TS2 ||
                    schema.TypeSchema == TypeSchemaEnum.TS3 ||
                    schema.TypeSchema == TypeSchemaEnum.TS4)
                    {
                        if (Lcombo.LimitState == LimitStateEnum.SLU_STR)
                        {

                            // In SLU_STR a vehicle load returns here with a gamma _GC kind that
                            // carries the schema coefficient, whether or not it is the main load.
                            // It therefore skips the zero-coefficient return at the top of
                            // SetCombinationCoefficientDataBridge_GC. Any load not marked
                            // favourable gets the unfavourable kind.
                            if (lc.IsVehicle())
                            {
                                if (isfavourable)
                                {

                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, _GC, _gcType);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, _GC, _gcType);
                                }

                            }
                            else if (lc.IsfrenaturaAvviamento())
                            {
                                // ismain is a by-value parameter, so forcing it here changes only
                                // the flag passed on to the coefficient rules below, not the row's
                                // lists.
                                ismain = true;
                            }


                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_rara) // SLE RARA
                        {

                            // Demoting a vehicle load from main changes its _GC cell in SLE_rara
                            // from GC to Psi0_GC, and in SLE_frequente from Psi1_GC to Psi2_GC,
                            // even when SetListForCombination picked it as main.
                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsfrenaturaAvviamento())
                            {
                                ismain = true;
                            }

                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_frequente)
                        {
                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsfrenaturaAvviamento())
                            {
                                ismain = true;
                            }
                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_quasi_permanente)
                        {
                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsfrenaturaAvviamento())
                            {
                                ismain = true;
                            }
                        }

                    }
                    else if (schema.TypeSchema == TypeSchemaEnum.TS11 ||
                        schema.TypeSchema == TypeSchemaEnum.TS12 ||
                        schema.TypeSchema == TypeSchemaEnum.TS13 ||
                        schema.TypeSchema == TypeSchemaEnum.TS14)
                    {
                        // TS11 to TS14 follow the same pattern as TS1 to TS4, with the centrifuga
                        // load taking the place of the frenatura/avviamento load.
                        if (Lcombo.LimitState == LimitStateEnum.SLU_STR)
                        {

                            if (lc.IsVehicle())
                            {
                                if (isfavourable)
                                {

                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, _GC, _gcType);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, _GC, _gcType);
                                }

                            }
                            else if (lc.IsCentrifuga())
                            {
                                ismain = true;
                            }


                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_rara) // SLE RARA
                        {

                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsCentrifuga())
                            {
                                ismain = true;
                            }

                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_frequente)
                        {
                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsCentrifuga())
                            {
                                ismain = true;
                            }
                        }
                        else if (Lcombo.LimitState == LimitStateEnum.SLE_quasi_permanente)
                        {
                            if (lc.IsVehicle())
                            {
                                ismain = false;
                            }
                            else if (lc.IsCentrifuga())
                            {
                                ismain = true;
                            }
                        }

                    }
                }


                // _isGC is true only for vehicle-related loads under a schema. Such loads go to
                // the _GC rules, which store _GC and _gcType in the cell; all others use the plain
                // bridge rules.
                if (!_isGC)
                {
                    return SetCombinationCoefficientDataBridge(at, Lcombo, ismain, isfavourable, isunfavourable, lc);
                }
                else
                {
                    return SetCombinationCoefficientDataBridge_GC(at, Lcombo, ismain, isfavourable, isunfavourable, lc, _GC, _gcType);
                }


            }
            else // standard
            {
                // Outside bridge models, the schema, the load's category, isunfavourable and the
                // BASE distinction play no role; only the action code, the limit state and the
                // main and favourable flags decide.
                return SetCombinationCoefficientDataFull(at, Lcombo.LimitState, ismain, isfavourable, isunfavourable);
            }





        }

        /// <summary>
        /// Plain bridge rules, keyed first by the trimmed action code and then by limit state. For
        /// the listed codes, most limit states come as a BASE variant and a variant without BASE.
        /// Vehicle, serpeggio, frenatura and centrifuga loads get 0 in the BASE states, and other
        /// loads get 0 in the states without BASE. Codes that are not listed get 0.
        /// </summary>
        private static CombinationCoefficientData SetCombinationCoefficientDataBridge(ActionTable at, LoadCombination Lcombo, bool ismain, bool isfavourable, bool isunfavourable, LoadCondition lcond)
        {
            var typeComb = Lcombo.LimitState;

            var shortName = at.ShortName;
            // Trimmed so that codes stored with padding still match the case labels; the
            // comparison stays case-sensitive.
            shortName = shortName.Trim();
            bool isVehicleOrSerpeggioOrFrenaturaOrCentrifuga = lcond.IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga();

            switch (shortName)
            {
                // pesi, spostamenti forzati, sisma

                case "G1":
                case "G2":
                case "G3":
                case "P":
                case "B":


                    // For G1, G2, G3, P and B, the SLE states use fixed numbers instead of psi
                    // factors: 1 for the load group that belongs to that state and 0 for the other
                    // group. The SLU states use gamma factors, favourable only when isfavourable
                    // is set. Any other limit state, such as Eccezionale, gives 1.
                    switch (typeComb)
                    {
                        //  SLE Eccezionali
                        case LimitStateEnum.SLE_rara_BASE:
                        case LimitStateEnum.SLE_frequente_BASE:
                        case LimitStateEnum.SLE_quasi_permanente_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                            }
                        //  CASO SPECIALE
                        case LimitStateEnum.SLE_rara:
                        case LimitStateEnum.SLE_frequente:
                        case LimitStateEnum.SLE_quasi_permanente:
                            // The reverse of the BASE states above: here vehicle-related loads get
                            // 1 and all others 0, so each load of these codes counts in exactly
                            // one of each pair of SLE variants.
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                        // combinazioni STR e GEO
                        case LimitStateEnum.SLU_STR_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                            }

                        case LimitStateEnum.SLU_STR:

                            // SLU_STR keeps only vehicle-related loads and SLU_STR_BASE only the
                            // others; the GEO pair below makes the same split with GEO gammas.
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                            }


                        case LimitStateEnum.SLU_GEO_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                            }
                        case LimitStateEnum.SLU_GEO:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                            }

                        default:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);

                    }


                // azione di preestresso.
                case "A":
                    // Code A counts only in NEW_SLE_PREST, with a fixed 1, and is 0 in every other
                    // state, whatever the load's category.
                    if (typeComb == LimitStateEnum.NEW_SLE_PREST)
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }


                // dilatazioni termiche
                case "E":
                    // Code E counts only in Eccezionale, with a fixed 1, and is 0 elsewhere.
                    if (typeComb == LimitStateEnum.Eccezionale)
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }


                // azioni nella corsia di progetto e altre
                case "Q":
                case "Qv":
                case "Qf":
                case "Qs":
                case "Qc":
                case "E4":


                    // For these codes the SLE states use psi factors. The rare state gives Psi0.
                    // The frequent state gives Psi1 to the main load and Psi2 to the others, and
                    // the quasi-permanent state gives Psi2. In SLU the main load takes the gamma
                    // factor alone and the others gamma times Psi0. The BASE and non-BASE variants
                    // differ only in which load category is zeroed.
                    switch (typeComb)
                    {
                        case LimitStateEnum.SLE_rara_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            // Unlike SetCombinationCoefficientDataFull, the rare states give Psi0
                            // to the main load too, instead of a fixed 1.
                            return new CombinationCoefficientData(TypeDataEnum.Psi0, 0.0f, TypeDataEnum.Number);

                        case LimitStateEnum.SLE_frequente_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi1, 0.0f, TypeDataEnum.Number);
                            }

                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);



                        case LimitStateEnum.SLE_quasi_permanente_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }


                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);

                        // CASO SPECIALE

                        case LimitStateEnum.SLE_rara:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            return new CombinationCoefficientData(TypeDataEnum.Psi0, 0.0f, TypeDataEnum.Number);

                        case LimitStateEnum.SLE_frequente:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi1, 0.0f, TypeDataEnum.Number);
                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);



                        case LimitStateEnum.SLE_quasi_permanente:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);



                        case LimitStateEnum.SLU_STR_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }

                        case LimitStateEnum.SLU_STR:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }

                        case LimitStateEnum.SLU_GEO_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }


                        case LimitStateEnum.SLU_GEO:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }

                        // Eccezionale and NEW_SLE_PREST give Psi2 to every load of these codes,
                        // whatever its category or main flag.
                        case LimitStateEnum.Eccezionale:
                        case LimitStateEnum.NEW_SLE_PREST:
                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);

                        default:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);

                    }

                // default per tutte le altre azioni che ci dimenticheremo
                default:


                    // Any action code not listed gets 0 in every limit state.
                    return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);

            }
        }

        /// <summary>
        /// Bridge rules for vehicle-related loads that have a schema coefficient GC of type GCtype.
        /// The structure follows SetCombinationCoefficientDataBridge, but the cells hold GC as
        /// Value and GCtype as SecondTypeData, and use the _GC kinds. GetCoefficient then
        /// multiplies the gamma or psi factor by the schema factor. A zero GC makes every cell a
        /// plain 0.
        /// </summary>
        private static CombinationCoefficientData SetCombinationCoefficientDataBridge_GC(ActionTable at, LoadCombination Lcombo, bool ismain, bool isfavourable, bool isunfavourable, LoadCondition lcond, float GC, TypeDataEnum GCtype)
        {
            // azioni base dipendenti da GC ms GC ha segno
            if (GC == 0.0f)
            {
                // A zero schema coefficient short-circuits to Number 0, which
                // CheckMainLoadCondition_ZeroCoefficient counts as a zero cell. Every later return
                // can therefore assume GC is non-zero.
                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
            }

            var typeComb = Lcombo.LimitState;

            bool isVehicleOrSerpeggioOrFrenaturaOrCentrifuga = lcond.IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga();

            switch (at.ShortName.Trim())
            {
                // pesi, spostamenti forzati, sisma

                case "G1":
                case "G2":
                case "P":
                case "B":


                    // Only G1, G2, P and B are listed here, so a G3 action reaching this method
                    // falls to the outer default and gets 0. In the SLE states these codes use
                    // fixed numbers that ignore GC: 1 in the BASE states and 0 otherwise.
                    switch (typeComb)
                    {
                        //  SLE Eccezionali
                        case LimitStateEnum.SLE_rara_BASE:
                        case LimitStateEnum.SLE_frequente_BASE:
                        case LimitStateEnum.SLE_quasi_permanente_BASE:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);

                        //  CASO SPECIALE
                        case LimitStateEnum.SLE_rara:
                        case LimitStateEnum.SLE_frequente:
                        case LimitStateEnum.SLE_quasi_permanente:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);


                        // combinazioni STR E GEO
                        case LimitStateEnum.SLU_STR_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                // This return keeps GCtype as the second kind, which
                                // GetCoefficient ignores for a Number cell, so the cell still
                                // evaluates to 0.
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, GCtype);
                            }

                            // Example: GammaUnfavSTR_GC with GammaUnfavSTR 1.35, GC 0.8 and GCtype
                            // Number evaluates in GetCoefficient to 1.35 * 0.8 = 1.08. With GCtype
                            // Psi0, the stored GC is not used and the result is 1.35 * Psi0.
                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, GC, GCtype);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, GC, GCtype);
                            }

                        case LimitStateEnum.SLU_STR:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, GC, GCtype);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, GC, GCtype);
                            }


                        case LimitStateEnum.SLU_GEO_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_GC, GC, GCtype);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_GC, GC, GCtype);
                            }
                        case LimitStateEnum.SLU_GEO:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_GC, GC, GCtype);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_GC, GC, GCtype);
                            }

                        default:
                            // Other limit states give a Number cell with Value GC, so
                            // GetCoefficient returns GC itself; the GCtype kept as second kind is
                            // not applied to a Number cell.
                            return new CombinationCoefficientData(TypeDataEnum.Number, GC, GCtype);

                    }

                // azione di preestresso.
                case "A":
                    if (typeComb == LimitStateEnum.NEW_SLE_PREST)
                    {
                        // Code A returns GC as a plain number only in NEW_SLE_PREST; code E below
                        // does the same in Eccezionale.
                        return new CombinationCoefficientData(TypeDataEnum.Number, GC, GCtype);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }


                // dilatazioni termiche
                case "E":
                    if (typeComb == LimitStateEnum.Eccezionale)
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, GC, GCtype);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }


                // azioni nella corsia di progetto e altre
                case "Q":
                case "Qv":
                case "Qf":
                case "Qs":
                case "Qc":
                case "E4":


                    switch (typeComb)
                    {
                        case LimitStateEnum.SLE_rara_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            // In the SLE states of these codes, the psi kind becomes its _GC form
                            // and so multiplies psi by the schema factor. For example, Psi0_GC
                            // with Psi0 0.75, GC 0.5 and GCtype Number evaluates to 0.375.
                            return new CombinationCoefficientData(TypeDataEnum.Psi0_GC, GC, GCtype);

                        case LimitStateEnum.SLE_frequente_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi1_GC, GC, GCtype);
                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi2_GC, GC, GCtype);



                        case LimitStateEnum.SLE_quasi_permanente_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }


                            return new CombinationCoefficientData(TypeDataEnum.Psi2_GC, GC, GCtype);


                        case LimitStateEnum.SLE_rara:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                // Only in this state does the main load differ in the SLE rows.
                                // Its GC kind evaluates to 1 times the schema factor, while the
                                // other loads get Psi0 times it.
                                return new CombinationCoefficientData(TypeDataEnum.GC, GC, GCtype);

                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi0_GC, GC, GCtype);




                        case LimitStateEnum.SLE_frequente:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi1_GC, GC, GCtype);
                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi2_GC, GC, GCtype);



                        case LimitStateEnum.SLE_quasi_permanente:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }
                            return new CombinationCoefficientData(TypeDataEnum.Psi2_GC, GC, GCtype);


                        case LimitStateEnum.SLU_STR_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            // In SLU the main load gets gamma times the schema factor, and the
                            // other loads gamma times Psi0 times the schema factor. Favourable is
                            // chosen only when isfavourable is set.
                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, GC, GCtype);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_Psi0_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_Psi0_GC, GC, GCtype);
                                }

                            }

                        case LimitStateEnum.SLU_STR:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_GC, GC, GCtype);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_Psi0_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_Psi0_GC, GC, GCtype);
                                }

                            }

                        case LimitStateEnum.SLU_GEO_BASE:
                            if (isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_GC, GC, GCtype);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_Psi0_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_Psi0_GC, GC, GCtype);
                                }

                            }

                        case LimitStateEnum.SLU_GEO:
                            if (!isVehicleOrSerpeggioOrFrenaturaOrCentrifuga)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                            }

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_GC, GC, GCtype);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_Psi0_GC, GC, GCtype);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_Psi0_GC, GC, GCtype);
                                }

                            }

                        case LimitStateEnum.Eccezionale:
                        case LimitStateEnum.NEW_SLE_PREST:
                            // Eccezionale and NEW_SLE_PREST give Psi2 times the schema factor to
                            // every load of these codes.
                            return new CombinationCoefficientData(TypeDataEnum.Psi2_GC, GC, GCtype);


                        default:
                            return new CombinationCoefficientData(TypeDataEnum.Number, GC, GCtype);

                    }

                // default per tutte le altre azioni che ci dimenticheremo
                default:


                    // Unlisted action codes get a plain 0 even when the schema coefficient is
                    // non-zero.
                    return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);

            }
        }

        /// <summary>
        /// Coefficient rules for models that are not bridge models. They depend only on the trimmed
        /// action code, the limit state and the main and favourable flags, and each BASE state
        /// behaves like its plain counterpart wherever a case names both. Codes other than G1, G2,
        /// P, A, E and Q, such as B, G3 or Qv, get 0.
        /// </summary>
        private static CombinationCoefficientData SetCombinationCoefficientDataFull(ActionTable at, LimitStateEnum typeComb, bool ismain, bool isfavourable, bool isunfavourable)
        {
            switch (at.ShortName.Trim())
            {
                // pesi, spostamenti forzati, sisma
                case "G1":
                case "G2":
                case "P":


                    // Codes G1, G2 and P take the STR or GEO gamma in SLU, favourable only when
                    // isfavourable is set. They take a fixed 1 in every other limit state, so in
                    // the SLE states they are always fully counted.
                    switch (typeComb)
                    {
                        case LimitStateEnum.SLU_STR:
                        case LimitStateEnum.SLU_STR_BASE:
                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                            }

                        case LimitStateEnum.SLU_GEO:
                        case LimitStateEnum.SLU_GEO_BASE:
                            if (isfavourable)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);
                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                            }
                        default:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                    }


                // azione di preestresso.
                case "A":
                    if (typeComb == LimitStateEnum.NEW_SLE_PREST)
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }

                // dilatazioni termiche
                case "E":
                    if (typeComb == LimitStateEnum.Eccezionale)
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);
                    }
                    else
                    {
                        return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);
                    }

                // azioni nella corsia di progetto e altre
                case "Q":
                    // For code Q in SLU, the main load takes gamma and the others gamma times
                    // Psi0. In SLE_rara the main load gets a fixed 1 and the others Psi0. In
                    // SLE_frequente the main load gets Psi1 and the others Psi2.
                    switch (typeComb)
                    {

                        case LimitStateEnum.SLU_STR:
                        case LimitStateEnum.SLU_STR_BASE:
                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavSTR_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavSTR_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }
                        case LimitStateEnum.SLU_GEO:
                        case LimitStateEnum.SLU_GEO_BASE:

                            if (ismain)
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO, 0.0f, TypeDataEnum.Number);
                                }

                            }
                            else
                            {
                                if (isfavourable)
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaFavGEO_Psi0, 0.0f, TypeDataEnum.Number);

                                }
                                else
                                {
                                    return new CombinationCoefficientData(TypeDataEnum.GammaUnfavGEO_Psi0, 0.0f, TypeDataEnum.Number);
                                }

                            }

                        case LimitStateEnum.SLE_rara:
                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);

                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi0, 0.0f, TypeDataEnum.Number);

                            }

                        case LimitStateEnum.SLE_frequente:
                            if (ismain)
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi1, 0.0f, TypeDataEnum.Number);

                            }
                            else
                            {
                                return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);
                            }
                        // Quasi-permanent, Eccezionale and NEW_SLE_PREST give Psi2 to every Q
                        // load. The BASE SLE states and any other state fall to the default of 1.
                        case LimitStateEnum.SLE_quasi_permanente:
                        case LimitStateEnum.Eccezionale:
                        case LimitStateEnum.NEW_SLE_PREST:
                            return new CombinationCoefficientData(TypeDataEnum.Psi2, 0.0f, TypeDataEnum.Number);
                        default:
                            return new CombinationCoefficientData(TypeDataEnum.Number, 1.0f, TypeDataEnum.Number);

                    }

                // default per tutte le altre azioni che ci dimenticheremo
                default:


                    // Unlisted codes contribute nothing in any limit state.
                    return new CombinationCoefficientData(TypeDataEnum.Number, 0.0f, TypeDataEnum.Number);

            }
        }

        /// <summary>
        /// Decodes the combination index i into a main load and a favourable or unfavourable choice
        /// for each two-way load. For SLU STR and GEO, step = Ncomb / number of main loads. i /
        /// step selects the main load, and bit j of i % step selects the side of two-way load j.
        /// Other states only select the main load by index i.
        /// </summary>
        private static  void SetListForCombination(int i, int Ncomb, LoadCombination comb, List<LoadCondition> mainLoadCondition,
            List<LoadCondition> favourableLoadCondition, List<LoadCondition> unfavourableLoadCondition, List<LoadCondition> favAndUnfavourableLoadCondition,
            out LoadCondition mainLoadToConsider, out List<LoadCondition> favourableLoadConditionToConsider, out List<LoadCondition> unfavourableLoadConditionToConsider)
        {
            // Fresh output lists are created on every call, except in the SLE states, where the
            // unfavourable output becomes the caller's own list.
            favourableLoadConditionToConsider = new List<LoadCondition>();
            unfavourableLoadConditionToConsider = new List<LoadCondition>();

            mainLoadToConsider = null;




            int j = 0;
            int twoWayLoadsLeft = 0;

            int mainLoadGroups, step;

            switch (comb.LimitState)
            {
                // casi SLU, CASO STR e GEO
                case LimitStateEnum.SLU_STR:
                case LimitStateEnum.SLU_GEO:

                    // SUDDIVIDO I CARICHI PRINCIPALI POSSIBILI NELLE COMBINAZIONI DA FARE
                    mainLoadGroups = Math.Max(1, mainLoadCondition.Count);
                    // step is the number of favourable/unfavourable patterns per main load. Ncomb
                    // must be at least mainLoadGroups, or step becomes 0 and the division below
                    // throws. With main loads present and Ncomb from SetNumberOfCombination, step
                    // is 2 to the power of the number of two-way loads. With no main loads Ncomb
                    // and step are both 1, so only the pattern with every two-way load
                    // unfavourable is generated.
                    step = Ncomb / mainLoadGroups;
                    // With no main loads, or an index past the main list, mainLoadToConsider stays
                    // null and no load is treated as main. Example: 2 main loads and 1 two-way
                    // load give Ncomb 4 and step 2; i = 3 selects main load 1 and pattern 3 % 2 =
                    // 1.
                    if (mainLoadCondition.Count() > (i / step))
                    {
                        mainLoadToConsider = mainLoadCondition[i / step];
                    }

                    // TUTTE LE UNFAVOURABLE CONSIDERATE

                    foreach (var u in unfavourableLoadCondition)
                    {
                        // Loads with a single flag appear in every row, always on their fixed
                        // side.
                        unfavourableLoadConditionToConsider.Insert(unfavourableLoadConditionToConsider.Count, u);
                    }

                    // TUTTE LE FAVOURABLE CONSIDERATE

                    foreach (var u in favourableLoadCondition)
                    {
                        favourableLoadConditionToConsider.Insert(favourableLoadConditionToConsider.Count, u);
                    }

                    // QUELLE FAVOURABLE E SFAV CONSIDERO A SECONDA DI i

                    twoWayLoadsLeft = favAndUnfavourableLoadCondition.Count;

                    // The counter starts at the number of two-way loads and goes down by one for
                    // each load. The load at index j is favourable when bit j of i % step is set.
                    // For example, with 2 two-way loads and i % step = 1, load 0 is favourable
                    // and load 1 is unfavourable.
                    while (twoWayLoadsLeft >= 1)
                    {

                        if ((((i % step) >> j) & 1) == 1)
                        {
                            favourableLoadConditionToConsider.Insert(favourableLoadConditionToConsider.Count, favAndUnfavourableLoadCondition[j]);
                        }
                        else
                        {
                            unfavourableLoadConditionToConsider.Insert(unfavourableLoadConditionToConsider.Count, favAndUnfavourableLoadCondition[j]);
                        }

                        // Continuing the example: pattern 1 puts the one two-way load in the
                        // favourable list, and pattern 0 puts it in the unfavourable list. When
                        // there are main loads, each side assignment occurs exactly once across
                        // the step patterns of one main load.
                        twoWayLoadsLeft -= 1;
                        j++;
                    }

                    break;



                //CASO SLE RARA E FREQUENTE QUASI STATICA
                case LimitStateEnum.SLE_rara:
                case LimitStateEnum.SLE_frequente:
                case LimitStateEnum.SLE_quasi_permanente:
                    // The SLE states pick the main load by index i alone. Favourable and two-way
                    // loads are not listed, so the favourable output stays empty.
                    if (mainLoadCondition.Count() > (i))
                    {
                        mainLoadToConsider = mainLoadCondition[i];
                    }
                    // Assigns the caller's list itself rather than a copy, so a caller must not
                    // modify the returned unfavourable list.
                    unfavourableLoadConditionToConsider = unfavourableLoadCondition;
                    break;




                // Any other limit state, including all BASE states, gets no main load and empty
                // favourable and unfavourable lists, so every row of such a combination is built
                // with all flags false.
                default:
                    break;
            }



        }

    }
}
