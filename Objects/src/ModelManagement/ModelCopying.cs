/*
 * Copies model elements by a translation that the user defines by picking two points. DoCopying is
 * called once per pick. In base-point mode it adds a node through ModelDesigner and stores that
 * node's position. In end-point mode it stores the second position, removes that node again and
 * runs DoCopy. DoCopy turns the two stored points into a translation vector and passes it to each
 * element-kind copier in a fixed order while element events are suspended, then rebuilds the
 * computational model. The points live in static fields, so the base pick has to come before the
 * end pick, and both values carry over between copies.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using Objects;

namespace ModelManagement
{
    public static class ModelCopying
    {

        /// <summary>
        /// Start of the translation. It stays at the zero vector until a base pick or the setter
        /// assigns it, and it keeps its value after a copy finishes.
        /// </summary>
        private static Vector3 _basePoint;
        /// <summary>
        /// End of the translation. It is written by the end-point pick just before DoCopy reads it.
        /// </summary>
        private static Vector3 _endPoint;

        /// <summary>
        /// Plain accessors over the same fields that DoCopying writes. A value set here is what the
        /// next DoCopy uses, unless a later pick overwrites it.
        /// </summary>
        public static Vector3 BasePoint
        {
            get
            {
                return _basePoint;
            }

            set
            {
                _basePoint = value;
            }
        }

        public static Vector3 EndPoint
        {
            get
            {
                return _endPoint;
            }

            set
            {
                _endPoint = value;
            }
        }

        /// <summary>
        /// Returns true when a base point was stored, or when an end point was stored and DoCopy
        /// returned false. Any other mode does nothing and returns false.
        /// </summary>
        public static bool DoCopying(ref XNALibrary.UIDeviceControl.Camera camera, ref ModelLibrary.Collections collections, string PathSessionDir, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            bool res = false;

            switch (ModeOfUse)
            {
                case ModeOfUseEnum.CopyingSelectingBasePoint:
                    ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, true, true);
                    if (ModelDesigner.Nodes.Count > 0)
                    {
                        
                        // The node just added is read as the last entry of Nodes.Collection. The
                        // Count check above keeps Last() from throwing on an empty collection.
                        _basePoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;
                        res = true;
                    } 
                    else
                    {
                        // When no node is available, the base point keeps its previous value and
                        // the method returns false.
                        MessageBoxWindow.Show("Error 001 in ModelCopying", Software.NameHiStrA, System.Windows.MessageBoxButton.OK,
                                                        System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK,
                                                        0d,
                                                        0d);
                    }

                    break;
                case ModeOfUseEnum.CopyingSelectingEndPoint:
                    ModelDesigner.AddNodeInNodes(ref camera, ModeOfUse, ref collections, true, true);

                    if (ModelDesigner.Nodes.Count > 0)
                    {
                        // The end point is read the same way as the base point, from the last node
                        // in the collection.
                        _endPoint = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point;
                        int lastKey = ModelDesigner.Nodes.lastKey;

                        // The end-point node is only needed to read a position, so it is removed
                        // by its key before copying starts.
                        ModelDesigner.Nodes.RemoveByKey(lastKey);

                        // DoCopy returns true when it stops early, either on coincident points or
                        // when a copier returns true. The result is negated, so this returns true
                        // only when every copier ran and returned false.
                        res = !DoCopy(ref collections, PathSessionDir);

                    }
                    else
                    {
                        MessageBoxWindow.Show("Error 002 in ModelCopying", Software.NameHiStrA, System.Windows.MessageBoxButton.OK,
                                                        System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK,
                                                        0d,
                                                        0d);
                    }
                    
                    
                break;
            }

            return res;
        }

        private static int _lastNodeKey = 0;
        private static int GroupNodi = 1;


        private static bool DoCopy(ref Collections collections, string PathSessionDir)
        {
            bool res = false;

            // For example, BasePoint (1,2,0) and EndPoint (4,2,3) give a translation of (3,0,3),
            // which has a length of about 4.24, so copying goes ahead.
            Vector3 translation = EndPoint - BasePoint;

            // The comparison is exact. Only identical points stop here, and any tiny offset still
            // produces a copy.
            if (translation.Length() == 0)
            {
                res = true;
                MessageBoxWindow.Show("Start Point end End Point are coincident", Software.NameHiStrA, System.Windows.MessageBoxButton.OK,
                                                        System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK,
                                                        0d,
                                                        0d);
                return res;
            }

            ModelSelector.CollectionsIndirectSelected.Clear();

            // Element events stay off for the whole sequence. The finally block turns them back on
            // and rebuilds the computational model even when a copier returns true early or
            // throws.
            Element.SuspendEvents = true;
            try
            {

            #region Lines Reference
            // Copiers run in this fixed order, starting with reference lines and then
            // computational elements before geometry elements. A true result from any of them
            // returns at once, and the kinds below it are not copied.
            res = CommonObjectManagement.LineReferenceOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Quad
            // Quad and Fiber receive only the translation, while the other copiers also receive
            // the collections.
            res = Quad.DoCopy(translation);
            if (res) return res;
            #endregion

            #region Solid
            res = ModelManagement.ComputationalElementsOperations.SolidOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Vertex
            res = ModelManagement.ComputationalElementsOperations.VertexOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Truss
            res = ModelManagement.ComputationalElementsOperations.TrussOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Fiber
            res = Fiber.DoCopy(translation);
            if (res) return res;
            #endregion

            #region Frame
            res = ModelManagement.ComputationalElementsOperations.FrameOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry Frame
            res = ModelManagement.GeometryElementsOperations.GeometryFrameOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Link
            res = ModelManagement.ComputationalElementsOperations.LinkOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Equivalent Frame Analysis Slab
            res = Objects.ComputationalElements.Slab.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry Slab
            res = ModelManagement.GeometryElementsOperations.GeometrySlabOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry Arch
            res = ModelManagement.GeometryElementsOperations.ArchOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry BarrelVault
            res = ModelManagement.GeometryElementsOperations.BarrelVaultOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry CrossVault
            res = ModelManagement.GeometryElementsOperations.CrossVaultOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry CloisterVault
            res = ModelManagement.GeometryElementsOperations.CloisterVaultOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry SpecchioVault
            res = ModelManagement.GeometryElementsOperations.SpecchioVaultOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry DomicalVault
            res = ModelManagement.GeometryElementsOperations.DomicalVaultOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry SurfaceLineRestraint
            res = ModelManagement.GeometryElementsOperations.GeometryLineRestraintOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry SurfacePointRestraint
            res = ModelManagement.GeometryElementsOperations.GeometryPointRestraintOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            #region Geometry SurfacePanel
            res = ModelManagement.GeometryElementsOperations.GeometryPanelOperations.DoCopy(collections, translation);
            if (res) return res;
            #endregion

            }
            finally
            {
                Element.SuspendEvents = false;
                // The rebuild runs after events are switched back on, so it runs with events
                // enabled.
                ModelOperations.UpdateComputationalModel();
            }



            // This line is reached only when every copier returned false, so res is false here.
            return res;
        }
    }
}
