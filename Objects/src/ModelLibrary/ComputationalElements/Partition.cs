/*
 * Organises a structural model into a tree of partitions and performs substructuring on it. Each
 * partition holds its own element collections and sparse linear system, and numbers its degrees of
 * freedom (dofs) with inner ones first and shared ones last. SetPartition builds the tree from
 * group templates, and AddInterfaces puts each interface in the closest partition that holds both
 * of its parents. SetBoundaryAndInnerElements sorts elements before ComputeAff numbers dofs, and
 * ComputeAffPartition then maps each child's boundary dofs onto its parent's numbering.
 * PrepareMatrices sizes the matrices from Gdl, and ComputeK assembles each partition, condenses
 * every child and adds its boundary block into the parent.
 */
using ModelManagement;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using MatrixManager;

namespace ModelLibrary.ComputationalElements
{
    /// <summary>
    /// A partition is itself a ComputationalElement, so a parent can treat a child like any
    /// element: its Aff covers only its boundary dofs, and GetDimAffTot reports their count.
    /// </summary>
    public class Partition : ComputationalElement, IDisposable
    {
        #region Events
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Raises the log event with a message; the null-conditional call makes this a no-op when
        /// nothing is subscribed.
        /// </summary>
        protected void LogAnalysisEvent_RaiseEvent(string Val)
        {
            LogAnalysisEvent?.Invoke(Val);
        }

        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// Raises the progress event with a value; with no subscribers nothing happens.
        /// </summary>
        protected void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            ProgressAnalysisEvent?.Invoke(Val);
        }
        #endregion
        #region Members
        private string _name;
        /// <summary>
        /// Enclosing partition, null for a partition with no enclosing one; main and the ancestor
        /// searches walk up this link.
        /// </summary>
        public Partition parent = null;
        /// <summary>
        /// Elements owned by this partition; SetPartition fills it and points its template,
        /// analysis and load collections at those of the global model.
        /// </summary>
        public Collections collections = new Collections(true);
        /// <summary>
        /// Nested partitions built from the group's ChildrenKeys; most of the operations below
        /// recurse through this list.
        /// </summary>
        protected List<ChildPartition> ChildPartitions = new List<ChildPartition>();
        /// <summary>
        /// Elements, and child partitions, whose dofs must also be seen by the parent; ComputeAff
        /// numbers them after the inner elements, so their dofs follow the inner ones.
        /// </summary>
        protected List<ComputationalElement> boundaryElementsParent = new List<ComputationalElement>();
        /// <summary>
        /// Elements whose dofs stay local to this partition; ComputeAff numbers them first.
        /// </summary>
        protected List<ComputationalElement> innerElements = new List<ComputationalElement>();
        /// <summary>
        /// Union of all children's boundary elements, macro elements first; its order fixes the
        /// numbering of the child-boundary block at the end of this partition's dofs and is walked
        /// again by ComputeAffChildPartition.
        /// </summary>
        protected List<ComputationalElement> childElements = new List<ComputationalElement>();
        #endregion
        /// <summary>
        /// Sparse system of this partition, sized Gdl by PrepareMatrices; the child's trailing rows
        /// are read by the parent after GaussianElimination.
        /// </summary>
        public LinearSystem LS;
       
        /// <summary>
        /// Vectors of length Gdl allocated by PrepareMatrices: AssembleLoad fills Ptarget,
        /// SetFextEqualToFint fills Fext, and SetInitial zeroes U and V.
        /// </summary>
        protected Vector Ptarget, Fext, Pq, U, V;
       
        /// <summary>
        /// BoundaryGdlParent counts the dofs this partition shares with its parent;
        /// BoundaryGdlChild counts the dofs of all children's distinct boundary elements, which
        /// ComputeAff appends to the end of Gdl.
        /// </summary>
        public int BoundaryGdlParent = 0, BoundaryGdlChild = 0;
       
        /// <summary>
        /// Size of this partition's own system, including the child-boundary block but not the
        /// children's inner dofs.
        /// </summary>
        public int Gdl = 0;

        #region Properties
        public override string Name { get { return _name; } set { _name = value; } }
        public override bool isMacroElement => false;

        /// <summary>
        /// Model or no partition
        /// </summary>
        public virtual bool IsMain => false;
        /// <summary>
        /// For each 0-based dof, the elements and child partitions whose afference reaches it, each
        /// listed once; built by SetAffElements and read by GetResistingForce.
        /// </summary>
        public List<List<ComputationalElement>> AffElements;
        /// <summary>
        /// 1-based index of the first of the last BoundaryGdlParent dofs, the block that ComputeK
        /// reads from a condensed child. Example: Gdl = 10 and BoundaryGdlParent = 3 give 8, so
        /// 0-based rows 7 to 9.
        /// </summary>
        public int GetBoundaryParentIndex
        {
            get
            {
                return Gdl - BoundaryGdlParent + 1;
            }
        }
        /// <summary>
        /// 1-based index where the child-boundary block starts, matching the BoundaryGdlChild dofs
        /// that ComputeAff adds at the end of Gdl. Example: Gdl = 20 and BoundaryGdlChild = 5 give
        /// 16.
        /// </summary>
        public int GetBoundaryChildIndex
        {
            get
            {
                return Gdl - BoundaryGdlChild + 1;
            }
        }
        /// <summary>
        /// A partition has no state record of its own and returns null.
        /// </summary>
        public override BaseObjectStateDBclass state => null;

        #endregion


        /// <summary>
        /// True if the given partition is a direct or indirect ancestor of this one, found by
        /// walking up the parent chain; passing null returns true once the chain reaches a
        /// partition with no parent.
        /// </summary>
        protected bool HasParent(Partition parent)
        {
            if (this.parent == parent)
            {
                return true;
            }

            if (this.parent == null)
            {
                return false;
            }

            return this.parent.HasParent(parent);
        }

        #region Operators
        /// <summary>
        /// Nearest MainPartition: this partition itself if it is one, otherwise the result of
        /// asking each parent in turn.
        /// </summary>
        protected MainPartition main
        {
            get
            {
                if (this is MainPartition main1) return main1;
                return parent.main;
            }
        }

        /// <summary>
        /// Looks up an element by key and type: in this partition's collections, optionally in
        /// every descendant (each child and its subtree, depth first) and optionally in every
        /// ancestor (climbing without going back down). Returns the first match found, or null.
        /// </summary>
        private ComputationalElement FindByKey(int key, ElementTypeEnum type, bool searchThis = true, bool searchChildren = false, bool searchParent = false)
        {
            if (searchThis)
            {
                if (collections.TryGetElement(key, type) is ComputationalElement tryThis) return tryThis;
            }

            if (searchChildren)
            {
                foreach (var item in ChildPartitions)
                {
                    // The descendant search never climbs back up, so searchParent stays false in
                    // the recursion.
                    var found = item.FindByKey(key, type, true, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            if (searchParent)
            {
                var found = parent.FindByKey(key, type, true, false, true);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
        #endregion


        /// <summary>
        /// Creates the stiffness and mass matrices with dimension Gdl, computes their sparsity,
        /// allocates the per-dof vectors and recurses into the children. Returns 0 on success, 1 if
        /// the stiffness mask could not be computed and 2 if mapping the sparse storage failed.
        /// </summary>
        protected int PrepareMatrices(Boolean dynamic)
        {
            
            LS = new LinearSystem();
            LS.K = new SparseMatrix();
            LS.K.Mask.SetDimension(Gdl);
            LS.M = new SparseMatrix();
            LS.M.Mask.SetDimension(Gdl);
            // The mask is filled completely before MapSparseMatrix lays out the sparse storage
            // from it.
            Boolean dynOK = ComputeMaskK(dynamic);
            if (!dynOK) return 1;
            dynOK = LS.K.MapSparseMatrix();
            if (!dynOK) return 2;
            LS.InitVectors();

            Pq = new Vector(Gdl);
            Ptarget = new Vector(Gdl);
            Fext = new Vector(Gdl);
            U = new Vector(Gdl);
            V = new Vector(Gdl);
            if (!dynOK) return 3;
            foreach (ChildPartition s in ChildPartitions)
            {
                s.PrepareMatrices(dynamic);
            }

            return 0;
        }
        /// <summary>
        /// Fills the stiffness sparsity mask: first the whole diagonal, so every row has an entry
        /// even for a dof no element touches, then the couplings of each element type. For dynamic
        /// runs the mass matrix is built and its pattern merged in, so K's pattern includes every
        /// entry of M. Any exception makes it return false.
        /// </summary>
        protected Boolean ComputeMaskK(Boolean dynamic)
        {
            var mask = LS.K.Mask;
            try
            {
                // Starts from an empty mask so that a repeated call keeps no couplings from a
                // previous one.
                mask.SetNull();

                for (int g = 0; g < mask.Gdl; g++) mask.Set(g, g);

                foreach (Quad item in collections.Quads.Collection.Values)
                {

                    item.ComputeMaskK(mask);
                }


                foreach (Truss item in collections.Truss.Collection.Values)
                {
                    item.ComputeMaskK(mask);
                }

                foreach (Frame item in collections.Frames.Collection.Values)
                {
                    FrameOperations.ComputeMaskK(mask, item);
                }
                foreach (Slab item in collections.Slabs.Collection.Values)
                {
                    item.ComputeMaskK(mask);
                }


                foreach (Interface item in collections.Interfaces.Collection.Values)
                {
                    item.ComputeMaskK(mask);
                }

                foreach (InterfaceMF item in collections.InterfacesMF.Collection.Values)
                {
                    InterfaceMFOperations.ComputeMaskK(mask, item);
                }

                if (dynamic)
                {
                    // Builds M's pattern and values on first use; its compressed structure is read
                    // just below.
                    ComputeM();
                    for (int a = 0; a < Gdl; a++)
                    {
                        // GetAp(a) and GetAp(a + 1) bound the stored entries for index a, and
                        // GetAi gives each entry's other index, so every nonzero of M is also
                        // marked in K's mask.
                        int i1 = LS.M.GetAp(a); int i1p1 = LS.M.GetAp(a + 1);
                        for (int i = i1; i < i1p1; i++)
                        {
                            mask.Set(a, LS.M.GetAi(i));
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                string err = "Error in SolverRuntime>ModelManager>ComputeMaskK: " + e.Message; ;
            }

            return false;
        }
        /// <summary>
        /// Marks in LS.Ex, LS.Ey and LS.Ez the dofs reached by local components 0, 1 and 2 of each
        /// element's afference; other components leave the flags untouched.
        /// </summary>
        protected void PseudoVectorDynamic()
        {
            // Maps a local component to its flag array; local indices above 2 set nothing, so the
            // loops below may scan more components than there are flags.
            void SetPseudoVector(Int32 local, Int32 global1)
            {
                if (local == 0) LS.Ex[global1] = true;
                else if (local == 1) LS.Ey[global1] = true;
                else if (local == 2) LS.Ez[global1] = true;
            }
            // New arrays of Gdl entries, all false, so flags from a previous call do not survive.
            LS.Ex = new Boolean[Gdl]; LS.Ey = new Boolean[Gdl]; LS.Ez = new Boolean[Gdl];

            // quad
            foreach (Quad el in collections.Quads.Collection.Values)
            {
                // Quads are scanned over 7 local components, but only the first three can set a
                // flag.
                for (int li = 0; li < 7; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        // Read_Gdl returns 1-based dof numbers, hence the -1 before indexing the
                        // flag arrays.
                        Int32 globalIndex = el.Aff[li].Read_Gdl(i) - 1;
                        SetPseudoVector(li, globalIndex);
                    }
                }
            }
            foreach (Vertex el in collections.Vertices.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Int32 globalIndex = el.Aff[li].Read_Gdl(i) - 1;
                        SetPseudoVector(li, globalIndex);
                    }
                }
            }

            // solid
            foreach (Solid el in collections.Solids.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Int32 globalIndex = el.Aff[li].Read_Gdl(i) - 1;
                        SetPseudoVector(li, globalIndex);
                    }
                }
            }

            // fiber
            foreach (Fiber el in collections.Fibers.Collection.Values)
            {
                // Fibers, and the restraints below, are scanned over their first three components
                // only.
                for (int li = 0; li < 3; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Int32 globalIndex = el.Aff[li].Read_Gdl(i) - 1;
                        SetPseudoVector(li, globalIndex);
                    }
                }
            }

            //restraint
            foreach (Restraint item in collections.Restraints.Collection.Values)
            {
                for (Int32 li = 0; li < 3; li++)
                {
                    for (int i = 0; i < item.Aff[li].N; i++)
                    {
                        Int32 globalIndex = item.Aff[li].Read_Gdl(i) - 1;
                        SetPseudoVector(li, globalIndex);
                    }
                }
            }

            //node1g
            foreach (NodeC item in collections.NodeC.Collection.Values)
            {
                // Only independent nodes whose component maps to exactly one dof are flagged;
                // index 0 then reads that single dof.
                for (Int32 li = 0; li < 3; li++)
                {
                    if (item.IsIndipendent)
                        if (item.Aff[li].N == 1)
                        {
                            Int32 i = 0;
                            Int32 globalIndex = item.Aff[li].Read_Gdl(i) - 1;
                            SetPseudoVector(li, globalIndex);
                        }
                }
            }


        }
        /// <summary>
        /// Fills the mass matrix: the first call builds the pattern and then assembles the values;
        /// once the mask is marked Initialized, ComputeMassMaskMatrix returns true and this returns
        /// without assembling again.
        /// </summary>
        protected void ComputeM()
        {
            if (ComputeMassMaskMatrix()) return;

            AssembleM();
        }

        /// <summary>
        /// Lumped mass is the only choice that yields diagonal element contributions; the same flag
        /// goes to every element's mask and assembly routine.
        /// </summary>
        private static Boolean IsDiagonalMassMatrix()
        {
            return DefaultValues.MassMatrixType == MassMatrixTypeEnum.Lumped;
        }
        /// <summary>
        /// Returns true if the mask already exists. Otherwise it collects the pattern from quads,
        /// vertices, solids, trusses and frames, marks it initialized, maps the sparse storage and
        /// returns false, so that the caller goes on to assemble.
        /// </summary>
        private Boolean ComputeMassMaskMatrix()
        {
            if (LS.M.Mask.Initialized) return true;

            var diag = IsDiagonalMassMatrix();


            foreach (Quad item in collections.Quads.Collection.Values)
                item.ComputeMaskM(LS.M.Mask, diag);

            foreach (Vertex item in collections.Vertices.Collection.Values) item.ComputeMaskM(LS.M.Mask, diag);

            foreach (Solid item in collections.Solids.Collection.Values) SolidOperations.ComputeMaskM(LS.M.Mask, collections, item, diag);

            foreach (Truss item in collections.Truss.Collection.Values) TrussOperations.ComputeMaskM(LS.M.Mask, collections, item, diag);

            foreach (Frame item in collections.Frames.Collection.Values) FrameOperations.ComputeMaskM(LS.M.Mask, collections, item, diag);


            LS.M.Mask.Initialized = true;
            LS.M.MapSparseMatrix();
            return false;
        }
        /// <summary>
        /// Zeroes M and adds the mass contribution of each element type, using the same diag flag
        /// that built the mask.
        /// </summary>
        private void AssembleM()
        {
            LS.M.SetZero();
            var diag = IsDiagonalMassMatrix();

            foreach (Quad item in collections.Quads.Collection.Values) item.AssembleM(LS.M, diag);

            foreach (Vertex item in collections.Vertices.Collection.Values) item.AssembleM(LS.M, diag);

            foreach (Solid item in collections.Solids.Collection.Values) SolidOperations.AssembleM(LS.M, collections, item, diag);

            foreach (Frame item in collections.Frames.Collection.Values) FrameOperations.AssembleM(LS.M, collections, item, diag);


            foreach (Truss item in collections.Truss.Collection.Values) TrussOperations.AssembleM(LS.M, collections, item, diag);


            
        }

        /// <summary>
        /// Fills this partition from the group template with the given key. It shares the global
        /// templates, analyses and loads and takes the group's name. Each listed element is
        /// claimed, with non-computational objects expanded into their computational children. Then
        /// one ChildPartition is built for each child group, recursively.
        /// </summary>
        internal void SetPartition(int GroupKey)
        {
            collections.Templates = Model.GetIstance().Collections.Templates;
            collections.Analyses = Model.GetIstance().Collections.Analyses;
            collections.LoadConditions = Model.GetIstance().Collections.LoadConditions;
            collections.LoadCombinations = Model.GetIstance().Collections.LoadCombinations;

            // The partition's own partition link is cleared; its place in the tree is kept in
            // parent instead.
            partition = null;
            var group = Model.GetIstance().Collections.Templates[GroupKey] as Objects.Object.GroupObjects;
            Name = group.Name;

            foreach (var keyNew in group.ElementKeys)
            {
                var element = Model.GetIstance().Collections.TryGetElement(keyNew.Key, keyNew.Value);
                if (element is ComputationalElement computationalElement)
                {
                    // Each claimed element records this partition as its owner, which Dispose
                    // later clears.
                    computationalElement.partition = this;
                    collections.AddElementInCollection(element);
                }
                else
                {
                    foreach (ComputationalElement child in element.Children)
                    {
                        child.partition = this;
                        collections.AddElementInCollection(child);
                    }
                }
            }

            foreach (var item in group.ChildrenKeys)
            {
                var groupChild = collections.Templates[item.Key] as Objects.Object.GroupObjects;
                // parent is set before the recursive call, so the child is already linked into the
                // tree while its own children are built.
                var p = new ChildPartition { parent = this };
                p.SetPartition(groupChild.Key);
                ChildPartitions.Add(p);
            }

        }

        /// <summary>
        /// Assigns every interface of the global model to a partition: the shared partition when
        /// both parents sit in the same one, otherwise the closest ancestor of the first parent's
        /// partition that contains both. It then stores the interface under its key in that
        /// partition's interface collection, replacing any entry with the same key.
        /// </summary>
        public void AddInterfaces()
        {
            foreach (var item in Model.GetIstance().Collections.Interfaces.Values)
            {
                var parent0 = item.GetParent(0);
                var parent1 = item.GetParent(1);
                if (parent0.partition == parent1.partition)
                {
                    item.partition = parent0.partition;
                }
                else
                {
                    var current = parent0.partition;
                    // Contains also matches descendants, so the first partition reached upward
                    // that holds both parents is their closest common ancestor.
                    while (!(current == null || (current.Contains(parent0.partition) && current.Contains(parent1.partition))))
                    {
                        current = current.parent;
                    }
                    item.partition = current;
                }
                item.partition.collections.Interfaces.Collection[item.Key] = item;
            }
        }

        /// <summary>
        /// True if other is this partition or any partition below it.
        /// </summary>
        private Boolean Contains(Partition other)
        {
            if (other == this) return true;
            foreach (var child in ChildPartitions)
            {
                if (child.Contains(other)) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds AffElements as Gdl empty lists. Every external element and every child partition
        /// is then added to the list of each 1-based dof in its afference, and a repeat is skipped,
        /// so an element reaching a dof twice is listed once. Example: an element whose Aff lists
        /// dof 5 twice appears once in AffElements[4].
        /// </summary>
        protected void SetAffElements()
        {
            AffElements = new List<List<ComputationalElement>>(Gdl);
            for (int i = 0; i < Gdl; i++)
            {
                AffElements.Add(new List<ComputationalElement>());
            }
            foreach (ComputationalElement item in collections.GetComputationalElements(ComputationalElementsFlags.External))
            {
                foreach (var aff in item.Aff)
                {
                    foreach (var gdl in aff.Gdl)
                    {
                        if (!AffElements[gdl - 1].Contains(item))
                        {
                            AffElements[gdl - 1].Add(item);
                        }
                    }
                }
            }
            // Child partitions enter through the Aff that ComputeAffChildPartition gives them, so
            // that mapping must already exist.
            foreach (var item in ChildPartitions)
            {
                foreach (var aff in item.Aff)
                {
                    foreach (var gdl in aff.Gdl)
                    {
                        if (!AffElements[gdl - 1].Contains(item))
                        {
                            AffElements[gdl - 1].Add(item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits this partition's elements into inner and boundary sets, recurses into the
        /// children, and then decides which child partitions become boundary items of this
        /// partition. Both lists are cleared first, so the split can be recomputed.
        /// </summary>
        protected void SetBoundaryAndInnerElements()
        {
            boundaryElementsParent.Clear();
            innerElements.Clear();
            // For an element with interfaces, the first interface for which GetOppositeElement
            // returns null decides: if the key and type it reports are found in a descendant
            // partition the element is inner, otherwise it is boundary. An element with no such
            // interface is inner.
            foreach (ComputationalElement item in collections.GetComputationalElements(ComputationalElementsFlags.Interfaces))
            {
                bool found = false;
                foreach (var l1 in item.GetInterfaces())
                {
                    foreach (var l2 in l1)
                    {
                        if (Model.GetIstance().Collections.Interfaces[l2].GetOppositeElement(item, out int key, out ElementTypeEnum type) == null)
                        {
                            if (FindByKey(key, type, false, true, false) != null)
                            {
                                innerElements.Add(item);
                            }
                            else
                            {
                                boundaryElementsParent.Add(item);
                            }
                            found = true;
                            break;
                        }
                    }
                    if (found) break;
                }
                if (!found)
                {
                    innerElements.Add(item);
                }
            }
            // A constraint node is boundary only when the first slave found outside this partition
            // lives in a partition that contains this one, that is an ancestor; in every other
            // case it is inner.
            foreach (NodeC item in collections.NodeC.Values)
            {
                bool allSlavesInPartition = true;
                bool someSlavesInChildAndExternalInPartition = false;
                foreach (var key in item.SlaveElements)
                {
                    ComputationalElement slave = Model.GetIstance().Collections.TryGetElement(key.Key, key.Value) as ComputationalElement;
                    if (slave.partition != this)
                    {
                        allSlavesInPartition = false;
                        if (slave.partition.Contains(this))
                        {
                            someSlavesInChildAndExternalInPartition = true;
                        }
                        break;
                    }
                }
                if (allSlavesInPartition || !someSlavesInChildAndExternalInPartition)
                {
                    innerElements.Add(item);
                }
                else
                {
                    boundaryElementsParent.Add(item);
                }
            }
            // Elements flagged Internal always go to the inner set.
            innerElements.AddRange(collections.GetComputationalElements(ComputationalElementsFlags.Internal));

            // Children are classified first because the loop below reads their boundary lists.
            foreach (var item in ChildPartitions)
            {
                item.SetBoundaryAndInnerElements();
            }
            // A child becomes a boundary item of this partition when one of its boundary elements
            // reaches past the child into this partition or out of this subtree. For macro
            // elements this goes through an interface in one of those places; for constraint nodes
            // through a slave there. The search for each child stops at its first hit.
            foreach (var item in ChildPartitions)
            {
                bool found = false;
                foreach (var child in item.boundaryElementsParent)
                {
                    if (child.isMacroElement)
                    {
                        foreach (var l1 in child.GetInterfaces())
                        {
                            foreach (var l2 in l1)
                            {
                                var i = Model.GetIstance().Collections.Interfaces[l2];
                                if (i.partition == this || !Contains(i.partition))
                                {
                                    if (!boundaryElementsParent.Contains(item))
                                    {
                                        boundaryElementsParent.Add(item);
                                    }
                                    // This running total is reset by ComputeAff, which sums it
                                    // again from the boundary list that now includes this child.
                                    BoundaryGdlParent += item.GetDimAffTot();
                                    found = true;
                                    break;
                                }
                            }
                            if (found) break;
                        }
                        if (found) break;
                    }
                    else
                    {
                        if (child is NodeC n)
                        {
                            foreach (var key in n.SlaveElements)
                            {
                                ComputationalElement slave = Model.GetIstance().Collections.TryGetElement(key.Key, key.Value) as ComputationalElement;
                                if (slave != null)
                                {
                                    if (slave.partition == this || !Contains(slave.partition))
                                    {
                                        if (!boundaryElementsParent.Contains(item))
                                        {
                                            boundaryElementsParent.Add(item);
                                        }
                                        found = true;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                    if (found) break;
                }
            }
        }

        /// <summary>
        /// True only if every element here and in all descendants has a non-null first afference
        /// entry; it stops at the first failure.
        /// </summary>
        protected Boolean HasAfference()
        {
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.All))
            {
                if (item.Aff?.First() == null)
                {
                    return false;
                }
            }
            foreach (var item in ChildPartitions)
            {
                if (!item.HasAfference())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True only if every element here and in all descendants has a state object; it stops at
        /// the first failure.
        /// </summary>
        protected Boolean HasStatus()
        {
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.All))
            {
                if (item.state == null)
                {
                    return false;
                }
            }
            foreach (var item in ChildPartitions)
            {
                if (!item.HasStatus())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Initialises every element of this partition, then each child partition recursively.
        /// </summary>
        protected void PreliminaryOperations()
        {
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.All))
            {
                item.Init(true, true);
            }
            foreach (var item in ChildPartitions)
            {
                item.PreliminaryOperations();
            }
        }

        /// <summary>
        /// Seen from its parent, a partition contributes only its boundary dofs.
        /// </summary>
        public override int GetDimAffTot()
        {
            return BoundaryGdlParent;
        }
        /// <summary>
        /// Numbers this partition's dofs and returns the total including all descendants; the
        /// incoming gdl is ignored. Inner elements come first, then non-partition boundary
        /// elements, so boundary dofs follow inner ones. Children number their own dofs from 0, and
        /// the child-boundary block goes last. Example: 12 inner and 3 boundary dofs, children
        /// returning 40 and a child boundary of 5 give Gdl = 20 and a result of 55.
        /// </summary>
        public override int ComputeAff(int gdl)
        {
            BoundaryGdlParent = 0;    // gdl of boundary in the parent partition
            Gdl = 0;                // individual gdl attached to this partition
            gdl = 0;                // gdl including all elements inside this partition
            foreach (var item in innerElements) //non serve separare prima gli elementi con piu aff? non serve perche lo faccio solo per la quota parte indipendente
            {
                // ComputeAff receives the next free index and returns how many dofs it took.
                Gdl += item.ComputeAff(Gdl);
            }
            foreach (var item in innerElements)
            {
                Gdl += item.ComputeAffSlaved(Gdl);
            }
            foreach (var item in boundaryElementsParent)//non serve separare prima gli elementi con piu aff? non serve perche lo faccio solo per la quota parte indipendente
            {
                // Child partitions in the boundary list take no numbers here; their size is
                // counted into BoundaryGdlParent further down.
                if (item is not Partition) Gdl += item.ComputeAff(Gdl);
            }
            foreach (var item in boundaryElementsParent)
            {
                if (item is not Partition) Gdl += item.ComputeAffSlaved(Gdl);
            }
            // So far this holds only this partition's own dofs; the children's totals are added
            // next.
            gdl += Gdl;
            foreach (var item in ChildPartitions)
            {
                gdl += item.ComputeAff(0);
            }
            //set boundary child
            foreach (var item in boundaryElementsParent)
            {
                // Summed after the children are numbered, so a child partition in the list reports
                // its freshly computed BoundaryGdlParent.
                BoundaryGdlParent += item.GetDimAffTot();
            }
            // Also runs after the children, because it reads their boundary lists and sizes.
            SetBoundaryGdlChild();

            Gdl += BoundaryGdlChild;
            // Elements without stiffness receive Gdl as their start index, but their return value
            // is discarded, so they add nothing to Gdl.
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.WithoutStiffness))
            {
                item.ComputeAff(Gdl);
            }
            return gdl;
        }
        /// <summary>
        /// Resets the afference of elements without stiffness only, then recurses into the
        /// children.
        /// </summary>
        public override void ResetAff()
        {
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.WithoutStiffness))
            {
                item.ResetAff();
            }
            foreach (var item in ChildPartitions)
            {
                item.ResetAff();
            }
        }
        /// <summary>
        /// Recomputes BoundaryGdlChild and childElements; this caller does not need the collected
        /// set.
        /// </summary>
        private void SetBoundaryGdlChild()
        {
            this.SetBoundaryGdlChild(out HashSet<ComputationalElement> elements);
        }
        /// <summary>
        /// Collects each distinct boundary element of all children once and sums their dof counts.
        /// An element shared by two children is counted once, so both children map it to the same
        /// parent dofs and their condensed contributions add up there. The stable ordering puts
        /// macro elements first and otherwise keeps the set's enumeration order.
        /// </summary>
        private void SetBoundaryGdlChild(out HashSet<ComputationalElement> elements)
        {
            BoundaryGdlChild = 0;
            elements = new HashSet<ComputationalElement>();
            foreach (var child in ChildPartitions)
            {
                foreach (var item in child.boundaryElementsParent)
                {
                    if (!elements.Contains(item))
                    {
                        elements.Add(item);
                        BoundaryGdlChild += item.GetDimAffTot();
                    }
                }
            }
            childElements = elements.OrderBy(e => e.isMacroElement ? 0 : 1).ToList();
        }
        /// <summary>
        /// For the main partition the afference is the identity: 0-based dof i maps to 1-based dof
        /// i + 1. The mapping of every descendant's boundary dofs onto its parent's numbering
        /// follows recursively.
        /// </summary>
        protected void ComputeAffPartition()
        {
            if (IsMain)
            {
                Aff = Enumerable.Repeat((AfferenceMatrix)null, Gdl).ToList();
                for (int i = 0; i < Gdl; i++)
                {
                    Aff[i] = new AfferenceMatrix();
                    Aff[i].Add_Gdl(i + 1);
                    Aff[i].Add_Alfa(1);
                }
            }
            foreach (var item in ChildPartitions)
            {
                item.ComputeAffChildPartition();
            }
        }
        /// <summary>
        /// Builds this child's afference, one entry per boundary dof, pointing into the parent's
        /// child-boundary block. It walks the parent's childElements in their fixed order:
        /// AffBoundaryInMain advances over every item, AffBoundaryInChild only over this child's
        /// own boundary items. Example: the block starts at 0-based 15, then an item of size 2 that
        /// is not ours and one of size 3 that is: our Aff[0..2] map to 18, 19 and 20.
        /// </summary>
        protected void ComputeAffChildPartition()
        {
            int AffBoundaryInChild = 0;
            // 0-based start of the parent's child-boundary block.
            int AffBoundaryInMain = parent.GetBoundaryChildIndex - 1;
            Aff = Enumerable.Repeat((AfferenceMatrix)null, BoundaryGdlParent).ToList();
            for (int i = 0; i < Aff.Count; i++)
            {
                Aff[i] = new AfferenceMatrix();
            }
            foreach (var item in parent.childElements)
            {
                //enumero solo gli elementi boundary della partizione figlia
                if (boundaryElementsParent.Contains(item))
                {
                    for (int i = 0; i < item.GetDimAffTot(); i++)
                    {
                        Aff[AffBoundaryInChild + i].Gdl.Add(AffBoundaryInMain + i + 1);
                        // The weight is 1, since the index is already in the parent's own
                        // numbering.
                        Aff[AffBoundaryInChild + i].Alfa.Add(1);
                    }
                    AffBoundaryInChild += item.GetDimAffTot();
                }
                AffBoundaryInMain += item.GetDimAffTot();
            }

            // Each grandchild is mapped onto this child's numbering in the same way.
            foreach (var item in ChildPartitions)
            {
                item.ComputeAffChildPartition();
            }

        }
        public override int ComputeAffSlaved(int gdl)
        {
            return base.ComputeAffSlaved(gdl);
        }
        /// <summary>
        /// Resets every element's status to its initial values, in parallel for each element type
        /// (frames through FrameOperations), zeroes the displacements in LS and the U and V
        /// vectors, then recurses into the children.
        /// </summary>
        protected void SetInitial()
        {
            collections.NodeC.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Quads.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Fibers.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Vertices.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Solids.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Restraints.Collection.Values.AsParallel().Select(c => c).ForAll(r => r.Status.SetInitial(r));
            collections.Truss.Collection.Values.AsParallel().Select(c => c).ForAll(tr => tr.Status.SetInitial(tr));
            collections.Frames.Collection.Values.AsParallel().Select(c => c).ForAll(f => FrameOperations.SetInitial(f));
            collections.Interfaces.Collection.Values.AsParallel().Select(c => c).ForAll(I => I.Status.SetInitial(I));
            collections.InterfacesMF.Collection.Values.AsParallel().Select(c => c).ForAll(I => I.Status.SetInitial(I));
            collections.Slabs.Collection.Values.AsParallel().Select(c => c).ForAll(e => e.Status.SetInitial(e));
            LS.SetZeroDisplacement();
            U.Zero();V.Zero();
            foreach (var item in ChildPartitions)
            {
                item.SetInitial();
            }
        }

        /// <summary>
        /// Sets Fext to the negated right-hand side that GetResistingForce leaves in LS, over all
        /// LS.N dofs.
        /// </summary>
        protected void SetFextEqualToFint()
        {
            GetResistingForce();
            for (var gdl = 0; gdl < LS.N; gdl++) Fext[gdl] = -LS.GetB(gdl);
        }
        /// <summary>
        /// Clears the load vector, lets every stiffness element and each child partition compute
        /// its resisting force, and then gathers dof by dof the contributions of the elements in
        /// AffElements into LS. DefaultValues.RunAsParallel chooses the parallel path from LS.N;
        /// both paths keep the same three phases in the same order.
        /// </summary>
        protected void GetResistingForce()
        {
            LS.SetZeroLoad();
            if (DefaultValues.RunAsParallel(LS.N))
            {
                Parallel.ForEach((collections.GetComputationalElements(ComputationalElementsFlags.WithStiffness)), element =>
                {
                    element.SetResistingForce();
                });
                Parallel.ForEach(ChildPartitions, element =>
                {
                    element.GetResistingForce();
                });
                // Parallel.ForEach returns only when every iteration has finished, so the gather
                // starts after all elements and children have computed their forces.
                Parallel.For(0, LS.N, gdl =>
                {
                    foreach (ComputationalElement element in AffElements[gdl])
                    {
                        element.GetResistingForce(LS, gdl);
                    }
                });
                return;
            }

            foreach (ComputationalElement element in collections.GetComputationalElements(ComputationalElementsFlags.WithStiffness))
            {
                element.SetResistingForce();
            }
            foreach (ChildPartition element in ChildPartitions)
            {
                element.GetResistingForce();
            }

            for (int gdl = 0; gdl < LS.N; gdl++)
            {
                foreach (ComputationalElement element in AffElements[gdl])
                {
                    element.GetResistingForce(LS, gdl);
                }
            }
        }

        #region Solve Algorithm

        /// <summary>
        /// Assembles this partition's load and stiffness, then for each child computes its system,
        /// condenses it and adds the child's trailing BoundaryGdlParent block of K and b into this
        /// system through the child's Aff. Example: for a child with Gdl = 10 and BoundaryGdlParent
        /// = 3, child rows 7 to 9 are read, and an Aff entry listing dof 16 sends child row 7 to
        /// parent row 15.
        /// </summary>
        public override void ComputeK(Double alfa)
        {
            LS.SetZero();

            AssembleLoad();
            ComputeKElements(alfa);


            foreach (Partition child in ChildPartitions)
            {
                child.ComputeK(alfa);
                // Condensation must come after the child's own ComputeK, which has already
                // absorbed the grandchildren.
                child.GaussianElimination();
                for(int gdlNew = 0; gdlNew < child.Aff.Count; gdlNew++)
                {
                    int gdl1 = gdlNew + child.GetBoundaryParentIndex - 1;
                    AfferenceMatrix aff1 = child.Aff[gdlNew];
                    for (int gdl2New = 0; gdl2New < aff1.Gdl.Count; gdl2New++)
                    {
                        int gdl2 = aff1.Gdl[gdl2New] - 1;
                        // The child's right-hand side for this boundary row is added once for each
                        // parent dof it maps to.
                        LS.b[gdl2] += child.LS.b[gdl1];
                        for (int gdl3New = 0; gdl3New < child.Aff.Count; gdl3New++)
                        {
                            int gdl3 = gdl3New + child.GetBoundaryParentIndex - 1;
                            AfferenceMatrix aff2 = child.Aff[gdl3New];
                            for (int gdl4New = 0; gdl4New < aff2.Gdl.Count; gdl4New++)
                            {
                                int gdl4 = aff2.Gdl[gdl4New] - 1;
                                // Each pair of child boundary dofs adds its condensed stiffness at
                                // the matching pair of parent dofs.
                                LS.SumK(gdl2, gdl4, child.LS.K.Read(gdl1, gdl3), true);
                            }
                        }
                    }
                }
            }
            

        }
        /// <summary>
        /// Calls the sparse matrix's elimination with this partition's name, its boundary dof count
        /// and its right-hand side, which is passed by reference and so may be replaced.
        /// </summary>
        protected void GaussianElimination()
        {
            LS.K.gaussianElimination(Name, BoundaryGdlParent, ref LS.b);
        }
        /// <summary>
        /// Clears LS, then computes each stiffness element's matrix and adds it into LS. With
        /// SolverParallel the element matrices are computed in parallel but assembled one element
        /// at a time, so only one thread writes into the shared system.
        /// </summary>
        private void ComputeKElements(Double alfa)
        {
            LS.SetZero();

            if (DefaultValues.SolverParallel)
            {
                Parallel.ForEach((collections.GetComputationalElements(ComputationalElementsFlags.WithStiffness)), element =>
                {
                    element.ComputeK(alfa);
                });
                foreach (ComputationalElement element in collections.GetComputationalElements(ComputationalElementsFlags.WithStiffness))
                {
                    element.AssembleK(LS);
                }
                return;
            }

            foreach (ComputationalElement element in collections.GetComputationalElements(ComputationalElementsFlags.WithStiffness))
            {
                element.ComputeK(alfa);
                element.AssembleK(LS);
            }
        }
        /// <summary>
        /// Builds Ptarget from each element's nodal load P: each local component li spreads P[li]
        /// over the dofs of its afference, weighted by Alfa. Example: P[2] = 10 with afference dofs
        /// 4 and 9 at weights 1 and 0.5 adds 10 to Ptarget[3] and 5 to Ptarget[8]. Quads use 7
        /// components; fibers, vertices, solids and constraint nodes use 6; frames use 12.
        /// </summary>
        internal void AssembleLoad()
        {
            Ptarget.Zero();
            foreach (Quad el in collections.Quads.Collection.Values)
            {
                for (int li = 0; li < 7; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Ptarget.Add(el.Aff[li].Read_Gdl(i) - 1, el.P[li] * el.Aff[li].Read_Alfa(i));
                    }
                }
            }
            foreach (Fiber el in collections.Fibers.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Ptarget.Add(el.Aff[li].Read_Gdl(i) - 1, el.P[li] * el.Aff[li].Read_Alfa(i));
                    }
                }
            }
            foreach (Vertex el in collections.Vertices.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Ptarget.Add(el.Aff[li].Read_Gdl(i) - 1, el.P[li] * el.Aff[li].Read_Alfa(i));
                    }
                }
            }
            foreach (Solid el in collections.Solids.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < el.Aff[li].N; i++)
                    {
                        Ptarget.Add(el.Aff[li].Read_Gdl(i) - 1, el.P[li] * el.Aff[li].Read_Alfa(i));
                    }
                }
            }
            foreach (NodeC item in collections.NodeC.Collection.Values)
            {
                for (int li = 0; li < 6; li++)
                {
                    for (int i = 0; i < item.Aff[li].N; i++)
                    {
                        Ptarget.Add(item.Aff[li].Read_Gdl(i) - 1, item.P[li] * item.Aff[li].Read_Alfa(i));
                    }
                }
            }
            foreach (Frame item in collections.Frames.Collection.Values)
            {
                // Frames using the NLmixed, NLlayered or PCmixed theory add no nodal load here.
                if (item.BeamTheory == TypeBeamEnum.NLmixed || item.BeamTheory == TypeBeamEnum.NLlayered || item.BeamTheory == TypeBeamEnum.PCmixed)
                {
                    continue;
                }
                for (int li = 0; li < 12; li++)
                {
                    for (int i = 0; i < item.Aff[li].N; i++)
                    {
                        Ptarget.Add(item.Aff[li].Read_Gdl(i) - 1, item.P[li] * item.Aff[li].Read_Alfa(i));
                    }
                }
            }

            // The load vector of LS is set to Ptarget, replacing whatever b held before.
            LS.b = Ptarget;
        }
        /// <summary>
        /// Does nothing when the analysis has no P-delta effect; otherwise it computes the gravity
        /// coefficients for the given analysis and combination and passes them to every element.
        /// </summary>
        protected void SetGravityLoads(Analysis an, int combination)
        {
            if (an.PdeltaEffect == PdeltaEffectEnum.None) return;
            var GravityLoad = ModelLoadOperations.GetCombCoeffGravity(collections, an, combination, false);
            foreach (ComputationalElement el in collections.GetComputationalElements(ComputationalElementsFlags.All))
            {
                el.SetGravityLoads(GravityLoad);
            }
        }
        /// <summary>
        /// Empty in this class; derived partitions can override it.
        /// </summary>
        public virtual void Solve()
        {

        }


        #endregion

        /// <summary>
        /// Clears the partition link of every element, then disposes the children recursively; the
        /// element collections themselves are left in place.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var item in collections.GetComputationalElements(ComputationalElementsFlags.All))
            {
                item.partition = null;
            }
            foreach (var item in ChildPartitions)
            {
                item.Dispose();
            }
        }
    }
}
