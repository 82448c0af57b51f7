/*
 * Creates, removes, refreshes and reads back the model points of a structural model. A model point
 * is tied to a node, or to a position on a quad or vertex element: the centroid, or one of the
 * element's nodes. NewModelPoints sends an element edit to a routine for that element type, which
 * adds or removes entries in Collections.ModelPoints. When results already exist (IsLocked), that
 * routine back-fills stored displacements for new points; removals resynchronise every analysis
 * through UpdateAllAnalysis. TryAddDefaultModelPoints prunes stale points and makes sure a default
 * one exists. During a solve, GetDofs and GetDofsForSettingLoadVector map points to equation
 * indices, and AddStateModelPoints computes per-step responses and writes them to the
 * DisplModelPoints table, while the remaining methods export Excel rows and a text response file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelLibrary.Excel;
using CommonObjectManagement;
using DBManagement;
using EventLoggerAndDebug;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.Loads;
using UtilityLibrary;
using MatrixManager;
using System.Windows;
using Microsoft.Xna.Framework;
using Tipi = UtilityLibrary.Tipi;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Holds no state of its own; every method works on the ModelLibrary.Collections passed in, and
    /// several also read or write DatabaseManager.database, so calls share state only through those
    /// objects.
    /// </summary>
    public static class ModelPointOperations
    {
        #region COSTRUTTORE

        /// <summary>
        /// Routes an element edit by its TypeElem. Nodes ignore ev, while quads and vertices take
        /// the position from ev.IdVertex, where 0 is the centroid and k is a corner. Element types
        /// other than Node, Quad and Vertex fall through the switch and change nothing. None of the
        /// routines reassigns the ref collections argument.
        /// </summary>
        public static void NewModelPoints(ref ModelLibrary.Collections Collections, Element el, Element.IsModelPointEventArgs ev, bool IsLocked, string resultsDirectory)
        {
            switch (el.TypeElem)
            {
                case Tipi.ElementTypeEnum.Node:
                    Objects.Node n = el.GetAs<Node>();
                    NewModelPoint_Node(ref Collections, n, IsLocked, resultsDirectory);
                    break;
                case Tipi.ElementTypeEnum.Quad:
                    Objects.Quad q = el.GetAs<Objects.Quad>();
                    NewModelPoint_Quad(ref Collections, q, ev.IdVertex, IsLocked, resultsDirectory);
                    break;
                case Tipi.ElementTypeEnum.Vertex:
                    Objects.Vertex v = el.GetAs<Objects.Vertex>();
                    NewModelPoint_Vertex(ref Collections, v, ev.IdVertex, IsLocked, resultsDirectory);
                    break;
            }
        }

        /// <summary>
        /// Back-fills results for a model point added after analyses were run. For every executed
        /// state of every executed analysis it asks ResponseOperations for the point's displacement
        /// history. When that history is null or has the wrong length, AddStateModelPoints2
        /// rebuilds the rows from stored element states. Nothing happens when IsLocked is false, so
        /// an unlocked model gets no database writes from here.
        /// </summary>
        private static void AddStateModelPoints(ModelLibrary.Collections Collections, ModelPoint mp, bool IsLocked, string resultsDirectory)
        {
            // Se il modello e' congelato allora aggiorn nel database la risposta
            if (IsLocked)
            {
                // Cerco le combinazioni relative al nodo da aggiungere: se prima non erano modelpoint allora non ho alcuna risposta di quel nodo nel database per le combinazioni,
                // quindi devo aggiungere tutte le combinazioni di quel nodo
                foreach (Analysis an in Collections.GetAnalysesExecuted().Values)
                {
                    foreach (AnalysisState Analysis in an.States.Values)
                    {
                        if (Analysis.IsExecuted())
                        {
                            // Lettura delle risposte degli elementi di ciascun analisi
                            string _Title;
                            Vector3? Posizioni;
                            // Posizioni and _Title are filled by the call, but only the Valori
                            // array is checked afterwards.
                            double[] Valori = ResponseOperations.GetValues(Collections, an, Analysis, an.GetDirectionEnum(), resultsDirectory, null, Tipi.WindowResponseTypeEnum.Displ, Tipi.ElementTypeEnum.ModelPoint, mp, out Posizioni, out _Title);
                            // A complete history has one value per step from 0 to Step. Example:
                            // with Analysis.Step = 10 a full history has 11 values, while null, 0
                            // or 7 values trigger the rebuild.
                            if (Valori == null || Valori.Count() != Analysis.Step + 1)
                            {
                                ModelPointOperations.AddStateModelPoints2(resultsDirectory, Collections, an.Key, Analysis.Combination, Analysis.Step, mp);
                            }
                        }
                    }
                    //Aggiorna le dimensioni e creazione delle righe in base al numero di ModelPoints
                    UpdateAnalysis(Collections, an);
                }
            }
        }

        /// <summary>
        /// Brings a node's model points in line with its IsModelPoint and MultipleModelPoints
        /// flags. When the node is flagged, multiple mode creates one point per connected quad and
        /// vertex, and single mode creates one point on the node itself. When it is not flagged,
        /// the matching points are removed and all analyses are resynchronised. Existing points are
        /// matched by element type, element key and vertex index before adding, so a repeated call
        /// with the same flags adds no duplicates.
        /// </summary>
        private static void NewModelPoint_Node(ref ModelLibrary.Collections collections, Node n, bool IsLocked, string resultsDirectory)
        {
            // Solo se il nodo e' già Model Point oppure è non computationale e non è ModelPoint
            if (n.IsModelPoint)
            {
                // Multiple mode: each connected quad and vertex gets its own point, with the node
                // stored as ParentElementKey and ParentElementType so the removal branch below can
                // find those points again.
                if (n.MultipleModelPoints)
                {
                    // Aggiungo tutti gli elementi connessi a un nodo
                    foreach (int key in n.QuadConnected)
                    {
                        Objects.Quad q = collections.Quads.Get(key).GetAs<Objects.Quad>();
                        // Here idVertex is the zero-based position of the node in the quad's
                        // NodeKeys, or -1 if the node is not listed there.
                        int idVertex = Array.IndexOf(q.NodeKeys, n.Key);
                        // Solo se prima non era un ModelPoint
                        if (collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == q.TypeElem && x.ElementKey == q.Key && x.IdVertex == idVertex).Count() == 0)
                        {
                            // Mass starts at zero and Point is the node position, so all points
                            // created for one node share the same coordinates and description.
                            Objects.Analyses.ModelPoint mn = new Objects.Analyses.ModelPoint
                            {
                                ParentElementKey = n.Key,
                                ParentElementType = n.TypeElem,
                                ElementType = q.TypeElem,
                                ElementKey = q.Key,
                                IdVertex = idVertex,
                                Key = collections.ModelPoints.newKey,
                                Mass = 0f,
                                Point = n.Point,
                                Description = "Point in (" + n.Point.ToString() + ")"
                            };
                            // Key comes from ModelPoints.newKey; TryAdd leaves the collection
                            // unchanged if an entry with that key is already present.
                            collections.ModelPoints.Collection.TryAdd(mn.Key, mn);
                        }

                    }
                    // Connected vertices get the same treatment as quads, with idVertex taken from
                    // the vertex's own NodeKeys.
                    foreach (int key in n.VertexConnected)
                    {
                        Objects.Vertex v = collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                        int idVertex = Array.IndexOf(v.NodeKeys, n.Key);
                        // Solo se prima non era un ModelPoint
                        if (collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == v.TypeElem && x.ElementKey == v.Key && x.IdVertex == idVertex).Count() == 0)
                        {
                            Objects.Analyses.ModelPoint mn = new Objects.Analyses.ModelPoint
                            {
                                ParentElementKey = n.Key,
                                ParentElementType = n.TypeElem,
                                ElementType = v.TypeElem,
                                ElementKey = v.Key,
                                IdVertex = idVertex,
                                Key = collections.ModelPoints.newKey,
                                Mass = 0f,
                                Point = n.Point,
                                Description = "Point in (" + n.Point.ToString() + ")"
                            };
                            collections.ModelPoints.Collection.TryAdd(mn.Key, mn);
                        }
                    }
                }
                else if (collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == Tipi.ElementTypeEnum.Node && x.ElementKey == n.Key).Count() == 0)
                {
                    // IdVertex is 0 for node points. The description refers to the averaging over
                    // connected elements that the Node branch of the public AddStateModelPoints
                    // performs.
                    Objects.Analyses.ModelPoint mn = new Objects.Analyses.ModelPoint
                    {
                        ElementType = n.TypeElem,
                        ElementKey = n.Key,
                        IdVertex = 0,
                        Key = collections.ModelPoints.newKey,
                        Mass = 0f,
                        Point = n.Point,
                        Description = "Point in (" + n.Point.ToString() + "). Nodal displacements are obtained as average displacements of the elements connected by this node"

                    };
                    collections.ModelPoints.Collection.TryAdd(mn.Key, mn);
                    // The point is already in ModelPoints at this call, which matters because
                    // UpdateAnalysis inside registers the keys it finds there.
                    AddStateModelPoints(collections, mn, IsLocked, resultsDirectory);
                }
            }
            else
            {
                // Removal in multiple mode looks points up by parent node, connected element and
                // index, mirroring how they were created above. Every analysis is then refreshed
                // once, after both loops.
                if (n.MultipleModelPoints)
                {
                    foreach (int key in n.QuadConnected)
                    {
                        Objects.Quad q = collections.Quads.Get(key).GetAs<Objects.Quad>();
                        int idVertex = Array.IndexOf(q.NodeKeys, n.Key);
                        // ToList materialises the matches before RemoveByKey is called, so the
                        // collection is not modified while the query is still enumerating it.
                        var mmpnew = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ParentElementType == Tipi.ElementTypeEnum.Node && x.ParentElementKey == n.Key && x.ElementType == q.TypeElem && x.ElementKey == q.Key && x.IdVertex == idVertex).ToList();
                        if (mmpnew.Count() > 0)
                        {
                            foreach(Objects.Analyses.ModelPoint item in mmpnew)
                            {
                                collections.ModelPoints.RemoveByKey(item.Key);
                            }
                        }
                        
                    }
                    // Points created for connected vertices are removed the same way.
                    foreach (int key in n.VertexConnected)
                    {
                        Objects.Vertex v = collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                        int idVertex = Array.IndexOf(v.NodeKeys, n.Key);
                        var mmpnew = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ParentElementType == Tipi.ElementTypeEnum.Node && x.ParentElementKey == n.Key && x.ElementType == v.TypeElem && x.ElementKey == v.Key && x.IdVertex == idVertex).ToList();
                        if (mmpnew.Count() > 0)
                        {
                            foreach(Objects.Analyses.ModelPoint item in mmpnew)
                            {
                                collections.ModelPoints.RemoveByKey(item.Key);
                            }
                        }
                    }
                    UpdateAllAnalysis(collections);
                }
                else
                {
                    // Single-mode removal: every Node-type point of this node is deleted, and
                    // UpdateAllAnalysis runs only if at least one was found.
                    List<Objects.Analyses.ModelPoint> mmp = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == n.TypeElem && x.ElementKey == n.Key).ToList();
                    if (mmp.Count() > 0)
                    {
                        for (int i = mmp.Count() - 1; i >= 0; i--)
                        {
                            Objects.Analyses.ModelPoint item = mmp[i];
                            collections.ModelPoints.RemoveByKey(item.Key);
                        }
                        UpdateAllAnalysis(collections);
                    }
                }

            }
        }

        /// <summary>
        /// Adds or removes the point at one position of a quad, depending on
        /// q.ModelPoints[IdVertex]. Position 0 is the centroid q.G; position k (k ≥ 1) is the node
        /// NodeKeys[k - 1]. Example: IdVertex = 3 takes the coordinates of NodeKeys[2].
        /// </summary>
        private static void NewModelPoint_Quad(ref ModelLibrary.Collections collections, Objects.Quad q, int IdVertex, bool IsLocked, string resultsDirectory)
        {
            if (q.ModelPoints[IdVertex])
            {
                // Solo se prima non era un ModelPoint
                int count = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == q.TypeElem && x.ElementKey == q.Key && x.IdVertex == IdVertex).Count();
                // If a point for the same quad and position already exists, nothing is added and
                // no back-fill is done.
                if (count == 0)
                {
                    Objects.Analyses.ModelPoint mq = new Objects.Analyses.ModelPoint
                    {
                        ElementType = q.TypeElem,
                        ElementKey = q.Key,
                        IdVertex = IdVertex,
                        Key = collections.ModelPoints.newKey,
                        Mass = 0f
                    };
                    // Example: IdVertex 1 reads the node at NodeKeys[0]; IdVertex 0 never touches
                    // NodeKeys.
                    if (IdVertex == 0)
                    {
                        mq.Point = q.G;
                    }
                    else
                    {
                        mq.Point = collections.Nodes.Get(q.NodeKeys[IdVertex - 1]).GetAs<Node>().Point;
                    }
                    mq.Description = "Point in (" + mq.Point.ToString() + ")";

                    // The point must be in the collection before AddStateModelPoints runs, because
                    // UpdateAnalysis inside it registers the keys found in ModelPoints when the
                    // model is locked.
                    collections.ModelPoints.Collection.TryAdd(mq.Key, mq);
                    AddStateModelPoints(collections, mq, IsLocked, resultsDirectory);
                }

            }
            else
            {
                // With the flag cleared, any matching points are removed, and analyses are
                // refreshed only if something was actually removed.
                var l = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == q.TypeElem && x.ElementKey == q.Key && x.IdVertex == IdVertex).ToList();
                if (l.Count() > 0)
                {
                    foreach (Objects.Analyses.ModelPoint mp in l)
                    {
                        collections.ModelPoints.RemoveByKey(mp.Key);
                    }
                    UpdateAllAnalysis(collections);
                }
            }
        }

        /// <summary>
        /// Applies the same add-or-remove logic as NewModelPoint_Quad to a vertex element: position
        /// 0 maps to v.G and position k to the node NodeKeys[k - 1].
        /// </summary>
        private static void NewModelPoint_Vertex(ref ModelLibrary.Collections collections, Objects.Vertex v, int IdVertex, bool IsLocked, string resultsDirectory)
        {
            if (v.ModelPoints[IdVertex])
            {
                // Solo se prima non era un ModelPoint
                int count = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == v.TypeElem && x.ElementKey == v.Key && x.IdVertex == IdVertex).Count();
                if (count == 0)
                {
                    Objects.Analyses.ModelPoint mv = new Objects.Analyses.ModelPoint
                    {
                        ElementType = v.TypeElem,
                        ElementKey = v.Key,
                        IdVertex = IdVertex,
                        Key = collections.ModelPoints.newKey,
                        Mass = 0f
                    };
                    if (IdVertex == 0)
                    {
                        mv.Point = v.G;
                    }
                    else
                    {
                        mv.Point = collections.Nodes.Get(v.NodeKeys[IdVertex - 1]).GetAs<Node>().Point;
                    }
                    mv.Description = "Point in (" + mv.Point.ToString() + ")";

                    collections.ModelPoints.Collection.TryAdd(mv.Key, mv);
                    AddStateModelPoints(collections, mv, IsLocked, resultsDirectory);
                }
            }
            else
            {
                var l = collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().Where(x => x.ElementType == v.TypeElem && x.ElementKey == v.Key && x.IdVertex == IdVertex).ToList();
                if (l.Count() > 0)
                {
                    foreach (Objects.Analyses.ModelPoint mp in l)
                    {
                        collections.ModelPoints.RemoveByKey(mp.Key);
                    }
                    UpdateAllAnalysis(collections);
                }
            }
        }

        // Verifica se i ModelPoints sono correttamente definiti
        private static void CheckModelPoints(ModelLibrary.Collections _collections)
        {
            // Refreshes each point's position and description from its element and collects the
            // keys of points to delete. Those are points whose element no longer exists, and node
            // points on non-computational nodes. Keys are gathered first and removed after the
            // loop, so the collection being enumerated is not modified inside it.
            List<int> _toBeRemoved = new List<int>();
            foreach (Objects.Analyses.ModelPoint mp in _collections.ModelPoints.Collection.Values)
            {
                // A null result from TryGetElement sends the point to the removal list in the else
                // branch.
                Element pp = _collections.TryGetElement(mp.ElementKey, mp.ElementType);
                if (pp != null)
                {
                    // Aggiorna la posizione del MP
                    switch (mp.ElementType)
                    {
                        case Tipi.ElementTypeEnum.Node:
                            Objects.Node n = pp.GetAs<Objects.Node>();
                            mp.Point = n.Point;
                            // Node points are dropped when the node is no longer computational,
                            // even though the node itself still exists.
                            if (!n.IsComputational)
                            {
                                _toBeRemoved.Add(mp.Key);
                            }
                            break;
                        case Tipi.ElementTypeEnum.Quad:
                            Objects.Quad q = pp.GetAs<Objects.Quad>();
                            if (mp.IdVertex == 0)
                            {
                                mp.Point = q.G;
                            }
                            else
                            {
                                mp.Point = _collections.Nodes.Get(q.NodeKeys[mp.IdVertex - 1]).GetAs<Node>().Point;
                            }
                            break;
                        case Tipi.ElementTypeEnum.Vertex:
                            Objects.Vertex v = pp.GetAs<Objects.Vertex>();
                            if (mp.IdVertex == 0)
                            {
                                mp.Point = v.G;
                            }
                            else
                            {
                                mp.Point = _collections.Nodes.Get(v.NodeKeys[mp.IdVertex - 1]).GetAs<Node>().Point;
                            }
                            break;
                    }
                    // Every point whose element exists gets the short "Point in (...)"
                    // description, replacing any longer text set when it was created.
                    mp.Description = "Point in (" + mp.Point.ToString() + ")";

                }
                else
                {
                    // Oppure lo rimuove
                    _toBeRemoved.Add(mp.Key);
                }
            }
            // Rimuove quelli non esistenti o non computazionali
            foreach (int im in _toBeRemoved)
            {
                _collections.ModelPoints.RemoveByKey(im);
            }
            _toBeRemoved.Clear();
            _toBeRemoved = null;
        }

        /// <summary>
        /// Makes sure at least one model point exists and returns false only when none can be
        /// created, after showing errorMessage in a warning box. Order matters: CheckModelPoints
        /// first removes stale points, so the early return below counts only points that still
        /// refer to existing elements.
        /// </summary>
        public static bool TryAddDefaultModelPoints(ref ModelLibrary.Collections Collections, string errorMessage, bool IsLocked, string resultsDirectory)
        {
            // Cambiamenti legati ai nodi modal point e vertici Modelpoint.
            CheckModelPoints(Collections);

            // Se vi sono gia almeno un model point allora restituisco ok.
            if (Collections.ModelPoints.Count > 0) return true;

            // Cerco un model point tra i nodi esistenti
            IEnumerable<Objects.Node> l = Collections.Nodes.Collection.Values.Cast<Node>().Where(x => x.IsModelPoint);
            // Here ModelPoints is empty, so every node still flagged IsModelPoint has its flag
            // cleared. Because l is a deferred LINQ query, the next check evaluates it again and
            // sees the updated flags.
            if (Collections.ModelPoints.Count == 0 && l.Count() > 0)
            {
                foreach (Objects.Node item in l)
                {
                    item.IsModelPoint = false;
                }
            }

            // se non c'è alcun model point allora cerco i nodi del modello e ordino i nodi rispetto alla loro quota
            if (l.Count() == 0)
            {
                // Collects the distinct nodes of every computational element that has a node list
                // and sorts them by ascending Z. The query is deferred, so each later call on
                // _model (Count, Last, Cast) runs it again.
                var _model = Collections.GetComputationalElements(Tipi.ComputationalElementsFlags.All).AsParallel().Where(o=>o.GetNodeKeysList()!=null).SelectMany(o => o.getNodes(null)).Distinct().OrderBy(o => o.Z);

                // Se esiste almeno un nodo tra quelli computazionali
                if (_model.Count() > 0)
                {
                    // Seleziono i nodi del modello che hanno la quota maggiore
                    float _minQuota = _model.Last().Z;
                    // _minQuota holds the Z of the last node after the ascending sort, which is
                    // the highest Z. _st holds the positions of all nodes at that height.
                    var _st = _model.Cast<Objects.Node>().Where(x => x.Z == _minQuota).Select(x => x.Point);
                    // G is the centre of the XY bounding box of the top nodes, and the node
                    // nearest to G in 3D becomes the default point. Example: top nodes at (0,0),
                    // (2,1), (4,0), (4,2) and (0,2) with Z = 3 give G = (2,1,3), so the node at
                    // (2,1,3) is chosen.
                    float _MaximumX = _st.Max(x => x.X);
                    float _MinimumX = _st.Min(x => x.X);
                    float _MaximumY = _st.Max(x => x.Y);
                    float _MinimumY = _st.Min(x => x.Y);
                    // Il punto antropometrico è preso come il punto medio della base minimale dove giacciono i nodi
                    Microsoft.Xna.Framework.Vector3 G = new Microsoft.Xna.Framework.Vector3((_MaximumX + _MinimumX) / 2, (_MaximumY + _MinimumY) / 2, _minQuota);
                    // Seleziono quindi il nodo di quella quota con distanza minore in valore assoluto dal baricentro del piano
                    Node n = _model.Cast<Objects.Node>().Where(x => x.Z == _minQuota).OrderBy(x => (x.Point - G).Length()).First();
                    // The flags are set before NewModelPoint_Node, which reads them: IsModelPoint
                    // true and MultipleModelPoints false select its single Node-type point branch.
                    n.IsModelPoint = true;
                    n.MultipleModelPoints = false;
                    NewModelPoint_Node(ref Collections, n, IsLocked, resultsDirectory);
                }
                else
                {
                    // No computational element has nodes, so no default can be chosen; the warning
                    // is shown and the caller gets false.
                    EventLoggerAndDebug.MessageBoxWindow.Show(errorMessage, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, 0d, 0d);
                    return false;
                }
            }
            return true;

        }

        // Aggiorna tutte le analisi, rimuove i ModelPoint dalle analisi non presenti nell'archivio modelpoint, aggiunge i nuovi ModelPoint ad ogni analisi
        public static void UpdateAllAnalysis(ModelLibrary.Collections collections)
        {
            // Works on the SortedLists held by collections. UpdateAnalysisState receives the
            // analyses by ref, and the loop iterates over whatever _Analyses holds after that
            // call. Each analysis then has its point lists realigned with ModelPoints and its
            // MasterPoint checked.
            SortedList<int, Analysis> _Analyses = collections.Analyses;
            SortedList<int, LoadCombination> _LoadCombinations = collections.LoadCombinations;
            LoadTemplateManager.UpdateAnalysisState(ref _Analyses, _LoadCombinations, true);
            foreach (Analysis an in _Analyses.Values)
            {
                UpdateAnalysis(collections, an);
                UpdateMasterPointAnalysis(collections, an);
            }
        }

        // Aggiorna l'analisi an, rimuove i ModelPoint non presenti nell'archivio modelpoints, aggiunge i nuovi ModelPoint del modello
        public static void UpdateAnalysis(ModelLibrary.Collections _collections, Analysis an)
        {

            // Walking backwards through Keys means a removal only shifts entries already visited,
            // so no key is skipped. The two backward loops drop keys no longer in ModelPoints. The
            // last loop adds each new point as active with displacement 0 and leaves existing
            // entries and their values untouched.
            for (int i = an.ActiveModelPoints.Count() - 1; i >= 0; i--)
            {
                int key = an.ActiveModelPoints.Keys[i];
                if (!_collections.ModelPoints.Collection.ContainsKey(key))
                {
                    an.ActiveModelPoints.Remove(key);
                }
            }
            for (int i = an.DisplModelPoints.Count() - 1; i >= 0; i--)
            {
                int key = an.DisplModelPoints.Keys[i];
                if (!_collections.ModelPoints.Collection.ContainsKey(key))
                {
                    an.DisplModelPoints.Remove(key);
                }
            }
            foreach (ModelPoint mp in _collections.ModelPoints.Collection.Values)
            {
                if (!an.ActiveModelPoints.ContainsKey(mp.Key))
                {
                    an.ActiveModelPoints.Add(mp.Key, true);
                }
                if (!an.DisplModelPoints.ContainsKey(mp.Key))
                {
                    an.DisplModelPoints.Add(mp.Key, 0f);
                }
            }
        }

        // Se l'analisi an ha associato un modelpoint che non esiste, allora ne associa uno standard.
        public static bool UpdateMasterPointAnalysis(ModelLibrary.Collections _collections, Analysis an)
        {
            // Returns false only when MasterPoint refers to a missing point and no model point
            // exists to replace it; a MasterPoint of -10 is never replaced. The replacement is the
            // model point with the largest Z. Example: points at Z = 0, 3 and 6 make the Z = 6
            // point the master.
            bool res = true;
            if (!_collections.ModelPoints.Collection.ContainsKey(an.MasterPoint) && an.MasterPoint != -10)
            {
                var l = _collections.ModelPoints.Collection.Values.Cast<Objects.Analyses.ModelPoint>().OrderBy(x => x.Point.Z);
                if (l.Count() > 0)
                {
                    Objects.Analyses.ModelPoint m = l.Last();
                    an.MasterPoint = m.Key;
                }
                else
                {
                    Logger.Log("Warning! MasterPoint isn't defined for analysis " + an.Name, DebugLevel.WARNING);
                    res = false;
                }
            }
            return res;
        }

        /// <summary>
        /// Appends to ret the equation indices of the point's element for each direction the
        /// analysis uses (DirX, DirY or DirZ non-zero) where Aff[d].N is positive. Only the first
        /// entry, Read_Gdl(0), is used, reduced by one, so a stored 1 becomes index 0. For a node
        /// point every connected quad, fiber, vertex, NodeC and solid contributes, so ret can hold
        /// the same index more than once. A null point adds nothing.
        /// </summary>
        private static void GetDofs(ModelLibrary.Collections collections, ref List<int> ret, Analysis an, ModelPoint mp)
        {
            if (mp == null) return;
            switch (mp.ElementType)
            {
                case Tipi.ElementTypeEnum.Node:

                    Objects.Node n = collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                    foreach (int b in n.QuadConnected)
                    {
                        Objects.Quad quad = collections.Quads.Get(b).GetAs<Objects.Quad>();
                        if (an.DirX != 0 && quad.Aff[0].N > 0)
                        {
                            ret.Add(quad.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && quad.Aff[1].N > 0)
                        {
                            ret.Add(quad.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && quad.Aff[2].N > 0)
                        {
                            ret.Add(quad.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    foreach (int b in n.FiberConnected)
                    {
                        Objects.Fiber fiber = collections.Fibers.Get(b).GetAs<Fiber>();
                        if (an.DirX != 0 && fiber.Aff[0].N > 0)
                        {
                            ret.Add(fiber.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && fiber.Aff[1].N > 0)
                        {
                            ret.Add(fiber.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && fiber.Aff[2].N > 0)
                        {
                            ret.Add(fiber.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    foreach (int b in n.VertexConnected)
                    {
                        Objects.Vertex vertex = collections.Vertices.Get(b).GetAs<Vertex>();
                        if (an.DirX != 0 && vertex.Aff[0].N > 0)
                        {
                            ret.Add(vertex.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && vertex.Aff[1].N > 0)
                        {
                            ret.Add(vertex.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && vertex.Aff[2].N > 0)
                        {
                            ret.Add(vertex.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    foreach (int b in n.NodecConnected)
                    {
                        NodeC nodec = collections.NodeC.Get(b).GetAs<NodeC>();
                        if (an.DirX != 0 && nodec.Aff[0].N > 0)
                        {
                            ret.Add(nodec.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && nodec.Aff[1].N > 0)
                        {
                            ret.Add(nodec.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && nodec.Aff[2].N > 0)
                        {
                            ret.Add(nodec.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    foreach (int b in n.SolidConnected)
                    {
                        Objects.Solid solid = collections.Solids.Get(b).GetAs<Solid>();
                        if (an.DirX != 0 && solid.Aff[0].N > 0)
                        {
                            ret.Add(solid.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && solid.Aff[1].N > 0)
                        {
                            ret.Add(solid.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && solid.Aff[2].N > 0)
                        {
                            ret.Add(solid.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    break;
                case Tipi.ElementTypeEnum.Quad:

                    Objects.Quad q = collections.Quads.Get(mp.ElementKey).GetAs<Quad>();
                    if (mp.IdVertex == 0)
                    {
                        if (an.DirX != 0 && q.Aff[0].N > 0)
                        {
                            ret.Add(q.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && q.Aff[1].N > 0)
                        {
                            ret.Add(q.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && q.Aff[2].N > 0)
                        {
                            ret.Add(q.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    else
                    {
                        if (an.DirX != 0 && q.Aff[0].N > 0)
                        {
                            ret.Add(q.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && q.Aff[1].N > 0)
                        {
                            ret.Add(q.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && q.Aff[2].N > 0)
                        {
                            ret.Add(q.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    break;
                case Tipi.ElementTypeEnum.Vertex:

                    Objects.Vertex v = collections.Vertices.Get(mp.ElementKey).GetAs<Objects.Vertex>();
                    if (mp.IdVertex == 0)
                    {
                        if (an.DirX != 0 && v.Aff[0].N > 0)
                        {
                            ret.Add(v.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && v.Aff[1].N > 0)
                        {
                            ret.Add(v.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && v.Aff[2].N > 0)
                        {
                            ret.Add(v.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    else
                    {
                        if (an.DirX != 0 && v.Aff[0].N > 0)
                        {
                            ret.Add(v.Aff[0].Read_Gdl(0) - 1);
                        }
                        if (an.DirY != 0 && v.Aff[1].N > 0)
                        {
                            ret.Add(v.Aff[1].Read_Gdl(0) - 1);
                        }
                        if (an.DirZ != 0 && v.Aff[2].N > 0)
                        {
                            ret.Add(v.Aff[2].Read_Gdl(0) - 1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses the indices used to set the load vector. With OnlyControlPoint and MasterPoint =
        /// -10 it picks the single entry of phat with the largest absolute value, and ties keep the
        /// first index because the comparison is strict. Example: phat = [0.5, -2, 2] gives { 1 }.
        /// An empty or all-zero phat leaves max_idofirst at -1, giving { -1 }. Every other setting
        /// is passed to GetDofs.
        /// </summary>
        public static int[] GetDofsForSettingLoadVector(ModelLibrary.Collections Collections, Analysis an, MatrixManager.Vector phat)
        {
            int[] Dofs = null;
            //Le dof non le modifico se ho ArcLenght.
            if (an.ArcLengthProcedure == Tipi.ArcLengthProcedureEnum.OnlyControlPoint && an.MasterPoint == -10)
            {
                double max_abs = 0, val;
                int max_idofirst = -1;
                for (int i = 0; i < phat.sz; i++)
                {
                    val = Math.Abs(phat.Get(i));
                    if (val > max_abs)
                    {
                        max_abs = val;
                        max_idofirst = i;
                    }
                }
                Dofs = new int[] { max_idofirst };
            }
            else
            {
                Dofs = GetDofs(Collections, an);
            }
            return Dofs;
        }

        /// <summary>
        /// Collects indices through the private GetDofs overload. ForceControl takes precedence
        /// over ArcLengthProcedure and uses only the master point. OnlyModelPointsSelected uses
        /// every point marked true in ActiveModelPoints. AllDegreesOfFreedom, and any procedure not
        /// listed, adds nothing here.
        /// </summary>
        public static int[] GetDofs(ModelLibrary.Collections collections, Analysis an)
        {
            List<int> ret = new List<int>();
            if (an.ForceControl)
            {
                Objects.Analyses.ModelPoint mp = (ModelPoint)collections.ModelPoints.Get(an.MasterPoint);
                GetDofs(collections, ref ret, an, mp);
            }
            else
            {
                //Cerco i dof dei modelpoint attivi se non ho la modalità di controllo della stabilità ARCLENGTH_NONE
                switch (an.ArcLengthProcedure)
                {
                    case Tipi.ArcLengthProcedureEnum.AllDegreesOfFreedom:
                        {
                            //Li calcolo in Analyses_Static.getPrimoSpostamento_SphereLenghtMethod per poterli usare in SphereLenghtMethod.
                            break;
                        }
                    case Tipi.ArcLengthProcedureEnum.OnlyControlPoint:
                        {
                            Objects.Analyses.ModelPoint mp = (ModelPoint)collections.ModelPoints.Get(an.MasterPoint);
                            GetDofs(collections, ref ret, an, mp);
                            break;
                        }
                    case Tipi.ArcLengthProcedureEnum.OnlyModelPointsSelected:
                        {
                            foreach (KeyValuePair<int, bool> kp in an.ActiveModelPoints)
                            {
                                if (kp.Value)
                                {
                                    // The as cast yields null for an entry that is not a
                                    // ModelPoint, and the private GetDofs then returns without
                                    // adding anything for it.
                                    Objects.Analyses.ModelPoint mp = collections.ModelPoints.Get(kp.Key) as ModelPoint;
                                    GetDofs(collections, ref ret, an, mp);
                                }
                            }
                            break;
                        }
                }
            }
            // An empty result is returned as the one-element array { -1 }, so callers never
            // receive a zero-length array.
            if (ret.Count == 0)
            {
                return new int[] { -1 };
            }
            else
            {
                return ret.ToArray();
            }
        }

        #endregion

        #region EDIT MODELPOINT

        /// <summary>
        /// Column headers for the Excel export, all of string type; their order matches the six
        /// values built by GetExcelInputValues.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersInput()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Analysis",Tipi.ExcelHeaderTypeEnum.String),
                new ExcelHeader("Active",Tipi.ExcelHeaderTypeEnum.String),
                new ExcelHeader("Id",Tipi.ExcelHeaderTypeEnum.String),
                new ExcelHeader("Element",Tipi.ExcelHeaderTypeEnum.String),
                new ExcelHeader("Position_",Tipi.ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description",Tipi.ExcelHeaderTypeEnum.String),
            };
        }

        /// <summary>
        /// Builds one row for point mp within analysis m: the analysis name, then the active flag
        /// as True or False (or "-" when the analysis does not list the point). The key, element
        /// text, position text and description follow. A null analysis gives an empty row.
        /// </summary>
        public static List<object> GetExcelInputValues(ModelLibrary.Collections collections, Analysis m, ModelPoint mp)
        {
            List<object> values = new List<object>();
            if (m != null)
            {
                values.Add(m.Name);
                if (m.ActiveModelPoints.ContainsKey(mp.Key))
                {
                    values.Add(m.ActiveModelPoints[mp.Key].ToString());
                }
                else
                {
                    values.Add("-");
                }
                values.Add(mp.Key);
                values.Add(mp.GetElement());
                values.Add(mp.GetPosition());
                values.Add(mp.Description);
            }
            return values;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Records the current response of every model point for one step. Displacements come from
        /// the elements' current Status. Velocities and accelerations are computed only when V or A
        /// is non-null. Only U is written back to the live model point, while V and A stay on the
        /// copy. With save true, the copy is tagged with analysis, combination and step and
        /// inserted into DisplModelPoints.
        /// </summary>
        public static void AddStateModelPoints(ModelLibrary.Collections collections, int AnalysisKey, int Combination, int Step, MatrixManager.Vector V, MatrixManager.Vector A, bool save)
        {
            // A point whose element type is not Quad, Vertex or Node keeps the values CopyFrom
            // gave its copy, and those are still written back and, with save, inserted.
            foreach (ModelPoint mp in collections.ModelPoints.Collection.Values)
            {
                // CopyFrom(mp, true, false) seeds a new object from mp before the element branch
                // overwrites U, V and A.
                ModelPoint _mp = new ModelPoint();
                _mp.CopyFrom(mp, true, false);
                switch (mp.ElementType)
                {
                    case Tipi.ElementTypeEnum.Quad:
                        {
                            Objects.Quad q = collections.Quads.Get(mp.ElementKey).GetAs<Quad>();
                            // Centroid (IdVertex 0): the first three Status.U entries are taken
                            // directly, and velocity and acceleration come from the quad's
                            // GetVelocities and GetAccelerations on the global vectors.
                            if (mp.IdVertex == 0)
                            {
                                //Massa modalpoint non può cambiare in analisi non lineare
                                _mp.U[0] = q.Status.U[0];
                                _mp.U[1] = q.Status.U[1];
                                _mp.U[2] = q.Status.U[2];
                                if (V != null)
                                {
                                    var Velocity = q.GetVelocities(V);
                                    _mp.V[0] = Velocity[0];
                                    _mp.V[1] = Velocity[1];
                                    _mp.V[2] = Velocity[2];
                                }
                                if (A != null)
                                {
                                    var Acceleration = q.GetAccelerations(A);
                                    _mp.A[0] = Acceleration[0];
                                    _mp.A[1] = Acceleration[1];
                                    _mp.A[2] = Acceleration[2];
                                }
                            }
                            else
                            {
                                // Corner k corresponds to index k - 1 in the arrays of corner
                                // results. Example: IdVertex = 4 reads entry 3 of the arrays from
                                // VelocitiesCurrent and AccelerationsCurrent.
                                int idVertices = mp.IdVertex - 1;
                                var Displacemets = q.DisplacementsCurrent(q.Status, 1f, mp.Point, idVertices, true);
                                _mp.U[0] = Displacemets.X;
                                _mp.U[1] = Displacemets.Y;
                                _mp.U[2] = Displacemets.Z;
                                // The four corner positions, in NodeKeys order, are the points
                                // VelocitiesCurrent and AccelerationsCurrent evaluate; their
                                // results are then read at idVertices.
                                var posizioni = new Microsoft.Xna.Framework.Vector3[]
                                {
                                    collections.Nodes.Get(q.NodeKeys[0]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[1]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[2]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[3]).GetAs<Node>().Point
                                };
                                if (V != null)
                                {
                                    var Velocities = q.VelocitiesCurrent(1f, posizioni, V);
                                    _mp.V[0] = Velocities[idVertices].X;
                                    _mp.V[1] = Velocities[idVertices].Y;
                                    _mp.V[2] = Velocities[idVertices].Z;
                                }
                                if (A != null)
                                {
                                    var Accelerations = q.AccelerationsCurrent(1f, posizioni, A);
                                    _mp.A[0] = Accelerations[idVertices].X;
                                    _mp.A[1] = Accelerations[idVertices].Y;
                                    _mp.A[2] = Accelerations[idVertices].Z;
                                }
                            }
                            break;
                        }
                    case Tipi.ElementTypeEnum.Vertex:
                        {
                            Objects.Vertex v = collections.Vertices.Get(mp.ElementKey).GetAs<Vertex>();
                            // Vertex centroids follow the same rule as quad centroids: Status.U
                            // for displacement and the element's own velocity and acceleration
                            // methods.
                            if (mp.IdVertex == 0)
                            {
                                //Massa modalpoint non può cambiare in analisi non lineare
                                _mp.U[0] = v.Status.U[0];
                                _mp.U[1] = v.Status.U[1];
                                _mp.U[2] = v.Status.U[2];
                                if (V != null)
                                {
                                    var Velocity = v.GetVelocities(V);
                                    _mp.V[0] = Velocity[0];
                                    _mp.V[1] = Velocity[1];
                                    _mp.V[2] = Velocity[2];
                                }
                                if (A != null)
                                {
                                    var Acceleration = v.GetAccelerations(A);
                                    _mp.A[0] = Acceleration[0];
                                    _mp.A[1] = Acceleration[1];
                                    _mp.A[2] = Acceleration[2];
                                }

                            }
                            else
                            {
                                // Vertex corners use the same k - 1 mapping, with three corner
                                // nodes; velocity and acceleration arrays are built from those
                                // three positions.
                                int idVertices = mp.IdVertex - 1;
                                var Displacers = VertexOperations.DisplacementsCurrent(v, 1f, mp.Point, true);

                                _mp.U[0] = Displacers.X;
                                _mp.U[1] = Displacers.Y;
                                _mp.U[2] = Displacers.Z;

                                var _posizioni = new Vector3[]
                                {
                                    collections.Nodes.Get(v.NodeKeys[0]).GetAs<Node>().Point,
                                    collections.Nodes.Get(v.NodeKeys[1]).GetAs<Node>().Point,
                                    collections.Nodes.Get(v.NodeKeys[2]).GetAs<Node>().Point
                                };

                                if (V != null)
                                {
                                    var _Velocities = VertexOperations.VelocitiesCurrent(v, 1f, _posizioni, V, 3);
                                    _mp.V[0] = _Velocities[idVertices].X;
                                    _mp.V[1] = _Velocities[idVertices].Y;
                                    _mp.V[2] = _Velocities[idVertices].Z;
                                }
                                if (A != null)
                                {
                                    var _Accelerations = VertexOperations.VelocitiesCurrent(v, 1f, _posizioni, A, 3);
                                    _mp.A[0] = _Accelerations[idVertices].X;
                                    _mp.A[1] = _Accelerations[idVertices].Y;
                                    _mp.A[2] = _Accelerations[idVertices].Z;
                                }
                            }
                            break;
                        }
                    case Tipi.ElementTypeEnum.Node:
                        {
                            // Node points average over all connected elements. Each element
                            // contributes the displacement, velocity and acceleration it gives at
                            // this node, and the sums are divided by count, the total number of
                            // connected quads, vertices, NodeC, solids and fibers. Example: two
                            // quads giving Ux 0.3 and 0.6 and one NodeC giving 0 yield (0.3 + 0.6
                            // + 0) / 3 = 0.3.
                            Objects.Node n = collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                            int count = n.QuadConnected.Count() +
                                        n.VertexConnected.Count() +
                                        n.NodecConnected.Count() +
                                        n.SolidConnected.Count() +
                                        n.FiberConnected.Count();
                            Microsoft.Xna.Framework.Vector3 _ret = new Microsoft.Xna.Framework.Vector3();
                            Microsoft.Xna.Framework.Vector3 _retVel = new Microsoft.Xna.Framework.Vector3();
                            Microsoft.Xna.Framework.Vector3 _retAcc = new Microsoft.Xna.Framework.Vector3();
                            // For quads and fibers the four corner positions are passed in
                            // NodeKeys order; vertices below pass three.
                            foreach (int key in n.QuadConnected)
                            {
                                Objects.Quad q = collections.Quads.Get(key).GetAs<Quad>();
                                // The node's position in the element's NodeKeys selects which
                                // corner result belongs to it.
                                int idVertice = Array.IndexOf(q.NodeKeys, n.Key);
                                var posizioni = new Microsoft.Xna.Framework.Vector3[]
                                {
                                    collections.Nodes.Get(q.NodeKeys[0]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[1]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[2]).GetAs<Node>().Point,
                                    collections.Nodes.Get(q.NodeKeys[3]).GetAs<Node>().Point
                                };
                                var spostamenti = q.DisplacementsCurrent(1f, posizioni, true);
                                _ret += spostamenti[idVertice];

                                if (V != null)
                                {
                                    var velocita = q.VelocitiesCurrent(1f, posizioni, V);
                                    _retVel += velocita[idVertice];
                                }
                                if (A != null)
                                {
                                    var accelerazioni = q.AccelerationsCurrent(1f, posizioni, A);
                                    _retAcc += accelerazioni[idVertice];
                                }
                            }
                            foreach (int key in n.FiberConnected)
                            {
                                Objects.Fiber fiber = collections.Fibers.Get(key).GetAs<Fiber>();
                                int idVertice = Array.IndexOf(fiber.NodeKeys, n.Key);
                                var posizioni = new Microsoft.Xna.Framework.Vector3[]
                                {
                                    collections.Nodes.Get(fiber.NodeKeys[0]).GetAs<Node>().Point,
                                    collections.Nodes.Get(fiber.NodeKeys[1]).GetAs<Node>().Point,
                                    collections.Nodes.Get(fiber.NodeKeys[2]).GetAs<Node>().Point,
                                    collections.Nodes.Get(fiber.NodeKeys[3]).GetAs<Node>().Point
                                };
                                var spostamenti = fiber.DisplacementsCurrent(1f, posizioni, true);
                                _ret += spostamenti[idVertice];

                                if (V != null)
                                {
                                    var velocita = fiber.VelocitiesCurrent(1f, posizioni, V);
                                    _retVel += velocita[idVertice];
                                }
                                if (A != null)
                                {
                                    var accelerazioni = fiber.AccelerationsCurrent(1f, posizioni, A);
                                    _retAcc += accelerazioni[idVertice];
                                }
                            }
                            foreach (int key in n.VertexConnected)
                            {
                                Objects.Vertex v = collections.Vertices.Get(key).GetAs<Vertex>();
                                int idVertice = Array.IndexOf(v.NodeKeys, n.Key);
                                var posizioni = new Microsoft.Xna.Framework.Vector3[]
                                {
                                    collections.Nodes.Get(v.NodeKeys[0]).GetAs<Node>().Point,
                                    collections.Nodes.Get(v.NodeKeys[1]).GetAs<Node>().Point,
                                    collections.Nodes.Get(v.NodeKeys[2]).GetAs<Node>().Point
                                };
                                var spostamenti = VertexOperations.DisplacementsCurrent(v, 1f, posizioni, true, 3);
                                _ret += spostamenti[idVertice];

                                if (V != null)
                                {
                                    var velocita = VertexOperations.VelocitiesCurrent(v, 1f, posizioni, V, 3);
                                    _retVel += velocita[idVertice];
                                }
                                if (A != null)
                                {
                                    var accelerazioni = VertexOperations.AccelerationsCurrent(v, 1f, posizioni, A, 3);
                                    _retAcc += accelerazioni[idVertice];
                                }
                            }
                            // Solids are evaluated directly at the node's coordinates, so the
                            // single result at index 0 is used.
                            foreach (int key in n.SolidConnected)
                            {
                                Objects.Solid s = collections.Solids.Get(key).GetAs<Solid>();
                                var posizioni = new Microsoft.Xna.Framework.Vector3[] { n.Point };
                                var spostamenti = SolidOperations.DisplacementsCurrent(s, 1f, posizioni, true);
                                _ret += spostamenti[0];
                                if (V != null)
                                {
                                    var velocita = SolidOperations.VelocitiesCurrent(s, 1f, posizioni, V);
                                    _retVel += velocita[0];
                                }
                                if (A != null)
                                {
                                    var accelerazioni = SolidOperations.AccelerationsCurrent(s, 1f, posizioni, A);
                                    _retAcc += accelerazioni[0];
                                }
                            }
                            // A NodeC contributes its Status.U directly. Its velocity and
                            // acceleration are refreshed by SetVelocityAcceleration and summed
                            // only when V is non-null, though it still counts in count.
                            foreach (int key in n.NodecConnected)
                            {
                                NodeC nc = collections.NodeC.Get(key).GetAs<NodeC>();
                                _ret += new Microsoft.Xna.Framework.Vector3((float)nc.Status.U[0],
                                                                             (float)nc.Status.U[1],
                                                                             (float)nc.Status.U[2]);
                                if (V != null)
                                {
                                    nc.SetVelocityAcceleration(V, A);
                                    _retVel += new Microsoft.Xna.Framework.Vector3((float)nc.Status.V[0],
                                                                                    (float)nc.Status.V[1],
                                                                                    (float)nc.Status.V[2]);
                                    _retAcc += new Microsoft.Xna.Framework.Vector3((float)nc.Status.A[0],
                                                                                    (float)nc.Status.A[1],
                                                                                    (float)nc.Status.A[2]);
                                }
                            }
                            // Skipping the division when count is 0 keeps the zero vectors from
                            // being divided by zero, which would turn them into NaN.
                            if (count > 0)
                            {
                                // The displacement, velocity and acceleration sums are all
                                // divided by count.
                                _ret /= count;
                                _retVel /= count;
                                _retAcc /= count;
                            }
                            // The averages are added to the values the copy already holds rather
                            // than assigned over them.
                            _mp.U[0] += _ret.X;
                            _mp.U[1] += _ret.Y;
                            _mp.U[2] += _ret.Z;

                            _mp.V[0] += _retVel.X;
                            _mp.V[1] += _retVel.Y;
                            _mp.V[2] += _retVel.Z;                            

                            _mp.A[0] += _retAcc.X;
                            _mp.A[1] += _retAcc.Y;
                            _mp.A[2] += _retAcc.Z;
                            break;
                        }
                }//End select

                // Only the three displacement components are mirrored back onto the live model
                // point, so its U reflects the latest step even when save is false.
                for (int i = 0; i < 3; i++)
                {
                    mp.U[i] = _mp.U[i];
                }
                // With save false the call is an in-memory update of U only, and nothing is
                // written to the database.
                if (save)
                {
                    _mp.Set(AnalysisKey, Combination, Step);
                    DatabaseManager.database.Insert(DatabaseBase.Tables.DisplModelPoints, _mp);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole displacement history of one point for an analysis combination from
        /// stored element results, inserting one DisplModelPoints row per step starting at step 0.
        /// Quad and vertex points read their element states from the database; node points get
        /// per-step displacements from NodeOperations.GetDisplacements. Only displacements are
        /// written.
        /// </summary>
        public static void AddStateModelPoints2(string directory, ModelLibrary.Collections collections, int AnalysisKey, int Combination, int TotalSteps, ModelPoint mp)
        {
            dbSQLserverManager.GetPathFolderResultAnalysis(directory, AnalysisKey, Combination);
            Objects.Analyses.ModelPoint _mp = new ModelPoint();
            _mp.CopyFrom(mp, true, false);
            switch (mp.ElementType)
            {
                case Tipi.ElementTypeEnum.Quad:
                    {
                        Objects.Quad q = collections.Quads.Get(mp.ElementKey).GetAs<Quad>();
                        // The position i of each stored QuadState in the list is used as its step
                        // number. The centroid takes the state's U, and corners use
                        // DisplacementsCurrent on that state. The number of rows follows the
                        // stored states, not TotalSteps.
                        List<QuadState> qss = DatabaseManager.database.GetByCombinationParent<QuadState>(DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, q.Key).ToList();
                        for (int i = 0; i < qss.Count; i++)
                        {
                            if (mp.IdVertex == 0)
                            {
                                _mp.U[0] = qss[i].U[0];
                                _mp.U[1] = qss[i].U[1];
                                _mp.U[2] = qss[i].U[2];
                            }
                            else
                            {
                                var Displacemets = q.DisplacementsCurrent(qss[i], 1f, mp.Point, mp.IdVertex - 1, true);
                                _mp.U[0] = Displacemets.X;
                                _mp.U[1] = Displacemets.Y;
                                _mp.U[2] = Displacemets.Z;
                            }
                            // Set receives the list position i as the step before each insert.
                            _mp.Set(AnalysisKey, Combination, i);
                            DatabaseManager.database.Insert(DatabaseBase.Tables.DisplModelPoints, _mp);
                        }
                        break;
                    }
                case Tipi.ElementTypeEnum.Vertex:
                    {
                        Objects.Vertex v = collections.Vertices.Get(mp.ElementKey).GetAs<Vertex>();
                        // Vertex points use the same row-per-stored-state scheme, with
                        // VertexStates fetched by combination and vertex key.
                        List<VertexState> qss = DatabaseManager.database.GetByCombinationKey<VertexState>(DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, v.Key).ToList();
                        for (int i = 0; i < qss.Count; i++)
                        {
                            if (mp.IdVertex == 0)
                            {
                                _mp.U[0] = qss[i].U[0];
                                _mp.U[1] = qss[i].U[1];
                                _mp.U[2] = qss[i].U[2];
                            }
                            else
                            {
                                var Displacers = VertexOperations.DisplacementsCurrent(v, qss[i], 1f, mp.Point, true);
                                _mp.U[0] = Displacers.X;
                                _mp.U[1] = Displacers.Y;
                                _mp.U[2] = Displacers.Z;
                            }
                            _mp.Set(AnalysisKey, Combination, i);
                            DatabaseManager.database.Insert(DatabaseBase.Tables.DisplModelPoints, _mp);
                        }
                        break;
                    }
                case Tipi.ElementTypeEnum.Node:
                    {
                        // The node branch relies on GetDisplacements filling _rets with TotalSteps
                        // + 1 entries, one for each step from 0 to TotalSteps. Example: TotalSteps
                        // = 5 writes six rows, steps 0 through 5.
                        Objects.Node n = collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                        Microsoft.Xna.Framework.Vector3 _ret = new Microsoft.Xna.Framework.Vector3() ;
                        Microsoft.Xna.Framework.Vector3[] _rets;
                        ModelManagement.GeometryElementsOperations.NodeOperations.GetDisplacements(collections, n, AnalysisKey, Combination, TotalSteps, out _rets);
                        for (int i = 0; i <= TotalSteps; i++)
                        {
                            _ret = _rets[i];
                            _mp.U[0] = _ret.X;
                            _mp.U[1] = _ret.Y;
                            _mp.U[2] = _ret.Z;
                            _mp.Set(AnalysisKey, Combination, i);
                            DatabaseManager.database.Insert(DatabaseBase.Tables.DisplModelPoints, _mp);
                        }
                        break;
                    }
            }//End select
        }

        /// <summary>
        /// Writes one line per step for model point mp to a text file in the folder of
        /// _UserFilePathAndName. Displacements are scaled by 10, and reactions come from rsum.R
        /// unchanged. Step 1 recreates the file with a header line. Any other step appends, so a
        /// run starting at another step adds to an existing file or creates one without a header.
        /// </summary>
        public static void PrintToFileResponse(string _UserFilePathAndName, Objects.Analyses.ModelPoint mp, Objects.Analyses.Analysis Analyses, Objects.Analyses.ReactionSum rsum, int step)
        {
            // Fattore di conversione degli spostamenti
            float mtocm = 10;
            //Spostamenti
            double dx = mtocm * mp.U_Vect.X;
            // Example: U_Vect.X = 0.0123 is written as 0.123.
            double dy = mtocm * mp.U_Vect.Y;
            double dz = mtocm * mp.U_Vect.Z;

            // Reazioni
            double FOx = rsum.R[0];
            double FOy = rsum.R[1];
            double FOz = rsum.R[2];

            // Scrive i risultati nel file di testo
            bool append = true;

            if (step == 1)
            {
                append = false;
            }
            // The file name combines a DefaultValues constant with the point's element key and
            // IdVertex, so each element position gets its own file; the backslash separator is
            // part of the string.
            string filetxt = Path.GetDirectoryName(_UserFilePathAndName) + "\\Analysis Name " + DefaultValues.FileNameOutCesar + " Quad " + mp.ElementKey.ToString() + " Vertex " + mp.IdVertex.ToString() + ".txt";

            if (append == false)
            {
                // The header writer is disposed before the row writer below opens the same file,
                // so the two never hold it at the same time.
                using (StreamWriter outputFile = new StreamWriter(filetxt, false)){
                    outputFile.Write( "Step Ux_[mm] Uy_[mm] Uz_[mm] Fx_[kN] Fy_[kN] Fz_[kN] ");
                    outputFile.WriteLine(" ");
                }
            }

            using (StreamWriter outputFile = new StreamWriter(filetxt, append))
            {

                // Rows are semicolon-separated and formatted with the invariant culture, so the
                // decimal separator is a dot whatever the machine's locale.
                outputFile.WriteLine(
                      Convert.ToString(step, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(dx, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(dy, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(dz, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(FOx, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(FOy, CultureInfo.InvariantCulture) + ";" +
                      Convert.ToString(FOz, CultureInfo.InvariantCulture));
            }
        }

        #endregion

    }
}
