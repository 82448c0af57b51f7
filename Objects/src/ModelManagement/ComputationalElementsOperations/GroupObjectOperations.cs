/*
 * Maintains object groups, which are templates of purpose GroupObjects holding (element key,
 * element type) pairs and child group keys. Group membership is stamped onto elements through
 * their KeyGroupObjects field. Some element types take it directly, some through per-type helpers,
 * and the rest ignore it. Visibility is derived from that stamp, so the stamps must be cleared
 * before a group is applied, or elements stamped by an earlier group would stay visible. The
 * remaining methods add groups and members, or remove an element or a whole group while keeping
 * the element-side key lists in step with the groups.
 */
using System.Collections.Generic;
using System.Linq;
using Objects;
using Objects.ComputationalElements;
using Objects.Object;
using Objects.Template;

using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using System.Threading.Tasks;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class GroupObjectOperations
    {
        /// <summary>
        /// Stamps gr onto every member element it can resolve. Earlier stamps are not cleared here,
        /// so when groups are applied one after another, the last one applied wins for directly
        /// stamped elements.
        /// </summary>
        public static void SetElementGroupKey(GroupObjects gr, Collections Collections)
        {
            #region obtain Dictionary -> elements

            foreach (var kay in gr.ElementKeys)
            {
                // Members whose key and type no longer resolve to an element come back as null and
                // are skipped rather than failing the whole group.
                Element elem = Collections.TryGetElement(kay.Key, kay.Value);
                if (elem == null)
                {
                    continue;
                }

                #region set group element key
                switch (elem.TypeElem)
                {
                    // These types are listed explicitly so that they are left unchanged: their
                    // KeyGroupObjects is not touched by membership in a group.
                    case ElementTypeEnum.None:
                    case ElementTypeEnum.All:
                    case ElementTypeEnum.Point:
                    case ElementTypeEnum.Line:
                    case ElementTypeEnum.Node:
                    case ElementTypeEnum.Plane2D:
                    case ElementTypeEnum.MonoC2D:
                    case ElementTypeEnum.MonoP2D:
                    case ElementTypeEnum.BiC2D:
                    case ElementTypeEnum.BiP2D:
                    case ElementTypeEnum.VolumeC3D:
                    case ElementTypeEnum.OrthotropicVolumeC3D:
                    case ElementTypeEnum.VolumeP3D:
                    case ElementTypeEnum.OrthotropicVolumeP3D:
                    case ElementTypeEnum.InterfaceMF:
                    case ElementTypeEnum.Frame:
                    case ElementTypeEnum.Bar:
                    case ElementTypeEnum.WallElement:
                    case ElementTypeEnum.Section1D:
                    case ElementTypeEnum.Section2DMurivaultCircle:
                    case ElementTypeEnum.Section2DMurivaultSquare:
                    case ElementTypeEnum.Section2DQuad:
                    case ElementTypeEnum.Rigid:
                    case ElementTypeEnum.Infinite:
                    case ElementTypeEnum.PrestressedTendon:
                    case ElementTypeEnum.GeometryPanel:
                    case ElementTypeEnum.Arch:
                    case ElementTypeEnum.BarrelVault:
                    case ElementTypeEnum.CrossVault:
                    case ElementTypeEnum.CloisterVault:
                    case ElementTypeEnum.DomicalVault:
                    case ElementTypeEnum.SpecchioVault:
                    case ElementTypeEnum.Dome:
                    case ElementTypeEnum.Drum:
                    case ElementTypeEnum.Bridge:
                    case ElementTypeEnum.GeometryMemb:
                    case ElementTypeEnum.GeometryQuadMesh:
                        {
                            break;
                        }

                    // Geometry types, restraint-like types and links hand the group to their own
                    // SetGroupKey helpers instead of receiving the key directly.
                    case ElementTypeEnum.GeometryFrame:
                        {
                            GeometryFrameOperations.SetGroupKey(gr, Collections, elem.GetAs<GeometryFrame>());
                            break;
                        }

                    case ElementTypeEnum.GeometryLineRestraint:
                        {
                            GeometryLineRestraintOperations.SetGroupKey(gr, Collections, elem.GetAs<GeometryLineRestraint>());
                            break;
                        }

                    case ElementTypeEnum.GeometryPointRestraint:
                        {
                            GeometryPointRestraintOperations.SetGroupKey(gr, Collections, elem.GetAs<GeometryPointRestraint>());
                            break;
                        }

                    case ElementTypeEnum.SurfaceRestraint:
                        {
                            SurfaceRestraintOperations.SetGroupKey(gr, Collections, elem.GetAs<SurfaceRestraint>());
                            break;
                        }

                    case ElementTypeEnum.GeometrySlab:
                        {
                            GeometrySlabOperations.SetGroupKey(gr, Collections, elem.GetAs<GeometrySlab>());
                            break;
                        }

                    case ElementTypeEnum.Restraint:
                        {
                            // A Restraint records the group through its own method rather than
                            // through a direct field assignment.
                            elem.GetAs<Restraint>().SetGroupKey(gr);
                            break;
                        }

                    // Simple element types receive the group key directly, overwriting any key
                    // stamped before.
                    case ElementTypeEnum.MassMKS:
                    case ElementTypeEnum.MassWF:
                    case ElementTypeEnum.Spring:
                    case ElementTypeEnum.Damper:
                    case ElementTypeEnum.Snake:
                    case ElementTypeEnum.API261Canvas:
                    case ElementTypeEnum.PlasticLink:
                    case ElementTypeEnum.Baffle:
                    case ElementTypeEnum.GeometryPoint:
                    case ElementTypeEnum.GeometryCurve:
                        {
                            elem.KeyGroupObjects = gr.Key;
                            break;
                        }

                    // These types, like Cloud and Fragment below, keep whatever group key they
                    // had. After SetGroupKeyZero that is 0, so SetVisible hides them.
                    case ElementTypeEnum.SpringTWF:
                    case ElementTypeEnum.Gap:
                    case ElementTypeEnum.Hook:
                        {
                            break;
                        }

                    case ElementTypeEnum.Link:
                        {
                            LinkOperations.SetGroupKey(gr, Collections, elem.GetAs<Link>());
                            break;
                        }

                    case ElementTypeEnum.Cloud:
                    case ElementTypeEnum.Fragment:
                        {
                            break;
                        }

                    // Drawings are stamped directly, the same as the simple types above.
                    case ElementTypeEnum.Drawing:
                        {
                            elem.KeyGroupObjects = gr.Key;
                            break;
                        }

                    default: break;
                }
                #endregion
            }

            #endregion
        }

        /// <summary>
        /// In the <see cref="Collections"/>, insert the KeyGroupObjects in the corresponding element
        /// </summary>
        /// <param name="collections"></param>
        public static void SetGroupKeys(Collections collections)
        {
            // Every group template is applied in dictionary enumeration order. An element
            // belonging to several groups keeps the key of the last group processed.
            foreach (TemplateBase v in collections.Templates.Values)
            {
                if (v.PurposeType == PurposeTypeEnum.GroupObjects)
                {
                    SetElementGroupKey(v as GroupObjects, collections);
                }
            }            
        }

        /// <summary>
        /// In the <see cref="Collections"/>, insert the KeyGroupObjects in the corresponding element
        /// </summary>
        /// <param name="collections"></param>
        public static void SetGroupKeys(Collections collections, int MainGroupKey)
        {
            // The indexer throws if MainGroupKey is absent, and the cast yields null for a
            // template that is not a group. In both cases the call fails before anything is
            // stamped.
            GroupObjects mainGroup = collections.Templates[MainGroupKey] as GroupObjects;

            // The parent is stamped before its children are visited, so a child's key overwrites
            // the parent's on shared directly stamped elements. The recursion is depth-first
            // through ChildrenKeys.
            SetElementGroupKey(mainGroup, collections);

            foreach (KeyElementTypePair childKey in mainGroup.ChildrenKeys)
            {
                GroupObjects childGroup = collections.Templates[childKey.Key] as GroupObjects;
                SetGroupKeys(collections, childGroup.Key);
            }
        }

        /// <summary>
        /// Resets the group key of every element in the listed collections to 0, the value meaning
        /// no group. The list matches the collections SetVisible tests, so each element it compares
        /// has first been cleared.
        /// </summary>
        public static void SetGroupKeyZero(Collections Collections)
        {
            SetGroupKeyZero(Collections.GeometryPanels.Collection);
            SetGroupKeyZero(Collections.Archs.Collection);
            SetGroupKeyZero(Collections.BarrelVaults.Collection);
            SetGroupKeyZero(Collections.CrossVaults.Collection);
            SetGroupKeyZero(Collections.CloisterVaults.Collection);
            SetGroupKeyZero(Collections.DomicalVaults.Collection);
            SetGroupKeyZero(Collections.SpecchioVaults.Collection);
            SetGroupKeyZero(Collections.Domes.Collection);
            SetGroupKeyZero(Collections.Drums.Collection);
            SetGroupKeyZero(Collections.Bridges.Collection);
            SetGroupKeyZero(Collections.GeometryLineRestraints.Collection);
            SetGroupKeyZero(Collections.GeometryPointRestraints.Collection);
            SetGroupKeyZero(Collections.GeometryFrames.Collection);
            SetGroupKeyZero(Collections.GeometrySlabs.Collection);
            SetGroupKeyZero(Collections.Quads.Collection);
            SetGroupKeyZero(Collections.Vertices.Collection);
            SetGroupKeyZero(Collections.Solids.Collection);
            SetGroupKeyZero(Collections.Fibers.Collection);
            SetGroupKeyZero(Collections.Interfaces.Collection);
            SetGroupKeyZero(Collections.InterfacesMF.Collection);
            SetGroupKeyZero(Collections.Frames.Collection);
            SetGroupKeyZero(Collections.Slabs.Collection);
            SetGroupKeyZero(Collections.Truss.Collection);
            SetGroupKeyZero(Collections.Links.Collection);
            SetGroupKeyZero(Collections.Restraints.Collection);
        }

        private static void SetGroupKeyZero<T>(Dictionary<int, T> Collection) where T : Element
        {
            // Each iteration writes only its own element, so the elements can be updated in
            // parallel.
            ParallelLoopResult result = Parallel.ForEach(
                Collection.Values,
                (e, loopstate) =>
                {
                    e.KeyGroupObjects = 0;
                }
            );

            // IsCompleted is false when the loop ended early. That case is logged, not thrown.
            if (!result.IsCompleted)
            {
                Logger.Log("ERROR 100 in SetGroupKeyZero()", DebugLevel.High | DebugLevel.FileSystem_Log);
            }
        }

        private static void SetVisible(GroupObjects gr, IEnumerable<Element> elements)
        {
            ParallelLoopResult result = Parallel.ForEach(
                elements,
                (e, loopstate) =>
                {
                    // An element is visible only when its stamp equals the group's key. Elements
                    // stamped 0 or with another group's key are hidden.
                    e.Visible = gr.Key == e.KeyGroupObjects;
                }
            );

            if (!result.IsCompleted)
            {
                Logger.Log("ERROR 100 in SetVisible()", DebugLevel.High | DebugLevel.FileSystem_Log);
            }
        }

        /// <summary>
        /// The order is required: clear all stamps, stamp only gr's members, then compare. Without
        /// the first step, elements stamped by a previous call would match a stale key.
        /// </summary>
        public static void SetVisible(GroupObjects gr, Collections Collections)
        {
            SetGroupKeyZero(Collections);
            SetElementGroupKey(gr, Collections);

            SetVisible(gr, Collections.GeometryPanels.elements);
            SetVisible(gr, Collections.Archs.elements);
            SetVisible(gr, Collections.BarrelVaults.elements);
            SetVisible(gr, Collections.CrossVaults.elements);
            SetVisible(gr, Collections.CloisterVaults.elements);
            SetVisible(gr, Collections.DomicalVaults.elements);
            SetVisible(gr, Collections.SpecchioVaults.elements);
            SetVisible(gr, Collections.Domes.elements);
            SetVisible(gr, Collections.Drums.elements);
            SetVisible(gr, Collections.Bridges.elements);
            SetVisible(gr, Collections.GeometryLineRestraints.elements);
            SetVisible(gr, Collections.GeometryPointRestraints.elements);
            SetVisible(gr, Collections.GeometryFrames.elements);
            SetVisible(gr, Collections.GeometrySlabs.elements);
            SetVisible(gr, Collections.Quads.elements);
            SetVisible(gr, Collections.Vertices.elements);
            SetVisible(gr, Collections.Solids.elements);
            SetVisible(gr, Collections.Fibers.elements);
            SetVisible(gr, Collections.Interfaces.elements);
            SetVisible(gr, Collections.InterfacesMF.elements);
            SetVisible(gr, Collections.Frames.elements);
            SetVisible(gr, Collections.Slabs.elements);
            SetVisible(gr, Collections.Truss.elements);
            SetVisible(gr, Collections.Links.elements);
            SetVisible(gr, Collections.Restraints.elements);
        }

        /// <summary>
        /// Sincronize the element's group keys list
        /// </summary>
        public static void DeleteFromElementKeys(string _SessionDirPathAbsolute, Collections collections, Element obj)
        {
            // Membership is matched on the (key, type) pair, because elements of different types
            // can share a numeric key.
            KeyElementTypePair key = new KeyElementTypePair(obj.Key, obj.TypeElem);
            // The query is lazy: Count() runs it once, and the foreach below runs it again.
            IEnumerable<TemplateBase> GroupObjs = collections.Templates.Values
                .Where(x => x is GroupObjects && (x as GroupObjects).ElementKeys.Contains(key));

            if (GroupObjs.Count() > 0)
            {
                foreach (GroupObjects el in GroupObjs.Cast<GroupObjects>())
                {
                    // Only the groups' member lists change here. The Templates dictionary being
                    // enumerated is not modified.
                    el.ElementKeys.Remove(key);
                }
            }

            // After removing obj from every group, its own list of group keys is cleared so both
            // sides stay in step.
            obj.DeleteGroupObjectsKeysList();
        }

        private static void DeleteGroupObjects(string _SessionDirPathAbsolute,
            Collections collections,
            int GroupKey,
            bool saveOnDB = true)
        {
            // An unknown GroupKey leaves everything unchanged.
            if (collections.Templates.ContainsKey(GroupKey))
            {
                // Each resolvable member has its group key list cleared before the group itself is
                // removed. Unresolvable member keys are skipped.
                foreach (KeyElementTypePair key in (collections.Templates[GroupKey] as GroupObjects).ElementKeys)
                {
                    Element el = collections.TryGetElement(key.Key, key.Value);
                    if (el != null)
                    {
                        el.DeleteGroupObjectsKeysList();
                    }
                }

                collections.Templates.Remove(GroupKey);
            }
        }

        public static void AddInCollection(string _SessionDirPathAbsolute,
            ref Collections collections,
            GroupObjects _groupObjs,
            int IdColor = -1,
            bool saveOnDB = false)
        {
            // A group whose name exactly equals an existing group's name (case-sensitive
            // comparison) is not added. In that case _groupObjs keeps its old key and color.
            if (collections.Templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.GroupObjects &&
                string.Compare(x.Name, _groupObjs.Name) == 0).Count() > 0)
            {
                return;
            }

            // The new key is one above the largest existing template key; e.g. keys {1, 4, 7} give
            // 8. Max throws on an empty Templates dictionary.
            _groupObjs.Key = collections.Templates.Keys.Max() + 1;
            _groupObjs.PurposeType = PurposeTypeEnum.GroupObjects;

            // A negative IdColor, including the default -1, picks a random color. Otherwise
            // IdColor indexes the default brush table.
            if (IdColor < 0)
            {
                _groupObjs.Color = CustomConverter.GetRandomColor();
            }
            else
            {
                _groupObjs.Color = DefaultValues.ColorBrushes[IdColor];
            }

            collections.Templates.Add(_groupObjs.Key, _groupObjs);
        }

        public static void AddInGroupObjects(Collections collections, int GroupKey, int ParentKey, ElementTypeEnum TypeElem)
        {
            // Nothing happens unless GroupKey exists and names a group template.
            if (collections.Templates.ContainsKey(GroupKey) &&
                collections.Templates[GroupKey].PurposeType == PurposeTypeEnum.GroupObjects)
            {
                KeyElementTypePair chiave = new KeyElementTypePair(ParentKey, TypeElem);
                int cnt = (collections.Templates[GroupKey] as GroupObjects).ElementKeys.
                    Where(x => x.Key == chiave.Key && x.Value == chiave.Value).Count();

                // The pair is added only when no identical (key, type) pair is present. E.g.
                // adding (5, Frame) twice leaves one entry, and the duplicate is logged only while
                // a debugger is attached.
                if (cnt == 0)
                {
                    (collections.Templates[GroupKey] as GroupObjects).ElementKeys.Add(chiave);
                }
                else
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        Logger.Log("AddInGroupObjects: Found " + cnt.ToString() + " identical elements in " +
                            "GroupObjects named " + collections.Templates[GroupKey].Name,
                            default(DebugLevel));
                    }
                }
            }
        }
    }
}
