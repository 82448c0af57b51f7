/*
 * Builds the interface elements that join touching computational elements in a meshed model, and
 * rebuilds them when properties or analysis stages change. GenerateInterfaces empties both
 * interface collections and the interface references held by frames, quads, vertices, solids and
 * fibers. It then runs one generator per element pair in a fixed order, from Quad-Quad to
 * Fiber-Restraint. Most generators keep pairs whose distance is under a size-based tolerance,
 * intersect face quadrilaterals with FindIntersectionBetweenQuadrilaters, find or create two nodes
 * for a four-point overlap, and let BuildInterface register the interface and set its springs;
 * restraint generators use the restraint's own node keys and points instead. Nodes added by one
 * generator go into the shared node collection, so later generators can reuse them, and the static
 * oLock, ProgressEvent and LogEvent are shared by all methods here.
 */
using Microsoft.Xna.Framework;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.Object;
using Objects.Section;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Classe contenente i metodi per la generazione dei vincoli di interfaccia. I metodi richiedono la generazione delle mesh.
    /// </summary>

    public static class InterfaceOperations
    {
        #region Metodi statici per raise degli eventi di avanzamento  

        /// <summary>
        /// Evento di avanzamento calcolo
        /// </summary>
        public static event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Evento di log analisi
        /// </summary>
        public static event LogEventHandler LogEvent;

        #endregion

        #region Metodi Statici Publici

        /// <summary>
        /// Metodo statico per il riposizionamento di tutti nel caso debbano essere apportate modifiche
        /// alla geometria dell' elemento che presenta l'interfaccia
        /// </summary>
        public static bool ReSetInterfaces(ModelLibrary.Collections Collections)
        {
            // Walks every interface and rebuilds only those whose IsPropertyModified flag is set.
            // The result is true when at least one interface was rebuilt; an empty collection, or
            // one with no flagged interface, returns false and changes nothing. A rebuilt
            // interface keeps its stored node keys, face indices, thickness and VInt3D points.
            // Only the materials and the parents' geometry are taken again before the interface is
            // set and its springs are recomputed.
            bool result = false;
            foreach (Interface I in Collections.Interfaces.Collection.Values)
            {
                // Unflagged interfaces are left exactly as they are, including their springs and
                // material keys.
                if (I.IsPropertyModified)
                {
                    result = true;
                    // Picks where the materials come from. When MaterialKey is not a key in
                    // Templates, each side takes its own parent's material through GetMaterialKey.
                    // Otherwise both sides share the interface's MaterialKey, and both parents
                    // first rerun SetGeometry before the rebuild. Example: MaterialKey 5 found in
                    // Templates with parents on materials 2 and 3 gives 5 and 5; if 5 is not
                    // found, the keys are 2 and 3.
                    if (!Collections.Templates.ContainsKey(I.MaterialKey))
                    {
                        Element parent1 = Collections.TryGetElement(I.ParentElementKey1, I.ParentTypeElement1);
                        Element parent2 = Collections.TryGetElement(I.ParentElementKey2, I.ParentTypeElement2);

                        // A Restraint on either side marks a line interface. It is rebuilt with
                        // SetLineInterface from the first stored thickness and a zero normal. Any
                        // other pair is rebuilt with Set from the stored VInt3D polygon. In both
                        // cases Faces[0] and Faces[1] pass back the face indices recorded when the
                        // interface was first built.
                        if (
                              (I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                           || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                           )
                        {
                            I.SetLineInterface(Collections, I.NodeKey1, I.NodeKey2, parent1.GetMaterialKey(), parent2.GetMaterialKey(),
                                                         parent1, parent2,
                                                         I.Thickness[0],
                                                         Vector3.Zero,
                                                         I.Faces[0], I.Faces[1]);
                        }
                        else
                            I.Set(Collections, I.NodeKey1, I.NodeKey2, parent1.GetMaterialKey(), parent2.GetMaterialKey(),
                                                 parent1, parent2,
                                                 I.VInt3D.ToList(), I.Faces[0], I.Faces[1]);

                        // SetSpringProperty runs after Set or SetLineInterface in every branch,
                        // the same order BuildInterface and BuildLineInterface use, so spring data
                        // is computed from the geometry and materials just assigned.
                        I.SetSpringProperty();
                    }
                    else
                    {
                        // Parents are taken as ComputationalElement in this branch because
                        // SetGeometry is called on both before the interface is set again.
                        ComputationalElement parent1 = Collections.TryGetElement(I.ParentElementKey1, I.ParentTypeElement1) as ComputationalElement;
                        ComputationalElement parent2 = Collections.TryGetElement(I.ParentElementKey2, I.ParentTypeElement2) as ComputationalElement;

                        //geometria da auto
                        parent1.SetGeometry(null, true);
                        // Both parents have their geometry regenerated before the rebuild, so Set
                        // and SetLineInterface read the parents' current geometry rather than the
                        // geometry from before the property change.
                        parent2.SetGeometry(null, true);

                        if (
                              (I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                           || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                           )
                        {
                            I.SetLineInterface(Collections, I.NodeKey1, I.NodeKey2, I.MaterialKey, I.MaterialKey,
                                                         parent1, parent2,
                                                         I.Thickness[0],
                                                         Vector3.Zero,
                                                         I.Faces[0], I.Faces[1]);

                        }
                        else
                            I.Set(Collections, I.NodeKey1, I.NodeKey2, I.MaterialKey, I.MaterialKey,
                                                 parent1, parent2,
                                                 I.VInt3D.ToList(), I.Faces[0], I.Faces[1]);

                        I.SetSpringProperty();
                    }

                    // The previous SuspendEvents value is saved and put back, so clearing
                    // IsPropertyModified runs with events suspended and the caller's setting is
                    // unchanged afterwards. The same three steps close the stage overload.
                    var tmpSE = Element.SuspendEvents; Element.SuspendEvents = true;
                    I.IsPropertyModified = false;
                    Element.SuspendEvents = tmpSE;

                }
            }
            // True means at least one interface was flagged and rebuilt during this call.
            return result;
        }

        /// <summary>
        /// 16/09/2022 comando automatico che sposta anche la Restraint.
        /// Metodo statico per il riposizionamento di tutti nel caso debbano essere apportate modifiche
        /// alla geometria dell' elemento che presenta l'interfaccia
        /// </summary>
        public static void ReSetInterfaces(ModelLibrary.Collections Collections, Analysis an, StageDefinition stage)
        {
            // Stage overload. Looks up the stage's two groups in Templates. A missing key, or a
            // template that is not GroupObjects, gives null. A null group2 selects single-group
            // mode, in which an interface needs only one parent in group1.
            Objects.Object.GroupObjects group1 = Collections.Templates.ContainsKey(stage.GroupKey1) ? Collections.Templates[stage.GroupKey1] as GroupObjects : null;
            Objects.Object.GroupObjects group2 = Collections.Templates.ContainsKey(stage.GroupKey2) ? Collections.Templates[stage.GroupKey2] as GroupObjects : null;

            foreach (Interface I in Collections.Interfaces.Collection.Values)
            {
                // bWork decides whether this stage touches the interface. With both groups, the
                // parents must sit one in each group, in either order. With group2 null, either
                // parent being in group1 is enough. Example: parent A in group1 and parent B in
                // group2 qualifies; A and B both in group1 while group2 exists does not.
                bool bWork = false;
                if (group2 != null)
                {
                    if (
                        (group1.FindElement(I.parentElement1) && group2.FindElement(I.parentElement2)) ||
                        (group1.FindElement(I.parentElement2) && group2.FindElement(I.parentElement1))
                        )
                        bWork = true;
                }
                else if (group1.FindElement(I.parentElement1) || group1.FindElement(I.parentElement2))
                    bWork = true;

                // Interfaces that do not qualify keep their geometry, springs and
                // IsPropertyModified flag untouched.
                if (bWork)
                {
                        // Only AddElements, ChangeMaterial and RemoveElements change the
                        // interface. Any other operation reaches the flag reset below without
                        // touching geometry or springs.
                        switch (stage.Operation)
                    {
                        // AddElements rebuilds the interface from each parent's current material.
                        // It then switches on every spring in Trasv_1, Slid and SlidOutPlan by
                        // setting isOn directly, so springs turned off by an earlier
                        // RemoveElements stage come back.
                        case StageDefinition.OperationEnum.AddElements:

                            //aggiungo gi elementi
                            Element parent1 = Collections.TryGetElement(I.ParentElementKey1, I.ParentTypeElement1);
                            Element parent2 = Collections.TryGetElement(I.ParentElementKey2, I.ParentTypeElement2);

                            if (
                                  (I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                               || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                               )
                            {
                                I.SetLineInterface(Collections, I.NodeKey1, I.NodeKey2, parent1.GetMaterialKey(), parent2.GetMaterialKey(),
                                                             parent1, parent2,
                                                             I.Thickness[0],
                                                             Vector3.Zero,
                                                             I.Faces[0], I.Faces[1]);

                            }
                            else
                                I.Set(Collections, I.NodeKey1, I.NodeKey2, parent1.GetMaterialKey(), parent2.GetMaterialKey(),
                                                     parent1, parent2,
                                                     I.VInt3D.ToList(), I.Faces[0], I.Faces[1]);

                            // Springs are recomputed before the three spring lists are switched
                            // on, so isOn is set on the springs that exist after the rebuild.
                            I.SetSpringProperty();
                            //abilito le anomalie
                            foreach (Spring S in I.Trasv_1)
                                S.isOn = true;
                            foreach (Spring S in I.Slid)
                                S.isOn = true;
                            foreach (Spring S in I.SlidOutPlan)
                                S.isOn = true;
                            break;
                        // ChangeMaterial rebuilds with the stage's material on the sides that
                        // belong to the stage's groups. It uses the stored parentElement1 and
                        // parentElement2 directly rather than looking them up again by key.
                        case StageDefinition.OperationEnum.ChangeMaterial:

                            // In single-group mode only the side found in group1 takes
                            // stage.MaterialKey; the other keeps its own material.
                            if (group2 == null)
                            {
                                // Example: parent1 in group1, stage.MaterialKey 12, parent2 on
                                // material 4 gives MaterialKey1 12 and MaterialKey2 4. If both
                                // parents are in group1, both get 12.
                                int MaterialKey1 = group1.FindElement(I.parentElement1) ? stage.MaterialKey : I.parentElement1.GetMaterialKey();
                                int MaterialKey2 = group1.FindElement(I.parentElement2) ? stage.MaterialKey : I.parentElement2.GetMaterialKey();
                                // Only single-group mode writes stage.MaterialKey into the
                                // interface's own MaterialKey. The two-group branch passes the
                                // stage material to both sides but leaves I.MaterialKey as it was.
                                I.MaterialKey = stage.MaterialKey;

                                if (
                                  (I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                               || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                               )
                                {
                                    I.SetLineInterface(Collections, I.NodeKey1, I.NodeKey2, MaterialKey1, MaterialKey2,
                                                                 I.parentElement1, I.parentElement2,
                                                                 I.Thickness[0],
                                                                 Vector3.Zero,
                                                                 I.Faces[0], I.Faces[1]);

                                }
                                else
                                    I.Set(Collections, I.NodeKey1, I.NodeKey2, MaterialKey1, MaterialKey2,
                                           I.parentElement1, I.parentElement2,
                                           I.VInt3D.ToList(), I.Faces[0], I.Faces[1]);

                                I.SetSpringProperty();
                            }
                            else
                            {

                                // Two-group mode gives both sides stage.MaterialKey, because bWork
                                // already ensured one parent lies in each group of the stage.
                                if (
                                  (I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                               || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                               )
                                {
                                    I.SetLineInterface(Collections, I.NodeKey1, I.NodeKey2, stage.MaterialKey, stage.MaterialKey,
                                                         I.parentElement1, I.parentElement2,
                                                         I.Thickness[0],
                                                         Vector3.Zero,
                                                         I.Faces[0], I.Faces[1]);

                                }
                                else
                                    I.Set(Collections, I.NodeKey1, I.NodeKey2, stage.MaterialKey, stage.MaterialKey,
                                           I.parentElement1, I.parentElement2,
                                           I.VInt3D.ToList(), I.Faces[0], I.Faces[1]);

                                I.SetSpringProperty();
                            }

                            //abilito le anomalie
                            foreach (Spring S in I.Trasv_1)
                                S.isOn = true;
                            foreach (Spring S in I.Slid)
                                S.isOn = true;
                            foreach (Spring S in I.SlidOutPlan)
                                S.isOn = true;

                            break;
                        // RemoveElements does no geometry work. It calls TurnOff on every spring
                        // in the three lists, and a later AddElements or ChangeMaterial stage
                        // turns them on again through isOn.
                        case StageDefinition.OperationEnum.RemoveElements:
                            //semplicemente spengo le anomalie
                            foreach (Spring S in I.Trasv_1)
                                S.TurnOff();
                            foreach (Spring S in I.Slid)
                                S.TurnOff();
                            foreach (Spring S in I.SlidOutPlan)
                                S.TurnOff();

                            break;
                    }

                    // The modified flag is cleared for every qualifying interface, whatever the
                    // operation, so ReSetInterfaces(Collections) will not rebuild it again unless
                    // a later change sets the flag.
                    var tmpSE = Element.SuspendEvents; Element.SuspendEvents = true;
                    I.IsPropertyModified = false;
                    Element.SuspendEvents = tmpSE;

                }
            }
        }

        /// <summary>
        /// Metodo che analizza il template corrente e genera i vincoli di interfaccia
        /// </summary>
        public static void GenerateInterfaces(ModelLibrary.Model model)
        {
            // The try/finally pairs the DrawActive switch. When the parallel flag is set, drawing
            // is turned off for the whole generation and turned back on even if a generator
            // throws.
            model.GenerateInterfaceParallelVersion = false;
            if (model.GenerateInterfaceParallelVersion) ModelDrawer.DrawActive = false;
            try
            {
                // Both collections are emptied first, so each run starts with no interfaces.
                // BuildInterfaceMF appends to Frame.InterfaceKeys, so the clearing below also
                // stops frame keys from piling up across runs.
                model.Collections.Interfaces.Clear();
                model.Collections.InterfacesMF.Clear();

                //Reset interface data
                LogAnalysisEvent_RaiseEvent(">> Clear interface references in frame elements");
                // Frames keep their interface keys directly in InterfaceKeys. The other element
                // types clear their interface data through ClearInterfacesProperties.
                foreach (Frame f in model.Collections.Frames.Collection.Values)
                {
                    f.InterfaceKeys.Clear();
                }
                LogAnalysisEvent_RaiseEvent(">> Clear interface references in quad elements");
                foreach (Quad q in model.Collections.Quads.Collection.Values)
                {
                    q.ClearInterfacesProperties();
                }
                LogAnalysisEvent_RaiseEvent(">> Clear interface references in vertex elements");
                foreach (Vertex v in model.Collections.Vertices.Collection.Values)
                {
                    v.ClearInterfacesProperties();
                }
                LogAnalysisEvent_RaiseEvent(">> Clear interface references in solid elements");
                foreach (Solid v in model.Collections.Solids.Collection.Values)
                {
                    v.ClearInterfacesProperties();
                }
                LogAnalysisEvent_RaiseEvent(">> Clear interface references in fiber elements");
                foreach (Fiber v in model.Collections.Fibers.Collection.Values)
                {
                    v.ClearInterfacesProperties();
                }

                //Quad-Quad
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Quad-Quad");
                // The order of the generators matters. Nodes created here are added to the shared
                // node collection, and later generators find them through CatchNodeNearAPoint
                // within ToleranceNode, so changing the order can change which nodes are reused
                // and which new keys are assigned.
                GIQuadQuad(model);

                //Quad-Frame
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Quad-Frame");
                // From here on, generators receive Collections by reference. Quad-Frame is the
                // only pair that produces InterfaceMF objects instead of Interface objects.
                GIQuadFrame(ref model.Collections);

                //Vertex - Vertex
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Vertex-Vertex");
                GIVertexVertex(ref model.Collections);

                //Quad - Vertex
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Quad-Vertex");
                GIQuadVertex(ref model.Collections);

                //Interchange with Solids
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Solid-Quad");
                // The three solid generators use the solid's VInt rows as face quadrilaterals.
                // Solid-Quad and Solid-Vertex keep only four-point overlaps; Solid-Solid builds
                // from the solid face itself on any overlap.
                GISolidQuad(ref model.Collections);
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Solid-Vertex");
                GISolidVertex(ref model.Collections);
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Solid-Solid");
                GISolidSolid(ref model.Collections);

                //Quad - Restraint
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Quad-Restraint");
                // The restraint generators do not search the geometry. Each restraint names its
                // own element through ComputationalElementKey and ComputationalElementType, and
                // the interface is built only when IntersectSegments accepts the restraint's two
                // segments.
                GIQuadRestraint(ref model.Collections);
                //Vertex - Restraint
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Vertex-Restraint");
                GIVertexRestraint(ref model.Collections);
                //Solid - Restraint
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Solid-Restraint");
                GISolidRestraint(ref model.Collections);

                //Fiber - Fiber
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Fiber-Fiber");
                // Fiber pairs run last. Their node search therefore also sees every node added by
                // the quad, vertex and solid generators above.
                GIFiberFiber(ref model.Collections);

                //Fiber - Quad
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Fiber-Quad");
                GIFiberQuad(ref model.Collections);

                //Fiber - Vertex
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Fiber-Vertex");
                GIFiberVertex(ref model.Collections);

                //Fiber - Solid
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Fiber-Solid");
                GIFiberSolid(ref model.Collections);

                //Fiber - Restraint
                LogAnalysisEvent_RaiseEvent(">> Generating interfaces between Fiber-Restraint");
                GIFiberRestraint(ref model.Collections);
            }
            finally
            {
                // DrawActive is restored only under the same condition that turned it off before
                // the try block.
                if (model.GenerateInterfaceParallelVersion)
                    ModelDrawer.DrawActive = true;
            }
        }

        /// <summary>
        /// Sends a log message only when LogEvent has at least one subscriber. With none, the
        /// message is dropped.
        /// </summary>
        private static void LogAnalysisEvent_RaiseEvent(string msg)
        {
            if (LogEvent != null)
                LogEvent(msg);
        }

        /// <summary>
        /// Raises ProgressEvent with a fraction rather than a percentage. Most generators pass
        /// processed/N, which grows from 1/N to 1; for example, element 3 of 12 reports 0.25.
        /// </summary>
        private static void ProgressAnalysisEvent_RaiseEvent(double percent)
        {
            if (ProgressEvent != null)
                ProgressEvent(percent);
        }

        #endregion

        #region Generation Method Fiber - RestraintLine

        private static void GIFiberRestraint(ref ModelLibrary.Collections Collections)
        {
            // The product is zero when either collection is empty, so a model with no fibers or no
            // restraints returns at once.
            if (Collections.Fibers.Count * Collections.Restraints.Count == 0) return;

            int I, n1, n2;

            Vector3 n1V, n2V;
            Node n;

            Vector3 point;

            Vector3[] restraintBorderLine;

            double processed = 0;
            double N = Collections.Fibers.Count;
            // Fibers form the outer loop, so progress counts fibers. Every restraint is checked
            // against every fiber, but only Global restraints are used.
            foreach (Fiber f in Collections.Fibers.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Restraint r in Collections.Restraints.Collection.Values)
                {
                    // Restraints of any other type are skipped for fibers.
                    if (r.Type == TypeRestraintEnum.Global)
                    {
                        //cerco i nodi già presenti
                        n1 = r.NodeKeys[0];
                        // The restraint's first two node keys give its segment. The segment's
                        // midpoint is the reference point for the distance filter below.
                        n2 = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(n1, out n);
                        n1V = n.Point;
                        Collections.Nodes.Collection.TryGetValue(n2, out n);
                        n2V = n.Point;
                        point = (n1V + n2V) / 2f;

                        // GetVerticesLineRestraint returns the restraint's border polygon, which
                        // the fiber edges are tested against. Before that test, a fiber is skipped
                        // when the distance from f.G to the segment midpoint exceeds the fiber's
                        // largest Length plus the segment length. Example: Length max 1.2 and
                        // segment length 3 give a limit of 4.2.
                        r.GetVerticesLineRestraint(out restraintBorderLine);

                        //Se l'elemento è troppo distante non ritorna intersezioni
                        if ((f.G - point).Length() > f.Length.Max() + (n1V - n2V).Length()) continue;

                        for (I = 0; I < 4; I++)
                        {
                            n1 = f.NodeKeys[I];
                            n2 = f.NodeKeys[I < 3 ? I + 1 : 0];
                            Collections.Nodes.Collection.TryGetValue(n1, out n);
                            n1V = n.Point;
                            Collections.Nodes.Collection.TryGetValue(n2, out n);
                            n2V = n.Point;

                            //verifico dell'allineamento del segmento
                            if (
                                !UtilityLibrary.Matematics.Operations.puntoInternoAPoligono(restraintBorderLine, n1V, -1f) ||
                                !UtilityLibrary.Matematics.Operations.puntoInternoAPoligono(restraintBorderLine, n2V, -1f)
                                )
                                continue;

                            BuildLineInterface(Collections, n1, n2, -1, f.MaterialKey, r, f, f.Thickness, f.Normal, 0, I);

                        }


                    }
                }
            }
        }

        #endregion

        #region Generation Method Fiber - Solid

        private static void GIFiberSolid(ref ModelLibrary.Collections Collections)
        {
            // Solids form the outer loop, so progress counts solids here, unlike the other fiber
            // generators.
            if (Collections.Fibers.Count * Collections.Solids.Count == 0) return;

            List<Vector3> containerSolid = new List<Vector3>();
            List<Vector3> containerFiber = new List<Vector3>();
            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Solids.Count;
            foreach (Solid v1 in Collections.Solids.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Fiber f in Collections.Fibers.Collection.Values)
                {
                    // Tolerance = solid Lmax + largest fiber Length + fiber Thickness. Example:
                    // 2.0 + 1.0 + 0.2 gives 3.2, so the pair is kept when G points are less than
                    // 3.2 apart.
                    double tollerance = v1.Lmax() + f.Length.Max() + f.Thickness;

                    if ((f.G - v1.G).Length() < tollerance)
                    {
                        containerFiber.Clear();
                        // The fiber's four corner points are read once per nearby solid and
                        // compared with every face of that solid.
                        for (int I3 = 0; I3 < 4; I3++)
                            containerFiber.Add(Collections.Nodes.Get(f.NodeKeys[I3]).GetAs<Node>().Point);

                        // The first dimension of VInt is the number of solid faces; each row holds
                        // four corner points.
                        int C = v1.VInt.GetLength(0);
                        for (int I1 = 0; I1 < C; I1++)
                        {

                            containerSolid.Clear();
                            for (int I4 = 0; I4 < 4; I4++)
                                containerSolid.Add(v1.VInt[I1, I4]);

                            // Only overlaps with exactly four points are kept. The eight-argument
                            // BuildInterface then places the two interface nodes itself, with
                            // solid face I1 and fiber face 0.
                            if (
                                    UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerSolid, containerFiber, true) > 0 &&
                                    vInt.Count() == 4
                                )
                            {
                                BuildInterface(Collections, v1.MaterialKey, f.MaterialKey, v1, f, vInt, I1, 0);
                            }

                        }
                    }
                }
            }
        }
        #endregion

        #region Generation Method Fiber - Quad

        private static void GIFiberQuad(ref ModelLibrary.Collections Collections)
        {
            // An empty fiber or quad collection returns at once.
            if (Collections.Fibers.Count * Collections.Quads.Count == 0) return;

            int C;

            List<Vector3> containerVector3_1 = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();

            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Fibers.Count;
            foreach (Fiber V1 in Collections.Fibers.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                // The fiber's corners are read once per fiber and reused against every quad.
                containerVector3_1.Clear();
                for (int I3 = 0; I3 < 4; I3++)
                    containerVector3_1.Add(Collections.Nodes.Get(V1.NodeKeys[I3]).GetAs<Node>().Point);

                foreach (Quad v1 in Collections.Quads.Collection.Values)
                {
                    // Tolerance adds the largest lengths and thicknesses of both elements.
                    // Example: 1.0 + 0.8 + 0.1 + 0.3 gives 2.2.
                    double tollerance =
                                V1.Length.Max() +
                                v1.Length.Max() +
                                V1.Thickness +
                                v1.Thickness.Max();

                    if ((v1.G - V1.G).Length() < tollerance)
                    {
                        // GetNodeList returns, for each of the quad's six faces, the face polygon
                        // together with two edge points and their node keys. Here only the edge
                        // points n1 and n2 are used.
                        for (C = 0; C < 6; C++)
                        {
                            containerVector3_2 = v1.GetNodeList(C,
                                out Vector3 n1, out Vector3 n2,
                                out int kn1, out int kn2);

                            if (
                                UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, containerVector3_2, true) > 0 && vInt.Count() == 4)
                            {
                                #region Cerco fiber in contatto lato interno
                                // The quad's edge points n1 and n2 steer which pair of overlap
                                // mid-sides becomes the interface nodes. The nodes are reused when
                                // found within tolerance, or created otherwise.
                                PrepareBuildInterface(
                                                       ref Collections,
                                                       n1, n2, vInt,
                                                       out int In1Key, out int In2Key);

                                // Both material slots take the fiber's material; the quad's own
                                // material is not passed here. Face 0 is used for the fiber and
                                // face C for the quad.
                                BuildInterface(Collections, In1Key, In2Key, V1.MaterialKey, V1.MaterialKey, V1, v1, vInt, 0, C);
                                #endregion
                            }

                            // vInt comes fresh from FindIntersectionBetweenQuadrilaters on each
                            // face and is cleared once the face is done.
                            vInt.Clear();
                        }
                    }
                }
            }
        }
        #endregion

        #region Generation Method Fiber - Vertex

        /// <summary>
        /// Pairs triangular fibers with vertex elements.
        /// </summary>
        private static void GIFiberVertex(ref ModelLibrary.Collections Collections)
        {
            int C;

            List<Vector3> containerVector3_1 = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();
            Node pNode;

            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Fibers.Count;
            foreach (Fiber V1 in Collections.Fibers.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                // Only fibers with three nodes are used; all others are skipped.
                if (V1.NumNodes() != 3) continue;

                containerVector3_1.Clear();
                // The fiber's three corners are read once and reused for every vertex.
                for (int I3 = 0; I3 < 3; I3++)
                {
                    pNode = Collections.Nodes.Get(V1.NodeKeys[I3]).GetAs<Node>();
                    containerVector3_1.Add(pNode.Point);
                }

                foreach (Vertex v1 in Collections.Vertices.Collection.Values)
                {
                    double tollerance =
                                V1.Length.Max() +
                                v1.Length.Max() +
                                V1.Thickness +
                                v1.Thickness.Max();

                    if ((v1.G - V1.G).Length() < tollerance)
                    {

                        // Faces 0 to 5 are visited except face 3. GetVertici gives four points,
                        // and RemoveAt(3) drops the fourth, so each face is compared as a triangle
                        // with the fiber triangle.
                        for (C = 0; C < 6; C++)
                        {
                            if (C != 3)
                            {
                                containerVector3_2.Clear();
                                containerVector3_2 = v1.GetVertici(C).ToList();
                                containerVector3_2.RemoveAt(3);

                                //caso fiber triangolare
                                if (
                                   UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, containerVector3_2, true) > 0
                                   )
                                {
                                    // caso di fiber triangolare e quadrilatero suo relativo
                                    if (vInt.Count() == 3)
                                    {
                                        // A three-point overlap is padded by repeating its last
                                        // point. BuildInterface reads indices 0 to 3, and
                                        // PrepareBuildInterface reads four corners, so four
                                        // entries are needed.
                                        vInt.Add(vInt.Last());
                                        BuildInterface(Collections, V1.MaterialKey, V1.MaterialKey, V1, v1, vInt, 0, C);
                                    }
                                    //caso di fiber triangolare e quadrilatero anomalo
                                    else
                                    {
                                        // Any other overlap size is replaced by the fiber's own
                                        // triangle, with its third corner doubled to reach four
                                        // entries.
                                        vInt.Clear();
                                        vInt.Add(containerVector3_1[0]);
                                        vInt.Add(containerVector3_1[1]);
                                        vInt.Add(containerVector3_1[2]);
                                        vInt.Add(containerVector3_1[2]);


                                        BuildInterface(Collections, V1.MaterialKey, V1.MaterialKey, V1, v1, vInt, 0, C);
                                    }
                                }
                                vInt.Clear();
                            }
                        }
                    }
                }
            }

        }

        #endregion

        #region Generation Method Fiber - Fiber

        private static void GIFiberFiber(ref ModelLibrary.Collections Collections)
        {
            // An empty fiber collection returns at once.
            if (Collections.Fibers.Count == 0) return;

            int n1, n2, n3, n4;

            Vector3 pN1V1, pN2V1, pN3V1, pN4V1;
            Node pN1, pN2, pN3, pN4;

            double processed = 0;
            double N1 = Collections.Fibers.Count;
            foreach (Fiber o in Collections.Fibers.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N1);

                foreach (Fiber f in Collections.Fibers.Collection.Values)
                {
                    // The key check makes each unordered pair run once and skips a fiber paired
                    // with itself. Example: fibers 4 and 7 are handled only when o is 4 and f is
                    // 7.
                    if (f.Key <= o.Key) continue;

                    // Each of f's four edges, wrapping 3 to 0, is compared with each of o's four
                    // edges.
                    for (int I1 = 0; I1 < 4; I1++)
                    {
                        n3 = f.NodeKeys[I1];
                        n4 = f.NodeKeys[I1 < 3 ? I1 + 1 : 0];
                        Collections.Nodes.Collection.TryGetValue(n3, out pN3);
                        pN3V1 = pN3.Point;
                        Collections.Nodes.Collection.TryGetValue(n4, out pN4);
                        pN4V1 = pN4.Point;

                        for (int I = 0; I < 4; I++)
                        {
                            n1 = o.NodeKeys[I];
                            n2 = o.NodeKeys[I < 3 ? I + 1 : 0];
                            Collections.Nodes.Collection.TryGetValue(n1, out pN1);
                            pN1V1 = pN1.Point;
                            Collections.Nodes.Collection.TryGetValue(n2, out pN2);
                            pN2V1 = pN2.Point;

                            //verifico dell'allineamento del segmento
                            if (
                                    pN1V1 - pN2V1 == Vector3.Zero || 
                                    pN3V1 - pN4V1 == Vector3.Zero
                                )
                                continue;

                            // Zero-length edges were skipped just above. bAlign1 needs AlignNodes
                            // to return a positive value for both ends of f's edge against o's
                            // edge; bAlign2 is the same test with the edges swapped.
                            bool bAlign1 = UtilityLibrary.Matematics.Operations.AlignNodes(pN3V1, pN1V1, pN2V1) > 0 && UtilityLibrary.Matematics.Operations.AlignNodes(pN4V1, pN1V1, pN2V1) > 0;
                            bool bAlign2 = UtilityLibrary.Matematics.Operations.AlignNodes(pN1V1, pN3V1, pN4V1) > 0 && UtilityLibrary.Matematics.Operations.AlignNodes(pN2V1, pN3V1, pN4V1) > 0;

                            if (bAlign1 || bAlign2 )
                            {
                                // The normals are averaged after flipping f's normal when the two
                                // point in opposite directions. Example: o.Normal (0,0,1) and
                                // f.Normal (0,0,-1) give a dot product of -1, so the multiplier is
                                // -1, the sum is (0,0,2) and the result is (0,0,1). Without the
                                // flip the sum would be the zero vector.
                                float pointDot = Vector3.Dot(o.Normal, f.Normal);
                                float pointMultiplier = 1;
                                if (pointDot < 0)
                                    pointMultiplier = -1;
                                Vector3 wNormal = Vector3.Normalize(0.5f * (o.Normal + pointMultiplier * f.Normal));

                                //allineati
                                if (bAlign1)
                                {
                                    BuildLineInterface(Collections, n3, n4, o.MaterialKey, f.MaterialKey, o, f, 0.5f * (o.Thickness + f.Thickness), wNormal, I, I1);
                                }
                                else if (bAlign2)
                                {
                                    // Otherwise o's edge nodes n1 and n2 carry the line interface,
                                    // with the same mean thickness and averaged normal.
                                    BuildLineInterface(Collections, n1, n2, o.MaterialKey, f.MaterialKey, o, f, 0.5f * (o.Thickness + f.Thickness), wNormal, I, I1);
                                }
                            }

                        }


                    }
                }
            }



        }

        #endregion

        #region Generation Method Quad - Quad

        internal static void GIQuadQuad(ModelLibrary.Model model)
        {

            // An empty quad collection returns at once. Otherwise GenerateInterfaceParallelVersion
            // picks the parallel or the serial Quad-Quad routine.
            if (model.Collections.Quads.Count == 0) return;

            model.GenerateInterfaceParallelVersion = false;
            if (
                    model.GenerateInterfaceParallelVersion
                )
                GIQuadQuadParallel(model);
            else
                GIQuadQuadSerial(model);

        }

        internal static void GIQuadQuadParallel(ModelLibrary.Model model)
        {
            // tollCosN is the threshold for the sliver orientation test below. It is computed once
            // per call with Cosd from the arguments 80 and 6.
            float tollCosN = UtilityLibrary.Matematics.Operations.Cosd(80f, 6);

            int index = 0;
            System.DateTime dtLast = System.DateTime.Now;

            //first step: Create Info for all quads
            List<QuadInfo> quadsInfo = new List<QuadInfo>();
            // QuadInfo entries are sorted by key, so index order matches key order. The inner loop
            // starts at i1+1, so each pair is visited once. Parallel.For's upper bound is
            // exclusive, so the last quad appears only as a partner.
            foreach (Quad q in model.Collections.Quads.Collection.Values.OrderBy(q => q.Key))
                quadsInfo.Add(new QuadInfo(model, q));

            // A snapshot of the nodes is passed to the list overload of PrepareBuildInterface.
            // That overload searches this list and appends new nodes to it, so nodes created
            // during this run can also be found.
            List<Node> nodes = new List<Node>();
            foreach (Node nod in model.Collections.Nodes.Collection.Values)
                nodes.Add(nod);

            Parallel.For(0, quadsInfo.Count - 1, i1 =>
                {
                    var qi1 = quadsInfo[i1];
                    var q1 = qi1.quad;
                    // index and dtLast are shared by all parallel iterations, so they change only
                    // under oLock. Progress is raised only when more than 5 seconds have passed
                    // since the last report.
                    lock (oLock)
                    {
                        System.DateTime newTime = System.DateTime.Now;
                        index = index + 1;
                        if ((newTime - dtLast).TotalSeconds > 5)
                        {
                            dtLast = newTime;
                            ProgressAnalysisEvent_RaiseEvent((double)index / model.Collections.Quads.Collection.Count);
                        }
                    }

                    for (int i2 = i1 + 1; i2 < quadsInfo.Count; i2++)
                    {
                        var qi2 = quadsInfo[i2];
                        var q2 = qi2.quad;
                        // The bounding-box test from QuadInfo runs before the distance test and
                        // rejects pairs whose boxes do not overlap.
                        if (qi1.Touchs(qi2) == false)
                            continue;


                        // Example: largest lengths 1.0 and 0.8 and largest thicknesses 0.2 and 0.3
                        // give 2.3, so the pair is kept when the G points are closer than 2.3.
                        double tollerance =
                                q1.Length.Max() +
                                q2.Length.Max() +
                                q1.Thickness.Max() +
                                q2.Thickness.Max();

                        if ((q2.G - q1.G).Length() < tollerance)
                        {
                            // v is the unit direction between the two G points. The sliver test
                            // compares the overlap plane with it.
                            var v = Vector3.Normalize(q2.G - q1.G);

                            // The precomputed edge points and keys of q1's face cc1 are the
                            // defaults for n1 and n2. Faces with index 4 or higher replace them
                            // below.
                            for (int cc1 = 0; cc1 < 6; cc1++)
                            {
                                var NodeListPCard1 = qi1.vNodeList[cc1];
                                var n1 = qi1.vn1[cc1];
                                var n2 = qi1.vn2[cc1];
                                var kn1 = qi1.vn1Key[cc1];
                                var kn2 = qi1.vn2Key[cc1];

                                for (int cc2 = 0; cc2 < 6; cc2++)
                                {
                                    var NodeListPCard2 = qi2.vNodeList[cc2];

                                    var nn1Key = qi2.vn1Key[cc2];
                                    var nn2Key = qi2.vn2Key[cc2];

                                    if (
                                        UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out List<Vector3> vInt, NodeListPCard1, NodeListPCard2, true) > 0 && vInt.Count() == 4
                                        )
                                    {
                                        #region Cerco node in contatto lato interno

                                        // When either face index is 4 or higher, n1 and n2 become
                                        // midpoints of opposite sides of the overlap. Example:
                                        // corners (0,0,0), (1,0,0), (1,0,1), (0,0,1) first give
                                        // (0.5,0,0) and (0.5,0,1). With a side face whose
                                        // ReferenceSystemE3 is (0,0,1), the dot product with
                                        // (0,0,1) is not zero, so the code switches to (1,0,0.5)
                                        // and (0,0,0.5).
                                        if (cc1 >= 4 || cc2 >= 4)
                                        {
                                            n1 = .5f * (vInt[0] + vInt[1]);
                                            n2 = .5f * (vInt[2] + vInt[3]);
                                            if (cc1 < 4)
                                            {
                                                if (Vector3.Dot(q1.ReferenceSystemE3, n2 - n1) != 0)
                                                {
                                                    n1 = .5f * (vInt[1] + vInt[2]);
                                                    n2 = .5f * (vInt[0] + vInt[3]);
                                                }
                                            }
                                            else if (cc2 < 4)
                                            {
                                                if (Vector3.Dot(q2.ReferenceSystemE3, n2 - n1) != 0)
                                                {
                                                    n1 = .5f * (vInt[1] + vInt[2]);
                                                    n2 = .5f * (vInt[0] + vInt[3]);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            var cappedEdge = Math.Min((n2 - n1).Length(), Math.Max(q1.Thickness.Max(), q2.Thickness.Max()));
                                            // The threshold is (cappedEdge / 20)², a small fraction of a
                                            // square whose side is the edge length capped by the
                                            // larger thickness. With an edge of 2.0 and
                                            // thicknesses 0.3 and 0.25, cappedEdge = 0.3 and sliverArea = 0.09
                                            // / 400 = 0.000225. Overlaps with less area than this
                                            // are treated as sliver contacts and must pass the
                                            // orientation test below.
                                            var sliverArea = cappedEdge * cappedEdge / 4 / 1E2f;

                                            if (UtilityLibrary.Matematics.Operations.Area(vInt.ToArray(), true) < sliverArea)
                                            {
                                                // Only overlaps smaller than sliverArea get this
                                                // test. The plane's X, Y and Z are dotted with v,
                                                // and the face pair is skipped when the absolute
                                                // value is below tollCosN; larger overlaps go
                                                // straight on to node creation.
                                                var sliverPlane = UtilityLibrary.Matematics.Operations.GetPlane(vInt[0], vInt[1], vInt[2]);
                                                if (Math.Abs(Vector3.Dot(new Vector3(sliverPlane.X, sliverPlane.Y, sliverPlane.Z), v)) < tollCosN)
                                                {
                                                    continue;
                                                }
                                            }


                                        }

                                        int p1;
                                        int p2;
                                        // The list overload searches and extends the node
                                        // snapshot, and it locks oLock around its additions,
                                        // because several iterations can create nodes at the same
                                        // time.
                                        PrepareBuildInterface(nodes,
                                                               ref model.Collections,
                                                               n1, n2, vInt,
                                                               out p1, out p2);

                                        // The interface carries each quad's own material, with
                                        // face cc1 for q1 and face cc2 for q2.
                                        BuildInterface(model.Collections, p1, p2, q1.MaterialKey, q2.MaterialKey, q1, q2, vInt, cc1, cc2);
                                        #endregion
                                    }
                                    else if (PConstraintOperations.IsPContratint(model.Collections, kn1, kn2))
                                    {
                                        // Reached when the faces give no four-point overlap. If
                                        // q1's edge kn1-kn2 is a PConstraint and q2's face cc2 has
                                        // the same two node keys in either order, a polygon is
                                        // built around the shared edge instead.
                                        if ((kn1 == nn1Key && kn2 == nn2Key) || (kn1 == nn2Key && kn2 == nn1Key))
                                        {
                                            model.Collections.Nodes.Collection.TryGetValue(kn1, out Node tmpN);
                                            float N;

                                            // The matching order decides which of q2's normals and
                                            // thicknesses go with kn1. When kn1 equals nn1Key,
                                            // index cc2 belongs to kn1; otherwise q2's next index
                                            // belongs to kn1.
                                            if (kn1 == nn1Key)
                                            {
                                                N = 1;
                                                if (Vector3.Dot(q1.Normal[cc1], q2.Normal[cc2]) < 0) N = -1;
                                                // Corners 0 and 3 are kn1 moved backward and forward
                                                // along the averaged normal by a quarter of the
                                                // summed thicknesses. Example: thicknesses 0.2 and
                                                // 0.3 give an offset of 0.125 on each side, so the
                                                // polygon is 0.25 thick at kn1.
                                                NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1] + N * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2]));
                                                NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1] + N * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2]));

                                                // The next-edge index wraps with cc1 < 3 ? cc1 + 1 :
                                                // 0, so cc1 = 3 uses index 0. Corners 1 and 2 are
                                                // built the same way around kn2.
                                                if (Vector3.Dot(q1.Normal[cc1 < 3 ? cc1 + 1 : 0], q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) N = -1;
                                                model.Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                                NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                                NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                            }
                                            else
                                            {
                                                // Mirror case, where kn1 matches nn2Key: q2's next
                                                // index pairs with kn1 and q2's index cc2 pairs with
                                                // kn2.
                                                N = 1;
                                                if (Vector3.Dot(q1.Normal[cc1], q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) N = -1;
                                                NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1] + N * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                                NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1] + N * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));

                                                if (Vector3.Dot(q1.Normal[cc1 < 3 ? cc1 + 1 : 0], q2.Normal[cc2]) < 0) N = -1;
                                                model.Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                                NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2]));
                                                NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2]));
                                            }
                                            // The interface is built directly on the shared edge
                                            // nodes kn1 and kn2, so no new nodes are created for
                                            // it.
                                            BuildInterface(model.Collections, kn1, kn2, q1.MaterialKey, q2.MaterialKey, q1, q2, NodeListPCard1, cc1, cc2);
                                        }
                                    }

                                    // vInt comes from the out argument of each intersection call,
                                    // and clearing it ends the work on this face pair.
                                    vInt.Clear();
                                }
                            }
                        }
                    }
                }
                );

        }

        /// <summary>
        /// Serial version of the Quad-Quad search. The checks and node placement match
        /// GIQuadQuadParallel, but quads are read straight from the collection, and partners come
        /// from a Where filter with a larger key.
        /// </summary>
        internal static void GIQuadQuadSerial(ModelLibrary.Model model)
        {
            float tollCosN = UtilityLibrary.Matematics.Operations.Cosd(80f, 6);
            double processed = 0;
            int N1 = model.Collections.Quads.Count;
            DateTime tUp = DateTime.Now;

            // v1's six faces are read once per quad into local arrays. v2's faces are read again
            // for every face pair.
            foreach (Quad v1 in model.Collections.Quads.Collection.Values)
            {
                List<Vector3>[] vNodeList = new List<Vector3>[6];
                int[] vn1Key = new int[6];
                int[] vn2Key = new int[6];
                Vector3[] vn1 = new Vector3[6];
                Vector3[] vn2 = new Vector3[6];


                // The progress counter, the 5-second timer and the GetNodeList calls all run under
                // oLock.
                lock (oLock)
                {
                    DateTime tn = DateTime.Now;
                    processed++;
                    if ((tn - tUp).TotalSeconds > 5)
                    {
                        tUp = tn;
                        ProgressAnalysisEvent_RaiseEvent(processed / N1);
                    }

                    for (int i1 = 0; i1 < 6; i1++)
                        vNodeList[i1] = v1.GetNodeList(i1,
                            out vn1[i1], out vn2[i1],
                            out vn1Key[i1], out vn2Key[i1]);
                }

                // Only quads with a key larger than v1's are partners, so each pair is visited
                // once whatever order the collection returns.
                foreach (Quad v2 in model.Collections.Quads.Collection.Values.Where(q => q.Key > v1.Key))
                {
                    double tollerance =
                                v1.Length.Max() +
                                v2.Length.Max() +
                                v1.Thickness.Max() +
                                v2.Thickness.Max();

                    if ((v2.G - v1.G).Length() < tollerance)
                    {
                        var v = Vector3.Normalize(v2.G - v1.G);

                        for (int cc1 = 0; cc1 < 6; cc1++)
                        {
                            // Locals are reset from the cached arrays for every cc1, so n1 and n2
                            // changed for a face of index 4 or higher do not carry over to the
                            // next face.
                            var NodeListPCard1 = vNodeList[cc1];
                            var n1 = vn1[cc1];
                            var n2 = vn2[cc1];
                            var kn1 = vn1Key[cc1];
                            var kn2 = vn2Key[cc1];

                            if (CheckFiberPresence(model.Collections, NodeListPCard1))
                                continue;

                            for (int cc2 = 0; cc2 < 6; cc2++)
                            {
                                // The edge keys nn1Key and nn2Key of v2's face are used only by
                                // the PConstraint branch below.
                                var NodeListPCard2 = v2.GetNodeList(cc2,
                                    out Vector3 nn1, out Vector3 nn2,
                                    out int nn1Key, out int nn2Key);

                                if (
                                    UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out List<Vector3> vInt, NodeListPCard1, NodeListPCard2, true) > 0 &&
                                    vInt.Count() == 4
                                )
                                {
                                    #region Cerco node in contatto lato interno

                                    // Same mid-side node placement for faces of index 4 or higher
                                    // as in the parallel routine, tested against v1's or v2's
                                    // ReferenceSystemE3.
                                    if (cc1 >= 4 || cc2 >= 4)
                                    {
                                        n1 = .5f * (vInt[0] + vInt[1]);
                                        n2 = .5f * (vInt[2] + vInt[3]);
                                        if (cc1 < 4)
                                        {
                                            if (Vector3.Dot(v1.ReferenceSystemE3, n2 - n1) != 0)
                                            {
                                                n1 = .5f * (vInt[1] + vInt[2]);
                                                n2 = .5f * (vInt[0] + vInt[3]);
                                            }
                                        }
                                        else if (cc2 < 4)
                                        {
                                            if (Vector3.Dot(v2.ReferenceSystemE3, n2 - n1) != 0)
                                            {
                                                n1 = .5f * (vInt[1] + vInt[2]);
                                                n2 = .5f * (vInt[0] + vInt[3]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var cappedEdge = Math.Min((n2 - n1).Length(), Math.Max(v1.Thickness.Max(), v2.Thickness.Max()));
                                        // The threshold is (cappedEdge / 20)². For example, cappedEdge = 0.3
                                        // gives sliverArea = 0.000225. Smaller overlaps are treated as
                                        // sliver contacts and are only kept if they pass the plane
                                        // orientation test below.
                                        var sliverArea = cappedEdge * cappedEdge / 4 / 1E2f;

                                        if (UtilityLibrary.Matematics.Operations.Area(vInt.ToArray(), true) < sliverArea)
                                        {
                                            var sliverPlane = UtilityLibrary.Matematics.Operations.GetPlane(vInt[0], vInt[1], vInt[2]);
                                            if (Math.Abs(Vector3.Dot(new Vector3(sliverPlane.X, sliverPlane.Y, sliverPlane.Z), v)) < tollCosN)
                                            {
                                                continue;
                                            }
                                        }


                                    }

                                    int In1Key, In2Key;
                                    // Node lookup and creation use the shared collection and its
                                    // newKey, so the call is held under oLock.
                                    lock (oLock)
                                    {
                                        PrepareBuildInterface(
                                                               ref model.Collections,
                                                               n1, n2, vInt,
                                                               out In1Key, out In2Key);
                                    }


                                    // BuildInterface adds to Interfaces under its own lock, so
                                    // this call is made outside the lock above.
                                    BuildInterface(model.Collections, In1Key, In2Key, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, cc1, cc2);

                                    #endregion
                                }
                                else if (PConstraintOperations.IsPContratint(model.Collections, kn1, kn2))
                                {
                                    // Same PConstraint polygon as in the parallel routine.
                                    // Example: if v1's face edge has keys 10 and 11 and v2's face
                                    // edge has 11 and 10, the second test matches and the mirror
                                    // branch is used.
                                    if ((kn1 == nn1Key && kn2 == nn2Key) || (kn1 == nn2Key && kn2 == nn1Key))
                                    {
                                        model.Collections.Nodes.Collection.TryGetValue(kn1, out Node tmpN);
                                        float N;

                                        if (kn1 == nn1Key)
                                        {
                                            N = 1;
                                            if (Vector3.Dot(v1.Normal[cc1], v2.Normal[cc2]) < 0) N = -1;
                                            NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(v1.Normal[cc1] + N * v2.Normal[cc2]) * (float)(0.25 * (v1.Thickness[cc1] + v2.Thickness[cc2]));
                                            NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(v1.Normal[cc1] + N * v2.Normal[cc2]) * (float)(0.25 * (v1.Thickness[cc1] + v2.Thickness[cc2]));

                                            if (Vector3.Dot(v1.Normal[cc1 < 3 ? cc1 + 1 : 0], v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) N = -1;
                                            model.Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                            NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(v1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (v1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + v2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                            NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(v1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (v1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + v2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                        }
                                        else
                                        {
                                            N = 1;
                                            if (Vector3.Dot(v1.Normal[cc1], v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) N = -1;
                                            NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(v1.Normal[cc1] + N * v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (v1.Thickness[cc1] + v2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                            NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(v1.Normal[cc1] + N * v2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (v1.Thickness[cc1] + v2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));

                                            if (Vector3.Dot(v1.Normal[cc1 < 3 ? cc1 + 1 : 0], v2.Normal[cc2]) < 0) N = -1;
                                            model.Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                            NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(v1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * v2.Normal[cc2]) * (float)(0.25 * (v1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + v2.Thickness[cc2]));
                                            NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(v1.Normal[cc1 < 3 ? cc1 + 1 : 0] + N * v2.Normal[cc2]) * (float)(0.25 * (v1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + v2.Thickness[cc2]));
                                        }
                                        // Built on the shared edge nodes kn1 and kn2 with each
                                        // quad's own material.
                                        BuildInterface(model.Collections, kn1, kn2, v1.MaterialKey, v2.MaterialKey, v1, v2, NodeListPCard1, cc1, cc2);
                                    }
                                }

                                vInt.Clear();
                            }
                        }
                    }
                }
            }
        }

        private static bool CheckFiberPresence(ModelLibrary.Collections Collections, List<Vector3> nodeList1)
        {
            return false;
        }

        /// <summary>
        /// Quad-Quad work for a single quad q1 against every quad with a larger key. processed and
        /// dtLast are passed by ref, so several calls can share one progress counter and one timer.
        /// N is the total used for the progress fraction.
        /// </summary>
        private static void GIQuadQuadIteration(ModelLibrary.Collections Collections, Quad q1, ref double processed, ref DateTime dtLast, int N)
        {
            float tollCosN = UtilityLibrary.Matematics.Operations.Cosd(80f, 6);

            List<Vector3>[] vNodeList1 = new List<Vector3>[6];
            int[] vn1Key = new int[6];
            int[] vn2Key = new int[6];
            Vector3[] vn1 = new Vector3[6];
            Vector3[] vn2 = new Vector3[6];

            // The counter update, the progress report and the reading of q1's six faces all run
            // under oLock.
            lock (oLock)
            {
                DateTime tn = DateTime.Now;
                processed++;
                if ((tn - dtLast).TotalSeconds > 5)
                {
                    dtLast = tn;
                    ProgressAnalysisEvent_RaiseEvent(processed / N);
                }

                for (int i = 0; i < 6; i++)
                    vNodeList1[i] = q1.GetNodeList(i,
                        out vn1[i], out vn2[i],
                        out vn1Key[i], out vn2Key[i]);
            }

            // Only partners with a larger key are tested, so calling this once for each quad
            // covers every pair once.
            foreach (Quad q2 in Collections.Quads.Collection.Values.Where(q => q.Key > q1.Key))
            {
                double tollerance =
                            q1.Length.Max() +
                            q2.Length.Max() +
                            q1.Thickness.Max() +
                            q2.Thickness.Max();

                if ((q2.G - q1.G).Length() < tollerance)
                {
                    var v = Vector3.Normalize(q2.G - q1.G);

                    for (int cc1 = 0; cc1 < 6; cc1++)
                    {
                        var NodeListPCard1 = vNodeList1[cc1];
                        var n1 = vn1[cc1];
                        var n2 = vn2[cc1];
                        var kn1 = vn1Key[cc1];
                        var kn2 = vn2Key[cc1];

                        for (int cc2 = 0; cc2 < 6; cc2++)
                        {
                            var NodeListPCard2 = q2.GetNodeList(cc2,
                                out Vector3 nn1, out Vector3 nn2,
                                out int nn1Key, out int nn2Key);

                            if (
                                UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out List<Vector3> vInt, NodeListPCard1, NodeListPCard2, true) > 0 &&
                                vInt.Count() == 4
                            )
                            {
                                #region Cerco node in contatto lato interno

                                if (cc1 >= 4 || cc2 >= 4)
                                {
                                    n1 = .5f * (vInt[0] + vInt[1]);
                                    n2 = .5f * (vInt[2] + vInt[3]);
                                    if (cc1 < 4)
                                    {
                                        if (Vector3.Dot(q1.ReferenceSystemE3, n2 - n1) != 0)
                                        {
                                            n1 = .5f * (vInt[1] + vInt[2]);
                                            n2 = .5f * (vInt[0] + vInt[3]);
                                        }
                                    }
                                    else if (cc2 < 4)
                                    {
                                        if (Vector3.Dot(q2.ReferenceSystemE3, n2 - n1) != 0)
                                        {
                                            n1 = .5f * (vInt[1] + vInt[2]);
                                            n2 = .5f * (vInt[0] + vInt[3]);
                                        }
                                    }
                                }
                                else
                                {
                                    // The same sliver rule as in the serial routine, with q1 and
                                    // q2 in place of v1 and v2.
                                    var cappedEdge = Math.Min((n2 - n1).Length(), Math.Max(q1.Thickness.Max(), q2.Thickness.Max()));
                                    // The threshold is (cappedEdge / 20)². For example, cappedEdge = 0.3 gives
                                    // sliverArea = 0.000225. Smaller overlaps are slivers that must also
                                    // pass the plane orientation test.
                                    var sliverArea = cappedEdge * cappedEdge / 4 / 1E2f;

                                    if (UtilityLibrary.Matematics.Operations.Area(vInt.ToArray(), true) < sliverArea)
                                    {
                                        var sliverPlane = UtilityLibrary.Matematics.Operations.GetPlane(vInt[0], vInt[1], vInt[2]);
                                        if (Math.Abs(Vector3.Dot(new Vector3(sliverPlane.X, sliverPlane.Y, sliverPlane.Z), v)) < tollCosN)
                                        {
                                            continue;
                                        }
                                    }


                                }

                                int In1Key, In2Key;
                                // Node creation goes through the shared collection and its newKey,
                                // so it runs under oLock.
                                lock (oLock)
                                {
                                    PrepareBuildInterface(
                                                       ref Collections,
                                                       n1, n2, vInt,
                                                       out In1Key, out In2Key);
                                }


                                BuildInterface(Collections, In1Key, In2Key, q1.MaterialKey, q2.MaterialKey, q1, q2, vInt, cc1, cc2);

                                #endregion
                            }
                            else if (PConstraintOperations.IsPContratint(Collections, kn1, kn2))
                            {
                                // The PConstraint fallback matches the serial routine; here the
                                // normal's sign is held in sign instead of N.
                                if ((kn1 == nn1Key && kn2 == nn2Key) || (kn1 == nn2Key && kn2 == nn1Key))
                                {
                                    Collections.Nodes.Collection.TryGetValue(kn1, out Node tmpN);
                                    float sign;

                                    if (kn1 == nn1Key)
                                    {
                                        sign = 1;
                                        if (Vector3.Dot(q1.Normal[cc1], q2.Normal[cc2]) < 0) sign = -1;
                                        NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1] + sign * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2]));
                                        NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1] + sign * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2]));

                                        if (Vector3.Dot(q1.Normal[cc1 < 3 ? cc1 + 1 : 0], q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) sign = -1;
                                        Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                        NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + sign * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                        NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + sign * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                    }
                                    else
                                    {
                                        sign = 1;
                                        if (Vector3.Dot(q1.Normal[cc1], q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) < 0) sign = -1;
                                        NodeListPCard1[0] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1] + sign * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));
                                        NodeListPCard1[3] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1] + sign * q2.Normal[cc2 < 3 ? cc2 + 1 : 0]) * (float)(0.25 * (q1.Thickness[cc1] + q2.Thickness[cc2 < 3 ? cc2 + 1 : 0]));

                                        if (Vector3.Dot(q1.Normal[cc1 < 3 ? cc1 + 1 : 0], q2.Normal[cc2]) < 0) sign = -1;
                                        Collections.Nodes.Collection.TryGetValue(kn2, out tmpN);
                                        NodeListPCard1[1] = tmpN.Point - Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + sign * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2]));
                                        NodeListPCard1[2] = tmpN.Point + Vector3.Normalize(q1.Normal[cc1 < 3 ? cc1 + 1 : 0] + sign * q2.Normal[cc2]) * (float)(0.25 * (q1.Thickness[cc1 < 3 ? cc1 + 1 : 0] + q2.Thickness[cc2]));
                                    }
                                    BuildInterface(Collections, kn1, kn2, q1.MaterialKey, q2.MaterialKey, q1, q2, NodeListPCard1, cc1, cc2);
                                }
                            }

                            // vInt is cleared after each face pair, whether or not an interface
                            // was built.
                            vInt.Clear();
                        }
                    }
                }
            }
        }
        #endregion

        #region Node and line generation methods


        /// <summary>
        /// Shared lock for progress counters, node creation in the Quad-Quad routines, the list
        /// overload of PrepareBuildInterface and the insert in BuildInterface.
        /// </summary>
        internal static object oLock = new object();

        /// <summary>
        /// Per-quad cache for the parallel Quad-Quad search. It holds the six GetNodeList results
        /// with their edge points and keys, and a box built from those edge points for a quick
        /// overlap test.
        /// </summary>
        private class QuadInfo
        {
            internal Quad quad = null;
            internal List<Vector3>[] vNodeList = new List<Vector3>[6];
            internal int[] vn1Key = new int[6];
            internal int[] vn2Key = new int[6];
            internal Vector3[] vn1 = new Vector3[6];
            internal Vector3[] vn2 = new Vector3[6];

            /// <summary>
            /// pMin and pMax start at Defs.Null, and the IsNull checks let the first point
            /// processed set each coordinate.
            /// </summary>
            Point3d pMin = (Point3d)Defs.Null;
            Point3d pMax = (Point3d)Defs.Null;

            internal QuadInfo(ModelLibrary.Model model, Quad quad)
            {
                this.quad = quad;
                // Face data for index i1 is read, and the box is then widened with the vn1 and vn2
                // points.
                for (int i1 = 0; i1 < 6; i1++)
                {
                    vNodeList[i1] = quad.GetNodeList(i1,
                        out vn1[i1], out vn2[i1],
                        out vn1Key[i1], out vn2Key[i1]);

                    // Each coordinate of the box takes the smallest and largest value seen.
                    // Example: points (0,2,1) and (3,1,1) give pMin (0,1,1) and pMax (3,2,1).
                    foreach (var vv in vn1)
                    {
                        var poi = vv.ToPlot();
                        if (Defs.IsNull(pMin.x) || pMin.x > poi.x) pMin.x = poi.x;
                        if (Defs.IsNull(pMin.y) || pMin.y > poi.y) pMin.y = poi.y;
                        if (Defs.IsNull(pMin.z) || pMin.z > poi.z) pMin.z = poi.z;

                        if (Defs.IsNull(pMax.x) || pMax.x < poi.x) pMax.x = poi.x;
                        if (Defs.IsNull(pMax.y) || pMax.y < poi.y) pMax.y = poi.y;
                        if (Defs.IsNull(pMax.z) || pMax.z < poi.z) pMax.z = poi.z;
                    }
                    foreach (var vv in vn2)
                    {
                        var poi = vv.ToPlot();
                        if (Defs.IsNull(pMin.x) || pMin.x > poi.x) pMin.x = poi.x;
                        if (Defs.IsNull(pMin.y) || pMin.y > poi.y) pMin.y = poi.y;
                        if (Defs.IsNull(pMin.z) || pMin.z > poi.z) pMin.z = poi.z;

                        if (Defs.IsNull(pMax.x) || pMax.x < poi.x) pMax.x = poi.x;
                        if (Defs.IsNull(pMax.y) || pMax.y < poi.y) pMax.y = poi.y;
                        if (Defs.IsNull(pMax.z) || pMax.z < poi.z) pMax.z = poi.z;
                    }
                }
            }

            /// <summary>
            /// Returns false as soon as one axis shows separation; otherwise true.
            /// </summary>
            internal bool Touchs(QuadInfo qi2)
            {
                // The comparisons are strict, so boxes that only touch still count as touching.
                // Example: pMax.x 2 and the other box's pMin.x 2 pass on the x axis.
                if (pMin.x > qi2.pMax.x || pMin.y > qi2.pMax.y || pMin.z > qi2.pMax.z) return false;
                if (pMax.x < qi2.pMin.x || pMax.y < qi2.pMin.y || pMax.z < qi2.pMin.z) return false;
                return true;
            }
        }

        /// <summary>
        /// Builds InterfaceMF objects between frames and quads. Each frame's section outline is
        /// extruded along its length, and every side of that prism is intersected with the quad's
        /// first four faces.
        /// </summary>
        internal static void GIQuadFrame(ref ModelLibrary.Collections Collections)
        {
            // Either collection being empty ends the method at once.
            if (Collections.Quads.Count == 0) return;
            if (Collections.Frames.Count == 0) return;

            //indice predefinito se non corrispondente alcuna layer
            int InKey = 1;
            // New nodes go on the node layer when one exists; otherwise they get layer key 1.
            int? intTmp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (intTmp != null) InKey = intTmp.Value;

            int I, C;
            int In1Key = 0, In2Key = 0;
            double i;

            Vector3 fV1N1 = new Vector3(), fV1N2 = new Vector3();
            Node n;

            Node Gpn;
            Vector3 V1G = new Vector3();

            List<Vector3> containerVector3_1 = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();

            List<Vector3> vInt;


            double processed = 0;
            double N = Collections.Frames.Count;
            // Frames form the outer loop, so progress counts frames.
            foreach (Frame v1 in Collections.Frames.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                // The frame's two end points give V1G, their midpoint, which the distance filter
                // uses.
                Collections.Nodes.Collection.TryGetValue(v1.NodeKey1, out n); fV1N1 = n.Point;
                Collections.Nodes.Collection.TryGetValue(v1.NodeKey2, out n); fV1N2 = n.Point;

                V1G = .5f * (fV1N1 + fV1N2);

                foreach (Quad v2 in Collections.Quads.Collection.Values)
                {
                    // Tolerance = frame L + largest quad Length + largest quad Thickness. Example:
                    // 4.0 + 1.0 + 0.25 gives 5.25.
                    i =
                        v1.L +
                        v2.Length.Max() +
                        v2.Thickness.Max();

                    if ((v2.G - V1G).Length() < i)
                    {
                        // The section polygon comes from the frame's section template with TopLeft
                        // alignment. Its points are in the frame's local system before the
                        // conversion below.
                        var tmpPoly = (Collections.Templates[v1.SectionTemplateKey] as FrameSectionTemplateBase).Polygon(FrameSectionAlignmentEnum.TopLeft);

                        float x1 = 0;
                        float x2 = (float)v1.L;

                        #region Mi scorro tutti gli spigoli della polygonale (costruita in automatico in base allalignment della FrameSection)

                        // Each side of the section polygon, from point C to the next with
                        // wrap-around, becomes one side face of the extruded frame.
                        for (C = 0; C < tmpPoly.Count; C++)
                        {
                            var a = tmpPoly.Collection[C].Point;
                            var b = tmpPoly.Collection[C].Point;
                            var c = tmpPoly.Collection[C == tmpPoly.Count - 1 ? 0 : C + 1].Point;
                            var d = tmpPoly.Collection[C == tmpPoly.Count - 1 ? 0 : C + 1].Point;

                            // a and d take local X = 0 and b and c take X = L, so the four points
                            // form a rectangle along the frame. Example: L = 4 and the side from
                            // (·,0,0) to (·,0,1) give (0,0,0), (4,0,0), (4,0,1), (0,0,1).
                            a.X = x1;
                            b.X = x2;
                            c.X = x2;
                            d.X = x1;

                            // The four corners are moved into the global system so they can be
                            // compared with the quad's faces.
                            a = v1.ReferenceSystem.GetVector3InGlobalReferenceSystem(a);
                            b = v1.ReferenceSystem.GetVector3InGlobalReferenceSystem(b);
                            c = v1.ReferenceSystem.GetVector3InGlobalReferenceSystem(c);
                            d = v1.ReferenceSystem.GetVector3InGlobalReferenceSystem(d);

                            containerVector3_1.Clear();
                            containerVector3_1.Add(a);
                            containerVector3_1.Add(b);
                            containerVector3_1.Add(c);
                            containerVector3_1.Add(d);

                            // Only quad faces 0 to 3 are compared with frames; faces 4 and 5 are
                            // not used here.
                            for (I = 0; I < 4; I++)
                            {
                                containerVector3_2 = v2.GetNodeList(I,
                                    out Vector3 n1Tmp, out Vector3 n2Tmp,
                                    out int n1KeyTmp, out int n2KeyTmp);

                                if (
                                       UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, containerVector3_2, true) > 0 &&
                                        vInt.Count() == 4
                                    )
                                {
                                    // Normal runs from the midpoint of side 0-3 to the midpoint of
                                    // side 1-2, and Tangent from side 0-1 to side 2-3. Example:
                                    // corners (0,0,0), (2,0,0), (2,1,0), (0,1,0) give Normal
                                    // (1,0,0) and Tangent (0,1,0).
                                    Vector3 Normal = Vector3.Normalize((vInt[1] + vInt[2]) / 2 - (vInt[0] + vInt[3]) / 2);
                                    Vector3 Tangent = Vector3.Normalize((vInt[2] + vInt[3]) / 2 - (vInt[0] + vInt[1]) / 2);

                                    // When the quad edge lies closer to Normal, the nodes go at
                                    // the midpoints of sides 1-2 and 0-3, so they line up with the
                                    // edge. With the example above, an edge along (1,0,0) gives
                                    // nodes (2,0.5,0) and (0,0.5,0).
                                    if (
                                           Math.Abs(Vector3.Dot(Vector3.Normalize(n2Tmp - n1Tmp), Normal)) >
                                           Math.Abs(Vector3.Dot(Vector3.Normalize(n2Tmp - n1Tmp), Tangent))
                                       )
                                    {
                                        // A node already within ToleranceNode of the midpoint is
                                        // reused. Otherwise a new node is created with the next
                                        // key and the node layer, and added.
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (vInt[2] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[1])).X, (.5f * (vInt[2] + vInt[1])).Y, (.5f * (vInt[2] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        In1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[3])).X, (.5f * (vInt[0] + vInt[3])).Y, (.5f * (vInt[0] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        In2Key = Gpn.Key;
                                    }
                                    else
                                    {
                                        // The edge lies closer to Tangent, so the nodes go at the
                                        // midpoints of sides 0-1 and 2-3.
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[1])).X, (.5f * (vInt[0] + vInt[1])).Y, (.5f * (vInt[0] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        In1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[2] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[3])).X, (.5f * (vInt[2] + vInt[3])).Y, (.5f * (vInt[2] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        In2Key = Gpn.Key;

                                    }

                                    // The interface takes the quad's material only and records
                                    // quad face I.
                                    BuildInterfaceMF(Collections, In1Key, In2Key, v2.MaterialKey, v1, v2, vInt, I);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Builds an interface over an overlap polygon with more than four points. The polygon is
        /// moved into a local 2D system and meshed, and the interface is set from that mesh.
        /// Nothing is built when no third reference point is found.
        /// </summary>
        private static void BuildInterfacePoligonal(ModelLibrary.Collections Collections, int MaterialKey1, int MaterialKey2, Objects.Element e1, Objects.Element e2, int indFace1, int indFace2, List<Vector3> NodeList)
        {
            var anInt = HiStrA.Plugins.Manager.Interface();
            var poly = new SectionBuilderCore.Objects.Polygon();

            var pointList = new List<TriangleNet.Geometry.Point>();

            Microsoft.Xna.Framework.Vector2[] container = new Vector2[NodeList.Count];

            int i = 0;
            // tempP1 is the unit direction from point 0 to point 1; together with tempP it fixes
            // the local plane.
            Vector3 tempP1 = Vector3.Normalize(NodeList[1] - NodeList[0]), tempP2;
            Vector3? tempP;

            tempP = null;
            // tempP ends as the last point from index 2 on whose direction from point 0 has a dot
            // product above 0.1 with tempP1. Example: points (0,0,0), (1,0,0), (1,1,0), (0,1,0),
            // (-0.5,0.5,0) give dot products 0.707, 0 and -0.707, so tempP is (1,1,0).
            for (i = 2; i < NodeList.Count; i++)
            {
                tempP2 = Vector3.Normalize(NodeList[i] - NodeList[0]);
                if (Vector3.Dot(tempP1, tempP2) > 0.1f)
                    tempP = NodeList[i];
            }

            if (tempP != null)
            {
                i = 0;
                foreach (var v in NodeList)
                {
                    // Each point is expressed in the local system defined by points 0, 1 and
                    // tempP, with point 0 as origin, and only X and Y are kept for meshing.
                    var tempV = UtilityLibrary.Matematics.Operations.VectorGlobalToLocal(NodeList[0], NodeList[1], ((Vector3)tempP), NodeList[0], v);
                    pointList.Add(new TriangleNet.Geometry.Point(tempV.X, tempV.Y));
                    container[i++] = new Vector2(tempV.X, tempV.Y);
                }

                // The mesh size limit is the smaller of InterfaceImax squared and the polygon area
                // divided by InterfaceNrow. Example: Imax 0.5 gives 0.25; area 3 with Nrow 10
                // gives 0.3; so 0.25 is used.
                double tmpHMax = Math.Min(UtilityLibrary.DefaultValues.InterfaceImax * UtilityLibrary.DefaultValues.InterfaceImax,
                    UtilityLibrary.Matematics.Operations.Area(container, true) / UtilityLibrary.DefaultValues.InterfaceNrow);

                poly.doMesh(pointList,
                    tmpHMax, true, false, true, false, 20d, 180d);

                // Set receives the mesh and the same three points used for the local system, so
                // the 2D mesh can be tied back to the global points.
                anInt.Set(Collections, MaterialKey1, MaterialKey2, e1, e2, NodeList, indFace1, indFace2, poly, NodeList[0], NodeList[1], ((Vector3)tempP));
                Collections.Interfaces.Collection.TryAdd(anInt.Key, anInt);

                anInt.SetSpringProperty();
            }

        }

        private static void BuildInterface(ModelLibrary.Collections Collections, int n1Key, int n2Key, int MaterialKey1, int MaterialKey2, Objects.Element e1, Objects.Element e2, List<Vector3> NodeList, int indFace1, int indFace2)
        {
            // Looks for the first interaction whose two groups contain e1 and e2, in either order.
            // When one is found, its idMaterial replaces the materials passed in.
            var interaction = Collections.Interactions.FirstOrDefault(o =>
                                (o.group1.FindElement(e1) && o.group2.FindElement(e2)) ||
                                (o.group1.FindElement(e2) && o.group2.FindElement(e1))
                                );
            if (interaction != null)
            {
                // With a restraint as e1, only the second element's material is replaced, so the
                // restraint's key stays as given, for example -1. Any other pair gets idMaterial
                // on both sides.
                if (e1 is Restraint)
                {
                    MaterialKey2 = interaction.idMaterial;
                }
                else
                {
                    MaterialKey1 = MaterialKey2 = interaction.idMaterial;
                }
            }

            // The key is assigned from newKey before Set, so the interface is set up with its
            // final key.
            var anInt = HiStrA.Plugins.Manager.Interface();
            anInt.Key = Collections.Interfaces.newKey;

            anInt.Set(Collections, n1Key, n2Key, MaterialKey1, MaterialKey2, e1, e2, NodeList, indFace1, indFace2);
            // The insert runs under oLock because this overload is also called from the parallel
            // Quad-Quad loop.
            lock (oLock)
            {
                Collections.Interfaces.Collection.TryAdd(anInt.Key, anInt);
            }
            // Springs are computed after the interface is stored, from the geometry that Set just
            // assigned.
            anInt.SetSpringProperty();

        }

        private static void BuildLineInterface(ModelLibrary.Collections Collections, int n1Key, int n2Key, int MaterialKey1, int MaterialKey2, Objects.Element e1, Objects.Element e2, double Thickness, Vector3 Normal, int indFace1, int indFace2)
        {
            // Two equal node keys give no segment, so no line interface is built.
            if (n1Key == n2Key) return;

            // The interface's name is its key as text.
            var anInt = HiStrA.Plugins.Manager.Interface();
            anInt.Key = Collections.Interfaces.newKey;
            anInt.Name = anInt.Key.ToString();

            anInt.SetLineInterface(Collections, n1Key, n2Key, MaterialKey1, MaterialKey2,
                                             e1, e2,
                                             Thickness,
                                             Normal,
                                             indFace1, indFace2);

            Collections.Interfaces.Collection.Add(anInt.Key, anInt);
            anInt.SetSpringProperty();

        }

        /// <summary>
        /// Builds one frame-to-element interface. InterfaceMFOperations.Set fills it, the frame
        /// records its key, and it is stored before its springs are computed.
        /// </summary>
        private static void BuildInterfaceMF(ModelLibrary.Collections Collections, int n1Key, int n2Key, int MaterialKey, Objects.Frame f1, Objects.Element e2, List<Vector3> NodeList, int indFace)
        {
            Objects.InterfaceMF I = new InterfaceMF();
            InterfaceMFOperations.Set(ref I, Collections, n1Key, n2Key, MaterialKey, f1, e2, NodeList, indFace);

            // The key goes into the frame's InterfaceKeys and the frame key into FrameInteractKey,
            // so the frame and the interface refer to each other.
            f1.InterfaceKeys.Add(I.Key);
            I.FrameInteractKey = f1.Key;

            Collections.InterfacesMF.Collection.TryAdd(I.Key, I);
            InterfaceMFOperations.SetSpringProperty(ref I);

        }
        #endregion

        #region Generation Method Vertex - Vertex
        /// <summary>
        /// Pairs vertex elements by their faces. Edge faces 0 to 2 can produce nodes on the overlap
        /// or a PConstraint polygon, and faces 4 and 5 are compared as triangles.
        /// </summary>
        internal static void GIVertexVertex(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Vertices.Count == 0) return;

            //indice predefinito se non corrispondente alcuna layer
            int InKey = 1;
            int? intTmp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (intTmp != null) InKey = intTmp.Value;

            int I, C;
            int n1, n2, n3, n4, n1Key, n2Key;
            Vector3 n1V, n2V;
            Node n;

            Node Gpn;

            List<Vector3> vInt;

            List<Vector3> pNode = new List<Vector3>();

            List<Vector3> containerVector3_2 = new List<Vector3>();

            double processed = 0;
            double N = Collections.Vertices.Count;
            foreach (Vertex v1 in Collections.Vertices.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Vertex v2 in Collections.Vertices.Collection.Values)
                {
                    double tollerance =
                                v1.Length.Max() +
                                v2.Length.Max();

                    // v1.Key > v2.Key makes each pair run once. The tolerance here uses lengths
                    // only, with no thickness term.
                    if ((v1.G - v2.G).Length() < tollerance && v1.Key > v2.Key)
                    {
                        for (C = 0; C < 6; C++)
                        {
                            // Face 3 is never compared. Faces 4 and 5 lose their fourth point and
                            // are compared as triangles.
                            if (C == 3) continue;

                            pNode.Clear();
                            pNode = v1.GetVertici(C).ToList();

                            if (C > 3) pNode.RemoveAt(3);

                            // For edge faces, C is paired with the next node, wrapping 2 back to
                            // 0. Other faces get keys -1 and zero points, so they cannot take the
                            // PConstraint branch.
                            if (C < 3)
                            {
                                n1 = v1.NodeKeys[C]; n2 = v1.NodeKeys[C < 2 ? C + 1 : 0];
                                Collections.Nodes.Collection.TryGetValue(n1, out n); n1V = n.Point;
                                Collections.Nodes.Collection.TryGetValue(n2, out n); n2V = n.Point;
                            }
                            else
                            {
                                n1 = n2 = -1;
                                n1V = n2V = Vector3.Zero;
                            }

                            // The same face rules apply to v2, with n3 and n4 as its edge node
                            // keys.
                            for (I = 0; I < 6; I++)
                            {
                                if (I == 3) continue;

                                containerVector3_2.Clear();
                                containerVector3_2 = v2.GetVertici(I).ToList();

                                if (I > 3) containerVector3_2.RemoveAt(3);

                                if (I < 3)
                                {
                                    n3 = v2.NodeKeys[I]; n4 = v2.NodeKeys[I < 2 ? I + 1 : 0];
                                }
                                else
                                {
                                    n3 = n4 = -1;
                                }

                                // An exception in one face pair is caught and ignored, and the
                                // loop goes on with the next pair.
                                try
                                {
                                    if (
                                        UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, pNode, containerVector3_2, true) > 0
                                    )
                                    {
                                        #region Cerco node in contatto lato interno

                                        // Every three-point overlap is padded to four points and
                                        // built with automatic node placement, whatever the face
                                        // indices.
                                        if (vInt.Count() == 3)
                                        {
                                            vInt.Add(vInt.Last());

                                            BuildInterface(Collections, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, C, I);
                                        }
                                        else if (
                                                    C < 3 &&
                                                    I < 3
                                                )
                                        {
                                            if (vInt.Count() == 4)
                                            {
                                                // For edge-face pairs with four overlap points, the
                                                // nodes are placed the same way as in Quad-Frame,
                                                // with v1's edge n1V-n2V as the reference direction.
                                                var tmp_1 = Vector3.Normalize((vInt[1] + vInt[2]) / 2 - (vInt[0] + vInt[3]) / 2);
                                                var tmp_2 = Vector3.Normalize((vInt[2] + vInt[3]) / 2 - (vInt[0] + vInt[1]) / 2);

                                                if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_2)))
                                                {
                                                    if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (vInt[2] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                                    {
                                                        Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[1])).X, (.5f * (vInt[2] + vInt[1])).Y, (.5f * (vInt[2] + vInt[1])).Z);
                                                        Gpn.LayerKey = InKey;
                                                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                                    }
                                                    n1Key = Gpn.Key;

                                                    if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                                    {
                                                        Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[3])).X, (.5f * (vInt[0] + vInt[3])).Y, (.5f * (vInt[0] + vInt[3])).Z);
                                                        Gpn.LayerKey = InKey;
                                                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                                    }
                                                    n2Key = Gpn.Key;
                                                }
                                                else
                                                {
                                                    if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                                    {
                                                        Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[1])).X, (.5f * (vInt[0] + vInt[1])).Y, (.5f * (vInt[0] + vInt[1])).Z);
                                                        Gpn.LayerKey = InKey;
                                                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                                    }
                                                    n1Key = Gpn.Key;

                                                    if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[2] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                                    {
                                                        Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[3])).X, (.5f * (vInt[2] + vInt[3])).Y, (.5f * (vInt[2] + vInt[3])).Z);
                                                        Gpn.LayerKey = InKey;
                                                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                                    }
                                                    n2Key = Gpn.Key;

                                                }
                                                BuildInterface(Collections, n1Key, n2Key, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, C, I);
                                            }
                                            else if (PConstraintOperations.IsPContratint(Collections, n1, n2))
                                            {
                                                // Without a four-point overlap, shared PConstraint
                                                // edges get a polygon from offset node positions.
                                                // For triangles the next index wraps with C < 2 ? C
                                                // + 1 : 0, so C = 2 uses 0.
                                                if ((n1 == n3 && n2 == n4) || (n1 == n4 && n2 == n3))
                                                {
                                                    Collections.Nodes.Collection.TryGetValue(n1, out Node tmpN);
                                                    float sign;

                                                    if (n1 == n3)
                                                    {
                                                        sign = 1;
                                                        if (Vector3.Dot(v1.Normal[C], v2.Normal[I]) < 0) sign = -1;
                                                        pNode[0] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I]));
                                                        pNode[3] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I]));

                                                        if (Vector3.Dot(v1.Normal[C < 2 ? C + 1 : 0], v2.Normal[I < 2 ? I + 1 : 0]) < 0) sign = -1;
                                                        Collections.Nodes.Collection.TryGetValue(n2, out tmpN);
                                                        pNode[1] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C < 2 ? C + 1 : 0] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C < 2 ? C + 1 : 0] + v2.Thickness[I < 2 ? I + 1 : 0]));
                                                        pNode[2] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C < 2 ? C + 1 : 0] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C < 2 ? C + 1 : 0] + v2.Thickness[I < 2 ? I + 1 : 0]));

                                                    }
                                                    else
                                                    {
                                                        sign = 1;
                                                        if (Vector3.Dot(v1.Normal[C], v2.Normal[I < 2 ? I + 1 : 0]) < 0) sign = -1;
                                                        pNode[0] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I < 2 ? I + 1 : 0]));
                                                        pNode[3] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I < 2 ? I + 1 : 0]));

                                                        if (Vector3.Dot(v1.Normal[C < 2 ? C + 1 : 0], v2.Normal[I]) < 0) sign = -1;
                                                        Collections.Nodes.Collection.TryGetValue(n2, out tmpN);
                                                        pNode[1] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C < 2 ? C + 1 : 0] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C < 2 ? C + 1 : 0] + v2.Thickness[I]));
                                                        pNode[2] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C < 2 ? C + 1 : 0] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C < 2 ? C + 1 : 0] + v2.Thickness[I]));

                                                    }

                                                    // The interface is built on the shared nodes n1 and
                                                    // n2 with both vertices' own materials.
                                                    BuildInterface(Collections, n1, n2, v1.MaterialKey, v2.MaterialKey, v1, v2, pNode, C, I);
                                                }
                                            }
                                        }
                                        #endregion


                                    }
                                    vInt.Clear();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Generation Method Quad - Vertex
        /// <summary>
        /// Pairs every face of each quad with the three edge faces of each nearby vertex.
        /// </summary>
        internal static void GIQuadVertex(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Vertices.Count * Collections.Quads.Count == 0) return;

            //indice predefinito se non corrispondente alcuna layer
            int InKey = 1;
            int? intTmp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (intTmp != null) InKey = intTmp.Value;

            int I, C;
            int n3, n4, n1Key, n2Key;
            Node n;

            Node Gpn;

            List<Vector3> vInt;
            List<Vector3> pNode = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();


            double processed = 0;
            double N = Collections.Quads.Count;
            foreach (Quad v1 in Collections.Quads.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                #region Mi scorro tutti i Node

                foreach (Vertex v2 in Collections.Vertices.Collection.Values)
                {
                    double tollerance =
                                v1.Length.Max() +
                                v2.Length.Max();

                    // The negated test keeps pairs whose distance equals the tolerance. Example:
                    // tolerance 2.0 and distance 2.0 still pass.
                    if (!((v1.G - v2.G).Length() > tollerance))
                    {
                        for (C = 0; C < 6; C++)
                        {


                            // Face C of the quad supplies the polygon and the edge endpoints and
                            // keys used for node placement and the PConstraint check.
                            pNode = v1.GetNodeList(C,
                                    out Vector3 n1Tmp, out Vector3 n2Tmp,
                                    out int n1KeyTmp, out int n2KeyTmp);

                            for (I = 0; I < 3; I++)
                            {
                                n3 = v2.NodeKeys[I];
                                n4 = v2.NodeKeys[I < 2 ? I + 1 : 0];

                                Collections.Nodes.Collection.TryGetValue(n3, out n); var n3V = n.Point;
                                Collections.Nodes.Collection.TryGetValue(n4, out n); var n4V = n.Point;

                                containerVector3_2.Clear();
                                for (int P = 0; P < 4; P++)
                                    containerVector3_2.Add(v2.VInt[I, P]);

                                if (UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, pNode, containerVector3_2, true) > 0 && vInt.Count() == 4)
                                {
                                    #region Cerco node in contatto lato interno
                                    // Node placement follows the quad's edge n1Tmp-n2Tmp, using
                                    // the same mid-side rule as the other generators.
                                    var tmp_1 = Vector3.Normalize((vInt[1] + vInt[2]) / 2 - (vInt[0] + vInt[3]) / 2);
                                    var tmp_2 = Vector3.Normalize((vInt[2] + vInt[3]) / 2 - (vInt[0] + vInt[1]) / 2);

                                    if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2Tmp - n1Tmp), tmp_1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2Tmp - n1Tmp), tmp_2)))
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (vInt[2] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[1])).X, (.5f * (vInt[2] + vInt[1])).Y, (.5f * (vInt[2] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[3])).X, (.5f * (vInt[0] + vInt[3])).Y, (.5f * (vInt[0] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;
                                    }
                                    else
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[1])).X, (.5f * (vInt[0] + vInt[1])).Y, (.5f * (vInt[0] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[2] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[3])).X, (.5f * (vInt[2] + vInt[3])).Y, (.5f * (vInt[2] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;

                                    }

                                    BuildInterface(Collections, n1Key, n2Key, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, C, I);
                                    #endregion
                                }
                                else if (PConstraintOperations.IsPContratint(Collections, n1KeyTmp, n2KeyTmp))
                                {
                                    // Shared PConstraint edge fallback. The quad side wraps its
                                    // next index at 3 and the vertex side at 2; for example, C = 3
                                    // and I = 2 both use index 0.
                                    if ((n1KeyTmp == n3 && n2KeyTmp == n4) || (n1KeyTmp == n4 && n2KeyTmp == n3))
                                    {
                                        Collections.Nodes.Collection.TryGetValue(n1KeyTmp, out Node tmpN);
                                        float sign;

                                        if (n1KeyTmp == n3)
                                        {
                                            sign = 1;
                                            if (Vector3.Dot(v1.Normal[C], v2.Normal[I]) < 0) sign = -1;
                                            pNode[0] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I]));
                                            pNode[3] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I]));

                                            // Corners 1 and 2 sit at the second shared node
                                            // n2KeyTmp, offset with the quad's and the vertex's
                                            // next-edge normals and thicknesses.
                                            if (Vector3.Dot(v1.Normal[C < 3 ? C + 1 : 0], v2.Normal[I < 2 ? I + 1 : 0]) < 0) sign = -1;
                                            Collections.Nodes.Collection.TryGetValue(n2KeyTmp, out tmpN);
                                            pNode[1] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C < 3 ? C + 1 : 0] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C < 3 ? C + 1 : 0] + v2.Thickness[I < 2 ? I + 1 : 0]));
                                            pNode[2] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C < 3 ? C + 1 : 0] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C < 3 ? C + 1 : 0] + v2.Thickness[I < 2 ? I + 1 : 0]));
                                        }
                                        else
                                        {
                                            sign = 1;
                                            if (Vector3.Dot(v1.Normal[C], v2.Normal[I < 2 ? I + 1 : 0]) < 0) sign = -1;
                                            pNode[0] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I < 2 ? I + 1 : 0]));
                                            pNode[3] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C] + sign * v2.Normal[I < 2 ? I + 1 : 0]) * (float)(0.25 * (v1.Thickness[C] + v2.Thickness[I < 2 ? I + 1 : 0]));

                                            if (Vector3.Dot(v1.Normal[C < 3 ? C + 1 : 0], v2.Normal[I]) < 0) sign = -1;
                                            Collections.Nodes.Collection.TryGetValue(n2KeyTmp, out tmpN);
                                            pNode[1] = tmpN.GetAs<Node>().Point - Vector3.Normalize(v1.Normal[C < 3 ? C + 1 : 0] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C < 3 ? C + 1 : 0] + v2.Thickness[I]));
                                            pNode[2] = tmpN.GetAs<Node>().Point + Vector3.Normalize(v1.Normal[C < 3 ? C + 1 : 0] + sign * v2.Normal[I]) * (float)(0.25 * (v1.Thickness[C < 3 ? C + 1 : 0] + v2.Thickness[I]));

                                        }

                                        BuildInterface(Collections, n1KeyTmp, n2KeyTmp, v1.MaterialKey, v2.MaterialKey, v1, v2, pNode, C, I);
                                    }
                                }

                                vInt.Clear();
                            }
                        }
                    }
                }
                #endregion
            }
        }

        #endregion

        #region Generation Method Quad - Restraint

        /// <summary>
        /// Builds one interface per Global restraint attached to an existing quad. The quad is
        /// found through the restraint's element key, not by a geometric search.
        /// </summary>
        internal static void GIQuadRestraint(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Restraints.Count * Collections.Quads.Count == 0) return;

            int n1, n2;
            Vector3 n1V, n2V;
            int indSeg1 = -1;
            int indSeg2 = -1;

            Vector3 intersect1 = new Vector3();
            Vector3 intersect2 = new Vector3();
            Node n;

            List<Vector3> pNode = new List<Vector3>();

            double processed = 0;
            double N = Collections.Restraints.Count;
            foreach (Restraint r in Collections.Restraints.Collection.Values)
            {
                // A failure on one restraint is logged with its key, and the loop goes on with the
                // next restraint.
                try
                {
                    ProgressAnalysisEvent_RaiseEvent(++processed / N);

                    // Requires a Global restraint whose element type is Quad and whose element key
                    // exists among the quads.
                    if (r.Type == TypeRestraintEnum.Global && r.ComputationalElementType == ElementTypeEnum.Quad &&
                        Collections.Quads.ContainsKey(r.ComputationalElementKey))
                    {
                        Quad v1 = Collections.Quads.Get(r.ComputationalElementKey).GetAs<Quad>();

                        // NodeKeys[0] and NodeKeys[1] give one segment; NodeKey1 and NodeKey2,
                        // read below, give the other for the intersection test.
                        n1 = r.NodeKeys[0]; n2 = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(n1, out n); n1V = n.Point;
                        Collections.Nodes.Collection.TryGetValue(n2, out n); n2V = n.Point;

                        // A restraint material key that is zero or negative becomes -1 before it
                        // is passed on.
                        var MaterialKey1 = r.MaterialKey > 0 ? r.MaterialKey : -1;
                        var indFace1 = r.ComputationalElementEdge;
                        // The restraint's stored Points become the interface polygon as they are.
                        pNode = r.Points.ToList();
                        var n1Key1 = r.NodeKey1;
                        var n2Key1 = r.NodeKey2;

                        Microsoft.Xna.Framework.Vector3 n1V1 = Collections.Nodes.Get(r.NodeKey1).GetAs<Node>().Point;
                        Microsoft.Xna.Framework.Vector3 n2V1 = Collections.Nodes.Get(r.NodeKey2).GetAs<Node>().Point;

                        // The interface is built only when IntersectSegments accepts the two
                        // segments. It uses the restraint's own nodes, face 0 for the restraint
                        // and ComputationalElementEdge for the quad.
                        if (UtilityLibrary.Matematics.Operations.IntersectSegments(n1V1, n1Key1, n2V1, n2Key1, n1V, n1, n2V, n2, ref intersect1, ref indSeg1, ref intersect2, ref indSeg2))
                            BuildInterface(Collections, n1Key1, n2Key1,
                                    MaterialKey1, v1.MaterialKey,
                                    r, v1, pNode, 0, indFace1);
                    }

                }
                catch (Exception ex)
                {
                    // Logs at Error level with the restraint key, so one bad restraint does not
                    // stop the generation.
                    EventLoggerAndDebug.Logger.Log(ex, $"Error in GIQuadRestraint: Restraint id={r.Key}", EventLoggerAndDebug.DebugLevel.Error);

                }
            }
        }


        #endregion

        #region Generation Method Vertex - Restraint

        internal static void GIVertexRestraint(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Vertices.Count * Collections.Restraints.Count == 0) return;

            int n1, n2;
            int indSeg1 = -1;
            int indSeg2 = -1;

            Vector3 intersect1 = new Vector3();
            Vector3 intersect2 = new Vector3();
            Node n;

            List<Vector3> pNode = new List<Vector3>();

            double processed = 0;
            double N = Collections.Restraints.Count;
            foreach (Restraint r in Collections.Restraints.Collection.Values)
            {
                try
                {
                    ProgressAnalysisEvent_RaiseEvent(++processed / N);

                    // Same steps as the quad case, for restraints attached to a vertex element.
                    if (r.Type == TypeRestraintEnum.Global && r.ComputationalElementType == ElementTypeEnum.Vertex)
                    {
                        n1 = r.NodeKeys[0]; n2 = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(n1, out n); Vector3 n1V0 = n.GetAs<Node>().Point;
                        Collections.Nodes.Collection.TryGetValue(n2, out n); Vector3 n2V0 = n.GetAs<Node>().Point;

                        // The vertex is looked up by the restraint's element key with no prior
                        // existence check; any exception is caught and logged below.
                        Vertex v1 = Collections.Vertices.Get(r.ComputationalElementKey).GetAs<Vertex>();

                        var MaterialKey1 = r.MaterialKey > 0 ? r.MaterialKey : -1;
                        var indFace1 = r.ComputationalElementEdge;
                        pNode = r.Points.ToList();
                        var n1Key1 = r.NodeKey1;
                        var n2Key1 = r.NodeKey2;

                        Microsoft.Xna.Framework.Vector3 n1V1 = Collections.Nodes.Get(r.NodeKey1).GetAs<Node>().Point;
                        Microsoft.Xna.Framework.Vector3 n2V1 = Collections.Nodes.Get(r.NodeKey2).GetAs<Node>().Point;

                        // Built on the restraint's NodeKey1 and NodeKey2, with the restraint's
                        // points as the polygon and the restraint's edge index as the vertex face.
                        if (UtilityLibrary.Matematics.Operations.IntersectSegments(n1V1, n1Key1, n2V1, n2Key1, n1V0, n1, n2V0, n2, ref intersect1, ref indSeg1, ref intersect2, ref indSeg2))
                            BuildInterface(Collections, n1Key1, n2Key1,
                                    MaterialKey1, v1.MaterialKey,
                                    r, v1, pNode, 0, indFace1);
                    }
                }
                catch (Exception ex)
                {
                    EventLoggerAndDebug.Logger.Log(ex, $"Error in GIVertexRestraint: Restraint id={r.Key}", EventLoggerAndDebug.DebugLevel.Error);

                }
            }
        }

        /// <summary>
        /// Tests every vertex edge against every restraint, of any type or target. Each accepted
        /// intersection gets an interface on the vertex's edge nodes, with material -1 for the
        /// restraint and the edge's VInt row as the polygon.
        /// </summary>
        internal static void GIVertexRestraint_Old(ref ModelLibrary.Collections Collections)
        {
            int I, n1, n2, n3Key, n4Key;
            int indSeg1 = -1;
            int indSeg2 = -1;

            Vector3 intersect1 = new Vector3();
            Vector3 intersect2 = new Vector3();
            Node n;

            List<Vector3> vInt = new List<Vector3>();

            #region Mi scorro tutti i Vertex corrispondenti all'elemento
            double processed = 0;
            foreach (Vertex v1 in Collections.Vertices.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent((int)(++processed / Collections.Vertices.Count));

                // Each of the three vertex edges, with its VInt row, is checked against every
                // restraint.
                for (I = 0; I < 3; I++)
                {
                    n3Key = v1.NodeKeys[I];
                    n4Key = v1.NodeKeys[I < 2 ? I + 1 : 0];
                    Collections.Nodes.Collection.TryGetValue(n3Key, out n); Vector3 n3V = n.Point;
                    Collections.Nodes.Collection.TryGetValue(n4Key, out n); Vector3 n4V = n.Point;

                    vInt.Clear();
                    for (int J1 = 0; J1 < 4; J1++)
                        vInt.Add(v1.VInt[I, J1]);

                    #region Mi scorro tutti i vincoli
                    foreach (Restraint r in Collections.Restraints.Collection.Values)
                    {
                        n1 = r.NodeKeys[0]; n2 = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(n1, out n); Vector3 n1V = n.GetAs<Node>().Point;
                        Collections.Nodes.Collection.TryGetValue(n2, out n); Vector3 n2V = n.GetAs<Node>().Point;

                        if (UtilityLibrary.Matematics.Operations.IntersectSegments(n3V, n3Key, n4V, n4Key, n1V, n1, n2V, n2, ref intersect1, ref indSeg1, ref intersect2, ref indSeg2))
                            BuildInterface(Collections, n3Key, n4Key,
                            -1, v1.MaterialKey,
                            r, v1, vInt, I, 0);
                    }
                    #endregion
                }
            }
            #endregion
        }
        #endregion

        #region Generation Method Solid - Restraint

        /// <summary>
        /// Builds one interface per Global restraint attached to a solid, using the same steps as
        /// the quad and vertex restraint generators.
        /// </summary>
        internal static void GISolidRestraint(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Solids.Count * Collections.Restraints.Count == 0) return;

            int n1, n2;
            int indSeg1 = -1;
            int indSeg2 = -1;

            Vector3 intersect1 = new Vector3();
            Vector3 intersect2 = new Vector3();
            Node n;

            List<Vector3> pNode = new List<Vector3>();

            double processed = 0;
            double N = Collections.Restraints.Count;
            foreach (Restraint r in Collections.Restraints.Collection.Values)
            {
                try
                {
                    ProgressAnalysisEvent_RaiseEvent(++processed / N);

                    // Only Global restraints whose element type is Solid take part.
                    if (r.Type == TypeRestraintEnum.Global && r.ComputationalElementType == ElementTypeEnum.Solid)
                    {
                        n1 = r.NodeKeys[0]; n2 = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(n1, out n); Vector3 n1V0 = n.Point;
                        Collections.Nodes.Collection.TryGetValue(n2, out n); Vector3 n2V0 = n.Point;

                        // The solid comes from the restraint's element key; a failure is logged
                        // below with the restraint key.
                        Solid v1 = Collections.Solids.Get(r.ComputationalElementKey).GetAs<Solid>();

                        var MaterialKey1 = r.MaterialKey > 0 ? r.MaterialKey : -1;
                        var indFace1 = r.ComputationalElementEdge;
                        pNode = r.Points.ToList();
                        var n1Key1 = r.NodeKey1;
                        var n2Key1 = r.NodeKey2;

                        Microsoft.Xna.Framework.Vector3 n1V1 = Collections.Nodes.Get(r.NodeKey1).GetAs<Node>().Point;
                        Microsoft.Xna.Framework.Vector3 n2V1 = Collections.Nodes.Get(r.NodeKey2).GetAs<Node>().Point;

                        // Built on the restraint's nodes, with ComputationalElementEdge as the
                        // solid face index.
                        if (UtilityLibrary.Matematics.Operations.IntersectSegments(n1V1, n1Key1, n2V1, n2Key1, n1V0, n1, n2V0, n2, ref intersect1, ref indSeg1, ref intersect2, ref indSeg2))
                            BuildInterface(Collections, n1Key1, n2Key1,
                                    MaterialKey1, v1.MaterialKey,
                                    r, v1, pNode, 0, indFace1);
                    }
                }
                catch (Exception ex)
                {
                    EventLoggerAndDebug.Logger.Log(ex, $"Error in GISolidRestraint: Restraint id={r.Key}", EventLoggerAndDebug.DebugLevel.Error);

                }

            }
        }

        /// <summary>
        /// For each restraint whose element type and key match a solid, builds an interface from
        /// that solid's face ComputationalElementEdge with no intersection test.
        /// </summary>
        internal static void GISolidRestraint_Old(ref ModelLibrary.Collections Collections)
        {

            int I, J, K;
            Node n;

            List<Vector3> containerVector3_1 = new List<Vector3>();

            double processed = 0;
            foreach (Solid v1 in Collections.Solids.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent((int)(++processed / Collections.Vertices.Count));

                foreach (Restraint r in Collections.Restraints.Collection.Values)
                {
                    // The restraint must point at exactly this solid by element type and key.
                    if (r.ComputationalElementType == v1.TypeElem && r.ComputationalElementKey == v1.Key)
                    {
                        J = r.NodeKeys[0]; K = r.NodeKeys[1];
                        Collections.Nodes.Collection.TryGetValue(J, out n);
                        Collections.Nodes.Collection.TryGetValue(K, out n);

                        // The edge index selects the row of VInt used as the four-point interface
                        // polygon.
                        I = r.ComputationalElementEdge;

                        containerVector3_1.Clear();
                        for (int I1 = 0; I1 < 4; I1++)
                            containerVector3_1.Add(v1.VInt[I, I1]);

                        // Built on the restraint's first two node keys, with material -1 on the
                        // restraint side.
                        BuildInterface(Collections, J, K,
                                       -1, v1.MaterialKey,
                                       r, v1, containerVector3_1, 0, I);

                    }
                }
            }
        }

        #endregion

        #region Generation Method Solid - Solid
        /// <summary>
        /// Pairs solids face by face. Any overlap between two faces builds an interface on v1's
        /// face.
        /// </summary>
        internal static void GISolidSolid(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Solids.Count == 0) return;

            int I, J, K;

            List<Vector3> containerVector3_1 = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();

            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Solids.Count;
            foreach (Solid v1 in Collections.Solids.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Solid v2 in Collections.Solids.Collection.Values)
                {
                    // The tolerance is the summed Lmax times 1.5. Example: 2 and 3 give 7.5.
                    double tollerance = (v1.Lmax() + v2.Lmax()) * 1.5;
                    // A partner must have a larger key, so each pair runs once and no solid meets
                    // itself.
                    if (v2.Key <= v1.Key) continue;

                    if ((v2.G - v1.G).Length() < tollerance)
                    {
                        // Each solid may have its own face count, so the two VInt row counts are
                        // read separately.
                        int C1 = v1.VInt.GetLength(0);
                        int C2 = v2.VInt.GetLength(0);
                        for (J = 0; J < C1; J++)
                        {
                            containerVector3_1.Clear();
                            for (I = 0; I < 4; I++)
                                containerVector3_1.Add(v1.VInt[J, I]);

                            for (K = 0; K < C2; K++)
                            {
                                containerVector3_2.Clear();
                                for (I = 0; I < 4; I++)
                                    containerVector3_2.Add(v2.VInt[K, I]);


                                // The last argument here is false, unlike the other generators,
                                // and any non-zero overlap counts. The interface polygon is v1's
                                // whole face, not the overlap points, with faces J and K.
                                if (UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, containerVector3_2, false) > 0)
                                    BuildInterface(Collections, v1.MaterialKey,
                                                                  v2.MaterialKey,
                                                                  v1, v2,
                                                                  containerVector3_1, J, K);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Node and line generation methods

        //this method is a sort of final assembler
        private static void BuildInterface(ModelLibrary.Collections Collections, int MaterialKey1, int MaterialKey2, Objects.Element e1, Objects.Element e2, List<Vector3> NodeList, int indFace1, int indFace2)
        {
            // Polygons with more than four points go to BuildInterfacePoligonal. Otherwise at
            // least four points are needed, because indices 0 to 3 are read here and in
            // PrepareBuildInterface.
            if (NodeList.Count > 4)
            {
                BuildInterfacePoligonal(Collections, MaterialKey1, MaterialKey2, e1, e2, indFace1, indFace2, NodeList);
                return;
            }

            // n1 and n2 only give a reference direction, from the midpoint of side 0-1 to point 2.
            // Example: square (0,0,0), (1,0,0), (1,1,0), (0,1,0) gives n1 (0.5,0,0) and n2
            // (1,1,0).
            var n1 = 0.5f * (NodeList[0] + NodeList[1]);
            var n2 = NodeList[2];

            // With that square, the direction (0.5,1,0) normalised has |dot| 0.447 with V1 and
            // 0.894 with V3. The second branch is taken, so the nodes are (0.5,0,0) and (0.5,1,0).
            PrepareBuildInterface(ref Collections,
                                   n1, n2, NodeList,
                                   out int In1Key, out int In2Key);

            BuildInterface(Collections, In1Key, In2Key, MaterialKey1, MaterialKey2, e1, e2, NodeList, indFace1, indFace2);

        }



        /// <summary>
        /// Finds or creates the two interface nodes at midpoints of opposite sides of a four-point
        /// polygon. The direction n1-n2 chooses the pair of sides, and the node keys are returned
        /// through In1Key and In2Key.
        /// </summary>
        private static void PrepareBuildInterface(ref ModelLibrary.Collections Collections, Vector3 n1, Vector3 n2, List<Vector3> NodeListFirst, out int In1Key, out int In2Key)
        {
            // All nodes created here go on the layer that getLayerKey returns for Node.
            int InKey = (int)Collections.Layers.getLayerKey(LayerSetting.Node);

            Node Gpn;

            Vector3 V1, V3;
            // V1 runs from the midpoint of side 0-3 to the midpoint of side 1-2, and V3 from side
            // 0-1 to side 2-3.
            V1 = Vector3.Normalize((NodeListFirst[1] + NodeListFirst[2]) / 2 - (NodeListFirst[0] + NodeListFirst[3]) / 2);
            V3 = Vector3.Normalize((NodeListFirst[2] + NodeListFirst[3]) / 2 - (NodeListFirst[0] + NodeListFirst[1]) / 2);

            // The larger absolute dot product decides. A direction closer to V1 puts the nodes at
            // the midpoints of sides 1-2 and 0-3, so the node line follows n1-n2.
            if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2 - n1), V1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2 - n1), V3)))
            {
                // A node within ToleranceNode of the midpoint is reused; otherwise a node with the
                // next key is created and added.
                if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (NodeListFirst[2] + NodeListFirst[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[2] + NodeListFirst[1])).X, (.5f * (NodeListFirst[2] + NodeListFirst[1])).Y, (.5f * (NodeListFirst[2] + NodeListFirst[1])).Z);
                    Gpn.LayerKey = InKey;
                    Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                }
                In1Key = Gpn.Key;

                if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (NodeListFirst[0] + NodeListFirst[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[0] + NodeListFirst[3])).X, (.5f * (NodeListFirst[0] + NodeListFirst[3])).Y, (.5f * (NodeListFirst[0] + NodeListFirst[3])).Z);
                    Gpn.LayerKey = InKey;
                    Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                }
                In2Key = Gpn.Key;
            }
            else
            {
                // The direction lies closer to V3, so the nodes sit at the midpoints of sides 0-1
                // and 2-3.
                if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (NodeListFirst[0] + NodeListFirst[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[0] + NodeListFirst[1])).X, (.5f * (NodeListFirst[0] + NodeListFirst[1])).Y, (.5f * (NodeListFirst[0] + NodeListFirst[1])).Z);
                    Gpn.LayerKey = InKey;
                    Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                }
                In1Key = Gpn.Key;

                if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (NodeListFirst[2] + NodeListFirst[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[2] + NodeListFirst[3])).X, (.5f * (NodeListFirst[2] + NodeListFirst[3])).Y, (.5f * (NodeListFirst[2] + NodeListFirst[3])).Z);
                    Gpn.LayerKey = InKey;
                    Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                }
                In2Key = Gpn.Key;

            }
        }

        /// <summary>
        /// Same placement as the overload above, but existing nodes are searched in the caller's
        /// list. New nodes are added to both the list and the collection, so later searches in the
        /// same run find them.
        /// </summary>
        private static void PrepareBuildInterface(List<Node> nodes, ref ModelLibrary.Collections Collections, Vector3 n1, Vector3 n2, List<Vector3> NodeListFirst, out int In1Key, out int In2Key)
        {
            int InKey = (int)Collections.Layers.getLayerKey(LayerSetting.Node);

            Node Gpn;

            Vector3 V1, V3;
            V1 = Vector3.Normalize((NodeListFirst[1] + NodeListFirst[2]) / 2 - (NodeListFirst[0] + NodeListFirst[3]) / 2);
            V3 = Vector3.Normalize((NodeListFirst[2] + NodeListFirst[3]) / 2 - (NodeListFirst[0] + NodeListFirst[1]) / 2);

            if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2 - n1), V1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2 - n1), V3)))
            {
                // The search reads the list outside the lock; only the additions to the list and
                // the collection happen under oLock.
                if (!NodeOperations.CatchNodeNearAPoint(nodes, 0.5f * (NodeListFirst[2] + NodeListFirst[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[2] + NodeListFirst[1])).X, (.5f * (NodeListFirst[2] + NodeListFirst[1])).Y, (.5f * (NodeListFirst[2] + NodeListFirst[1])).Z);
                    Gpn.LayerKey = InKey;

                    // Each new node goes into the list and the node collection inside a single
                    // locked block.
                    lock (oLock)
                    {
                        nodes.Add(Gpn);
                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                    }
                }
                In1Key = Gpn.Key;

                if (!NodeOperations.CatchNodeNearAPoint(nodes, .5f * (NodeListFirst[0] + NodeListFirst[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[0] + NodeListFirst[3])).X, (.5f * (NodeListFirst[0] + NodeListFirst[3])).Y, (.5f * (NodeListFirst[0] + NodeListFirst[3])).Z);
                    Gpn.LayerKey = InKey;

                    lock (oLock)
                    {
                        nodes.Add(Gpn);
                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                    }
                }
                In2Key = Gpn.Key;
            }
            else
            {
                if (!NodeOperations.CatchNodeNearAPoint(nodes, .5f * (NodeListFirst[0] + NodeListFirst[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[0] + NodeListFirst[1])).X, (.5f * (NodeListFirst[0] + NodeListFirst[1])).Y, (.5f * (NodeListFirst[0] + NodeListFirst[1])).Z);
                    Gpn.LayerKey = InKey;

                    lock (oLock)
                    {
                        nodes.Add(Gpn);
                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                    }
                }
                In1Key = Gpn.Key;

                if (!NodeOperations.CatchNodeNearAPoint(nodes, .5f * (NodeListFirst[2] + NodeListFirst[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                {
                    Gpn = new Node(Collections.Nodes.newKey, (.5f * (NodeListFirst[2] + NodeListFirst[3])).X, (.5f * (NodeListFirst[2] + NodeListFirst[3])).Y, (.5f * (NodeListFirst[2] + NodeListFirst[3])).Z);
                    Gpn.LayerKey = InKey;

                    lock (oLock)
                    {
                        nodes.Add(Gpn);
                        Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                    }
                }
                In2Key = Gpn.Key;
            }
        }
        #endregion

        #region Generation Method Quad - Solid
        /// <summary>
        /// Pairs each solid face with the six faces of each nearby quad. Interface nodes are placed
        /// along the quad face's edge.
        /// </summary>
        internal static void GISolidQuad(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Solids.Count * Collections.Quads.Count == 0) return;

            //indice predefinito se non corrispondente alcuna layer
            int InKey = 1;
            int? intTmp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (intTmp != null) InKey = intTmp.Value;

            int I, J, K;
            int n1Key, n2Key;
            Vector3 n1V, n2V;
            Node n;

            Node Gpn;
            List<Vector3> containerVector3_1 = new List<Vector3>();

            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Solids.Count;
            foreach (Solid v1 in Collections.Solids.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Quad v2 in Collections.Quads.Collection.Values)
                {
                    // Tolerance = solid Lmax + largest quad Length + largest quad Thickness.
                    // Example: 2.0 + 1.0 + 0.3 gives 3.3.
                    double tollerance =
                                v1.Lmax() +
                                v2.Length.Max() +
                                v2.Thickness.Max();

                    if ((v2.G - v1.G).Length() < tollerance)
                    {
                        //Nelle relative faccie su cui è adagiato il contatto controllo tutti i quad per lintersezione
                        var C = v1.VInt.GetLength(0);
                        // Every face row of the solid's VInt is compared with each of the quad's
                        // six faces.
                        for (J = 0; J < C; J++)
                        {

                            containerVector3_1.Clear();
                            for (I = 0; I < 4; I++)
                                containerVector3_1.Add(v1.VInt[J, I]);

                            for (K = 0; K < 6; K++)
                            {
                                // GetNodeList gives the quad face polygon and the keys of its edge
                                // nodes, which are read again from the node collection below.
                                List<Vector3> NodeListPCard1 = v2.GetNodeList(K,
                                    out Vector3 n1V00, out Vector3 n2V00,
                                    out int n1Key00, out int n2Key00);

                                if (
                                    UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, NodeListPCard1, true) > 0 && vInt.Count() == 4
                                    )
                                {
                                    #region Cerco node in contatto lato interno

                                    // The quad edge's end points give the reference direction for
                                    // placing the two nodes.
                                    Collections.Nodes.Collection.TryGetValue(n1Key00, out n); n1V = n.Point;
                                    Collections.Nodes.Collection.TryGetValue(n2Key00, out n); n2V = n.Point;

                                    var tmp_1 = Vector3.Normalize((vInt[1] + vInt[2]) / 2 - (vInt[0] + vInt[3]) / 2);
                                    var tmp_2 = Vector3.Normalize((vInt[2] + vInt[3]) / 2 - (vInt[0] + vInt[1]) / 2);

                                    // Same mid-side rule as PrepareBuildInterface, with the quad's
                                    // edge as the direction.
                                    if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_2)))
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (vInt[2] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[1])).X, (.5f * (vInt[2] + vInt[1])).Y, (.5f * (vInt[2] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[3])).X, (.5f * (vInt[0] + vInt[3])).Y, (.5f * (vInt[0] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;
                                    }
                                    else
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[1])).X, (.5f * (vInt[0] + vInt[1])).Y, (.5f * (vInt[0] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[2] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[3])).X, (.5f * (vInt[2] + vInt[3])).Y, (.5f * (vInt[2] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;

                                        // Only in this branch are the overlap corners rotated by
                                        // one place: [v0,v1,v2,v3] becomes [v1,v2,v3,v0] before
                                        // the interface is built. The first branch passes them
                                        // unchanged.
                                        Microsoft.Xna.Framework.Vector3 tmpV = vInt[0];
                                        vInt[0] = vInt[1]; vInt[1] = vInt[2]; vInt[2] = vInt[3]; vInt[3] = tmpV;
                                    }

                                    // The interface uses solid face J and quad face K, each
                                    // element with its own material.
                                    BuildInterface(Collections, n1Key, n2Key, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, J, K);

                                    vInt.Clear();
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Generation Method Solid - Vertex

        /// <summary>
        /// Pairs each solid face with the three edge faces of each nearby vertex, using the same
        /// node placement and corner rotation as Solid-Quad.
        /// </summary>
        internal static void GISolidVertex(ref ModelLibrary.Collections Collections)
        {
            if (Collections.Vertices.Count * Collections.Solids.Count == 0) return;

            //indice predefinito se non corrispondente alcuna layer
            int InKey = 1;
            int? intTmp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (intTmp != null) InKey = intTmp.Value;

            int I, J, K;
            int n3, n4, n1Key, n2Key;
            Vector3 n1V, n2V;
            Node n;

            Node Gpn;
            List<Vector3> containerVector3_1 = new List<Vector3>();
            List<Vector3> containerVector3_2 = new List<Vector3>();

            List<Vector3> vInt;

            double processed = 0;
            double N = Collections.Solids.Count;
            foreach (Solid v1 in Collections.Solids.Collection.Values)
            {
                ProgressAnalysisEvent_RaiseEvent(++processed / N);

                foreach (Vertex v2 in Collections.Vertices.Collection.Values)
                {
                    // Tolerance = solid Lmax + largest vertex Length + largest vertex Thickness.
                    double tollerance =
                                v1.Lmax() +
                                v2.Length.Max() +
                                v2.Thickness.Max();

                    if ((v2.G - v1.G).Length() < tollerance)
                    {
                        //Nelle relative faccie su cui è adagiato il contatto controllo tutti i quad per lintersezione
                        var C = v1.VInt.GetLength(0);
                        for (J = 0; J < C; J++)
                        {
                            containerVector3_1.Clear();
                            for (I = 0; I < 4; I++)
                                containerVector3_1.Add(v1.VInt[J, I]);

                            // Vertex edge K joins node K to the next, wrapping 2 to 0; its face
                            // quadrilateral is row K of VInt.
                            for (K = 0; K < 3; K++)
                            {
                                n3 = v2.NodeKeys[K];
                                n4 = v2.NodeKeys[K < 2 ? K + 1 : 0];

                                containerVector3_2.Clear();
                                for (int I4 = 0; I4 < 4; I4++)
                                    containerVector3_2.Add(v2.VInt[K, I4]);

                                // Four-point overlaps are required. The vertex edge n3-n4 gives
                                // the direction for node placement.
                                if (UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vInt, containerVector3_1, containerVector3_2, true) > 0 && vInt.Count() == 4)
                                {
                                    #region Cerco node in contatto lato interno

                                    Collections.Nodes.Collection.TryGetValue(n3, out n); n1V = n.Point;
                                    Collections.Nodes.Collection.TryGetValue(n4, out n); n2V = n.Point;

                                    var tmp_1 = Vector3.Normalize((vInt[1] + vInt[2]) / 2 - (vInt[0] + vInt[3]) / 2);
                                    var tmp_2 = Vector3.Normalize((vInt[2] + vInt[3]) / 2 - (vInt[0] + vInt[1]) / 2);

                                    if (Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_1)) > Math.Abs(Vector3.Dot(Vector3.Normalize(n2V - n1V), tmp_2)))
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, 0.5f * (vInt[2] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[1])).X, (.5f * (vInt[2] + vInt[1])).Y, (.5f * (vInt[2] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[3])).X, (.5f * (vInt[0] + vInt[3])).Y, (.5f * (vInt[0] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;
                                    }
                                    else
                                    {
                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[0] + vInt[1]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[0] + vInt[1])).X, (.5f * (vInt[0] + vInt[1])).Y, (.5f * (vInt[0] + vInt[1])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n1Key = Gpn.Key;

                                        if (!NodeOperations.CatchNodeNearAPoint(ref Collections, .5f * (vInt[2] + vInt[3]), out Gpn, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                        {
                                            Gpn = new Node(Collections.Nodes.newKey, (.5f * (vInt[2] + vInt[3])).X, (.5f * (vInt[2] + vInt[3])).Y, (.5f * (vInt[2] + vInt[3])).Z);
                                            Gpn.LayerKey = InKey;
                                            Collections.Nodes.Collection.TryAdd(Gpn.Key, Gpn);
                                        }
                                        n2Key = Gpn.Key;

                                        // As in Solid-Quad, this branch rotates the corners left
                                        // by one before BuildInterface.
                                        Microsoft.Xna.Framework.Vector3 tmpV = vInt[0];
                                        vInt[0] = vInt[1]; vInt[1] = vInt[2]; vInt[2] = vInt[3]; vInt[3] = tmpV;
                                    }

                                    BuildInterface(Collections, n1Key, n2Key, v1.MaterialKey, v2.MaterialKey, v1, v2, vInt, J, K);

                                    vInt.Clear();
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region AABB methods

        /// <summary>
        /// Returns every interface in allInterfaces whose box overlaps the target's box, in list
        /// order. An empty list gives an empty result, and the target itself is returned when it is
        /// in the list, because its box overlaps itself.
        /// </summary>
        public static List<Interface> FindPotentialIntersections(Interface target, List<Interface> allInterfaces)
        {
            List<Interface> intersect = new List<Interface>();
            var (min_target, max_target) = GetAABB(target);

            // Each box is computed again for every candidate; nothing is cached between calls.
            foreach (Interface interf in allInterfaces)
            {
                var (min, max) = GetAABB(interf);
                if (AABBsIntersect(min_target, max_target, min, max))
                    intersect.Add(interf);
            }

            return intersect;
        }

        /// <summary>
        /// The comparisons include equality on each axis, so boxes that only share a face, edge or
        /// corner count as overlapping.
        /// </summary>
        private static bool AABBsIntersect(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return (minA.X <= maxB.X && maxA.X >= minB.X) &&
                   (minA.Y <= maxB.Y && maxA.Y >= minB.Y) &&
                   (minA.Z <= maxB.Z && maxA.Z >= minB.Z);
        }

        /// <summary>
        /// Builds the box of an interface from its VInt3D points, taking the component-wise minimum
        /// and maximum. Example: (1,5,2) and (3,0,4) give min (1,0,2) and max (3,5,4).
        /// </summary>
        public static (Vector3 min, Vector3 max) GetAABB(Interface I)
        {
            // Both bounds start at the first point, so VInt3D must hold at least one point.
            Vector3 min = I.VInt3D[0];
            Vector3 max = I.VInt3D[0];

            foreach (var p in I.VInt3D)
            {
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }

            return (min, max);
        }
        #endregion
    }
}
