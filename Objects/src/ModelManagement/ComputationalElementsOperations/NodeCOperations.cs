/*
 * Manages the computational nodes (NodeC) that sit on geometric nodes. GetNodeC reuses a matching
 * NodeC through IsSame or builds and inserts a new one, and Delete and
 * CheckNodeCDefinition/CheckNodeCDefinition2 remove or rebuild NodeC entries that no longer match
 * the elements in Collections. ComputeAff fills the six afference rows of a NodeC, which tie it to
 * global dof numbers with weights. GetVelocities and GetAccelerations then read solver vectors
 * through those rows, so ComputeAff must run first. ComputeStaticLoad and ComputePointLoad add
 * loads to a NodeC, and CheckFixedRestraintCondition is the restraint test shared by ComputeAff
 * and GetFixedDof.
 */
using EventLoggerAndDebug;
using MatrixManager;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xna = Microsoft.Xna.Framework;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Stateless helpers; every method works on the Collections instance passed in, so callers
    /// decide which model is changed.
    /// </summary>
    public static class NodeCOperations
    {
        /// <summary>
        /// Returns the NodeC for a geometric node, reusing an existing one when IsSame finds the
        /// same set of masters and inserting a new one into collections.NodeC otherwise.
        /// </summary>
        internal static NodeC GetNodeC(Collections collections, int NodeKey, List<Element> MasterElements = null)
        {
            SortedList<int, Node> nodes = new SortedList<int, Node>();
            Node node = collections.Nodes.Get(NodeKey).GetAs<Node>();
            nodes.Add(NodeKey, node);
            NodeC Nout;
            // IsSame leaves Nout set to the last NodeC it looked at even when it returns false, so
            // the new object assigned below must replace it.
            if (!IsSame(collections, node, MasterElements, out Nout))   // nota: Nout in uscita
            {
                Nout = new NodeC();
                Nout.NodeKey = node.Key;
                if (MasterElements != null)
                {
                    // Only the given masters whose node list holds this node's key are recorded;
                    // elements in the list that do not touch the node are ignored.
                    foreach (Element master in MasterElements)
                    {
                        int[] NKeys2 = master.GetNodeKeysList();
                        if (NKeys2.Contains(node.Key))
                            Nout.MasterElements.Add(new KeyElementTypePair(master.Key, master.TypeElem));
                    }
                }
                // With a null list, or with no master touching the node, the node itself becomes
                // the single master; this is exactly what IsSame tests when it has no connected
                // elements, so a later call with a null list finds this NodeC again.
                if (Nout.MasterElements.Count() == 0)
                    Nout.MasterElements.Add(new KeyElementTypePair(node.Key, node.TypeElem));
                collections.NodeC.Insert(Nout);
            }
            return Nout;
        }

        /// <summary>
        /// Removes a NodeC by its own key; when its geometric node still exists, that node is first
        /// handed to AddNodeInCollectionsIndirectSelected.
        /// </summary>
        public static void Delete(Collections collections, NodeC nC)
        {
            if (collections.Nodes.Collection.ContainsKey(nC.NodeKey))
            {
                Node node = collections.Nodes.Get(nC.NodeKey).GetAs<Node>();
                GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
            }
            collections.NodeC.RemoveByKey(nC.Key);
        }

        /// <summary>
        /// Deletes the NodeC only when no slave element is listed on it.
        /// </summary>
        public static void AddNodeCInCollectionsIndirectSelected(Collections collections, NodeC nC, ElementTypeEnum TypeElem)
        {
            if (!IsNodeUsed(collections, nC.Key))
            {
                Delete(collections, nC);
            }
        }

        /// <summary>
        /// Fills the six afference rows of N and numbers new global dofs from gdl + 1 upward; the
        /// return value is how many new numbers were used, so the caller can advance its counter
        /// before the next NodeC.
        /// </summary>
        public static int ComputeAff(Collections Collections, NodeC N, int gdl)
        {
            Node n = Collections.Nodes.Get(N.NodeKey).GetAs<Node>();
            // Starts as independent and is set to false whenever a row is tied to a quad or vertex
            // afference.
            N.IsIndipendent = true;
            int gdlcons = 0;

            // Inizializza le afferenze del nodo centrale N.NodeCKey
            MatrixManager.AfferenceMatrix.Init(N.Aff, N.GetDimAffTot());
            int MasterElemCount = N.MasterElements.Count;

            Quad q = null;
            Vertex ver = null;
            Xna.Vector3 dir = Xna.Vector3.Zero;
            Restraint r;
            // With no masters every row gets its own new dof with weight 1; for example gdl = 10
            // and six rows give dofs 11 to 16 and a return value of 6.
            if (MasterElemCount == 0)
            {
                for (int i = 0; i < N.GetDimAffTot(); i++)
                {
                    gdlcons++;
                    N.Aff[i].Add_Gdl(gdl + gdlcons);
                    N.Aff[i].Add_Alfa(1);
                }
            }
            else
            {
                // Counts each quad or vertex that adds afference to this NodeC; the total is used
                // at the end to average the weights.
                int iMFractionR = 0;
                foreach (KeyElementTypePair pair in N.MasterElements)
                {
                    Node n1; int l;
                    switch (pair.Value)
                    {
                        // Node master: each quad and vertex connected to that node adds its
                        // afference for every direction not fixed by a restraint, and then any
                        // still empty rows get own or restraint dofs.
                        case ElementTypeEnum.Node:
                            n1 = Collections.Nodes.Get(pair.Key).GetAs<Node>();
                            foreach (int QKey in n1.QuadConnected)
                            {
                                q = Collections.Quads.Get(QKey).GetAs<Quad>();
                                iMFractionR++;
                                for (int i = 0; i < 3; i++)
                                {
                                    // A direction with a restraint stiffness of -1 is fixed, so
                                    // the quad adds nothing to that row.
                                    if (!CheckFixedRestraintCondition(n1, i, Collections, out r))
                                    {
                                        if (i == 0) dir = Xna.Vector3.UnitX;
                                        else if (i == 1) dir = Xna.Vector3.UnitY;
                                        else dir = Xna.Vector3.UnitZ;

                                        // Position of the NodeC's node in the quad's node list
                                        // plus one; if the key is absent, IndexOf gives -1 and the
                                        // position becomes 0.
                                        int index = Array.IndexOf(q.NodeKeys, n.Key) + 1;
                                        // Idoneo per i plate e membrane con ParFem
                                        q.PointAfference(index, n, dir, N.Aff[i], true, true, true);
                                        // The rotation row takes only the first dof of the quad's
                                        // matching rotation row, with weight 1.
                                        N.Aff[3 + i].Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                                        N.Aff[3 + i].Add_Alfa(1);
                                        N.IsIndipendent = false;
                                    }
                                }
                            }
                            foreach (int VKey in n1.VertexConnected)
                            {
                                ver = Collections.Vertices.Get(VKey).GetAs<Vertex>();
                                iMFractionR++;
                                for (int i = 0; i < 3; i++)
                                {
                                    if (!CheckFixedRestraintCondition(n1, i, Collections, out r))
                                    {
                                        if (i == 0) dir = Xna.Vector3.UnitX;
                                        else if (i == 1) dir = Xna.Vector3.UnitY;
                                        else dir = Xna.Vector3.UnitZ;

                                        int index = Array.IndexOf(ver.NodeKeys, n.Key) + 1;
                                        ver.PointAfference(index, n, dir, N.Aff[i], true, true);
                                        N.Aff[3 + i].Add_Gdl(ver.Aff[3 + i].Read_Gdl(0));
                                        N.Aff[3 + i].Add_Alfa(1);
                                        N.IsIndipendent = false;
                                    }
                                }
                            }
                            // Only the three translational rows get own dofs, unless a slave Frame
                            // still exists in the collection, in which case all six do.
                            l = 3;
                            foreach (KeyElementTypePair elemPair in N.SlaveElements)
                            {
                                if (elemPair.Value == ElementTypeEnum.Frame)
                                {
                                    if (Collections.Frames.Collection.ContainsKey(elemPair.Key))
                                    {
                                        l = 6;
                                        Frame Frame = Collections.Frames.Get(elemPair.Key);
                                        break;
                                    }
                                }
                            }
                            // The N == 0 test keeps rows already filled by quads or vertices, so a
                            // free direction shared with a quad gets no new dof.
                            for (int i = 0; i < l; i++)
                            {
                                if (!CheckFixedRestraintCondition(n1, i, Collections, out r) && N.Aff[i].N == 0)
                                {
                                    // r is non-null whenever the node has any existing restraint,
                                    // even one that does not fix direction i, and it is the last
                                    // such restraint found.
                                    if (r == null)
                                    {
                                        gdlcons++;
                                        N.Aff[i].Add_Gdl(gdl + gdlcons);
                                        N.Aff[i].Add_Alfa(1);
                                    }
                                    else
                                    { // i gdl dei Restraint non si contano appartengono al suolo
                                        N.Aff[i].Add_Gdl(r.Aff[i].Read_Gdl(0));
                                        N.Aff[i].Add_Alfa(1);
                                    }
                                }
                            }
                            break;
                        // Vertex master: all three directions are filled without a restraint
                        // check, the translational row through PointAfference and the rotation row
                        // through RotationalAfference.
                        case ElementTypeEnum.Vertex:
                            ver = Collections.Vertices.Get(pair.Key).GetAs<Vertex>();
                            iMFractionR++;
                            for (int i = 0; i < 3; i++)
                            {
                                if (i == 0) dir = Xna.Vector3.UnitX;
                                else if (i == 1) dir = Xna.Vector3.UnitY;
                                else dir = Xna.Vector3.UnitZ;

                                int index = Array.IndexOf(ver.NodeKeys, n.Key) + 1;
                                ver.PointAfference(index, n, dir, N.Aff[i], true, true);
                                ver.RotationalAfference(dir, N.Aff[3 + i]);
                                N.IsIndipendent = false;
                            }
                            break;
                        // Quad master: same scheme as the vertex case, but the rotational
                        // afference is returned and copied entry by entry, keeping its weights.
                        case ElementTypeEnum.Quad:
                            q = Collections.Quads.Get(pair.Key).GetAs<Quad>();
                            iMFractionR++;
                            for (int i = 0; i < 3; i++)
                            {
                                if (i == 0) dir = Xna.Vector3.UnitX;
                                else if (i == 1) dir = Xna.Vector3.UnitY;
                                else dir = Xna.Vector3.UnitZ;

                                int index = Array.IndexOf(q.NodeKeys, n.Key) + 1;
                                q.PointAfference(index, n, dir, N.Aff[i], true, true, true);
                                // Here the rotation row is filled with the entries of the quad's
                                // afference, like the Vertex case above.
                                var rotAff = q.RotationalAfference(dir);
                                for (int k = 0; k < rotAff.N; k++)
                                {
                                    N.Aff[3 + i].Add_Gdl(rotAff.Read_Gdl(k));
                                    N.Aff[3 + i].Add_Alfa(rotAff.Read_Alfa(k));
                                }
                                N.IsIndipendent = false;
                            }
                            break;
                    }
                }
                
                // se la frazione di peso è maggiore di 1
                if (iMFractionR > 1)
                {
                    // Every entry of all six rows, including own dofs added above, is scaled; a
                    // node shared by two quads gives iMFractionR = 2, so each weight is halved and
                    // the row becomes the mean of both contributions.
                    for (int i = 0; i < 6; i++)
                        for (int i2 = 0; i2 < N.Aff[i].N; i2++)
                            N.Aff[i].MultiplyBy(i2, 1d / iMFractionR);
                }
            }
            // Dofs taken from restraints, quads or vertices are not counted, only the new numbers
            // gdl + 1 to gdl + gdlcons.
            return gdlcons;
        }

        /// <summary>
        /// Returns three flags for the X, Y and Z directions, true where a restraint fixes the
        /// direction; all stay false when the geometric node is not in the collection.
        /// </summary>
        public static bool[] GetFixedDof(NodeC Nc, Collections Collections)
        {
            Restraint R;
            bool[] Out = new bool[3];
            if (Collections.Nodes.ContainsKey(Nc.NodeKey))
            {
                Node n = Collections.Nodes[Nc.NodeKey];
                for (int i = 0; i < 3; i++)
                {
                    if (CheckFixedRestraintCondition(n, i, Collections, out R))
                        Out[i] = true;
                }
            }
            return Out;
        }

        /// <summary>
        /// Scans every connected restraint that still exists and returns true if any of them has
        /// K[i] == -1; r is left as the last existing restraint scanned, whichever one fixed the
        /// direction, or null when none exists.
        /// </summary>
        public static bool CheckFixedRestraintCondition(Node n, int i, Collections coll, out Restraint r)
        {
            r = null;
            bool iCheck = false;
            foreach (int key in n.RestraintConnected)
            {
                if (coll.Restraints.Collection.ContainsKey(key))
                {
                    r = coll.Restraints.Get(key).GetAs<Restraint>();
                    if (r.K[i] == -1)
                        iCheck = true;
                }
            }
            return iCheck;
        }

        // verifica se il NodeC ha almeno un LINK e un altro elemento computazionale o di modellazione attaccato ad esso
        private static bool IsLinkAndOtherElementsConnected(Collections coll, NodeC nc, out Link linkOut)
        {
            bool hasLink = false;
            bool hasOtherElem = false;
            linkOut = null;  // Inizializziamo il parametro out
            foreach (KeyElementTypePair pair in nc.SlaveElements)
            {
                if (pair.Value == ElementTypeEnum.Link)
                {
                    // linkOut ends as the last existing link in the slave list.
                    if (coll.TryGetElement(pair.Key, pair.Value) != null)
                    {
                        linkOut = coll.TryGetElement(pair.Key, pair.Value).GetAs<Link>();
                        hasLink = true;
                    }
                }
                else
                {
                    if (coll.TryGetElement(pair.Key, pair.Value) != null)
                    {
                        hasOtherElem = true;
                    }
                }
            }
            return hasLink && hasOtherElem;
        }

        /// <summary>
        /// Adds both vectors of the static load into the six entries of nc.P, the first vector into
        /// entries 0 to 2 and the second into entries 3 to 5, and adds only the first vector to the
        /// running total Fo.
        /// </summary>
        public static void ComputeStaticLoad(NodeC nc, StaticLoad SL, ref Xna.Vector3 Fo)
        {
            // Locking on nc.P keeps the six sums consistent when several loads for the same NodeC
            // are added from parallel calls.
            lock (nc.P)
            {
                nc.P[0] += SL.F[0].X;
                nc.P[1] += SL.F[0].Y;
                nc.P[2] += SL.F[0].Z;
                nc.P[3] += SL.F[1].X;
                nc.P[4] += SL.F[1].Y;
                nc.P[5] += SL.F[1].Z;
            }
            Fo.X += SL.F[0].X;
            Fo.Y += SL.F[0].Y;
            Fo.Z += SL.F[0].Z;
        }

        /// <summary>
        /// Builds a point StaticLoad for the NodeC from a load template; it logs a warning and
        /// returns null when the combination or the template key is missing.
        /// </summary>
        public static Objects.Element ComputePointLoad(NodeC nc, int LoadTemplatePointKey, ref Collections Collections, Analysis an, int LoadCombinationKey, int subKey,
                               SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, bool IsSeismic, Xna.Vector3 DirAnalysis)
        {
            Xna.Vector3[] FOut = new Xna.Vector3[2];
            LoadCombination LC = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                LC = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("Warning 100 in VertexOperations>ComputePointLoad: LoadCombination not found");
                return null;
            }
            LoadTemplate LT = null;
            if (LoadTemplates.ContainsKey(LoadTemplatePointKey))
            {
                LT = LoadTemplates[LoadTemplatePointKey];
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("Warning 200 in VertexOperations>ComputePointLoad: LoadTemplate not found");
                return null;
            }

            // A load condition id missing from LoadConditions makes the SortedList indexer throw
            // KeyNotFoundException.
            foreach (LoadTemplateItem VPL in LT.LoadtemplateItemList.Values)
            {
                LoadCondition LCondition = LoadConditions[VPL.IdLoadCondition];
                Xna.Vector3 currentDirAnalysis = VPL.Dir(nc);
                // se non è aggiungo l'effetto sismico applico il carico costante, quindi resetto il Vector
                if (!IsSeismic) DirAnalysis = currentDirAnalysis;

                // For example a coefficient of 1.3, a load value of 10 and direction (0, 0, -1)
                // give Fcur = (0, 0, -13) before the mass correction.
                Xna.Vector3 Fcur = CommonObjectManagement.LoadTemplateManager.GetCoefficient(LC, subKey, LCondition, VPL) * (float)VPL.LoadValue * DirAnalysis;
                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref Fcur, an, LCondition);
                // Dead loads go to the first vector and all other load types to the second,
                // matching the two vectors that ComputeStaticLoad adds.
                if (VPL.IdTypeLoad == TypeLoadEnum.Dead_DLoad)
                {
                    FOut[0] = FOut[0] + Fcur;
                }
                else
                {
                    FOut[1] = FOut[1] + Fcur;
                }
            }
            return new StaticLoad(LoadDistributionEnum.Point, nc.TypeElem, nc.Key, FOut, null, null);
        }

        /// <summary>
        /// Checks NodeC consistency in two passes with element events suspended: first the parents
        /// of frames, slabs, links and restraints that refer to missing NodeC keys are flagged as
        /// geometry-modified, then NodeC entries with missing or mismatched slaves are trimmed or
        /// deleted.
        /// </summary>
        public static void CheckNodeCDefinition(Collections Collections)
        {
            Element.SuspendEvents = true;
            // se un NodeC non è inserito in tutti i suoi elementi: setto IsGeometryModified = true
            {
                foreach (Frame item in Collections.Frames.Collection.Values)
                {
                    foreach (int NCKey in item.NodeCKeys)
                    {
                        if (!Collections.NodeC.ContainsKey(NCKey))
                        {
                            Element fParent = Collections.TryGetElement(item.ParentKey, item.ParentTypeElement);
                            if (fParent != null)
                                fParent.IsGeometryModified = true;
                        }
                    }
                }
                foreach (Slab item in Collections.Slabs.Collection.Values)
                {
                    foreach (int NCKey in item.NodeCKeys)
                    {
                        if (!Collections.NodeC.ContainsKey(NCKey))
                        {
                            Element fParent = Collections.TryGetElement(item.ParentKey, item.ParentTypeElement);
                            if (fParent != null)
                                fParent.IsGeometryModified = true;
                        }
                    }
                }
                foreach (Link item in Collections.Links.Collection.Values)
                {
                    foreach (int NCKey in item.NodeCKeys)
                    {
                        if (!Collections.NodeC.ContainsKey(NCKey))
                        {
                            Element fParent = Collections.TryGetElement(item.ParentKey, item.ParentTypeElement);
                            if (fParent != null)
                                fParent.IsGeometryModified = true;
                        }
                    }
                }
                foreach (Restraint item in Collections.Restraints.Collection.Values)
                {
                    // Point restraints carry two NodeC keys and are both checked; any other
                    // restraint type has only its first key checked.
                    int nNC = (item.Type == TypeRestraintEnum.Point) ? 2 : 1;
                    for (int i = 0; i < nNC; i++)
                    {
                        int NCKey = item.NodeCKeys[i];
                        if (!Collections.NodeC.ContainsKey(NCKey))
                        {
                            Element rParent = Collections.TryGetElement(item.ParentKey, item.ParentTypeElement);
                            if (rParent != null)
                                rParent.IsGeometryModified = true;
                        }
                    }
                }
            }
            // Both loops run backwards, so removing the current NodeC or slave entry does not
            // shift the indices still to be visited.
            for (int nNC = Collections.NodeC.Count - 1; nNC >= 0; nNC--)
            {
                NodeC nC = Collections.NodeC.Collection.Values.ElementAt(nNC).GetAs<NodeC>();
                for (int iME = nC.SlaveElements.Count() - 1; iME >= 0; iME--)
                {
                    KeyElementTypePair pair = nC.SlaveElements.ElementAt(iME);
                    Element elem = Collections.TryGetElement(pair.Key, pair.Value);
                    if (elem == null)
                    {
                        nC.SlaveElements.RemoveAt(iME);
                        if (nC.SlaveElements.Count() == 0)
                            Delete(Collections, nC);
                    }
                    else
                    {
                        int[] NCKeys = elem.GetNodeCKeysList();
                        if (NCKeys != null)
                        {
                            // The NodeC is deleted when the element no longer lists it or no
                            // longer contains its geometric node.
                            if (!NCKeys.Contains(nC.Key) || !elem.GetNodeKeysList().Contains(nC.NodeKey))
                            {
                                Delete(Collections, nC);
                            }
                        }
                    }
                }
            }
            Element.SuspendEvents = false;
        }

        /// <summary>
        /// Removes every NodeC whose master or slave list names an element that no longer exists,
        /// then gives each truss and frame a NodeC again for any NodeC key that is missing.
        /// </summary>
        public static void CheckNodeCDefinition2(Collections Collections)
        {
            List<int> elementsToDelete = new List<int>();
            List<int> ToDelete = new List<int>();
            foreach (KeyValuePair<int, NodeC> item in Collections.NodeC.Collection)
            {
                NodeC nC = item.Value.GetAs<NodeC>();
                if (Collections.Nodes.Collection.ContainsKey(nC.NodeKey))
                {
                    Node n = Collections.Nodes.Get(nC.NodeKey).GetAs<Node>();
                    ToDelete.Clear();
                    foreach (int key in n.QuadConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Quad) == null)
                            ToDelete.Add(key);
                    }
                    ToDelete.Clear();
                    foreach (int key in n.VertexConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Vertex) == null)
                            ToDelete.Add(key);
                    }
                    ToDelete.Clear();
                    foreach (int key in n.RestraintConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Restraint) == null)
                            ToDelete.Add(key);
                    }
                    ToDelete.Clear();
                    foreach (int key in n.FrameConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Frame) == null)
                            ToDelete.Add(key);
                    }
                    ToDelete.Clear();
                    foreach (int key in n.SlabConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Slab) == null)
                            ToDelete.Add(key);
                    }
                    ToDelete.Clear();
                    foreach (int key in n.LinkConnected)
                    {
                        if (Collections.TryGetElement(key, ElementTypeEnum.Link) == null)
                            ToDelete.Add(key);
                    }
                }
                // A NodeC key is collected only once, even if several of its masters or slaves are
                // missing.
                foreach (KeyElementTypePair pair in nC.MasterElements)
                {
                    if (Collections.TryGetElement(pair.Key, pair.Value) == null)
                        if (!elementsToDelete.Contains(nC.Key))
                            elementsToDelete.Add(nC.Key);
                }
                foreach (KeyElementTypePair pair in nC.SlaveElements)
                {
                    if (Collections.TryGetElement(pair.Key, pair.Value) == null)
                        if (!elementsToDelete.Contains(nC.Key))
                            elementsToDelete.Add(nC.Key);
                }
            }
            if (elementsToDelete.Count() > 0)
                EventLoggerAndDebug.Logger.Log("NodeCOperations>CheckNodeCDefinition2: bad NodeC defined! Deleting " + elementsToDelete.Count + " NodeC bad elements...", DebugLevel.Low);
            // Removal here goes straight to RemoveByKey, so unlike Delete the geometric node is
            // not passed to AddNodeInCollectionsIndirectSelected.
            foreach (int key in elementsToDelete)
            {
                NodeC nC = Collections.NodeC.Get(key).GetAs<NodeC>();
                Collections.NodeC.RemoveByKey(nC.Key);
            }
            foreach (Truss T in Collections.Truss.Collection.Values)
            {
                // verifica che ogni truss abbia tutti i compendenti NodeCKeys
                for (int i = 0; i < T.NodeCKeys.Count(); i++)
                {
                    if (!Collections.NodeC.Collection.ContainsKey(T.NodeCKeys[i]))
                    {
                        // Called without masters, GetNodeC reuses or creates a NodeC whose only
                        // master is the node itself, and the truss slot is repointed to its key.
                        NodeC NCr = GetNodeC(Collections, T.NodeKeys[i]);
                        T.NodeCKeys[i] = NCr.Key;
                    }
                }
            }
            foreach (Frame F in Collections.Frames.Collection.Values)
            {
                // verifica che ogni Frame abbia tutti i compendenti NodeCKeys
                for (int i = 0; i < F.NodeCKeys.Count(); i++)
                {
                    if (!Collections.NodeC.Collection.ContainsKey(F.NodeCKeys[i]))
                    {
                        NodeC NCr = GetNodeC(Collections, F.NodeKeys[i]);
                        F.NodeCKeys[i] = NCr.Key;

                    }
                }
            }
        }


        /// <summary>
        /// Counts listed slave entries only; it does not check whether those elements still exist.
        /// </summary>
        internal static bool IsNodeUsed(Collections Collections, int NodeCKey)
        {
            if (Collections.NodeC.Get(NodeCKey).GetAs<NodeC>().SlaveElements.Count() > 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Looks through the NodeC objects linked to node n for one whose masters match the given
        /// elements; Nout holds the last one inspected even when the result is false.
        /// </summary>
        internal static bool IsSame(Collections collections, Node n, List<Element> elements, out NodeC Nout)
        {
            // prendo gli elementi a cui è attaccato il nodo
            List<Element> connectedElements = new List<Element>();
            if (elements != null)
            {
                foreach (Element elem in elements)
                {
                    int[] NKeys = elem.GetNodeKeysList();
                    if (NKeys != null)
                    {
                        if (NKeys.Contains(n.Key))
                            connectedElements.Add(elem);
                    }
                }
            }
            bool Out = false;
            Nout = null;
            // cerco nella NodeC un riferimento uguale ai master del nodo
            foreach (int NCKey in n.NodecConnected)
            {
                if (collections.NodeC.ContainsKey(NCKey))
                {
                    Nout = collections.NodeC.Get(NCKey).GetAs<NodeC>();
                    if (connectedElements.Count() == 0)
                        Out = (Nout.MasterElements.Count() == 1 && Nout.MasterElements.First().Value == n.TypeElem && Nout.MasterElements.First().Key == n.Key);
                    else
                    {
                        Out = true;
                        foreach (KeyElementTypePair pair in Nout.MasterElements)
                        {
                            Out = Out && connectedElements.Contains(collections.TryGetElement(pair.Key, pair.Value));
                        }
                    }
                    if (Out)
                        break;
                }
            }
            return Out;
        }

        /// <summary>
        /// Dof numbers are 1-based, hence the -1. Each row adds up the weighted values of all its
        /// afference entries.
        /// </summary>
        public static MatrixManager.Vector GetVelocities(NodeC nc, MatrixManager.Vector V)
        {
            MatrixManager.Vector VOut = new MatrixManager.Vector(6);
            int index;
            for (int i = 0; i < 6; i++)
            {
                for (int iN = 0; iN < nc.Aff[i].N; iN++)
                {
                    index = nc.Aff[i].Read_Gdl(iN) - 1;
                    // For example row 0 holding (dof 5, 0.5) and (dof 9, 0.5) gives VOut[0] = 0.5
                    // * V[4] + 0.5 * V[8].
                    VOut[i] += V.Get(index) * nc.Aff[i].Read_Alfa(iN);
                }
            }
            return VOut;
        }

        /// <summary>
        /// Same mapping as GetVelocities, applied to a global acceleration vector and giving six
        /// values for the NodeC.
        /// </summary>
        public static MatrixManager.Vector GetAccelerations(NodeC nc, MatrixManager.Vector A)
        {
            MatrixManager.Vector AOut = new MatrixManager.Vector(6);
            int index;
            for (int i = 0; i < 6; i++)
            {
                for (int iN = 0; iN < nc.Aff[i].N; iN++)
                {
                    index = nc.Aff[i].Read_Gdl(iN) - 1;
                    AOut[i] += A.Get(index) * nc.Aff[i].Read_Alfa(iN);
                }
            }
            return AOut;
        }
    }

}
