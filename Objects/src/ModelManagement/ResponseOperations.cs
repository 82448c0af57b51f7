/*
 * Builds the series of values plotted in a response window for one analysis state: step numbers,
 * times, displacements, forces, reactions, stiffness or energies. GetValues picks a source for
 * each response type. Whole-model and single-point values come from the output manager, while
 * group values come from GetGroupObjectValues. That method gathers the group's elements of one
 * type and passes them, with a direction vector, to the routine for that element type. For force
 * balance, GetG first computes an area-weighted interface centroid, which is passed down to those
 * routines. After fetching, GetValues trims the series to the step count, shifts and scales it for
 * stiffness, and converts it from base units for display.
 */
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.Object;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Units;
using UtilityLibrary.Tipi;
using Xna = Microsoft.Xna.Framework;

namespace ModelManagement {
    public class ResponseOperations {

        /// <summary>
        /// Returns at most nSi+1 values, or null when the chosen source yields nothing. G is
        /// assigned only in the ForceBalance case. ErrMsg gets text only when a group lookup
        /// returns null. The model point mp is read only for displacement and force types when no
        /// group is given.
        /// </summary>
        public static double[] GetValues(Collections collections, Analysis an, AnalysisState st, DirectionEnum dir, string resultsDirectory, GroupObjects grupObjs,
            WindowResponseTypeEnum responseType, ElementTypeEnum typeElem, ModelPoint mp, out Xna.Vector3? G, out string ErrMsg) {
            G = null;

            #region Direction
            // X, Y and Z become unit vectors for the output manager queries; Global, Local and any
            // other value give the zero vector.
            Xna.Vector3 direzione;
            switch (dir) {
                case DirectionEnum.X:
                    direzione = Xna.Vector3.UnitX;
                    break;
                case DirectionEnum.Y:
                    direzione = Xna.Vector3.UnitY;
                    break;
                case DirectionEnum.Z:
                    direzione = Xna.Vector3.UnitZ;
                    break;
                case DirectionEnum.Global:
                case DirectionEnum.Local:
                default:
                    direzione = Xna.Vector3.Zero;
                    break;
            }
            #endregion

            // ErrMsg starts empty so callers can test it. The flags below record which
            // post-processing and which unit figure apply to the chosen response type.
            ErrMsg = "";
            double[] curv = null; double zero; bool centeredOnZeroPoint = false,
                resultOnIntervalEnd = false, resultCentered = false, resultIsEnergy = false,
                resultIsGlobalMember = false, resultIsForce = false;
            bool resultIsForceBalance = false;
            // nSi is the last step id of the state's combination, so every series is indexed
            // 0..nSi; for example, nSi = 4 gives 5 entries.
            int nSi = an.States[st.Combination].StepId(an);
            switch (responseType) {
                case WindowResponseTypeEnum.Step:
                    #region Step
                    // Step abscissa is the step index times the save interval; for example,
                    // StepSave 10 and nSi 3 give 0, 10, 20, 30.
                    curv = new double[nSi + 1];
                    for (int i = 0; i <= nSi; i++) { curv[i] = i * an.StepSave; }
                    #endregion Step
                    break;
                case WindowResponseTypeEnum.Time:
                    #region STime
                    curv = new double[nSi + 1];
                    // For dynamic nonlinear analyses, time is the saved step times the analysis
                    // step size, read through its string form. For example, StepSave 2 and step
                    // size 0.01 give 0, 0.02, 0.04.
                    if (an.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear) {
                        double AnSS = System.Convert.ToDouble(an.AnalysisStepSize.ToString());
                        for (int i = 0; i <= nSi; i++) { curv[i] = i * an.StepSave * AnSS; }
                    }
                    else if (an.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear && an.ForceControl) {
                        double maxT = collections.LoadFunctions[an.LoadFunctionKey].DiscrVal;
                        for (int i = 0; i <= nSi; i++) { curv[i] = i * an.StepSave * maxT; }
                    }
                    else {
                        // Every other analysis falls back to the same values as the Step abscissa.
                        for (int i = 0; i <= nSi; i++) { curv[i] = i * an.StepSave; }
                    }
                    #endregion STime
                    break;
                case WindowResponseTypeEnum.Displ:
                case WindowResponseTypeEnum.NodalForces:
                case WindowResponseTypeEnum.LinearElasticForces:
                    #region Results
                    centeredOnZeroPoint = false;
                    // Only the unit flag differs between these three types: displacements convert
                    // as lengths, while nodal and linear elastic forces convert as forces.
                    switch (responseType) {
                        case WindowResponseTypeEnum.Displ:
                            resultOnIntervalEnd = true;
                            break;
                        case WindowResponseTypeEnum.NodalForces:
                            resultIsGlobalMember = true;
                            break;
                        case WindowResponseTypeEnum.LinearElasticForces:
                            resultIsForce = true;
                            break;
                    }
                    if (grupObjs == null) {
                        // Without a group, the series is read for the single model point mp along
                        // the chosen direction.
                        DBModelManager.dbOutputManager.GetDisplacementModelPoint(st.Key, st.Combination, mp.Key, direzione, responseType, out curv);
                    }
                    else {
                        // G is passed as null because only force balance needs a centroid. A null
                        // result means no element of typeElem matched or the element routine
                        // produced nothing.
                        GetGroupObjectValues(collections, grupObjs, typeElem, an, st.Key, st.Combination, nSi, dir, responseType, null, out curv);
                        if (curv == null) {
                            ErrMsg += $"there aren't {typeElem} elements in {grupObjs.Name} group";
                        }
                    }
                    #endregion results
                    break;
                case WindowResponseTypeEnum.ZeroPointReactions:
                    // Reactions are flagged as global forces, so they are converted with the Force unit.
                    resultIsGlobalMember = true;
                    centeredOnZeroPoint = false;
                    #region Results
                    if (grupObjs == null) {
                        // Without a group, the reaction sums over the whole model are used.
                        DBModelManager.dbOutputManager.GetReactionSums(st.Key, st.Combination, direzione, out curv);
                    }
                    else {
                        GetGroupObjectValues(collections, grupObjs, typeElem, an, st.Key, st.Combination, nSi, dir, responseType, null, out curv);
                        if (curv == null) {
                            ErrMsg += $"there aren't {typeElem} elements in {grupObjs.Name} group";
                        }
                    }
                    #endregion results
                    break;
                // Stiffness reads the same reactions, but the series is later shifted to start at
                // zero and divided by st.Fo. No unit flag is set, so the result is not
                // unit-converted.
                case WindowResponseTypeEnum.Stiffness:
                    centeredOnZeroPoint = true;
                    resultCentered = true;
                    #region Results
                    if (grupObjs == null) {
                        // Same whole-model reaction sums as the ZeroPointReactions case; only the
                        // post-processing differs.
                        DBModelManager.dbOutputManager.GetReactionSums(st.Key, st.Combination, direzione, out curv);
                    }
                    else {
                        GetGroupObjectValues(collections, grupObjs, typeElem, an, st.Key, st.Combination, nSi, dir, responseType, null, out curv);
                        if (curv == null) {
                            ErrMsg += $"there aren't {typeElem} elements in {grupObjs.Name} group";
                        }
                    }
                    #endregion results
                    break;
                case WindowResponseTypeEnum.ForceBalance:
                    // The force-balance series is converted with the Force unit figure.
                    resultIsForceBalance = true;
                    centeredOnZeroPoint = false;
                    #region Results
                    if (grupObjs == null) {
                        // With no group, GetGroupObjectValues collects every restraint in the
                        // model, so the type is forced to Restraint to reach the matching dispatch
                        // branch.
                        typeElem = ElementTypeEnum.Restraint;
                    }
                    // G may be null when no interface area is found; it is still passed on to the
                    // element routines.
                    G = GetG(collections, grupObjs);
                    GetGroupObjectValues(collections, grupObjs, typeElem, an, st.Key, st.Combination, nSi, dir, responseType, G, out curv);
                    // The message below names the model instead of a group when grupObjs is null.
                    if (curv == null) {
                        ErrMsg += grupObjs == null ? $"there aren't {typeElem} elements in the model" : $"there aren't {typeElem} elements in {grupObjs.Name} group";
                    }
                    #endregion results
                    break;
                case WindowResponseTypeEnum.TotalEnergy:
                    // Energies are converted with the Moment figure, since both have dimensions of
                    // force times length.
                    resultIsEnergy = true;
                    centeredOnZeroPoint = false;
                    #region Energy
                    // The five energy types differ only in which output manager query fills the
                    // series; groups are ignored for all of them.
                    DBModelManager.dbOutputManager.GetTotalEnergy(st.Key, st.Combination, out curv);
                    #endregion Energy
                    break;
                case WindowResponseTypeEnum.ElasticEnergy:
                    resultIsEnergy = true;
                    centeredOnZeroPoint = false;
                    #region Energy
                    DBModelManager.dbOutputManager.GetElasticEnergy(st.Key, st.Combination, out curv);
                    #endregion Energy
                    break;
                case WindowResponseTypeEnum.PlasticEnergy:
                    resultIsEnergy = true;
                    centeredOnZeroPoint = false;
                    #region Energy
                    DBModelManager.dbOutputManager.GetPlasticEnergy(st.Key, st.Combination, out curv);
                    #endregion Energy
                    break;
                case WindowResponseTypeEnum.InertialEnergy:
                    resultIsEnergy = true;
                    centeredOnZeroPoint = false;
                    #region Energy
                    DBModelManager.dbOutputManager.GetInertialEnergy(st.Key, st.Combination, out curv);
                    #endregion Energy
                    break;
                case WindowResponseTypeEnum.DampingEnergy:
                    resultIsEnergy = true;
                    centeredOnZeroPoint = false;
                    #region Energy
                    DBModelManager.dbOutputManager.GetDampingEnergy(st.Key, st.Combination, out curv);
                    #endregion Energy
                    break;
            }
            //the query can return nSi+2 results therefore we have to remove the last do not pertinent results
            if (curv != null && curv.Count() > 0 && curv.Count() > nSi + 1) {
                // Keeps the first nSi+1 entries; for example, with nSi = 4 and 6 returned values,
                // the last one is dropped.
                double[] newArray = new double[nSi + 1];
                System.Array.Copy(curv, newArray, nSi + 1);
                curv = newArray;
            }
            // Only Stiffness sets this flag. Subtracting the first value makes the series start at
            // zero; for example, 5, 7, 9 becomes 0, 2, 4.
            if (centeredOnZeroPoint && curv != null && curv.Count() > 0) {
                zero = curv.First();
                for (int i = 0; i < curv.Count(); i++) { curv[i] = curv[i] - zero; }
            }
            if (resultCentered && curv != null && curv.Count() > 0) {
                // When Fo is zero, GetW_OldWay is called first. Fo is then tested again, so if it
                // is still zero the values are left undivided rather than divided by zero.
                if (st.Fo == 0) {
                    ModelManagement.Analyses.AnalysesDefinitionOperations.GetW_OldWay(collections, st, resultsDirectory);
                }
                if (st.Fo != 0) {
                    // For example, a shifted reaction of 0, 2, 4 with Fo = 2 becomes 0, 1, 2.
                    for (int i = 0; i < curv.Count(); i++) { curv[i] = curv[i] / st.Fo; }
                }
            }
            if (curv != null && curv.Count() > 0) {
                // The first flag set decides the unit figure; each response type sets at most one.
                // Pure leaves the values unconverted.
                DimensionalFigureEnum tipoFigura = DimensionalFigureEnum.Pure;
                if (resultOnIntervalEnd) tipoFigura = DimensionalFigureEnum.Len;
                else if (resultIsGlobalMember) tipoFigura = DimensionalFigureEnum.Force;
                else if (resultIsForce) tipoFigura = DimensionalFigureEnum.Force;
                else if (resultIsEnergy) tipoFigura = DimensionalFigureEnum.Moment;
                else if (resultIsForceBalance) tipoFigura = DimensionalFigureEnum.Force;
                if (tipoFigura != DimensionalFigureEnum.Pure) {
                    // Each value passes through a float for the conversion, so it keeps only
                    // single precision.
                    for (int i = 0; i < curv.Count(); i++) { curv[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(System.Convert.ToSingle(curv[i]), tipoFigura); };
                }
            }
            return curv;
        }

        /// <summary>
        /// Returns the area-weighted mean of interface centroids, sum(Ai·Gi)/sum(Ai). For example,
        /// area 1 at (0,0,0) and area 3 at (4,0,0) give (3,0,0). Returns null when the total area
        /// is not positive.
        /// </summary>
        private static Xna.Vector3? GetG(Collections _collections, GroupObjects _grupObjs) {
            float area = 0;
            float areaI;
            Xna.Vector3 G = new Xna.Vector3();
            if (_grupObjs == null) {
                // With no group, the interfaces of every restraint in the model are included. Only
                // the first list returned by GetInterfaces is read.
                foreach (Restraint restraint in _collections.Restraints.Collection.Values) {
                    List<int>[] interfaces = restraint.GetInterfaces();
                    if (interfaces != null) {
                        foreach (int interfKey in interfaces[0]) {
                            Interface interf = _collections.TryGetElement(interfKey, ElementTypeEnum.Interface).GetAs<Interface>();
                            areaI = interf.Area();
                            Xna.Vector3 Gi = interf.GetG();
                            G = G + areaI * Gi;
                            area = area + areaI;
                        }
                    }
                }
            } else {
                // A group containing restraints uses only its restraints' interfaces; otherwise
                // its GeometryLineRestraints are used instead. Interfaces listed directly in the
                // group are added as well, and elements not found are skipped.
                bool hasRestraints = _grupObjs.ElementKeys.Count(x => x.Value == ElementTypeEnum.Restraint) > 0;
                bool hasInterfaces = _grupObjs.ElementKeys.Count(x => x.Value == ElementTypeEnum.Interface) > 0;
                foreach (KeyElementTypePair keytyp in _grupObjs.ElementKeys) {
                    Element element = _collections.TryGetElement(keytyp.Key, keytyp.Value);
                    if (element != null) {
                        if ((hasRestraints && (element is Restraint)) || (!hasRestraints && (element is GeometryLineRestraint))) {
                            List<int>[] interfaces = element.GetInterfaces();
                            if (interfaces != null) {
                                foreach (int interfKey in interfaces[0]) {
                                    Interface interf = _collections.TryGetElement(interfKey, ElementTypeEnum.Interface).GetAs<Interface>();
                                    areaI = interf.Area();
                                    Xna.Vector3 Gi = interf.GetG();
                                    G = G + areaI * Gi;
                                    area = area + areaI;
                                }
                            }
                        } else if (hasInterfaces && element is Interface) {
                            var interf = element as Interface;
                            areaI = interf.Area();
                            Xna.Vector3 Gi = interf.GetG();
                            G = G + areaI * Gi;
                            area = area + areaI;
                        }
                    }
                }
            }
            // The area check keeps an empty selection from dividing by zero and reports it as
            // null.
            if (area > 0) {
                G = G / area;
            } else {
                return null;
            }
            return G;
        }


        /// <summary>
        /// Collects the elements, builds a direction array and dispatches on element type and then
        /// response type. Values stay null for any combination not listed, such as Interface
        /// displacements or Step and Time.
        /// </summary>
        public static void GetGroupObjectValues(Collections coll, GroupObjects groupObj, ElementTypeEnum type, Analysis an, int AnalysisKey, int Combination, int TotalSteps,
                DirectionEnum dir, WindowResponseTypeEnum ResponseType, Xna.Vector3? G, out double[] values) {
            values = null;
            List<Element> elements = new List<Element>();
            // A null group means every restraint in the model, whatever type is passed; GetValues
            // passes Restraint in that case.
            if (groupObj == null) {
                foreach (Restraint restraint in coll.Restraints.Collection.Values) {
                    elements.Add(restraint);
                }
            } else {
                foreach (KeyElementTypePair keytyp in groupObj.ElementKeys) {
                    // Group members of other types are ignored, and the list keeps the order of
                    // ElementKeys.
                    if (keytyp.Value == type) {
                        elements.Add(coll.TryGetElement(keytyp.Key, keytyp.Value));
                    }
                }
            }
            // Direction as a three-component array; Global and Local leave all components zero.
            double[] direzione = new double[3];
            switch (dir) {
                case DirectionEnum.X:
                    direzione[0] = 1;
                    break;
                case DirectionEnum.Y:
                    direzione[1] = 1;
                    break;
                case DirectionEnum.Z:
                    direzione[2] = 1;
                    break;
                case DirectionEnum.Global:
                case DirectionEnum.Local:
                default:
                    break;
            }
            switch (type) {
                #region Node
                // Step and Time are abscissa series built in GetValues, so nodes return no values
                // for them.
                case ElementTypeEnum.Node:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.Step:
                        case WindowResponseTypeEnum.Time:
                            break;
                        case WindowResponseTypeEnum.Displ:
                            NodeOperations.GetDisplacements(coll, elements, an, AnalysisKey, Combination, TotalSteps, direzione, out values);
                            break;
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            // Reactions, stiffness and force balance share one force routine per
                            // element type; only force balance supplies a non-null G.
                            NodeOperations.GetForces(coll, elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region GeometryLineRestraint
                // GeometryLineRestraints provide forces only, with no displacement series.
                case ElementTypeEnum.GeometryLineRestraint:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            GeometryLineRestraintOperations.GetForces(coll, elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region Restraint
                case ElementTypeEnum.Restraint:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.Displ:
                            // Restraints and Quads use static methods on their element classes,
                            // while the other types use the separate operations classes.
                            Restraint.GetDisplacements(elements, AnalysisKey, Combination, TotalSteps, direzione, out values);
                            break;
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            Restraint.GetForces(elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region Interface
                // Interfaces provide forces only; a displacement request for them leaves values
                // null.
                case ElementTypeEnum.Interface:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            Interface.GetForces(coll, elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region Quad
                case ElementTypeEnum.Quad:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.Displ:
                            Quad.GetDisplacements(elements, AnalysisKey, Combination, TotalSteps, direzione, out values);
                            break;
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            Quad.GetForces(elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region Vertex
                // Vertices and Truss elements support both displacements and the three force-based
                // responses.
                case ElementTypeEnum.Vertex:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.Displ:
                            VertexOperations.GetDisplacements(coll, elements, an, AnalysisKey, Combination, TotalSteps, direzione, out values);
                            break;
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            VertexOperations.GetForces(coll, elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                #region Truss
                case ElementTypeEnum.Truss:
                    switch (ResponseType) {
                        case WindowResponseTypeEnum.Displ:
                            TrussOperations.GetDisplacements(coll, elements, an, AnalysisKey, Combination, TotalSteps, direzione, out values);
                            break;
                        case WindowResponseTypeEnum.ZeroPointReactions:
                        case WindowResponseTypeEnum.Stiffness:
                        case WindowResponseTypeEnum.ForceBalance:
                            TrussOperations.GetForces(coll, elements, an, AnalysisKey, Combination, TotalSteps, G, direzione, out values);
                            break;
                        default:
                            break;
                    }
                    break;
                #endregion
                // Any other element type leaves values null, which GetValues reports through
                // ErrMsg.
                default:
                    break;
            }
        }

    }
}
