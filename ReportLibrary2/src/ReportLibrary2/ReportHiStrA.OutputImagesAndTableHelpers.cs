/*
 * Builds the output tables and captioned figures of a structural analysis report from the model's
 * collections and stored results, together with shared helpers that lay out those tables. Each
 * table method follows one order: CreateTab makes empty columns, AddMainColumn appends header
 * labels, and AddUnitsColumn appends a unit row and stores each column's conversion factor. SetRow
 * then converts, rounds and appends one data row per element, while the progress bar advances. The
 * Tables…Output iterators yield a table only when it is in tableselected and its element count is
 * above zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement;
using ModelManagement.Analyses;
using Objects;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.ElementStates;
using Objects.GeneratedObjects.Springs;
using Objects.Loads;
using Objects.Others;
using ReportBase;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using static TeltaZo.Defs;

namespace ReportLibrary2
{
    internal partial class ReportHiStrA : ReportBase.ReportBase
    {
        #region Output

        /// <summary>
        /// Lists, for every quad, the global forces and moments of each interface attached to each
        /// of its sides, one row per interface. Two header rows form a grouped header.
        /// </summary>
        private Table QuadsStressEdges()
        {
            int ncol = 9;
            // Tabella
            Table tab = CreateTab(ncol, "Tensione sui Lati dei Quad", "StileTab", "TitoloTab");

            // Intestazione
            AddMainColumn(ref tab,
                "Quad", "Lato", "",
                "Fx", "Fy", "Fz", "Mx", "My", "Mz");

            // The 2 on the Lato cell makes it cover both the Id and Interfaccia labels of the
            // header row appended next.
            SetColSpanHeader(ref tab, 1, 2, 1, 1, 1, 1, 1, 1, 1);

            AddMainColumn(ref tab,
                "", "Id", "Interfaccia",
                "", "", "", "", "", "");

            // Quad and the six result cells get rowspan 2 so they reach through the second header
            // row; Lato and the cell after it keep 1 so the Id and Interfaccia labels show below.
            SetRowSpanHeader(ref tab, 2, 1, 1, 2, 2, 2, 2, 2, 2);

            // The three identifier columns are given no unit here, so SetRow leaves their values
            // unconverted and unrounded; forces and moments are converted to the UnitsKNm set.
            AddUnitsColumn(ref tab, new object[] { null, null, null,
                     DimensionalFigureEnum.Force,
                     DimensionalFigureEnum.Force,
                     DimensionalFigureEnum.Force,
                     DimensionalFigureEnum.Moment,
                     DimensionalFigureEnum.Moment,
                     DimensionalFigureEnum.Moment },
                                                    new UnitSet[] { UnitsKNm, UnitsKNm, UnitsKNm,
                     UnitsKNm,
                     UnitsKNm,
                     UnitsKNm,
                     UnitsKNm,
                     UnitsKNm,
                     UnitsKNm });

            int count = 0;
            // Starts the progress bar at zero out of the quad count; each finished quad advances
            // it by one.
            reportManager.OnProgressBar(true, count, _model.Collections.Quads.Count, "");


            foreach (Quad q in _model.Collections.Quads.Values)
            {
                bool isFirstRow = true;

                // q.Interfaces holds one list of interface keys per side; j + 1 is the 1-based
                // side number shown in the Id column, e.g. the third side (j = 2) prints 3.
                for (int j = 0; j < q.Interfaces.Length; j++)
                {
                    foreach (int i in q.Interfaces[j])
                    {

                        // A key that resolves to no Interface is skipped and adds no row.
                        Interface inter = _model.Collections.Interfaces.Get(i).GetAs<Interface>();
                        if (inter == null)
                            continue;

                        Vector3 stressF = inter.Status.GlobalForces;
                        Vector3 stressM = inter.Status.GlobalBendingMoments;
                        Row row = SetRow(ref tab, q.Key, (j + 1), i,
                           stressF.X, stressF.Y, stressF.Z, stressM.X, stressM.Y, stressM.Z);

                        // Only the quad's first written row gets a rowspan on its Quad cell, equal
                        // to GetNumOfInterfaces, so the key appears once beside all its interface
                        // rows; isFirstRow stays true until a row is actually written.
                        if (isFirstRow)
                        {
                            SetRowSpanDataRow(ref row, q.GetNumOfInterfaces(), 1, 1, 1, 1, 1, 1, 1, 1);
                        }
                        isFirstRow = false;
                    }
                }
                // Advances after each quad, including quads whose interfaces were all skipped.
                reportManager.OnProgressBar(false, ++count, _model.Collections.Quads.Count, "");
            }

            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Quad", "identificativo Quad corrente;");
                tab.legend.AddTitle("Lato", Alignment.Left);
                tab.legend.AddField(" Id", "indice del lato;");
                tab.legend.AddField(" Interfaccia", "identificativo dell'interfaccia afferente al lato i;");
                tab.legend.AddField("Fx", "sforzo sull'interfaccia corrente lungo la direzione X globale;");
                tab.legend.AddField("Fy", "sforzo sull'interfaccia corrente lungo la direzione Y globale;");
                tab.legend.AddField("Fz", "sforzo sull'interfaccia corrente lungo la direzione Z globale;");
                tab.legend.AddField("Mx", "momento sull'interfaccia corrente intorno all'asse X globale;");
                tab.legend.AddField("My", "momento sull'interfaccia corrente intorno all'asse Y globale;");
                tab.legend.AddField("Mz", "momento sull'interfaccia corrente intorno all'asse Z globale.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }

        /// <summary>
        /// One row per quad with its shear strain, its shear force and, for Coulomb02 and Coulomb03
        /// springs, the normal force.
        /// </summary>
        private Table QuadsShear()
        {
            int ncol = 4;
            // Tabella
            Table tab = CreateTab(ncol, "Comportamento a taglio dei Quad", "StileTab", "TitoloTab");

            // Intestazione
            AddMainColumn(ref tab,
                            "Quad", "Def-V", "V", "N");


            AddUnitsColumn(ref tab, new object[] { null, DimensionalFigureEnum.Pure,
                                                   DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Force
                                                  }, new UnitSet[] { UnitsKNm, UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm});

            // Decimals per column: 1 for the key, 5 for the small strain values, 3 for V and N;
            // the four entries match the four-cell rows, so SetRow keeps them instead of resetting
            // to 3.
            SetDecimalNumRow(1, 5, 3, 3);

            int count = 0;
            reportManager.OnProgressBar(true, count, _model.Collections.Quads.Count, "");

            foreach (Quad q in _model.Collections.Quads.Values)
            {

                // N keeps this value unless the spring is Coulomb02 or Coulomb03, whose N is read
                // from the spring.
                double N = TeltaZo.Defs.Null;

                switch (q.Spring.Type)
                {
                    case SpringTypeEnum.Coulomb02:
                        N = (q.Spring as SpringCoulomb02).N;

                        break;

                    case SpringTypeEnum.Coulomb03:
                        N = (q.Spring as SpringCoulomb03).N;

                        break;
                }

                // Def-V is U7 divided by the spring length, e.g. U7 = 0.002 with length 0.4 gives
                // 0.005. N is written unless it is NaN; in that case the cell holds the string
                // "-", which SetRow leaves as it is.
                SetRow(ref tab,
                    q.Key, q.U7 / q.Spring.Length, q.Spring.F, (!double.IsNaN(N)) ? N : "-");

                reportManager.OnProgressBar(false, ++count, _model.Collections.Quads.Count, "");
            }

            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Quad", "identificativo Quad corrente;");
                tab.legend.AddField("Def-V", "deformazione a taglio;");
                tab.legend.AddField("V", "sforzo di Taglio;");
                tab.legend.AddField("N", "sforzo Normale.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }

        

        /// <summary>
        /// Yields the selected quad tables lazily in a fixed order. Each table is built only when
        /// the caller enumerates to it, and none are built when QuadCount is zero.
        /// </summary>
        private IEnumerable<Table> TablesQuadOutput()
        {
            if (tableselected.Contains(ReportTableEnum.QuadGdispl))
                if (QuadCount > 0)
                    yield return QuadsGDispl();

            if (tableselected.Contains(ReportTableEnum.QuadNodeDispl))
                if (QuadCount > 0)
                    yield return QuadsNodeDispl();

            if (tableselected.Contains(ReportTableEnum.QuadStressEdges))
                if (QuadCount > 0)
                    yield return QuadsStressEdges();

            if (tableselected.Contains(ReportTableEnum.QuadShear))
                if (QuadCount > 0)
                    yield return QuadsShear();

        }



        /// <summary>
        /// One row per truss: strain, stress and, for spring types with yield data, the yield
        /// stresses and the plastic and residual strains. The strain columns have no unit, so their
        /// values pass through SetRow unconverted.
        /// </summary>
        private Table TrussResponce()
        {
            int ncol = 9;
            // Tabella
            Table tab = CreateTab(ncol, "Risposta Catene", "StileTab", "TitoloTab");

            // Intestazione
            AddMainColumn(ref tab,
                "Catena", "ε", "σ", "σ" + Sub("Yt"), "σ" + Sub("Yc"), "ε" + Sub("Pt"), "ε" + Sub("Pc"), "ε" + Sub("Rt"), "ε" + Sub("Rc"));

            AddUnitsColumn(ref tab, new object[] { null, null,
                                                 DimensionalFigureEnum.ForcePerSurface,
                                                 DimensionalFigureEnum.ForcePerSurface,
                                                 DimensionalFigureEnum.ForcePerSurface,
                                                  null,null,null,null},

                                                    SetUnitSetColumn(UnitsKNm, ncol));

            int count = 0;
            reportManager.OnProgressBar(true, count, TrussCount, "");

            foreach (Truss t in _model.Collections.Truss.Collection.Values)
            {
                // The spring database record and a state snapshot filled from the spring supply
                // the extra values used in the switch below.
                SpringDBclass sdb = SpringDBclass.GetSpringDBclassFromSpring(t.Spring);
                SpringStateDBclass spstate = new SpringStateDBclass();
                spstate.SetFromSpring(t.Spring, 0 ,0, t.TypeElem);

                var row = new List<object> { 
                                            t.Name,
                                            t.Spring.GetStrain(),
                                            t.Spring.GetStress()};

                // The four listed types share one branch through case fall-through. Index 0 feeds
                // the tension columns and index 1 the compression ones, matching the header order.
                switch (t.Spring.Type)
                {
                    case SpringTypeEnum.Coulomb02:
                    case SpringTypeEnum.Coulomb03:
                    case SpringTypeEnum.AD_Steel:

                    case SpringTypeEnum.AD_Bilinear:
                        // Stresses are forces over the truss area, e.g. Fy[0] = 200 over A = 0.01
                        // gives 20000 in base units before column conversion; strains are
                        // displacements over the spring length.
                        row.Add(spstate.Fy[0] / t.A);
                        row.Add(spstate.Fy[1] / t.A);
                        row.Add(spstate.Up[0] / t.Spring.Length);
                        row.Add(spstate.Up[1] / t.Spring.Length);

                        row.Add((sdb.Ur[0]) / t.Spring.Length);
                        row.Add((sdb.Ur[1]) / t.Spring.Length);
                        break;
                    default:
                        row.Add("-");
                        row.Add("-");
                        row.Add("-");
                        row.Add("-");
                        row.Add("-");
                        row.Add("-");
                        break;
                }

                // The row always has nine entries, three fixed plus six from either branch,
                // matching ncol.
                SetRow(ref tab, row.ToArray());

                reportManager.OnProgressBar(false, ++count, TrussCount, "");
            }

            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Catena", "identificativo della Catena corrente;");
                tab.legend.AddField("ε", "deformazione della Catena;");
                tab.legend.AddField("σ", "tensione nella Catena;");
                tab.legend.AddField("σ" + Sub("Yt"), "tensione di snervamento a trazione della catena;");
                tab.legend.AddField("σ" + Sub("Yc"), "tensione di snervamento a compressione della catena;");
                tab.legend.AddField("ε" + Sub("Pt"), "deformazione plastica a trazione cumulata della catena;");
                tab.legend.AddField("ε" + Sub("Pc"), "deformazione plastica a compressione cumulata della catena;");
                tab.legend.AddField("ε" + Sub("Rt"), "deformazione residua a trazione della catena;");
                tab.legend.AddField("ε" + Sub("Rc"), "deformazione residua a compressione della catena.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }


        /// <summary>
        /// Yields the truss response table only when it is selected and at least one truss exists;
        /// the table is built when enumerated.
        /// </summary>
        private IEnumerable<Table> TablesTrussOutput()
        {
            if (tableselected.Contains(ReportTableEnum.TrussResponce))
                if (TrussCount > 0)
                    yield return TrussResponce();

        }

        /// <summary>
        /// Prints the global forces and moments of every interface whose first parent is the
        /// restraint, one row per interface with the restraint name repeated.
        /// </summary>
        private Table RestraintsStress()
        {
            int ncol = 7;
            // Tabella
            Table tab = CreateTab(ncol, "Tensioni ai Vincoli", "StileTab", "TitoloTab");

            // Intestazione
            AddMainColumn(ref tab,
                "Vincolo", "Fx", "Fy", "Fz", "Mx", "My", "Mz");


            AddUnitsColumn(ref tab, new object[] { null, DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Moment,
                                                   DimensionalFigureEnum.Moment,
                                                   DimensionalFigureEnum.Moment
                                                  }, new UnitSet[] { UnitsKNm, UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm});


            int count = 0;
            reportManager.OnProgressBar(true, count, RestraintCount, "");

            foreach (Restraint rs in _model.Collections.Restraints.Collection.Values)
            

            {
                // Matches on both parent type and parent key, scanning the whole interface
                // collection for each restraint. ToList returns a list even when nothing matches,
                // so such a restraint adds no row but still advances the progress bar.
                if (_model.Collections.Interfaces.Collection.Values.Cast<Interface>().Where(x => x.ParentTypeElement1 == rs.TypeElem
                                                                                              && x.ParentElementKey1 == rs.Key).ToList() is List<Interface> inters)
                {
                    if (inters != null)
                    {
                        for (int j = 0; j < inters.Count; j++)
                        {
                            Vector3 stressF = inters[j].Status.GlobalForces;
                            Vector3 stressM = inters[j].Status.GlobalBendingMoments;
                            SetRow(ref tab,
                                rs.Name,
                                    stressF.X, stressF.Y, stressF.Z,
                                    stressM.X, stressM.Y, stressM.Z);
                        }
                    }
                }

                reportManager.OnProgressBar(false, ++count, RestraintCount, "");

            }

            

            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Vincolo", "identificativo del vincolo corrente;");
                tab.legend.AddField("Fx", "sforzo sul vincolo lungo la direzione X globale;");
                tab.legend.AddField("Fy", "sforzo sul vincolo lungo la direzione Y globale;");
                tab.legend.AddField("Fz", "sforzo sul vincolo corrente lungo la direzione Z globale;");
                tab.legend.AddField("Mx", "momento sul vincolo intorno all'asse X globale;");
                tab.legend.AddField("My", "momento sul vincolo intorno all'asse Y globale;");
                tab.legend.AddField("Mz", "momento sul vincolo intorno all'asse Z globale.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }

        private IEnumerable<Table> TablesRestraintOutput()
        {
            if (tableselected.Contains(ReportTableEnum.RestraintStress))
                if (RestraintCount > 0)
                    yield return RestraintsStress();

        }


        /// <summary>
        /// Uses the same layout and interface lookup as RestraintsStress, applied to fibers: one
        /// row per interface whose first parent is the fiber, with the fiber name repeated.
        /// </summary>
        private Table FibersStress()
        {
            int ncol = 7;
            // Tabella
            Table tab = CreateTab(ncol, "Tensioni nelle Fibre", "StileTab", "TitoloTab");

            // Intestazione
            AddMainColumn(ref tab,
                "Fibra", "Fx", "Fy", "Fz", "Mx", "My", "Mz");


            AddUnitsColumn(ref tab, new object[] { null, DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Force,
                                                   DimensionalFigureEnum.Moment,
                                                   DimensionalFigureEnum.Moment,
                                                   DimensionalFigureEnum.Moment
                                                  }, new UnitSet[] { UnitsKNm, UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm,
                                                   UnitsKNm});


            int count = 0;
            reportManager.OnProgressBar(true, count, FiberCount, "");

            foreach (Fiber fb in _model.Collections.Fibers.Collection.Values)

            {
                // As for restraints, a fiber with no matching interface writes no row.
                if (_model.Collections.Interfaces.Collection.Values.Cast<Interface>().Where(x => x.ParentTypeElement1 == fb.TypeElem
                                                                                              && x.ParentElementKey1 == fb.Key).ToList() is List<Interface> inters)
                {
                    if (inters != null)
                    {
                        for (int j = 0; j < inters.Count; j++)
                        {
                            Vector3 stressF = inters[j].Status.GlobalForces;
                            Vector3 stressM = inters[j].Status.GlobalBendingMoments;
                            SetRow(ref tab,
                                fb.Name,
                                    stressF.X, stressF.Y, stressF.Z,
                                    stressM.X, stressM.Y, stressM.Z);
                        }
                    }
                }

                reportManager.OnProgressBar(false, ++count, FiberCount, "");

            }

            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Fibra", "identificativo della fibra corrente;");
                tab.legend.AddField("Fx", "sforzo sulla fibra lungo la direzione X globale;");
                tab.legend.AddField("Fy", "sforzo sulla fibra lungo la direzione Y globale;");
                tab.legend.AddField("Fz", "sforzo sulla fibra corrente lungo la direzione Z globale;");
                tab.legend.AddField("Mx", "momento sulla fibra intorno all'asse X globale;");
                tab.legend.AddField("My", "momento sulla fibra intorno all'asse Y globale;");
                tab.legend.AddField("Mz", "momento sulla fibra intorno all'asse Z globale.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }

        private IEnumerable<Table> TablesFiberOutput()
        {
            if (tableselected.Contains(ReportTableEnum.FiberStress))
                if (FiberCount > 0)
                    yield return FibersStress();

        }

        /// <summary>
        /// Tabulates the push-over curve of the analysis in currentAn[0]. For each step it shows
        /// the load multiplier, the applied load and the displacement of each model point, all
        /// measured from the first stored sample. The column count is 3 plus ModeljointCount.
        /// </summary>
        private Table POCurvesData()
        {
            int ncol = 3 + ModeljointCount;
            // Tabella
            Table tab = CreateTab(ncol, "Dati delle curve Push-over", "StileTab", "TitoloTab");

            // Intestazione
            List<string> ColArray = new List<string> { "Passo", "λ", "F" };
            List<object> UolArray = new List<object> { null, null, DimensionalFigureEnum.Force };

            // Adds one U column per model point, named with its key, e.g. point 12 gives U12, in
            // the same collection order that fills the displacement columns later.
            foreach (ModelPoint p in _model.Collections.ModelPoints.Collection.Values)
            {
                ColArray.Add("U" + p.Key.ToString());
                UolArray.Add(DimensionalFigureEnum.Len);
            }

            AddMainColumn(ref tab, ColArray.ToArray());

            // Uses the UnitsKNcm set for every column, so the force and displacement columns are
            // shown in that set's units.
            AddUnitsColumn(ref tab, UolArray.ToArray(), SetUnitSetColumn(UnitsKNcm, ncol));

            double[] displacements = null;
            double[] forces = null;
            double[] loadMultipliers = null;
            double[,] pointDisplacements = null;

            // currentAn[0] holds the analysis state and currentAn[2] the last step to print; the
            // load direction comes from the analysis definition named by the state.
            AnalysisState analisyState = ((AnalysisState)currentAn[0]);
            
            Vector3 direction = _model.Collections.Analyses[analisyState.AnalysisKey].GetDirection();

            // When the state has no Fo yet, GetW_OldWay is called with the collections and stored
            // results before Fo is read again on the next line.
            if (analisyState.Fo == 0)
                AnalysesDefinitionOperations.GetW_OldWay(_model.Collections, analisyState, _model.DBresults);

            // A zero Fo falls back to 1 so the division never divides by zero; λ then equals the
            // shifted load.
            double fo = analisyState.Fo == 0 ? 1 : analisyState.Fo;

            

            int count = 0;
            reportManager.OnProgressBar(true, count, ModeljointCount, "");

            // pointIndex selects the displacement column of the current point. wvEnabled turns
            // false at the first point without usable data and stays false.
            int pointIndex = 0;
            bool wvEnabled = true;


            foreach (ModelPoint p in _model.Collections.ModelPoints.Collection.Values)
            {

                // displacements and forces are refreshed for each point; after the loop forces holds the
                // last point's series, which is reused as the load column.
                DBModelManager.dbOutputManager.GetPushOverDataFromDB(analisyState.AnalysisKey, analisyState.Combination,
                    p.Key, direction, out displacements, out forces);

                // Data is usable only when forces is non-empty and both series have the same
                // length. Once any point fails this test, later points are not processed and no
                // data rows are written.
                if (wvEnabled && forces != null && forces.Length > 0 && displacements != null && forces.Length == displacements.Length)
                {
                    // The arrays are sized from the first usable point's series length and the
                    // number of model points.
                    if (pointDisplacements == null)
                        pointDisplacements = new double[displacements.Length, _model.Collections.ModelPoints.Count];

                    if (loadMultipliers == null)
                        loadMultipliers = new double[forces.Length];

                    double displacementStart = displacements[0];
                    double forceStart = forces[0];

                    // Each sample is shifted by the first one so the curve starts at zero; λ is
                    // the shifted load over fo, rounded to 4 decimals. Example: forces 5, 15, 25
                    // with fo = 10 become 0, 10, 20 and λ becomes 0, 1, 2.
                    for (int i = 0; i < forces.Length; i++)
                    {
                        forces[i] = forces[i] - forceStart;
                        pointDisplacements[i, pointIndex] = displacements[i] - displacementStart;

                        loadMultipliers[i] = Math.Round(forces[i] / fo, 4);
                    }
                }
                else
                {
                    wvEnabled = false;
                }

                reportManager.OnProgressBar(false, ++count, ModeljointCount, "");
                pointIndex++;
            }





            if (wvEnabled && forces != null && pointDisplacements != null)
            {
                count = 0;
                reportManager.OnProgressBar(true, count, forces.Length, "");

                // Prints steps 0 through currentAn[2] inclusive. That value must stay below the
                // series length because it indexes forces, loadMultipliers and pointDisplacements
                // directly.
                for (int i = 0; i <= (int)currentAn[2]; i++)
                {
                    // Each row holds the step index, λ and the shifted load, followed by one
                    // displacement per model point.
                    var row = new List<object> { i, loadMultipliers[i], forces[i] };

                    for (int j = 0; j < pointDisplacements.GetLength(1); j++)
                    {
                        row.Add(pointDisplacements[i, j]);
                    }


                    SetRow(ref tab, row
                            .ToArray());

                    reportManager.OnProgressBar(false, ++count, forces.Length, "");
                }
            }






            // Aggiungi la legenda
            if (showReportLegend)
            {
                tab.legend.AddField("Passo", "passo dell'analisi indicato fino al passo di rappresentazione adottato;");
                tab.legend.AddField("λ", "moltiplicatore del carico applicato (F/W);");
                tab.legend.AddField("F", "carico applicato;");
                tab.legend.AddField("Ui", "spostamento dell'i-esimo punto di controllo.");
                tab.legend.style = "StileLegend";

            }

            return tab;
        }

        private IEnumerable<Table> TablesStructureOutput()
        {
            if (tableselected.Contains(ReportTableEnum.PushOver))
                if (AnalysisPOCount > 0)
                    yield return POCurvesData();

        }

        #endregion

        #region Report Authorized


        /// <summary>
        /// Fixed-name figure; returns null when the file is not in the report image folder.
        /// </summary>
        private Image ImageSPECTRAFIGURES()
        {
            return AddImageAndCaption("spectrumgraph.png", "Figura 5.2 - Spettri di progetto adottati");
        }

        private Image ImageVehicleLoads()
        {
            // Passes an explicit size of 16.5 by 2.74; the other fixed images keep the default
            // Image size.
            return AddImageAndCaption("vehicleload.png", "Figura 5.1 - Schema di carico del convoglio",16.5f,2.74f);
        }

        private Image ImageModel()
        {
            // Takes only the first model image, captioned as Figura 1.1. Returns null if there is
            // no entry or its file is missing.
            return AddImagesAndCaption(_model.ImageInfo, "Figura 1.").FirstOrDefault();
        }

        private IEnumerable<Image> ImagesModel()
        {
            // The same model image list, numbered under Figura 7 starting from 1.
            return AddImagesAndCaption(_model.ImageInfo, "Figura 7.");
        }

        private IEnumerable<Image> ImagesModal()
        {
            return AddImagesAndCaption(_model.ImageModalInfo, "Figura 8.");
        }

        private Image ImageFuso()
        {
            // Numbers this figure right after the eigenmode count, e.g. 6 modes give Figura 8.7;
            // the velocity check below uses count + 2.
            return AddImageAndCaption("fusograph.png", "Figura 8." + (NumOfEigenModes+1).ToString() + " - Fuso delle frequenze limite con indicazione della frequenza principale del ponte");
            
        }

        private Image ImageVelocityCheck()
        {
            return AddImageAndCaption("velocitycheckgraph.png", "Figura 8." + (NumOfEigenModes + 2).ToString() + " - Verifica di velocizzazione");
        }

        private IEnumerable<Image> ImagesVehicleLoadsApplied()
        {
            // Starts numbering at 5, so the first applied-load image is Figura 7.5.
            return AddImagesAndCaption(_model.ImageVehcleLoadsInfo, "Figura 7.", 5); 
        }
        // GET CAPACITY IMAGES
        private IEnumerable<Image> ImagesCapacityCurves()
        {
            return AddImagesAndCaption(_model.ImageCapacityCurvesInfo, "Figura 9.");
        }

        // GET INFLUENCE LINES IMAGES
        private IEnumerable<Image> ImagesInfluenceLines()
        {
            // Continues the chapter 9 numbering after the capacity curve images, e.g. three of
            // those make the first influence line Figura 9.4, so ImageCapacityCurvesInfo must then
            // be non-null. Returns null, not an empty sequence, when there is no influence line
            // list.
            if (_model.ImageInfluenceLinesInfo!= null)
                return AddImagesAndCaption(_model.ImageInfluenceLinesInfo, "Figura 9.", _model.ImageCapacityCurvesInfo.Count+1);
            else
                return null;
        }

        // GET VULNERABILITY IMAGES
        private IEnumerable<Image> ImagesVulnerabilityCurves()
        {
            return AddImagesAndCaption(_model.ImageVulnerabilityCurvesInfo, "Figura 10.");
        }



        /// <summary>
        /// Lazily yields one captioned image per entry, numbered as cap plus list position plus
        /// figureindex. For example, cap "Figura 9." with the second entry and figureindex 1 gives
        /// "Figura 9.2 - caption". A null list yields nothing, and a missing file yields a null
        /// item. IndexOf returns the first match, so an entry listed twice gets the same number
        /// both times.
        /// </summary>
        private IEnumerable<Image> AddImagesAndCaption(List<ImageInfo> infos, string cap, int figureindex = 1)
        {
            if (infos != null)
                foreach (var inf in infos)
                {
                    yield return AddImageAndCaption(
                                                        inf.filePath,
                                                       cap + (infos.IndexOf(inf) + figureindex).ToString() + " - " + inf.Caption
                                                     );
                }
        }
        /// <summary>
        /// Resolves the file against the report image folder unless the name already contains that
        /// folder path, and returns null if the file does not exist. Width and height replace the
        /// Image defaults only when both differ from -1.
        /// </summary>
        private Image AddImageAndCaption(string filename, string caption, float _width = -1, float _height = -1)
        {

            string imgpath = filename.Contains(ModelLibrary.Model.GetImagesReportDir()) ? filename : ModelLibrary.Model.GetImagesReportDir() + filename;

            if (!System.IO.File.Exists(imgpath))
                return null;

            if (_width == -1 || _height == -1)
                return new Image(this, imgpath) { text = caption};

            return new Image(this, imgpath) { text = caption, width = _width, height = _height};
        }

        #endregion

        // ###############################################################################
        // METODI DI SUPPORTO
        // ###############################################################################

        // Per la creare la tabella vuota
        private Table CreateTab(int columnCount, string title, string tabStyle, string titleStyle)
        {

            // Every column starts as a default Column; AddUnitsColumn later sets a unit on some of
            // them. Rows must not exceed this column count, because SetRow indexes t.columns by
            // cell position.
            Column[] cols = new Column[columnCount];
            for (int i = 0; i < columnCount; i++)
                cols[i] = new Column();

            return new Table(this, cols) { text = title, style = tabStyle, titleStyle = titleStyle };
        }

        // Per indicare il colspan dell'intestazione
        private void SetColSpanHeader(ref Table t, params int[] colSpan)
        {
            // t[0] is the first header row; one span is set per argument, so the argument count
            // must not exceed that row's cells.
            for (int i = 0; i < colSpan.Count(); i++)
            {
                t[0][i].colspan = colSpan[i];
            }
        }

        // Per indicare il rowspan dell'intestazione
        private void SetRowSpanHeader(ref Table t, params int[] rowSpan)
        {
            for (int i = 0; i < rowSpan.Count(); i++)
            {
                // Always targets the first header row, even when called after a second header row
                // has been appended, as QuadsStressEdges does.
                t.rows.First()[i].rowspan = rowSpan[i];
            }
        }


        // Per creare l'intestazione

        private void AddMainColumn(ref Table t, params string[] ColArray)
        {
            // Appends a header row with the given labels, centred both ways; each further call
            // adds another header row below it.
            Row head = t.AppendHeader(ColArray);

            SetRowHzAlignment(ref head, Alignment.Center);
            SetRowVtAlignment(ref head, VerticalAlignment.Center);
        }

        /// <summary>
        /// Appends the unit header row and stores in each column the factor that SetRow multiplies
        /// values by.
        /// </summary>
        private void AddUnitsColumn(ref Table t, object[] unitsMagnitude, UnitSet[] UnitsSystem = null)
        {
            string[] ColArray = new string[unitsMagnitude.Count()];
            Column col;

            // A null entry leaves both the header cell empty and the column's unit unchanged, so
            // that column's values are not converted.
            for (int i = 0; i < unitsMagnitude.Count(); i++)
            {
                col = t.columns[i];
                // A string entry is shown as written with factor 1, so values in that column are
                // not scaled but are still rounded.
                if (unitsMagnitude[i] is string)
                {
                    col.unit = 1f;
                    ColArray[i] = (string)unitsMagnitude[i];
                }
                else if (unitsMagnitude[i] != null)
                {
                    // The factor is one base unit expressed in the target unit, and its symbol
                    // goes into the header; e.g. a factor of 0.001 turns a stored 2500 into 2.5.
                    // UnitsSystem must hold an entry for every position that has a
                    // DimensionalFigureEnum.
                    col.unit = UnitsSystem[i].ConvertFromBase(1f, (DimensionalFigureEnum)unitsMagnitude[i]);
                    ColArray.SetValue(UnitsSystem[i].GetSymbol((DimensionalFigureEnum)unitsMagnitude[i]), i);
                }
            }

            Row head = t.AppendHeader(ColArray);

            SetRowHzAlignment(ref head, Alignment.Center);
            SetRowVtAlignment(ref head, VerticalAlignment.Center);
        }

        // Per appendere una o più righe
        private Row SetRow(ref Table t, params object[] colArray)
        {
            // Decimal places per column persist in decimalPlaces across calls; they are reset to 3 for every
            // column whenever the row width differs from the last setting, so SetDecimalNumRow
            // only holds while rows keep the same column count.
            if (decimalPlaces == null || decimalPlaces.Count() != colArray.Count())
            {
                decimalPlaces = new int[colArray.Count()];
                for (int i = 0; i < decimalPlaces.Count(); i++)
                {
                    decimalPlaces[i] = 3;
                }
            }

            Row row;

            // Numeric cells in a column with a unit are multiplied by its factor and rounded to
            // that column's decimals, and int and float values come out as double. Example:
            // 12.34567 with factor 1 and 3 decimals gives Math.Round(12345.67) / 1000 = 12.346.
            for (int i = 0; i < colArray.Count(); i++)
            {
                if (t.columns[i].unit != null)
                {
                    if (colArray[i] is double)
                    {
                        colArray[i] = (double)colArray[i] * (float)t.columns[i].unit;
                        colArray[i] = Math.Round((double)colArray[i] * Math.Pow(10, decimalPlaces[i])) / (Math.Pow(10, decimalPlaces[i]));
                    }
                    else if (colArray[i] is float)
                    {
                        colArray[i] = (float)colArray[i] * (float)t.columns[i].unit;
                        colArray[i] = Math.Round((float)colArray[i] * Math.Pow(10, decimalPlaces[i])) / (Math.Pow(10, decimalPlaces[i]));
                    }
                    else if (colArray[i] is int)
                    {
                        colArray[i] = (int)colArray[i] * (float)t.columns[i].unit;
                        colArray[i] = Math.Round((float)colArray[i] * Math.Pow(10, decimalPlaces[i])) / (Math.Pow(10, decimalPlaces[i]));
                        
                    }
                }
                // A null cell becomes "-" in any column, whether or not it has a unit.
                if (colArray[i] == null)
                {
                    colArray[i] = "-";
                }
            }

            row = t.AppendRow(colArray);

            SetRowHzAlignment(ref row, Alignment.Center);
            SetRowVtAlignment(ref row, VerticalAlignment.Center);

            return row;
        }

        /// <summary>
        /// Replaces decimalPlaces with the given counts, one per column. Call it before the rows
        /// are added, with exactly as many entries as each row has cells, or SetRow resets every
        /// column to 3.
        /// </summary>
        private void SetDecimalNumRow(params int[] decimals)
        {
            decimalPlaces = new int[decimals.Count()];
            for (int i = 0; i < decimalPlaces.Count(); i++)
            {
                decimalPlaces[i] = decimals[i];
            }
        }

        /// <summary>
        /// Sets one rowspan per cell of the row, so rowSpan needs at least row.count entries.
        /// </summary>
        private void SetRowSpanDataRow(ref Row row, params int[] rowSpan)
        {
            for (int i = 0; i < row.count; i++)
            {
                row[i].rowspan = rowSpan[i];
            }
        }

        /// <summary>
        /// Sets one colspan per cell of the row, so colSpan needs at least row.count entries.
        /// </summary>
        private void SetColSpanDataRow(ref Row row, params int[] colSpan)
        {
            for (int i = 0; i < row.count; i++)
            {
                row[i].colspan = colSpan[i];
            }
        }

        /// <summary>
        /// Applies the same horizontal alignment to every cell; the header and row helpers all
        /// centre theirs.
        /// </summary>
        private void SetRowHzAlignment(ref Row row, Alignment align)
        {
            for (int i = 0; i < row.count; i++)
            {
                row[i].alignment = align;
            }
        }

        /// <summary>
        /// Applies the same vertical alignment to every cell of the row.
        /// </summary>
        private void SetRowVtAlignment(ref Row row, VerticalAlignment align)
        {
            for (int i = 0; i < row.count; i++)
            {
                row[i].verticalAlignment = align;
            }
        }

        /// <summary>
        /// Wraps text in sub tags to build labels such as σ with Yt in the headers and legends.
        /// </summary>
        private string Sub(string s) { return "<sub>" + s + "</sub>"; }

        /// <summary>
        /// Wraps text in sup tags, the superscript counterpart of Sub.
        /// </summary>
        private string Sup(string s) { return "<sup>" + s + "</sup>"; }

        /// <summary>
        /// Fills an array with ncol references to the same UnitSet, for tables where every column
        /// uses one set.
        /// </summary>
        private UnitSet[] SetUnitSetColumn(UnitSet unitSet, int ncol)
        {
            var unitSets = new List<UnitSet>();

            for (int u = 0; u < ncol; u++)
            {
                unitSets.Add(unitSet);
            }

            return unitSets.ToArray();
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        private bool Debug()
        {
            return false;
        }
    }

}
