/*
 * Creates, looks up, deletes and converts load records that tie a load template to one model
 * element, all kept in the LoadElements store of the Collections object passed to each method.
 * Each Set method works in one of two ways. With a positive template id it builds an area, vault,
 * line or point record keyed by the element's Key and TypeElem and inserts it through
 * AddInCollection, which may ask the user first when a line or point load matches an existing one.
 * With any other id it deletes that element's records of the same kind. The getters and deleters
 * filter the whole store with PLINQ queries on element type and key, and the deleters collect
 * their matches before removing them. CheckLoadElements drops records whose element can no longer
 * be found, and RipristinaCarichiOldVersion turns template keys stored on element objects into
 * records through the Set methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UtilityLibrary.Matematics;

using ModelLibrary;

using Objects;
using Objects.Loads;
using Objects.ComputationalElements;
using EventLoggerAndDebug;
using UtilityLibrary;
using System;
using System.Collections.Concurrent;
using XNA = Microsoft.Xna.Framework;

namespace ModelManagement.Load
{
    /// <summary>
    /// Holds no state of its own; every method reads and changes only the Collections instance it
    /// is given.
    /// </summary>
    public static class LoadElementOperations
    {
        #region Set...


        /// <summary>
        /// A positive IdLoadTemplate adds one area record for el and returns its key; zero or a
        /// negative id deletes every area record on el and returns 0, so the same call serves as
        /// both assign and clear.
        /// </summary>
        public static int SetAreaLoadElement(Collections Collections, Element el, int IdLoadTemplate, int parentKey = 0)
        {
            if(IdLoadTemplate > 0)
            {
                // ElementKey and ElementType must be set before AddInCollection, because every
                // lookup and delete in this class matches records on exactly this pair.
                AreaLoadElement e = new AreaLoadElement();
                e.ElementKey = el.Key;
                e.ElementType = el.TypeElem;
                e.IdLoadTemplate = IdLoadTemplate;
                // parentKey links a record to another record's key; RipristinaCarichiOldVersion
                // passes the key of a geometry object's record when it adds the matching records
                // for that object's frames or slabs.
                e.ParentKey = parentKey;
                AddInCollection(Collections, e);
                // The key is read after AddInCollection, so it is whatever value the record holds
                // once the insert step has run.
                return e.Key;
            }
            else
            {
                DeleteAllAreaLoads(Collections, el);
                return 0;
            }
        }

        /// <summary>
        /// Same two-way pattern as SetAreaLoadElement; CatchSame does not check vault records, so a
        /// positive id always reaches Insert without a prompt.
        /// </summary>
        public static int SetVaultLoadElement(Collections Collections, Element el, int IdLoadTemplate, int parentKey = 0)
        {
            if(IdLoadTemplate > 0)
            {
                VaultLoadElement e = new VaultLoadElement();
                e.ElementKey = el.Key;
                e.ElementType = el.TypeElem;
                e.IdLoadTemplate = IdLoadTemplate;
                e.ParentKey = parentKey;
                AddInCollection(Collections, e);
                return e.Key;
            }
            else
            {
                DeleteAllVaultLoads(Collections, el);
                return 0;
            }
        }
        
        /// <summary>
        /// Stores the segment p1 to p2 in Points[0] and Points[1]; CatchSameLineLoadElement
        /// compares these two slots when a later line load on the same element is added.
        /// </summary>
        public static int SetLineLoadElement(Collections Collections, Element el, int IdLoadTemplate, XNA.Vector3 p1, XNA.Vector3 p2, int parentKey = 0)
        {
            if(IdLoadTemplate > 0)
            {
                LineLoadElement e = new LineLoadElement();
                e.ElementKey = el.Key;
                e.ElementType = el.TypeElem;
                e.IdLoadTemplate = IdLoadTemplate;
                // Relies on a new LineLoadElement already having a Points array with at least two
                // slots.
                e.Points[0] = p1;
                e.Points[1] = p2;
                e.ParentKey = parentKey;
                AddInCollection(Collections, e);
                return e.Key;
            }
            else
            {
                DeleteAllLineLoads(Collections, el);
                return 0;
            }
        }

        /// <summary>
        /// Stores the single position p; CatchSame compares it by distance against every stored
        /// point record, whichever element that record belongs to.
        /// </summary>
        public static int SetPointLoadElement(Collections Collections, Element el, int IdLoadTemplate, XNA.Vector3 p, int parentKey = 0)
        {
            if(IdLoadTemplate > 0)
            {
                PointLoadElement e = new PointLoadElement();
                e.ElementKey = el.Key;
                e.ElementType = el.TypeElem;
                e.IdLoadTemplate = IdLoadTemplate;
                e.Point = p;
                e.ParentKey = parentKey;
                AddInCollection(Collections, e);
                return e.Key;
            }
            else
            {
                DeleteAllPointLoads(Collections, el);
                return 0;
            }
        }

        /// <summary>
        /// Returns true only when a matching load was found and the user answered No, in which case
        /// nothing is inserted; it returns false after every insert, including a duplicate the user
        /// chose to keep.
        /// </summary>
        public static bool AddInCollection(Collections collections, LoadElement e)
        {
            if(CatchSame(ref collections, e))
            {
                // Any answer other than No, including closing the dialog (or no dialog, where WPF
                // is missing), goes on to insert the duplicate.
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("The load is coincident with an other load applied. Do you want to add it again?",
                                                                            Software.NameHiStrA,
                                                                            MessageBoxButton.YesNo,
                                                                            MessageBoxImage.Hand,
                                                                            MessageBoxResult.OK) == MessageBoxResult.No, false)) { return true; }
            }
            // Reached directly when CatchSame finds no match, and also after any dialog answer
            // other than No.
            collections.LoadElements.Insert(e);
            return false;
        }

        /// <summary>
        /// Only line and point loads are checked for matches; area, vault and any other load kind
        /// fall through to false and are never compared.
        /// </summary>
        private static bool CatchSame(ref Collections Collections, LoadElement e)
        {
            if(e is LineLoadElement)
            {
                LineLoadElement pl = e as LineLoadElement;
                // Scans every stored record in parallel and counts the line records that match pl,
                // so the whole store is visited even after the first match.
                return Collections.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                {
                    return x is LineLoadElement ? CatchSameLineLoadElement((LineLoadElement)x, pl) : false;
                }).Count() > 0;
            }

            if(e is PointLoadElement)
            {
                PointLoadElement pl = e as PointLoadElement;
                return Collections.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                {
                    // Point matching ignores ElementKey and ElementType: a stored point record on
                    // any element counts if its distance from the new point is below
                    // Operations.ToleranceNode. For example, with points (0,0,0) and (0,0,d), a d
                    // smaller than that tolerance is a match.
                    return x is PointLoadElement ? (((PointLoadElement)x).Point - pl.Point).Length() < Operations.ToleranceNode : false;
                }).Count() > 0;
            }

            return false;
        }

        /// <summary>
        /// Treats e2 as equal to the stored record e1 when both belong to the same element and
        /// Operations.AlignNodes returns a positive value for each of e2's endpoints tested against
        /// e1's two endpoints.
        /// </summary>
        private static bool CatchSameLineLoadElement(LineLoadElement e1, LineLoadElement e2)
        {
            // The endpoints of e2 are tested against e1's segment and not the other way round, so
            // the order of the arguments matters.
            bool t1 = Operations.AlignNodes(e1.Points[0], e1.Points[1], e2.Points[0]) > 0;
            bool t2 = Operations.AlignNodes(e1.Points[0], e1.Points[1], e2.Points[1]) > 0;

            // The element check is written first, but t1 and t2 are computed before it, so both
            // AlignNodes calls run even for records on other elements.
            if ((e1.ElementKey == e2.ElementKey && e1.ElementType == e2.ElementType) && t1 && t2)
                return true;
            else
                return false;
        }

        #endregion

        #region Get LoadElements...

        /// <summary>
        /// Returns all the load elements associated with the element
        /// </summary>
        public static List<LoadElement> GetLoadElements(Collections coll, Element e)
        {
            // Any exception thrown during the parallel query, for example a record without a
            // usable element reference, is swallowed, and the caller gets an empty list instead.
            try
            {
                // A null element gives an empty list here rather than an exception.
                if(e != null)
                {
                    // The query runs with AsParallel and without AsOrdered, so the order of the
                    // returned list need not follow the order of the store.
                    return coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                    {
                        return x.ElementType == e.TypeElem && x.ElementKey == e.Key;
                    }).Select(x =>
                    {
                        return x;
                    }).ToList();
                }
                else
                    return new List<LoadElement>();
            }
            catch
            {
               return new List<LoadElement>();
            }
        }

        /// <summary>
        /// Unlike GetLoadElements there is no null check, but a null e only matters when a vault
        /// record exists: then the NullReferenceException from e.TypeElem is wrapped by PLINQ and
        /// caught, and the result is an empty list.
        /// </summary>
        public static List<VaultLoadElement> GetVaultLoadElements(Collections coll, Element e)
        {
            try
            {
		        return coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                {
                    // The type test comes first, so the cast in the Select below never yields null
                    // for a record that passed the filter.
                    return x is VaultLoadElement && x.ElementType == e.TypeElem && x.ElementKey == e.Key;
                }).Select(x =>
                {
                    return x as VaultLoadElement;
                }).ToList();
            }
            catch
            {
                return new List<VaultLoadElement>();
            }
        }

        public static List<AreaLoadElement> GetAreaLoadElements(Collections coll, Element e)
        {
            // An empty store returns at once, before a parallel query is built.
            if (coll.LoadElements.Count > 0)
            {
                try
                {
                    ParallelQuery<AreaLoadElement> t = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                    {
                        return x is AreaLoadElement && x.ElementType == e.TypeElem && x.ElementKey == e.Key;
                    }).Select(x =>
                    {
                        return x as AreaLoadElement;
                    });

                    // Count() and ToList() each run the deferred parallel query, so the store is
                    // scanned twice when there are matches; both branches return a list and never
                    // null.
                    if (t.Count() > 0)
                        return t.ToList();
                    else
                        return new List<AreaLoadElement>();
                }
                catch
                {
                    return new List<AreaLoadElement>();
                }
            }
            else
                return new List<AreaLoadElement>();
        }

        /// <summary>
        /// Same shape as GetAreaLoadElements, filtered on LineLoadElement, with the same
        /// empty-store early exit and catch-all fallback.
        /// </summary>
        public static List<LineLoadElement> GetLineLoadElements(Collections coll, Element e)
        {
            if (coll.LoadElements.Count > 0)
            {
                try
                {
                    ParallelQuery<LineLoadElement> t = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                    {
                        return x is LineLoadElement && x.ElementType == e.TypeElem && x.ElementKey == e.Key;
                    }).Select(x =>
                    {
                        return x as LineLoadElement;
                    });

                    if (t.Count() > 0)
                        return t.ToList();
                    else
                        return new List<LineLoadElement>();
                }
                catch
                {
                    return new List<LineLoadElement>();
                }
            }
            else
                return new List<LineLoadElement>();
        }

        /// <summary>
        /// Same shape as GetAreaLoadElements, filtered on PointLoadElement; point records on el are
        /// returned whatever their position.
        /// </summary>
        public static List<PointLoadElement> GetPointLoadElements(Collections coll, Element e)
        {
            if (coll.LoadElements.Count > 0)
            {
                try
                {
                    ParallelQuery<PointLoadElement> t = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                    {
                        return x is PointLoadElement && x.ElementType == e.TypeElem && x.ElementKey == e.Key;
                    }).Select(x =>
                    {
                        return x as PointLoadElement;
                    });

                    if (t.Count() > 0)
                        return t.ToList();
                    else
                        return new List<PointLoadElement>();
                }
                catch
                {
                    return new List<PointLoadElement>();
                }
            }
            else
                return new List<PointLoadElement>();
        }
        #endregion

        /// <summary>
        /// Check that all the associated elements correspond to existing elements, otherwise removes the load from collection
        /// </summary>
        public static bool CheckLoadElements(Collections coll)
        {
            // The return value signals failure: false means the pass finished, and true means an
            // exception stopped it, possibly after some records were already removed.
            try
            {
                // The ToList call collects every orphaned record before the loop starts, so
                // RemoveByKey never changes the store while the query is still enumerating it.
                foreach (LoadElement e in coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(x =>
                {
                    // A record counts as orphaned when TryGetElement returns null for its stored
                    // key and type pair.
                    return coll.TryGetElement(x.ElementKey, x.ElementType) == null;
                }).ToList())
                {
                    coll.LoadElements.RemoveByKey(e.Key);
                }

                return false;
            }
            catch
            {
                return true;
            }
        }

        
        #region Delete...

        /// <summary>
        /// Collects the matching keys into a list first and only then removes them, so removal does
        /// not change the store while the parallel query still reads it; the same two steps are
        /// used by each delete method below.
        /// </summary>
        public static void DeleteAllAreaLoads(Collections coll, Element e)
        {
            List<LoadElement> ltodel = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(l =>
            {
                return l is AreaLoadElement && l.ElementType == e.TypeElem && l.ElementKey == e.Key;
            }).ToList();

            // The count is taken once; it stays valid because ltodel is a separate list and is not
            // changed inside the loop.
            int ltodelcount = ltodel.Count;
            for (int i = 0; i < ltodelcount; i++)
            {
                coll.LoadElements.RemoveByKey(ltodel[i].Key);
            }
        }

        /// <summary>
        /// Removes every record on e whatever its load kind, including any kinds the other delete
        /// methods do not name.
        /// </summary>
        public static void DeleteAllLoads(Collections coll, Element e)
        {
            List<LoadElement> ltodel = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(l =>
            {
                return l.ElementType == e.TypeElem && l.ElementKey == e.Key;
            }).ToList();

            int ltodelcount = ltodel.Count;
            for (int i = 0; i < ltodelcount; i++)
            {
                coll.LoadElements.RemoveByKey(ltodel[i].Key);
            }
        }

        /// <summary>
        /// Called by SetLineLoadElement for a non-positive id, so clearing one line load on an
        /// element clears all of that element's line loads.
        /// </summary>
        public static void DeleteAllLineLoads(Collections coll, Element e)
        {
            List<LoadElement> ltodel = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(l =>
            {
                return l is LineLoadElement && l.ElementType == e.TypeElem && l.ElementKey == e.Key;
            }).ToList();

            int ltodelcount = ltodel.Count;
            for (int i = 0; i < ltodelcount; i++)
            {
                coll.LoadElements.RemoveByKey(ltodel[i].Key);
            }
        }

        /// <summary>
        /// Called by SetPointLoadElement for a non-positive id; it removes every point record on e,
        /// not one chosen position.
        /// </summary>
        public static void DeleteAllPointLoads(Collections coll, Element e)
        {
            List<LoadElement> ltodel = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(l =>
            {
                return l is PointLoadElement && l.ElementType == e.TypeElem && l.ElementKey == e.Key;
            }).ToList();

            int ltodelcount = ltodel.Count;
            for (int i = 0; i < ltodelcount; i++)
            {
                coll.LoadElements.RemoveByKey(ltodel[i].Key);
            }
        }

        /// <summary>
        /// Called by SetVaultLoadElement for a non-positive id; area records on the same element
        /// stay in place.
        /// </summary>
        public static void DeleteAllVaultLoads(Collections coll, Element e)
        {
            List<LoadElement> ltodel = coll.LoadElements.Collection.Values.AsParallel().Cast<LoadElement>().Where(l =>
            {
                return l is VaultLoadElement && l.ElementType == e.TypeElem && l.ElementKey == e.Key;
            }).ToList();

            int ltodelcount = ltodel.Count;
            for (int i = 0; i < ltodelcount; i++)
            {
                coll.LoadElements.RemoveByKey(ltodel[i].Key);
            }
        }
        #endregion

        /// <summary>
        /// For each element kind below, a template key greater than 0 that is also present in
        /// Templates becomes a load record through the matching Set method, and the key is then set
        /// to 0, so running this again adds nothing new for that element. Keys missing from
        /// Templates are left as they are and produce no record.
        /// </summary>
        public static void RipristinaCarichiOldVersion(Collections collections)
        {
            //Check Nodes
            foreach(Node n in collections.Nodes.Collection.Values)
            {
                if(n.LoadTemplateKey > 0 && collections.Templates.ContainsKey(n.LoadTemplateKey))
                {
                    // A node's point load uses the node's own position, so later point loads on
                    // other elements near the same spot can trigger the duplicate prompt in
                    // AddInCollection.
                    LoadElementOperations.SetPointLoadElement(collections, n, n.LoadTemplateKey, n.Point);
                    n.LoadTemplateKey = 0;
                }
            }
            //Check Quads
            foreach (Quad q in collections.Quads.Collection.Values)
            {
                // A quad can carry area, line and point keys at once; each is checked and cleared
                // on its own, so one missing template does not block the others.
                if(q.LoadTemplateAreaKey>0 && collections.Templates.ContainsKey(q.LoadTemplateAreaKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, q, q.LoadTemplateAreaKey);
                    q.LoadTemplateAreaKey = 0;
                }
                if (q.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(q.LoadTemplateLineKey))
                {
                    // The line record takes its ends from LoadTemplateLinePoints[0] and [1] on the
                    // quad, not from the quad's corners.
                    LoadElementOperations.SetLineLoadElement(collections, q, q.LoadTemplateLineKey, q.LoadTemplateLinePoints[0], q.LoadTemplateLinePoints[1]);
                    q.LoadTemplateLineKey = 0;
                }
                if (q.LoadTemplatePointKey > 0 && collections.Templates.ContainsKey(q.LoadTemplatePointKey))
                {
                    LoadElementOperations.SetPointLoadElement(collections, q, q.LoadTemplatePointKey, q.LoadTemplatePointPoint);
                    q.LoadTemplatePointKey = 0;
                }
            }
            //Check Vertices
            foreach (Vertex v in collections.Vertices.Collection.Values)
            {
                // Vertices follow the same three separate checks as quads, each key cleared only
                // after its own record is added.
                if (v.LoadTemplateAreaKey > 0 && collections.Templates.ContainsKey(v.LoadTemplateAreaKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, v, v.LoadTemplateAreaKey);
                    v.LoadTemplateAreaKey = 0;
                }
                if (v.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(v.LoadTemplateLineKey))
                {
                    LoadElementOperations.SetLineLoadElement(collections, v, v.LoadTemplateLineKey, v.LoadTemplateLinePoints[0], v.LoadTemplateLinePoints[1]);
                    v.LoadTemplateLineKey = 0;
                }
                if (v.LoadTemplatePointKey > 0 && collections.Templates.ContainsKey(v.LoadTemplatePointKey))
                {
                    LoadElementOperations.SetPointLoadElement(collections, v, v.LoadTemplatePointKey, v.LoadTemplatePointPoint);
                    v.LoadTemplatePointKey = 0;
                }
            }
            //Check Fibers
            foreach (Fiber f in collections.Fibers.Collection.Values)
            {
                // Fibers follow the same three separate checks as quads and vertices.
                if (f.LoadTemplateAreaKey > 0 && collections.Templates.ContainsKey(f.LoadTemplateAreaKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, f, f.LoadTemplateAreaKey);
                    f.LoadTemplateAreaKey = 0;
                }
                if (f.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(f.LoadTemplateLineKey))
                {
                    LoadElementOperations.SetLineLoadElement(collections, f, f.LoadTemplateLineKey, f.LoadTemplateLinePoints[0], f.LoadTemplateLinePoints[1]);
                    f.LoadTemplateLineKey = 0;
                }
                if (f.LoadTemplatePointKey > 0 && collections.Templates.ContainsKey(f.LoadTemplatePointKey))
                {
                    LoadElementOperations.SetPointLoadElement(collections, f, f.LoadTemplatePointKey, f.LoadTemplatePointPoint);
                    f.LoadTemplatePointKey = 0;
                }
            }
            //Check Frames
            foreach (Frame f in collections.Frames.Collection.Values)
            {
                if (f.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(f.LoadTemplateLineKey))
                {
                    // Frame line loads take their ends from the current positions of the frame's
                    // two nodes; the Get and GetAs calls assume both node keys resolve.
                    LoadElementOperations.SetLineLoadElement(collections, f, f.LoadTemplateLineKey, 
                                                                                        collections.Nodes.Get(f.NodeKey1).GetAs<Node>().Point,
                                                                                        collections.Nodes.Get(f.NodeKey2).GetAs<Node>().Point);
                    f.LoadTemplateLineKey = 0;
                }
            }
            //Check GeometryFrames
            foreach (GeometryFrame g in collections.GeometryFrames.Collection.Values)
            {
                if (g.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(g.LoadTemplateLineKey))
                {
                    // The geometry frame's own record is added first so that its returned key can
                    // be handed to each child frame record as parentKey. For example, if that
                    // record gets key 12, every frame in FrameKeys gets a line record with
                    // ParentKey 12 and the same template id.
                    int parentKey = LoadElementOperations.SetLineLoadElement(collections, g, g.LoadTemplateLineKey,collections.Nodes.Get(g.Node1).GetAs<Node>().Point, collections.Nodes.Get(g.Node2).GetAs<Node>().Point);

                    // The template id is copied to idLoad before the loop, so every child gets the
                    // same id that the parent record received.
                    int idLoad = g.LoadTemplateLineKey;
                    foreach (int key in g.FrameKeys)
                    {
                        Frame f = collections.Frames.Get(key).GetAs<Frame>();
                        // Each child record spans its own frame's two nodes and not the geometry
                        // frame's ends, so the children's segments need not match the parent's.
                        LoadElementOperations.SetLineLoadElement(collections, f, idLoad, collections.Nodes.Get(f.NodeKey1).GetAs<Node>().Point, collections.Nodes.Get(f.NodeKey2).GetAs<Node>().Point, parentKey);
                    }
                    // Cleared only after every child frame has its record.
                    g.LoadTemplateLineKey = 0;
                }
            }
            //Check GeometryPanels
            foreach (GeometryPanel g in collections.GeometryPanels.Collection.Values)
            {
                // Geometry panels get area and line records with no child records, unlike geometry
                // frames and geometry slabs.
                if (g.LoadTemplateAreaKey > 0 && collections.Templates.ContainsKey(g.LoadTemplateAreaKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, g, g.LoadTemplateAreaKey);
                    g.LoadTemplateAreaKey = 0;
                }
                if (g.LoadTemplateLineKey > 0 && collections.Templates.ContainsKey(g.LoadTemplateLineKey))
                {
                    LoadElementOperations.SetLineLoadElement(collections, g, g.LoadTemplateLineKey, g.LoadTemplateLinePoints[0], g.LoadTemplateLinePoints[1]);
                    g.LoadTemplateLineKey = 0;
                }
            }
            //Check GeometrySlabs
            foreach (GeometrySlab g in collections.GeometrySlabs.Collection.Values)
            {
                if (g.LoadTemplateKey > 0 && collections.Templates.ContainsKey(g.LoadTemplateKey))
                {
                    // Mirrors the geometry frame case: the area record's key becomes parentKey for
                    // an area record on each slab listed in SlabKeys.
                    int parentKey = LoadElementOperations.SetAreaLoadElement(collections, g, g.LoadTemplateKey);

                    int idLoad = g.LoadTemplateKey;
                    foreach (int key in g.SlabKeys)
                    {
                        Slab s = collections.Slabs.Get(key).GetAs<Slab>();
                        LoadElementOperations.SetAreaLoadElement(collections, s, idLoad, parentKey);
                    }
                    g.LoadTemplateKey = 0;
                }
            }
            //Check Arch
            foreach (Arch a in collections.Archs.Collection.Values)
            {
                // Arches, like each vault kind below, may carry both an area key and a vault key,
                // and each becomes its own record of the matching kind.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
            //Check BarrelVault
            foreach (BarrelVault a in collections.BarrelVaults.Collection.Values)
            {
                // Barrel vaults use the same area and vault key pair, each converted and cleared
                // on its own.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
            //Check CrossVault
            foreach (CrossVault a in collections.CrossVaults.Collection.Values)
            {
                // Cross vaults follow the same area-then-vault order as arches.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
            //Check CloisterVault
            foreach (CloisterVault a in collections.CloisterVaults.Collection.Values)
            {
                // Cloister vaults follow the same area-then-vault order.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
            //Check SpecchioVault
            foreach (SpecchioVault a in collections.SpecchioVaults.Collection.Values)
            {
                // Specchio vaults follow the same area-then-vault order.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
            //Check DomicalVault
            foreach (DomicalVault a in collections.DomicalVaults.Collection.Values)
            {
                // Domical vaults are the last kind converted, with the same two separate checks.
                if (a.AreaLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.AreaLoadTemplateKey))
                {
                    LoadElementOperations.SetAreaLoadElement(collections, a, a.AreaLoadTemplateKey);
                    a.AreaLoadTemplateKey = 0;
                }
                if (a.VaultLoadTemplateKey > 0 && collections.Templates.ContainsKey(a.VaultLoadTemplateKey))
                {
                    LoadElementOperations.SetVaultLoadElement(collections, a, a.VaultLoadTemplateKey);
                    a.VaultLoadTemplateKey = 0;
                }
            }
        }
    }
}
