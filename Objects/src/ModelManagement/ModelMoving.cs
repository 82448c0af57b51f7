/*
 * Moves the selected model elements by the vector from a picked base point to a picked end point.
 * DoMoving is called once per pick mode. The base-point pick stores _basePoint. The later
 * end-point pick stores _endPoint, clears the designer's picked nodes and runs DoMove, so the base
 * point must be picked first. DoMove reads both static points and ModelSelector's direct
 * selection, and shifts nodes, restraint points and line references. It also drops the meshed
 * frames and quads of moved geometry and flags that geometry as modified, then deletes free nodes
 * and clears the selection.
 */
using System.Linq;
using ModelLibrary;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{
    public static class ModelMoving
    {
        /// <summary>
        /// Start of the move, kept between the two DoMoving calls because the base and end points
        /// arrive in separate picks.
        /// </summary>
        private static Microsoft.Xna.Framework.Vector3 _basePoint;
        /// <summary>
        /// End of the move; DoMove subtracts _basePoint from it to get the shift.
        /// </summary>
        private static Microsoft.Xna.Framework.Vector3 _endPoint;

        public static Microsoft.Xna.Framework.Vector3 BasePoint { get { return _basePoint; } set { _basePoint = value; } }
        public static Microsoft.Xna.Framework.Vector3 EndPoint { get { return _endPoint; } set { _endPoint = value; } }

        /// <summary>
        /// Handles one pick step of the move, chosen by ModeOfUse; the two keyboard modes and any
        /// mode not listed change nothing.
        /// </summary>
        public static bool DoMoving(ref Camera camera, ref Collections collections, string PathSessionDir, Tipi.ModeOfUseEnum ModeOfUse)
        {
            bool Answer = false;

            switch (ModeOfUse)
            {
                default:
                    break;

                case Tipi.ModeOfUseEnum.MovingSelectingBasePoint:
                    // AddNodeInNodes adds the picked, object-snapped point to ModelDesigner.Nodes,
                    // and the last entry is read as the newest pick. If the list is still empty,
                    // an error dialog is shown and _basePoint keeps its previous value.
                    ModelManagement.ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, OsnapOn: true);
                    if (ModelManagement.ModelDesigner.Nodes.Count > 0)
                        _basePoint = ModelManagement.ModelDesigner.Nodes.Collection.Last().Value.GetAs<Objects.Node>().Point;
                    else
                        JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Error 001 in ModelMoving", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK));
                    break;

                case Tipi.ModeOfUseEnum.MovingSelectingEndPoint:
                    // The base-point node from the earlier step is still in Nodes here, so Last()
                    // is needed to get this pick rather than the first one.
                    ModelManagement.ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, OsnapOn: true);
                    if (ModelManagement.ModelDesigner.Nodes.Count > 0)
                    {
                        _endPoint = ModelManagement.ModelDesigner.Nodes.Collection.Last().Value.GetAs<Objects.Node>().Point;
                        // Clearing the picked nodes before DoMove drops both pick markers, so the
                        // next move starts from an empty list.
                        ModelManagement.ModelDesigner.Nodes.Clear();
                        DoMove(ref camera, ref collections, PathSessionDir);
                    }
                    else
                        JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Error 002 in ModelMoving", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK));
                    break;

                case Tipi.ModeOfUseEnum.ModelMoveByKeyboadrStart:
                    break;

                case Tipi.ModeOfUseEnum.ModelMoveByKeyboardEnd:
                    break;
            }

            return Answer;
        }

        private static void DoMove(ref Camera camera, ref Collections collections, string PathSessionDir)
        {
            // The indirect selection is emptied first because the branch below refills it with
            // nodes of the elements it moves.
            ModelManagement.ModelSelector.CollectionsIndirectSelected.Clear();
            ModelManagement.ModelSelector.CollectionsIndirectSelected.Clear();

            int? LayerKeyOfCurrentElements = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);

            // Shift applied to everything. For example, base (1, 2, 0) and end (4, 2, 5) give (3,
            // 0, 5).
            Microsoft.Xna.Framework.Vector3 DeltaPoints = _endPoint - _basePoint;

            //Moving line reference
            foreach (Objects.LineReference LR in ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Collection.Values)
            {
                // Line references are shifted before the branch, so they move whatever else is
                // selected.
                LR.Point1 += DeltaPoints;
                LR.Point2 += DeltaPoints;
            }

            // When the direct selection holds only nodes, they are moved in place without
            // TranslateNode. Any other selected element sends the move to the branch below. When
            // both counts are zero, this branch runs over no nodes.
            if (ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count == ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElements())
                foreach (Objects.Node N in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
                {
                    N.Point += DeltaPoints;

                    //Moving restraints
                    foreach (int RestrKey in N.RestraintConnected)
                    {
                        Objects.Restraint R = collections.Restraints[RestrKey];
                        // The restraint's points at indices 0 and 3 follow NodeKey1. Points 1 and
                        // 2 follow the other node, so only the end attached to this node is
                        // shifted.
                        if (R.NodeKey1 == N.Key)
                        {
                            R.Points[0] += DeltaPoints;
                            R.Points[3] += DeltaPoints;
                        }
                        else
                        {
                            R.Points[1] += DeltaPoints;
                            R.Points[2] += DeltaPoints;
                        }
                    }
                }
            else
            {
                //Non node element were selected
                Objects.Node N;

                //foreach selected geometry elements (frames...) move nodes and add them to indirect selected, then remove geometryelements from collection becoming requiring of remesh and compute again computational model
                foreach (Objects.GeometryFrame GE in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
                {
                    // i tracks the position in NodeKeys so the node returned by TranslateNode,
                    // whose key may differ from the old one, is written back to the same slot.
                    int i = -1;
                    foreach (int NodeKey in GE.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        GE.NodeKeys[i] = N.Key;
                    }
                    foreach (int FrameKey in GE.FrameKeys)
                    {
                        // Nodes of each meshed frame are added to the indirect selection, then the
                        // frame is removed from the model. Together with the cleared FrameKeys and
                        // IsGeometryModified, this leaves the frame geometry to be meshed again.
                        foreach (int NodeKey in collections.Frames.Get(FrameKey).GetAs<Objects.Frame>().NodeKeys)
                        {
                            N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                            ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        }
                        collections.Frames.RemoveByKey(FrameKey);
                    }
                    GE.FrameKeys.Clear();//Important for remesh
                    GE.IsGeometryModified = true;
                }

                foreach (Objects.GeometryPanel GE in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
                {
                    // Panels follow the same steps as frames, with their quads in place of frames.
                    int i = -1;
                    foreach (int NodeKey in GE.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        GE.NodeKeys[i] = N.Key;
                    }
                    foreach (int QuadKey in GE.QuadKeys)
                    {
                        // The quad's nodes are read before RemoveByKey, since the quad can no
                        // longer be looked up once removed.
                        foreach (int NodeKey in collections.Quads.Get(QuadKey).GetAs<Objects.Quad>().NodeKeys)
                        {
                            N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                            ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        }
                        collections.Quads.RemoveByKey(QuadKey);
                    }
                    GE.QuadKeys.Clear();//Important for remesh
                    GE.IsGeometryModified = true;
                }

                // Taken before the loop, which follows the same steps as panels, and used
                // afterwards to decide whether the computational model must be updated.
                bool AtLeastOneBarrelVaultExists = ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Count > 0;
                foreach (Objects.BarrelVault GE in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
                {
                    int i = -1;
                    foreach (int NodeKey in GE.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        GE.NodeKeys[i] = N.Key;
                    }
                    foreach (int QuadKey in GE.QuadKeys)
                    {
                        foreach (int NodeKey in collections.Quads.Get(QuadKey).GetAs<Objects.Quad>().NodeKeys)
                        {
                            N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                            ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        }
                        collections.Quads.RemoveByKey(QuadKey);
                    }
                    GE.QuadKeys.Clear();//Important for remesh
                    GE.IsGeometryModified = true;
                }
                if (AtLeastOneBarrelVaultExists)
                    ModelOperations.UpdateComputationalModel(); //SO THAT MINIMUM NUMBER OF QUADS IN BARREL VAULTS IS UPDATED, OTHERWISE REMESH DOES NOT WORK

                foreach (Objects.Quad QuadGeometry in ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
                {
                    int i = -1;
                    // Directly selected quads are not removed. Only their nodes move, and each
                    // node is added to the indirect selection as found before TranslateNode runs.
                    foreach (int NodeKey in QuadGeometry.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        QuadGeometry.NodeKeys[i] = N.Key;
                    }
                }

                foreach (Objects.Vertex V in ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
                {
                    int i = -1;
                    // Vertices follow the same steps as directly selected quads.
                    foreach (int NodeKey in V.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        V.NodeKeys[i] = N.Key;
                    }
                }

                foreach (Objects.Restraint R in ModelManagement.ModelSelector.CollectionsDirectSelected.Restraints.Collection.Values)
                {
                    int i = -1;
                    foreach (int NodeKey in R.NodeKeys)
                    {
                        i++;
                        N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                        ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                        N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                        R.NodeKeys[i] = N.Key;
                    }
                    // Every point is shifted here because all nodes of a selected restraint move.
                    // The node-only branch shifts just the two points on the moved node's end.
                    for (i = 0; i < R.Points.Length; i++)
                    {
                        R.Points[i] += DeltaPoints;
                    }
                }

                foreach (Objects.GeometryLineRestraint GE in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Collection.Values)
                {
                    // Each key is looked up in the model's restraints, and that restraint is moved
                    // exactly like a directly selected one.
                    foreach (int RestraintKey in GE.RestraintKeys)
                    {
                        // A line restraint moves through the nodes of its restraints. The points
                        // of those restraints are shifted with them.
                        Objects.Restraint RestrGeometry = collections.Restraints[RestraintKey];
                        int i = -1;
                        foreach (int NodeKey in RestrGeometry.NodeKeys)
                        {
                            i++;
                            N = collections.Nodes.Get(NodeKey).GetAs<Objects.Node>();
                            ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, N);
                            N = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, N, DeltaPoints);
                            RestrGeometry.NodeKeys[i] = N.Key;
                        }
                        for (i = 0; i < RestrGeometry.Points.Length; i++)
                        {
                            RestrGeometry.Points[i] += DeltaPoints;
                        }
                    }
                }
            }

            //Try to remove free nodes, wich gets unselected
            ModelManagement.ModelSelector.TryDeleteNode(collections, true, true);

            // Runs after the free-node cleanup, so no moved element stays selected once the move
            // ends.
            ModelManagement.ModelSelector.DeSelect();
        }
    }
}
