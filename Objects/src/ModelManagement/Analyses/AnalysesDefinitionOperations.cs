/*
 * Reads the stored W value of an analysis state from the database, and builds the header row and
 * value rows of an Excel input table for analysis definitions. GetW_OldWay first decides whose
 * saved solution to read. A seismic analysis uses the state of its initial (parent) analysis, and
 * any other analysis uses its own state. When a value is found, it is also written into the Fo
 * field of the requested state, so the call changes the shared collections as well as returning a
 * number. The two input-table methods keep the same seven-column order.
 */
using DBModelManager;
using ExcelLibrary.Excel;
using ModelLibrary;
using Objects.Analyses;
using System.Collections.Generic;
using UtilityLibrary.Tipi;

namespace ModelManagement.Analyses
{
    public static class AnalysesDefinitionOperations
    {        
        /// <summary>
        /// Convenience overload that unpacks the state's analysis key and combination and delegates
        /// to the main method.
        /// </summary>
        public static double GetW_OldWay(Collections _collections, AnalysisState st, string PathSessionDir)
        {
            return GetW_OldWay(_collections, st.AnalysisKey, st.Combination, PathSessionDir);
        }

        public static double GetW_OldWay(
            Collections _collections,
            int AnalysisKey,
            int Combination,
            string PathSessionDir)
        {
            // Starts at 0 rather than null, so the method returns 0 whenever no database read
            // happens. Only the database call can turn it into null.
            double? result = 0;

            Analysis analysis = _collections.Analyses[AnalysisKey];
            // A seismic analysis reads W from the state of the initial analysis and initial
            // combination it starts from. If the parent analysis or its state is missing, or that
            // state has not been executed, result stays 0.
            if (analysis.IsSeismic)
            {
                //provo a vedere se riesco a prendere
                //la soluzione dell'analisi padre
                if (_collections.Analyses.ContainsKey(analysis.InitialAnalysisKey))
                {
                    Analysis aPadre = _collections.Analyses[analysis.InitialAnalysisKey];
                    LoadFunction lf = _collections.LoadFunctions[aPadre.LoadFunctionKey];

                    if (aPadre.States.ContainsKey(analysis.InitialCombinationAnalysisKey))
                    {
                        AnalysisState stP = aPadre.States[analysis.InitialCombinationAnalysisKey];
                        if (stP.IsExecuted())
                        {
                            //posso ottenere W da DB (è salvato)
                            dbModelManager db = new dbModelManager();
                            result = db.GetW(
                                aPadre,
                                lf,
                                PathSessionDir,
                                stP.AnalysisKey,
                                stP.Combination);

                            if (result != null)
                            {
                                // The value read for the parent's state is stored on the seismic
                                // analysis's own state at Combination, not on the parent.
                                analysis.States[Combination].Fo = (float)result;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only an executed state is looked up. Otherwise 0 is returned and Fo is left
                // unchanged.
                if (analysis.States[Combination].IsExecuted())
                {
                    LoadFunction lf = _collections.LoadFunctions[analysis.LoadFunctionKey];

                    dbModelManager _dbModelManager = new dbModelManager();
                    result = _dbModelManager.GetW(
                        analysis,
                        lf,
                        PathSessionDir,
                        AnalysisKey,
                        Combination);

                    if (result != null)
                    {
                        analysis.States[Combination].Fo = (float)result;
                    }
                }
            }

            // A null from the database reaches the caller as 0, so 0 covers both a real zero and a
            // missing value.
            if (result != null)
            {
                return (double)result;
            }

            return 0;
        }

        public static List<ExcelHeader> GetExcelHeadersInput()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Start_Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Load_Combination", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Seismic", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Direction", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Distribution", ExcelHeaderTypeEnum.String)
            };
        }

        public static List<object> GetExcelInputValues(
            Collections collections,
            Analysis m,
            SortedList<int, Analysis> Analysis,
            SortedList<int, Objects.Loads.LoadCombination> LoadCombination)
        {
            List<object> li = new List<object>();
            // A null analysis yields an empty row. Otherwise the row holds exactly seven values in
            // header order.
            if (m != null)
            {
                li.Add(m.Name);
                li.Add(m.Description);

                // Keys not found in the supplied lists write "-" in place of a name, so every row
                // keeps seven cells.
                if (Analysis.ContainsKey(m.InitialAnalysisKey))
                {
                    li.Add(Analysis[m.InitialAnalysisKey].Name);
                }
                else
                {
                    li.Add("-");
                }

                if (LoadCombination.ContainsKey(m.LoadCombinationKey))
                {
                    li.Add(LoadCombination[m.LoadCombinationKey].Name);
                }
                else
                {
                    li.Add("-");
                }

                li.Add(m.IsSeismic);
                li.Add(m.GetDirectionAsString());
                li.Add(m.TypeLoadDistribution);
            }
            return li;
        }
    }
}
