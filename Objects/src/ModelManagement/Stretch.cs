/*
 * Lets the user drag one grab point of a selected panel, frame or barrel vault to a new position
 * and then rebuilds that element's geometry. PrepareStretching must run first: it records the
 * first selected element in static state and, for a barrel vault, builds two temporary crown
 * nodes. DoStretching is then called once in the base-point mode and once in the end-point mode.
 * The first call stores which corner or crown was grabbed and where; the second reads the end
 * point and hands off to DoStretch. DoStretch moves nodes by the end-minus-base offset, drops the
 * element's old quads or frames, and deletes nodes left unused. ObjectCopier is a separate
 * deep-copy helper built on binary serialization.
 */
using Microsoft.Xna.Framework;

using ModelLibrary;

using Objects;
using ModelManagement;
using EventLoggerAndDebug;
using XNALibrary.UIDeviceControl;
using System;
using System.Windows;
using UtilityLibrary;
using System.Linq;
using ElementTypeEnum = UtilityLibrary.Tipi.ElementTypeEnum;
using ViewDirectionManager = UtilityLibrary.Tipi.ViewDirectionManager;
using LayerSetting = UtilityLibrary.Tipi.LayerSetting;

namespace ModelManagement
{
    /// <summary>
    /// All state lives in static fields, so only one stretch can be in progress at a time, and each
    /// call reads what the previous call stored. A new PrepareStretching replaces the element but
    /// leaves the stored points and grab index as they were.
    /// </summary>
    public static class ModelStretching
    {
        private static Element _elementSelected;
        /// <summary>
        /// Holds the position of the grabbed node inside the element's NodeKeys list, not a node
        /// key. Null means no end node was grabbed, which for a barrel vault means a crown node was
        /// grabbed instead.
        /// </summary>
        private static int? _elementNodeKey = null;
        /// <summary>
        /// Base and end points are world positions of the two picks; DoStretch uses only their
        /// difference.
        /// </summary>
        private static Vector3 _basePoint;
        private static Vector3 _endPoint;
        /// <summary>
        /// BasePointKey exposes the grab position above under a public name.
        /// </summary>
        public static int? BasePointKey { get => _elementNodeKey; set => _elementNodeKey = value; }
        public static Element ElementSelected { get => _elementSelected; set => _elementSelected = value; }
        public static Vector3 BasePoint { get => _basePoint; set => _basePoint = value; }
        public static Vector3 EndPoint { get => _endPoint; set => _endPoint = value; }

        /// <summary>
        /// Reports whether the first selected element can be stretched; only GeometryPanel,
        /// GeometryFrame and BarrelVault give true. For any other type the result is false, yet
        /// ElementSelected still keeps that element. collections is only read here.
        /// </summary>
        public static bool PrepareStretching(ref Collections collections)
        {
            bool exec = false;
            // The pick is cast with as, so a selected object that is not an Element gives null and
            // a false result.
            ElementSelected = ModelSelector.FirstElementSelected() as Element;
            if (ElementSelected != null)
            {
                switch (_elementSelected.TypeElem)
                {
                    case ElementTypeEnum.GeometryPanel:
                        {

                            exec = true;
                            break;
                        }
                    case ElementTypeEnum.GeometryFrame:
                        {

                            exec = true;
                            break;
                        }
                    case ElementTypeEnum.BarrelVault:
                        {
                            BarrelVault barrel = _elementSelected.GetAs<BarrelVault>();
                            barrel.NodeInKey1 = new Node();
                            barrel.NodeInKey2 = new Node();
                            // Each crown node sits midway between a pair of end nodes, raised
                            // along world Z by that arch's rise: NodeInKey1 between nodes 0 and 1
                            // with Freccia1, NodeInKey2 between nodes 2 and 3 with Freccia2.
                            // Example: node 0 at (0,0,0), node 1 at (4,0,0) and Freccia1 = 2 give
                            // NodeInKey1 at (2,0,2). These are fresh nodes that are not inserted
                            // into collections.Nodes here.
                            barrel.NodeInKey1.Point = 0.5f * (collections.Nodes.Get(barrel.NodeKeys[0]).GetAs<Node>().Point + collections.Nodes.Get(barrel.NodeKeys[1]).GetAs<Node>().Point) + Vector3.UnitZ * barrel.Freccia1;
                            barrel.NodeInKey2.Point = 0.5f * (collections.Nodes.Get(barrel.NodeKeys[2]).GetAs<Node>().Point + collections.Nodes.Get(barrel.NodeKeys[3]).GetAs<Node>().Point) + Vector3.UnitZ * barrel.Freccia2;

                            exec = true;
                            break;
                        }
                }
            }
            else
            {
                ElementSelected = null;
            }

            return exec;
        }

        /// <summary>
        /// Overload for a typed target point. It passes byCoord = true, so in the end-point step the end
        /// point comes from PointByCoord instead of the camera.
        /// </summary>
        public static bool DoStretching(ref Camera camera, ref Collections collections, string PathSessionDir, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse, Vector3 PointByCoord)
        {
            return DoStretching(ref camera, ref collections, PathSessionDir, ModeOfUse, true, PointByCoord);
        }
        public static bool DoStretching(ref Camera camera, ref Collections collections, string PathSessionDir, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            // Camera overload: the end point comes from the camera pick, and the zero vector
            // passed is ignored because byCoord is false.
            return DoStretching(ref camera, ref collections, PathSessionDir, ModeOfUse, false, new Vector3());
        }

        /// <summary>
        /// Called once per user pick. The base-point step handles the first pick and stores the grabbed corner
        /// or crown point. The end-point step handles the second pick and applies the stretch. Returns
        /// true when a stage succeeded. It requires PrepareStretching to have set ElementSelected
        /// first.
        /// </summary>
        private static bool DoStretching(ref Camera camera, ref Collections collections, string PathSessionDir, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse, bool byCoord, Vector3 pointByCoord)
        {
            bool StartStretch = false;
            switch (ModeOfUse)
            {
                case UtilityLibrary.Tipi.ModeOfUseEnum.StretchingSelectingBasePoint:
                    {
                        // Each branch first lets ModelDesigner add the picked node to its
                        // temporary Nodes list and then reads the newest entry with Last(). The
                        // stretch starts only if that node belongs to the selected element.
                        switch (_elementSelected.TypeElem)
                        {
                            case ElementTypeEnum.GeometryPanel:
                                {
                                    ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, true, true);
                                    // An empty temporary list after the pick ends the step with an
                                    // error message and a false result.
                                    if (ModelDesigner.Nodes.Count > 0)
                                    {
                                        Node In = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>();
                                        // The picked node's GeometryPanelConnected must list this
                                        // panel's key. Otherwise the pick hit some other node, and
                                        // the temporary nodes are discarded so the next pick
                                        // starts clean.
                                        if (In.GeometryPanelConnected.Contains(ElementSelected.Key))
                                        {
                                            GeometryPanel Panel = ElementSelected.GetAs<GeometryPanel>();
                                            ModelStretching._elementNodeKey = null;
                                            // Linear search for the picked node's position among
                                            // the panel's corners. The index is stored, not the
                                            // key, because DoStretch chooses neighbouring corners
                                            // by position. Example: NodeKeys {40, 41, 42, 43} and
                                            // picked key 42 give _elementNodeKey = 2.
                                            for (int i = 0; i < Panel.NodeKeys.Count(); i++)
                                            {
                                                if (Panel.NodeKeys[i] == In.Key)
                                                {
                                                    ModelStretching._elementNodeKey = i;
                                                    break;
                                                }
                                            }
                                            if (_elementNodeKey != null)
                                            {
                                                ModelStretching._basePoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;

                                                // In a 3D view the drawing plane is set through
                                                // corners 0, 1 and 2 of the panel before the end
                                                // point is picked.
                                                if (ViewDirectionManager.Is3Dview(camera.ViewDirection))
                                                {
                                                    DrawingPlane.SetBottomPlane(collections.Nodes.Get(Panel.NodeKeys[0]).GetAs<Node>().Point, collections.Nodes.Get(Panel.NodeKeys[1]).GetAs<Node>().Point, collections.Nodes.Get(Panel.NodeKeys[2]).GetAs<Node>().Point);
                                                }
                                                StartStretch = true;
                                            }
                                        }
                                        else
                                        {
                                            ModelDesigner.ClearTempNodes();
                                        }
                                    }
                                    else
                                    {
                                        JobDialogs.Show(() => MessageBoxWindow.Show("Error 101 in ModelStretching", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK));
                                    }
                                    break;

                                }
                            case ElementTypeEnum.GeometryFrame:
                                {
                                    // Same sequence as the panel branch, but it passes false as
                                    // the first flag to AddNodeInNodes and checks
                                    // GeometryFrameConnected; no drawing plane is set.
                                    ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, false, true);
                                    if (ModelDesigner.Nodes.Count > 0)
                                    {
                                        Node In = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>();
                                        if (In.GeometryFrameConnected.Contains(ElementSelected.Key))
                                        {
                                            GeometryFrame Panel = ElementSelected.GetAs<GeometryFrame>();
                                            ModelStretching._elementNodeKey = null;
                                            for (int i = 0; i < Panel.NodeKeys.Count(); i++)
                                            {
                                                if (Panel.NodeKeys[i] == In.Key)
                                                {
                                                    ModelStretching._elementNodeKey = i;
                                                    break;
                                                }
                                            }
                                            if (_elementNodeKey != null)
                                            {
                                                ModelStretching._basePoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;
                                                StartStretch = true;
                                            }
                                        }
                                        else
                                        {
                                            ModelDesigner.ClearTempNodes();
                                        }
                                    }
                                    else
                                    {
                                        JobDialogs.Show(() => MessageBoxWindow.Show("Error 102 in ModelStretching", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK));
                                    }
                                    break;
                                }
                            case ElementTypeEnum.BarrelVault:
                                {
                                    BarrelVault arco = _elementSelected.GetAs<BarrelVault>();
                                    // Grab order is an end node first, then crown NodeInKey1, then
                                    // NodeInKey2. Each later test runs only while StartStretch is
                                    // still false, so one pick grabs at most one point.
                                    ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, true, true);
                                    if (ModelDesigner.Nodes.Count > 0)
                                    {
                                        Node In = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>();
                                        ModelStretching._elementNodeKey = null;
                                        if (In.BarrelVaultConnected.Contains(ElementSelected.Key))
                                        {
                                            ModelStretching._elementNodeKey = null;
                                            for (int i = 0; i < arco.NodeKeys.Count(); i++)
                                            {
                                                if (arco.NodeKeys[i] == In.Key)
                                                {
                                                    ModelStretching._elementNodeKey = i;
                                                    break;
                                                }
                                            }
                                            if (_elementNodeKey != null)
                                            {
                                                _basePoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;
                                                StartStretch = true;
                                            }
                                        }
                                        if (!StartStretch)
                                        {
                                            // The crown nodes are not in the node collection, so
                                            // they are caught by their distance from the camera
                                            // ray, with ModelDesigner.R times the bold line
                                            // thickness as the tolerance. On a hit the crown is
                                            // flagged Selected, which DoStretch reads to know
                                            // which rise to change. It then replaces the temporary
                                            // nodes and becomes their last entry. _elementNodeKey
                                            // stays null on this path.
                                            Ray ray = camera.CameraRay;
                                            if (ModelManagement.GeometryElementsOperations.NodeOperations.CatchIfNodeIsNearARay(ref ray, ref arco.NodeInKey1, ModelDesigner.R * ModelDrawer.ThicknessBold()))
                                            {
                                                arco.NodeInKey1.Selected = true;
                                                StartStretch = true;
                                                ModelDesigner.ClearTempNodes();
                                                ModelDesigner.Nodes.Insert(arco.NodeInKey1);
                                                _basePoint = arco.NodeInKey1.Point;
                                            }
                                        }
                                        if (!StartStretch)
                                        {
                                            Ray ray = camera.CameraRay;
                                            if (ModelManagement.GeometryElementsOperations.NodeOperations.CatchIfNodeIsNearARay(ref ray, ref arco.NodeInKey2, ModelDesigner.R * ModelDrawer.ThicknessBold()))
                                            {
                                                arco.NodeInKey2.Selected = true;
                                                StartStretch = true;
                                                ModelDesigner.ClearTempNodes();
                                                ModelDesigner.Nodes.Insert(arco.NodeInKey2);
                                                _basePoint = arco.NodeInKey2.Point;
                                            }
                                        }


                                        // With no end node and no crown within reach, the
                                        // temporary nodes are discarded and the step returns
                                        // false.
                                        if (!StartStretch)
                                        {
                                            ModelDesigner.ClearTempNodes();
                                        }
                                    }
                                    else
                                    {
                                        JobDialogs.Show(() => MessageBoxWindow.Show("Error 102 in ModelStretching", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK));
                                    }
                                    break;
                                }
                        }
                        break;

                    }
                case UtilityLibrary.Tipi.ModeOfUseEnum.StretchingSelectingEndPoint:
                    {
                        // For the camera pick, frames pass false as the first flag and panels and
                        // vaults pass true. A typed point always goes through the coordinate
                        // overload with false and -1.
                        if (_elementSelected.TypeElem == ElementTypeEnum.GeometryFrame)
                        {
                            if (byCoord)
                            {
                                ModelDesigner.AddNodeInNodes(ref collections, pointByCoord, false, -1);
                            }
                            else
                            {
                                ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, false, true);
                            }
                        }
                        else
                        {
                            if (byCoord)
                            {
                                ModelDesigner.AddNodeInNodes(ref collections, pointByCoord, false, -1);
                            }
                            else
                            {
                                ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, true, true);
                            }
                        }
                        if (ModelDesigner.Nodes.Count > 0)
                        {
                            // The newest temporary node is the end pick, and its point minus
                            // BasePoint is the offset DoStretch applies.
                            _endPoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;
                            StartStretch = DoStretch(ref camera, ref collections, PathSessionDir);
                        }
                        else
                        {
                            JobDialogs.Show(() => MessageBoxWindow.Show("Error 110 in ModelStretching", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK));
                        }

                        // On success the crown nodes are dropped, because PrepareStretching builds
                        // new ones for the next stretch, and the whole temporary list is cleared.
                        // On failure only the end pick is removed, so the base pick stays in place
                        // and another end point can be chosen.
                        if (StartStretch)
                        {
                            if (_elementSelected.TypeElem == ElementTypeEnum.BarrelVault)
                            {
                                BarrelVault arco = _elementSelected.GetAs<BarrelVault>();
                                arco.NodeInKey1 = null;
                                arco.NodeInKey2 = null;
                            }
                            ModelDesigner.Nodes.Clear();
                        }
                        else
                        {
                            ModelDesigner.Nodes.RemoveByKey(ModelDesigner.Nodes.lastKey);
                        }

                        // Runs after the end step whether the stretch succeeded or not.
                        ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
                        break;
                    }
            }
            return StartStretch;
        }
        /// <summary>
        /// Takes the key of the node layer each time DoStretch runs. It keeps 1, or its last value,
        /// when no such layer is found.
        /// </summary>
        private static int GroupNodi = 1;
        /// <summary>
        /// Applies the offset EndPoint - BasePoint to the grabbed point, then discards the
        /// element's mesh pieces. Returns true, or false only when a barrel vault rise would not
        /// stay positive.
        /// </summary>
        private static bool DoStretch(ref Camera camera, ref Collections collections, string PathSessionDir)
        {
            // Emptied first so that, when TryDeleteNode runs at the end, the indirect selection
            // holds only nodes gathered in this call.
            ModelSelector.CollectionsIndirectSelected.Clear();

            int? Ltemp = collections.Layers.getLayerKey(LayerSetting.Node);
            if (Ltemp != null) { GroupNodi = Ltemp.Value; }

            // rel is the full drag vector. Example: base (1,1,0) and end (3,2,3) give rel =
            // (2,1,3).
            Vector3 rel = EndPoint - BasePoint;
            switch (_elementSelected.TypeElem)
            {
                case ElementTypeEnum.GeometryPanel:
                    {
                        GeometryPanel panel = _elementSelected.GetAs<GeometryPanel>();

                        int index = panel.NodeKeys[_elementNodeKey.Value];
                        Node node = (collections.Nodes.Get(index).GetAs<Node>());
                        // TranslateNode returns a node whose key is written back into the same
                        // slot, so the element references the node that comes back rather than the
                        // one looked up.
                        node = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, node, rel);
                        panel.NodeKeys[ModelStretching._elementNodeKey.Value] = node.Key;
                        int nn = 0;
                        // With corners 0-1-2-3 in order around the panel, 3 - index picks the
                        // corner that shares the 0-3 or 1-2 side with the grabbed one. That corner
                        // follows only the X and Y part of the offset.
                        switch (ModelStretching._elementNodeKey)
                        {
                            case 0:
                                {
                                    nn = 3;
                                    break;
                                }
                            case 1:
                                {
                                    nn = 2;
                                    break;
                                }
                            case 2:
                                {
                                    nn = 1;
                                    break;
                                }
                            case 3:
                                {
                                    nn = 0;
                                    break;
                                }
                        }
                        Vector3 delta = new Vector3(rel.X, rel.Y, 0);
                        index = panel.NodeKeys[nn];
                        node = (collections.Nodes.Get(index).GetAs<Node>());
                        node = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, node, delta);
                        panel.NodeKeys[nn] = node.Key;


                        // Index XOR 1 picks the corner that shares the 0-1 or 2-3 side, and it
                        // follows only the Z part; the diagonal corner does not move. Example:
                        // grabbed corner 0 with rel = (2,1,3) moves corner 0 by (2,1,3), corner 3
                        // by (2,1,0) and corner 1 by (0,0,3), and corner 2 stays.
                        switch (ModelStretching._elementNodeKey)
                        {
                            case 0:
                                {
                                    nn = 1;
                                    break;
                                }
                            case 1:
                                {
                                    nn = 0;
                                    break;
                                }
                            case 2:
                                {
                                    nn = 3;
                                    break;
                                }
                            case 3:
                                {
                                    nn = 2;
                                    break;
                                }
                        }
                        delta = new Vector3(0, 0, rel.Z);
                        index = panel.NodeKeys[nn];
                        node = (collections.Nodes.Get(index).GetAs<Node>());
                        node = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, node, delta);
                        panel.NodeKeys[nn] = node.Key;


                        // The local axes are rebuilt from the moved corners: e1 points from corner
                        // 0 to 1 and e2 from corner 0 to 3, both at unit length, and e3 is their
                        // normalized cross product.
                        Vector3 e1 = collections.Nodes.Get(panel.NodeKeys[1]).GetAs<Node>().Point - collections.Nodes.Get(panel.NodeKeys[0]).GetAs<Node>().Point;
                        e1.Normalize();
                        Vector3 e2 = collections.Nodes.Get(panel.NodeKeys[3]).GetAs<Node>().Point - collections.Nodes.Get(panel.NodeKeys[0]).GetAs<Node>().Point;
                        e2.Normalize();
                        Vector3 e3 = Vector3.Cross(e1, e2);
                        e3.Normalize();
                        panel.ReferenceSystem.e1 = e1;
                        panel.ReferenceSystem.e2 = e2;
                        panel.ReferenceSystem.e3 = e3;

                        // The nodes of each old quad are offered to the indirect selection and the
                        // quad is removed. The panel is left with no quads and is flagged as
                        // modified.
                        foreach (int key in panel.QuadKeys)
                        {
                            foreach (int keynode in collections.Quads.Get(key).GetAs<Quad>().NodeKeys)
                            {
                                Node nodein = collections.Nodes.Get(keynode).GetAs<Node>();
                                ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodein);
                            }
                            collections.Quads.RemoveByKey(key);
                        }
                        panel.QuadKeys.Clear();
                        panel.IsGeometryModified = true;
                        break;
                    }
                case ElementTypeEnum.GeometryFrame:
                    {
                        GeometryFrame geometryFrame = _elementSelected.GetAs<GeometryFrame>();

                        // Only the grabbed end node moves, by the full offset; no other node of
                        // the frame shifts.
                        int index = geometryFrame.NodeKeys[_elementNodeKey.Value];
                        Node node = (collections.Nodes.Get(index).GetAs<Node>());
                        node = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, node, rel);
                        geometryFrame.NodeKeys[_elementNodeKey.Value] = node.Key;

                        // The old frames are handled the same way as the panel's quads.
                        foreach (int key in geometryFrame.FrameKeys)
                        {
                            foreach (int keynode in collections.Frames.Get(key).GetAs<Frame>().NodeKeys)
                            {
                                Node nodein = collections.Nodes.Get(keynode).GetAs<Node>();
                                ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodein);
                            }
                            collections.Frames.RemoveByKey(key);
                        }
                        geometryFrame.FrameKeys.Clear();
                        geometryFrame.IsGeometryModified = true;
                        break;
                    }
                case ElementTypeEnum.BarrelVault:
                    {
                        BarrelVault arco = _elementSelected.GetAs<BarrelVault>();


                        // Null here means a crown was grabbed, so no end node moves.
                        if (_elementNodeKey != null)
                        {
                            int index = arco.NodeKeys[_elementNodeKey.Value];
                            Node node = (collections.Nodes.Get(index).GetAs<Node>());
                            node = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, node, rel);
                            arco.NodeKeys[_elementNodeKey.Value] = node.Key;
                        }

                        float tmpFreccia;

                        // Only the Z part of the offset changes a rise, and the new value must
                        // stay above zero. Example: Freccia1 = 2 with rel.Z = 1 gives 3, which is
                        // kept. With rel.Z = -3 it gives -1, so a message is shown and false is
                        // returned before any quad is touched.
                        if (arco.NodeInKey1.Selected)
                        {
                            tmpFreccia = arco.Properties.Freccia1;
                            tmpFreccia = tmpFreccia + rel.Z;
                            if (tmpFreccia > 0)
                            {
                                arco.Properties.Freccia1 = tmpFreccia;
                            }
                            else
                            {
                                JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Unable stretching because barrel ray is not positive", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK));
                                return false;
                            }
                        }
                        if (arco.NodeInKey2.Selected)
                        {
                            tmpFreccia = arco.Freccia2;
                            tmpFreccia = tmpFreccia + rel.Z;
                            if (tmpFreccia > 0)
                            {
                                arco.Freccia2 = tmpFreccia;
                            }
                            else
                            {
                                JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Unable stretching because barrel ray is not positive", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK));
                                return false;
                            }
                        }

                        foreach (int key in arco.QuadKeys)
                        {
                            foreach (int keynode in collections.Quads.Get(key).GetAs<Quad>().NodeKeys)
                            {
                                Node nodein = collections.Nodes.Get(keynode).GetAs<Node>();
                                ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodein);
                            }
                            collections.Quads.RemoveByKey(key);
                        }
                        arco.QuadKeys.Clear();
                        arco.IsGeometryModified = true;

                        // Of the three cases, only the barrel vault branch asks for the
                        // computational model update here.
                        ModelOperations.UpdateComputationalModel();

                        break;
                    }
            }



            // After the element's pieces are gone, every node that IsNodeUsed reports as unused is
            // added to the indirect selection. TryDeleteNode then runs with it in place, and
            // DeSelect clears the selection.
            foreach (Node n in collections.Nodes.Collection.Values)
            {
                if (!ModelManagement.GeometryElementsOperations.NodeOperations.IsNodeUsed(collections, n))
                {
                    ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
            }
            ModelManagement.ModelSelector.TryDeleteNode(collections, true, true);
            ModelManagement.ModelSelector.DeSelect();

            return true;
        }

    }
    /// <summary>
    /// Makes a deep copy through a binary serialize and deserialize round trip in memory.
    /// </summary>
    public static class ObjectCopier
    {
        /// <summary>
        /// Perform a deep Copy of the object.
        /// </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>The copied object.</returns>
        public static T Clone<T>(T source)
        {
            // The check looks at the static type T, not at the runtime type of source. A
            // non-serializable object anywhere in the graph still makes Serialize throw.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream stream = new System.IO.MemoryStream();
            // The using block disposes the memory stream once the copy has been returned.
            using (stream)
            {
                formatter.Serialize(stream, source);
                // The rewind is required because Serialize leaves the position at the end of the
                // stream, where Deserialize would find nothing to read.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
