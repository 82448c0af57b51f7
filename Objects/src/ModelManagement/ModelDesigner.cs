using EventLoggerAndDebug;
using HiStrA.Plugins;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.ComputationalElements;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.ComputationalElements;
using Objects.Material;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Matematics = UtilityLibrary.Matematics;
using Tipi = UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{
    public static class ModelDesigner
    {

        private static NodeCollection _nodes = new NodeCollection();
        private static NodeCollection _nodesForAutoSnap = new NodeCollection();
        private static List<int> _nodesKeysSelectable = new List<int>();
        private static int _fiberMaterialKey = 50;
        private static int _masonryMaterialKey = 1;
        private static int _masonryMaterialVaultKey = 61;
        private static int _concreteMaterialKey = 6;
        private static int _steelMaterialKey = 6;
        private static int _geotecnicalMaterialKey = 60;
        private static int _slabSectionTemplateKey = 31;
        private static int _sectionTemplateKey = 8;
        private static float _rigidOffset1 = 0;
        private static float _rigidOffset2 = 0;
        private static int _beamColumnTemplateKey = 26;
        private static float _GeomPanelThickness = 40;
        private static HorizzontalAlignmentEnum _horizzontalAlignment = HorizzontalAlignmentEnum.Center;
        private static float _RestraintB = 100;
        private static float _RestraintH = 30;
        private static double[] _RestraintK = new double[] { -1, -1, -1, -1, -1, -1 };
        private static float _trussZlevel = 100;
        private static float _trussArea = 10;
        private static bool _trussResistsCompression = false;
        private static bool _VaultLoadHeightIsRelative = true;
        private static float _VaultLoadHeight = 400;
        private static float _Thickness1 = 40;
        private static float _Thickness2 = 40;
        private static float _Thickness3 = 40;
        private static float _Thickness4 = 40;
        private static Vector3 _Normal1 = Vector3.UnitX;
        private static Vector3 _Normal2 = Vector3.UnitX;
        private static Vector3 _Normal3 = Vector3.UnitX;
        private static Vector3 _Normal4 = Vector3.UnitX;
        private static bool _DefaultNormals = true;
        private static bool _SameThickness = true;
        private static ThicknessLawEnum _arcoThicknessLaw = ThicknessLawEnum.Linear;
        private static float _arcoThicknessBase = 40;
        private static float _arcoThicknessChiave = 40;
        private static float _arcoLength = 40;
        private static ShapeArchEnum _arcoShape = ShapeArchEnum.CircularArc;
        private static FrameSectionAlignmentEnum _arcoAlignmentNodo1 = FrameSectionAlignmentEnum.MidleCenter;
        private static FrameSectionAlignmentEnum _arcoAlignmentNodo2 = FrameSectionAlignmentEnum.MidleCenter;
        private static float _VaultThicknessBase = 40;
        private static float _vaultThicknessChiave = 40;
        private static float _vaultBaseAngle1 = 90;
        private static float _vaultBaseAngle2 = 90;
        private static float _drumThickness = 40;
        private static float _domeThickness = 40;
        private static List<Element> _elementsSelected = new List<Element>();
        public static float FrameLocalAxis = 0;
        public static FrameSectionAlignmentEnum FrameEndIAlignment = FrameSectionAlignmentEnum.MidleCenter;
        public static FrameSectionAlignmentEnum FrameEndJAlignment = FrameSectionAlignmentEnum.MidleCenter;
        public static LinkTypeBradeviaEnum LinkType = LinkTypeBradeviaEnum.NonLinearOpenSees;
        public static StiffnessLinkTypeEnum StiffnessType1 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness1 = 0;
        public static StiffnessLinkTypeEnum StiffnessType2 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness2 = 0;
        public static StiffnessLinkTypeEnum StiffnessType3 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness3 = 0;
        public static StiffnessLinkTypeEnum StiffnessType4 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness4 = 0;
        public static StiffnessLinkTypeEnum StiffnessType5 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness5 = 0;
        public static StiffnessLinkTypeEnum StiffnessType6 = StiffnessLinkTypeEnum.ElasticWithDamper;
        public static float Stiffness6 = 0;

        public static string PathSessionDir => DefaultValues.PathSessionDir;

        public static int SlabSectionTemplateKey
        {
            get
            {
                // If the stored key is no longer a template, it falls back to the first
                // slab-section template. This assumes at least one such template exists.
                if (!ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_slabSectionTemplateKey))
                {
                    _slabSectionTemplateKey = ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.SlabCompositeSection).FirstOrDefault().Value.Key;
                }
                return _slabSectionTemplateKey;
            }
            set
            {
                _slabSectionTemplateKey = value;
            }
        }
        public static int SectionTemplateKey
        {
            get
            {
                // The stored frame section key falls back to the first frame-section template when
                // it is missing.
                if (!ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_sectionTemplateKey))
                {
                    _sectionTemplateKey = ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.RectangularSection).FirstOrDefault().Value.Key;
                }
                return _sectionTemplateKey;
            }
            set
            {
                _sectionTemplateKey = value;
            }
        }
        public static float RigidOffset1
        {
            get
            {
                return _rigidOffset1;
            }

            set
            {
                _rigidOffset1 = value;
            }
        }
        public static float RigidOffset2
        {
            get
            {
                return _rigidOffset2;
            }

            set
            {
                _rigidOffset2 = value;
            }
        }
        public static int BeamColumnTemplateKey
        {
            get
            {
                // The same fallback rule applies, using the first beam-column template.
                if (!ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_beamColumnTemplateKey))
                {
                    _beamColumnTemplateKey = ModelLibrary.Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.BeamColumn).FirstOrDefault().Value.Key;
                }
                return _beamColumnTemplateKey;
            }
            set
            {
                _beamColumnTemplateKey = value;
            }
        }
        public static ViewTypeEnum ViewType
        {
            get
            {
                return _viewType;
            }

            set
            {
                _viewType = value;
            }
        }

        public static Element ElementSelected
        {
            get
            {
                return _elementSelected;
            }

            set
            {
                _elementSelected = value;
            }
        }
        public static List<Element> ElementsSelected
        {
            get
            {
                return _elementsSelected;
            }

            set
            {
                _elementsSelected = value;
            }
        }
        public static List<int> NodesKeysSelectable
        {
            get
            {
                return _nodesKeysSelectable;
            }

            set
            {
                _nodesKeysSelectable = value;
            }
        }
        public static NodeCollection Nodes
        {
            get
            {
                return _nodes;
            }

            set
            {
                _nodes = value;
            }
        }
        public static NodeCollection NodesForAutoSnap
        {
            get
            {
                return _nodesForAutoSnap;
            }

            set
            {
                _nodesForAutoSnap = value;
            }
        }
        /// <summary>
        /// R is a multiplier, not a distance. The snap radius is R times the current fine line
        /// thickness.
        /// </summary>
        public static float R { get => DefaultValues.TollSnap; set => DefaultValues.TollSnap = value; }
        public static int SteelMaterialKey
        {
            get
            {
                // The same fallback rule applies to the steel key, using the first anchor-bar
                // material.
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_steelMaterialKey))
                {
                    _steelMaterialKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.SteelMaterial).FirstOrDefault().Value.Key;
                }
                return _steelMaterialKey;
            }
            set
            {
                _steelMaterialKey = value;
            }
        }
        public static int ConcreteMaterialKey
        {
            get
            {
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_concreteMaterialKey))
                {
                    _concreteMaterialKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.ConcreteMaterial).FirstOrDefault().Value.Key;
                }
                return _concreteMaterialKey;
            }
            set
            {
                _concreteMaterialKey = value;
            }
        }
        public static int GeotecnicalMaterialKey
        {
            get
            {
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_geotecnicalMaterialKey))
                {
                    _geotecnicalMaterialKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.GeotecnicalMaterial).FirstOrDefault().Value.Key;
                }
                return _geotecnicalMaterialKey;
            }
            set
            {
                _geotecnicalMaterialKey = value;
            }
        }
        public static int MasonryMaterialKey
        {
            get
            {
                // The masonry key falls back to the first material for geometric elements.
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_masonryMaterialKey))
                {
                    _masonryMaterialKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.MasonryMaterial).FirstOrDefault().Value.Key;
                }
                return _masonryMaterialKey;
            }
            set
            {
                _masonryMaterialKey = value;
            }
        }
        public static int MasonryMaterialVaultKey
        {
            get
            {
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_masonryMaterialVaultKey))
                {
                    _masonryMaterialVaultKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.MasonryMaterial).FirstOrDefault().Value.Key;
                }
                return _masonryMaterialVaultKey;
            }
            set
            {
                _masonryMaterialVaultKey = value;
            }
        }

        public static int FiberMaterialKey
        {
            get
            {
                // The fibre key falls back to the first fibre material.
                if (!Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.All).ContainsKey(_fiberMaterialKey))
                {
                    _fiberMaterialKey = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.FiberMaterial).FirstOrDefault().Value.Key;
                }
                return _fiberMaterialKey;
            }
            set
            {
                _fiberMaterialKey = value;
            }
        }
        /// <summary>
        /// Altezza default della quota del livello dei truss (asse x)
        /// </summary>
        public static float TrussZlevel
        {
            get
            {
                return _trussZlevel;
            }

            set
            {
                _trussZlevel = value;
            }
        }
        /// <summary>
        /// Area default truss steel
        /// </summary>
        public static float TrussArea
        {
            get
            {
                return _trussArea;
            }

            set
            {
                _trussArea = value;
            }
        }
        /// <summary>
        /// Truss elements resist only tension force if 'False'
        /// </summary>
        public static bool TrussResistsCompression
        {
            get
            {
                return _trussResistsCompression;
            }

            set
            {
                _trussResistsCompression = value;
            }
        }
        public static float VaultThicknessKey
        {
            get
            {
                return _vaultThicknessChiave;
            }
            set
            {
                _vaultThicknessChiave = value;
            }
        }
        public static float VaultThicknessBase
        {
            get
            {
                return _VaultThicknessBase;
            }
            set
            {
                _VaultThicknessBase = value;
            }
        }
        public static bool VaultLoadHeightIsRelative
        {
            get
            {
                return _VaultLoadHeightIsRelative;
            }
            set
            {
                _VaultLoadHeightIsRelative = value;
            }
        }
        public static float VaultLoadHeight
        {
            get
            {
                return _VaultLoadHeight;
            }
            set
            {
                _VaultLoadHeight = value;
            }
        }
        public static float VaultBaseAngle1
        {
            get
            {
                return _vaultBaseAngle1;
            }
            set
            {
                _vaultBaseAngle1 = value;
            }
        }
        public static float VaultBaseAngle2
        {
            get
            {
                return _vaultBaseAngle2;
            }
            set
            {
                _vaultBaseAngle2 = value;
            }
        }
        public static float Thickness1
        {
            get
            {
                return _Thickness1;
            }
            set
            {
                _Thickness1 = value;
            }
        }
        public static float Thickness2
        {
            get
            {
                return _Thickness2;
            }
            set
            {
                _Thickness2 = value;
            }
        }
        public static float Thickness3
        {
            get
            {
                return _Thickness3;
            }
            set
            {
                _Thickness3 = value;
            }
        }
        public static float Thickness4
        {
            get
            {
                return _Thickness4;
            }
            set
            {
                _Thickness4 = value;
            }
        }
        public static bool SameThickness
        {
            get
            {
                return _SameThickness;
            }

            set
            {
                _SameThickness = value;
            }
        }
        /// <summary>
        /// Normal1 to Normal4 are used only when DefaultNormals is false. Each one is the normal at
        /// the corner of the same index.
        /// </summary>
        public static float Normal1X
        {
            get
            {
                return _Normal1.X;
            }
            set
            {
                _Normal1.X = value;
            }
        }
        public static float Normal1Y
        {
            get
            {
                return _Normal1.Y;
            }
            set
            {
                _Normal1.Y = value;
            }
        }
        public static float Normal1Z
        {
            get
            {
                return _Normal1.Z;
            }
            set
            {
                _Normal1.Z = value;
            }
        }
        public static float Normal2X
        {
            get
            {
                return _Normal2.X;
            }
            set
            {
                _Normal2.X = value;
            }
        }
        public static float Normal2Y
        {
            get
            {
                return _Normal2.Y;
            }
            set
            {
                _Normal2.Y = value;
            }
        }
        public static float Normal2Z
        {
            get
            {
                return _Normal2.Z;
            }
            set
            {
                _Normal2.Z = value;
            }
        }
        public static float Normal3X
        {
            get
            {
                return _Normal3.X;
            }
            set
            {
                _Normal3.X = value;
            }
        }
        public static float Normal3Y
        {
            get
            {
                return _Normal3.Y;
            }
            set
            {
                _Normal3.Y = value;
            }
        }
        public static float Normal3Z
        {
            get
            {
                return _Normal3.Z;
            }
            set
            {
                _Normal3.Z = value;
            }
        }
        public static float Normal4X
        {
            get
            {
                return _Normal4.X;
            }
            set
            {
                _Normal4.X = value;
            }
        }
        public static float Normal4Y
        {
            get
            {
                return _Normal4.Y;
            }
            set
            {
                _Normal4.Y = value;
            }
        }
        public static float Normal4Z
        {
            get
            {
                return _Normal4.Z;
            }
            set
            {
                _Normal4.Z = value;
            }
        }
        public static bool DefaultNormals
        {
            get
            {
                return _DefaultNormals;
            }

            set
            {
                _DefaultNormals = value;
            }
        }
        public static float GeomPanelThickness
        {
            get
            {
                return _GeomPanelThickness;
            }

            set
            {
                _GeomPanelThickness = value;
            }
        }
        public static HorizzontalAlignmentEnum HorizzontalAlignment
        {
            get
            {
                return _horizzontalAlignment;
            }
            set
            {
                _horizzontalAlignment = value;
            }
        }
        public static float RestraintB
        {
            get
            {
                return _RestraintB;
            }

            set
            {
                _RestraintB = value;
            }
        }
        public static float RestraintH
        {
            get
            {
                return _RestraintH;
            }

            set
            {
                _RestraintH = value;
            }
        }
        public static double[] RestraintK
        {
            get
            {
                return _RestraintK;
            }

            set
            {
                _RestraintK = value;
            }
        }
        public static float DrumThickness
        {
            get
            {
                return _drumThickness;
            }
            set
            {
                _drumThickness = value;
            }
        }
        public static float DomeThickness
        {
            get
            {
                return _domeThickness;
            }
            set
            {
                _domeThickness = value;
            }
        }

        /// <summary>
        /// Add a new node in dictionary Nodes. If Point is not sent the Camera.MousePositionInDrawinPlane() is taken
        /// </summary>
        /// <param name="PointIsInBottomPlane">If True then point lie in BottomPlane else in DrawingPlane</param>
        public static void AddNodeInNodes(ref Camera Camera, ModeOfUseEnum modeofuse, ref Collections Collections, bool PointIsInBottomPlane = true, bool OsnapOn = true)
        {
            Node newNode = null;
            if (OsnapOn)
            {
                // Picking a point that is not a snap point needs confirmation. Answering No leaves
                // the temporary list unchanged.
                if (ModelSnapOperations.SnapFound.SnapType == SnapTypeEnum.None
                    && JobDialogs.Ask(() => MessageBoxWindow.Show("Selected point isn't an Osnap Point. Do you want to continue?", Software.NameHiStrA, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.OK) == System.Windows.MessageBoxResult.No, false))
                {
                    return;
                }

                // The snap radius scales with the drawing line thickness, so the pick tolerance
                // follows the zoom.
                NodeOperations.CatchNodeNearAPoint(ref Collections, ModelSnapOperations.SnapFound.Point, out newNode, R * ModelDrawer.ThicknessFine());
                if (newNode == null)
                {
                    // If no existing node is within reach, a new one is made at the snapped point.
                    // Its key is given only when it is added to the model.
                    newNode = new Node("", ModelSnapOperations.SnapFound.Point);
                }
            }
            else
            {
                Vector3 point = Camera.MousePositionInDrawingPlane(PointIsInBottomPlane);
                newNode = new Node("", point);
            }

            // The node goes into the temporary list under the next key, so list order matches pick
            // order.
            if (newNode != null)
            {
                int newKey = _nodes.newKey;
                _nodes.Collection.TryAdd(newKey, newNode);
            }
        }

        public static bool AddNodeInNodes(ref Collections Collections, Vector3 Point, bool NoOsnap = false, float R = -1)
        {
            // A negative R means the zoom-dependent snap radius is used.
            if (R < 0)
            {
                R = ModelDesigner.R * ModelDrawer.ThicknessFine();
            }
            Vector3 point = Point;
            Node newNode = null;

            bool updateExistingNode = false;
            if (!NoOsnap)
            {
                // When a model node is within R, that same node object is queued, and the method
                // returns true so that callers can tell a reuse from a new point.
                updateExistingNode = NodeOperations.CatchNodeNearAPoint(ref Collections, point, out newNode, R);
            }
            if (!updateExistingNode)
            {
                newNode = new Node("", point);
            }


            int newKey = _nodes.newKey;
            _nodes.Collection.TryAdd(newKey, newNode);
            return updateExistingNode;
        }

        /// <summary>
        /// This returns the node keys that the selected elements have in common. Elements that
        /// already contain the last temporary node are left out. With one element, all of its nodes
        /// count.
        /// </summary>
        public static List<int> NodeKeysInComune_ElementsSelected()
        {
            List<int> comuNodKeys = new List<int>();
            int kn = 0;
            List<Element> elselnoLast = null;
            if (_nodes.Count > 0)
            {
                elselnoLast = new List<Element>();
                // kn counts the elements that remain. It is not used afterwards.
                foreach (Element el in _elementsSelected)
                {
                    if (!el.GetNodeKeysList().Contains(_nodes.Collection.Last().Value.Key))
                    {
                        elselnoLast.Add(el);
                        kn += 1;
                    }
                }
            }
            else
            {
                elselnoLast = _elementsSelected;
            }
            if (elselnoLast.Count() > 1)
            {
                int[] arr = null;
                foreach (Element el in elselnoLast)
                {
                    if (arr == null)
                    {
                        arr = el.GetNodeKeysList();
                    }
                    else
                    {
                        // Keys are matched only against the first element, so a key shared only by
                        // the second and third elements is not listed.
                        foreach (int kno in el.GetNodeKeysList())
                        {
                            if (arr.Contains(kno))
                            {
                                comuNodKeys.Add(kno);
                            }
                        }
                    }
                }
            }
            else if (elselnoLast.Count() == 1)
            {
                comuNodKeys = elselnoLast.First().GetNodeKeysList().ToList();
            }
            return comuNodKeys;
        }

        /// <summary>
        /// This adds an element to the selection only when it shares at least one node with the
        /// common nodes of the current selection. The shared nodes become the only selectable
        /// nodes. An element that is already selected returns false.
        /// </summary>
        public static bool AddThisInElementsSelected(Element el)
        {
            bool sameNodesInElement = false;
            if (!_elementsSelected.Contains(el))
            {
                int[] elKeys = el.GetNodeKeysList();
                List<int> comuNodKeys = new List<int>();

                int kn = 0;
                List<Element> elselnoLast = null;
                if (_nodes.Count > 0)
                {
                    elselnoLast = new List<Element>();
                    foreach (Element elsel in _elementsSelected)
                    {
                        if (!elsel.GetNodeKeysList().Contains(_nodes.Collection.Last().Value.Key))
                        {
                            elselnoLast.Add(elsel);
                            kn += 1;
                        }
                    }
                }
                else
                {
                    elselnoLast = _elementsSelected;
                }
                if (elselnoLast.Count() > 1)
                {
                    int[] arr = null;
                    foreach (Element elsel in elselnoLast)
                    {
                        if (arr == null)
                        {
                            arr = elsel.GetNodeKeysList();
                        }
                        else
                        {
                            foreach (int kno in elsel.GetNodeKeysList())
                            {
                                if (arr.Contains(kno))
                                {
                                    comuNodKeys.Add(kno);
                                }
                            }
                        }
                    }
                }
                else if (elselnoLast.Count() == 1)
                {
                    comuNodKeys = elselnoLast.First().GetNodeKeysList().ToList();
                }

                if (comuNodKeys.Count() > 0)
                {
                    foreach (int k in comuNodKeys)
                    {
                        if (elKeys.Contains(k))
                        {
                            sameNodesInElement = true;
                            _nodesKeysSelectable.Add(k);
                        }
                    }
                    // The list is cleared and rebuilt so that it holds only the shared keys,
                    // without keys left from an earlier selection.
                    if (sameNodesInElement)
                    {
                        _nodesKeysSelectable.Clear();
                        foreach (int k in comuNodKeys)
                        {
                            if (elKeys.Contains(k))
                            {
                                sameNodesInElement = true;
                                _nodesKeysSelectable.Add(k);
                            }
                        }
                    }
                }
                else
                {
                    sameNodesInElement = true;
                    _nodesKeysSelectable = el.GetNodeKeysList().ToList();
                }

                if (sameNodesInElement)
                {
                    _elementsSelected.Add(el);
                    ModelSelector.TryAddElementSelected(el);
                }
            }

            return sameNodesInElement;
        }

        /// <summary>
        /// All three temporary lists are cleared together, so no pending selection survives a
        /// finished element.
        /// </summary>
        public static void ClearTempNodes()
        {
            _nodes.Clear();
            _nodesForAutoSnap.Clear();
            _nodesKeysSelectable.Clear();
        }

        /// <summary>
        /// This removes the most recent pick, which undoes one click while drawing.
        /// </summary>
        public static void RemoveLastNodeInTempNodes()
        {
            _nodes.RemoveByKey(_nodes.lastKey);
        }

        private static ViewTypeEnum _viewType;
        private static Element _elementSelected;

        public static OsnapStruct Osnap;


        /// <summary>
        /// Aggiunge nodi per nuovo elemento, butta nodi che non pottranno generare un elemento e chiama l'aggiunta del singolo elemento.
        /// </summary>
        public static bool TryAddElementByClick(ref Camera Camera, ref Collections Collections, ViewTypeEnum ViewType, ModeOfUseEnum ModeOfUse, string PathSessionDir)
        {
            _viewType = ViewType;
            ModelSelector.CollectionsIndirectSelected.Clear();
            return TryAddElement(ref Camera, ref Collections, ModeOfUse, false, Vector3.Zero);
        }
        public static bool TryAddElementByCoordinate(ref Camera Camera, ref Collections Collections, ViewTypeEnum ViewType, ModeOfUseEnum ModeOfUse, Vector3 Point, string PathSessionDir)
        {
            _viewType = ViewType;
            ModelSelector.CollectionsIndirectSelected.Clear();
            return TryAddElement(ref Camera, ref Collections, ModeOfUse, true, Point);
        }


        public static bool SetElementSelected(Camera camera, Collections collections, ModeOfUseEnum ModeOfUse, ElementTypeEnum ElementType)
        {
            bool ret = false;
            if (ModelSelector.FirstElementSelected() is Element)
            {
                _elementSelected = (Element)ModelSelector.FirstElementSelected();
                if (_elementSelected.TypeElem == ElementType)
                {
                    ret = true;
                }
                else
                {
                    _elementSelected = null;
                }
            }
            else
            {
                _elementSelected = null;
            }
            return ret;
        }

        /// <summary>
        /// This queues the picked point and then tries to build the element for the current mode.
        /// It returns true only when an element was completed in a way that ends the sequence.
        /// </summary>
        private static bool TryAddElement(ref Camera camera, ref Collections collections, ModeOfUseEnum ModeOfUse, bool byCoordinate, Vector3 Point)
        {
            Objects.Object.GridCoordinate StoreyBottom = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, true);
            Objects.Object.GridCoordinate StoreyTop = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, false);

            bool EntityIsAdded = false;
            switch (ModeOfUse)
            {
                case ModeOfUseEnum.DesignLineReferenceBy2Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddLineReferenceBy2Points(ref camera, ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignLinkBy2Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddLinkBy2Points(ref collections);
                        break;
                    }

                case ModeOfUseEnum.DesignNode:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddNode(ref collections);
                        break;
                    }
                case ModeOfUseEnum.LinearMeasurement:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        // The measurement only reports that two nodes exist; the control then
                        // measures the distance between them.
                        if (_nodes.Count == 2)
                        {
                            EntityIsAdded = true;
                        }
                        break;
                    }
                case ModeOfUseEnum.DesignSteelBar:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        break;
                    }
                case ModeOfUseEnum.DesignFrame:
                    {
                        List<int> kNodsincom = NodeKeysInComune_ElementsSelected();
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        // With elements selected, the pick must be one of the highlighted shared
                        // nodes. Otherwise the pick is removed and nothing is added.
                        if ((kNodsincom.Count() > 0 && _nodes.Count > 0))
                        {
                            int lastKey = _nodes.Collection.Last().Value.Key;
                            if (!kNodsincom.Contains(lastKey))
                            {
                                JobDialogs.Show(() => MessageBoxWindow.Show("You have to select a point highlighted", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.OK));
                                _nodes.Collection.TryRemove(_nodes.Collection.Last().Key, out Node removed);
                                return EntityIsAdded;
                            }
                        }
                        EntityIsAdded = TryAddFrame(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignTruss:
                case ModeOfUseEnum.DesignTrussAdvanced:
                    {
                        List<int> kNodsincom = NodeKeysInComune_ElementsSelected();
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }
                        // A second truss node on top of the first is rejected. Key 2 is removed,
                        // on the assumption that the keys start at 1.
                        if ((kNodsincom.Count() > 0 && _nodes.Count > 0) && _nodes.Count == 2)
                        {
                            Vector3 firstSelected = _nodes.Collection.First().Value.Point;
                            Vector3 lastSelected = _nodes.Collection.Last().Value.Point;
                            if ((firstSelected - lastSelected).Length() < Matematics.Operations.ToleranceNode)
                            {
                                JobDialogs.Show(() => MessageBoxWindow.Show("The last node selected is coincident with the first one selected: please select an other point.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.OK));
                                _nodes.RemoveByKey(2);
                            }
                        }
                        EntityIsAdded = TryAddTruss(ref collections);
                        break;
                    }
                case ModeOfUseEnum.AreaMeasurement:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        break;
                    }
                case ModeOfUseEnum.DesignCylindricalSolid:
                case ModeOfUseEnum.DesignCylindricalSolidEnding:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddCylindricalSolid(ref collections);
                        break;
                    }

                case ModeOfUseEnum.OpeningOut:
                case ModeOfUseEnum.OpeningIn:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        break;
                    }
                case ModeOfUseEnum.DesignFiber:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        // The shared field is passed in, so the key is not run through the
                        // fallback check of FiberMaterialKey.
                        EntityIsAdded = TryAddGeometryFiber(ref collections, _fiberMaterialKey);
                        break;
                    }
                case ModeOfUseEnum.DesignFiberByBrush:
                    {
                        int idFace = -1;
                        float? quanti = null;
                        // The fibre face is found under the cursor with selection rules in
                        // axonometric view, whatever the current mode.
                        object parentEl = ModelOperations.FindFaceOfElementSelectable(ref collections, ref camera, ModeOfUseEnum.Selection, ViewTypeEnum.Axonometric, out quanti, out idFace);
                        EntityIsAdded = TryAddGeometryFiber(ref collections, _fiberMaterialKey, parentEl, idFace);
                        break;
                    }

                case ModeOfUseEnum.DesignSlab:
                case ModeOfUseEnum.DesignGeometrySlab:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        // The field is passed in, so the key is not run through the fallback check
                        // of SlabSectionTemplateKey.
                        EntityIsAdded = TryAddGeometrySlab(ref collections, _slabSectionTemplateKey, true);
                        break;
                    }
                case ModeOfUseEnum.DesignQuad:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddQuad(ref collections);
                        break;
                    }

                case ModeOfUseEnum.DesignVertex:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddVertex(ref collections);
                        break;
                    }

                case ModeOfUseEnum.DesignGeometryPanelBy4Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddGeometryPanelBy4Points(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignArchBy2Points:
                    {

                        // Arches, walls and vaults need a Z storey with a top level above the
                        // bottom one. Otherwise the pick is ignored before any node is queued.
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddArcoBy2Points(ref camera, ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignGeometryPanelBy2Points:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            JobDialogs.Show(() => MessageBoxWindow.Show("Unable to add GeometryPanel because Current level is equal to " + StoreyBottom.Direction.ToString() + "=" + StoreyBottom.Coordinate.ToString() + " cm. The Current level not define a floor where Z-coordinate is among: Zbottom < Z < Ztop.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                            return false;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            JobDialogs.Show(() => MessageBoxWindow.Show("Unable to add GeometryPanel because Current level is equal to " + StoreyBottom.Direction.ToString() + "=" + StoreyBottom.Coordinate.ToString() + " cm. The Current level not define a floor where Z-coordinate is among: Zbottom < Z < Ztop.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                            return false;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddGeometryPanelBy2Points(ref camera, ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignAbsideBy3Points:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddAbsideBy3Points(ref camera, ref collections);
                        break;
                    }

                case ModeOfUseEnum.DesignGeometryFrameBy2Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections, false, true);
                        }

                        TryAddGeometryFrameBy2Point(ref camera, ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignGeometryFrameBy1Point:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddGeometryFrameBy1Point(ref camera, ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignGeometryPointRestraintBy1Point:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddGeometryPointRestraintBy1Point(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignGeometryLineRestraintBy2Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddGeometryLineRestraintBy2Points(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignSurfaceRestraintBy4Points:
                    {
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        TryAddSurfaceRestraintBy4Points(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignDomeBy4Points:
                case ModeOfUseEnum.DesignDomeBy5Points:
                    {
                        // The storey checks run only before the first pick. Later picks of the
                        // same dome may be outside the storey.
                        if (_nodes.Count == 0)
                        {
                            if (StoreyBottom.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                            {
                                return EntityIsAdded;
                            }
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = ModeOfUse == ModeOfUseEnum.DesignDomeBy5Points ? TryAddDomeBy5Points(ref camera, ref collections) : TryAddDomeBy4Points(ref camera, ref collections);

                        if (!EntityIsAdded)
                        {
                            if (_nodes.Count < 2 || _nodes.Count == 4)
                            {
                                // After the first pick, the drawing plane becomes horizontal
                                // through that node so that the radius is picked at the same
                                // level; so it does again for the second radius, the fifth pick.
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[1].Point + Vector3.UnitX, _nodes.Collection[1].Point + Vector3.UnitY);
                            }
                            else
                            {
                                // After the second pick, the drawing plane becomes vertical
                                // through the first two nodes so that the height can be picked
                                // above the base.
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[2].Point, _nodes.Collection[1].Point + Vector3.UnitZ);
                            }
                        }

                        break;
                    }
                case ModeOfUseEnum.DesignDomeBy4Points2:
                    {
                        if (_nodes.Count == 0)
                        {
                            if (StoreyBottom.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                            {
                                return EntityIsAdded;
                            }
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddDomeBy4Points2(ref collections);

                        if (!EntityIsAdded)
                        {
                            if (_nodes.Count < 2)
                            {
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[1].Point + Vector3.UnitX, _nodes.Collection[1].Point + Vector3.UnitY);
                            }
                            else if (_nodes.Count < 3)
                            {
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[2].Point, _nodes.Collection[1].Point + Vector3.UnitZ);
                            }
                            else
                            {
                                // In the second dome mode the fourth pick is made on a horizontal
                                // plane through the third node, at the height of the top.
                                DrawingPlane.SetBottomPlane(_nodes.Collection[3].Point, _nodes.Collection[3].Point + Vector3.UnitX, _nodes.Collection[3].Point + Vector3.UnitY);
                            }
                        }
                        break;
                    }
                case ModeOfUseEnum.DesignDrumBy3Points:
                    {
                        if (_nodes.Count == 0)
                        {
                            if (StoreyBottom.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                            {
                                return EntityIsAdded;
                            }
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddDrumBy3Points(ref collections);
                        if (!EntityIsAdded && _nodes.Count > 0)
                        {
                            if (_nodes.Count < 2)
                            {
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[1].Point + Vector3.UnitX, _nodes.Collection[1].Point + Vector3.UnitY);
                            }
                            else
                            {
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[2].Point, _nodes.Collection[1].Point + Vector3.UnitZ);
                            }
                        }
                        break;
                    }
                case ModeOfUseEnum.DesignDrumBy4Points:
                    {
                        if (_nodes.Count == 0)
                        {
                            if (StoreyBottom.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Direction != DirectionEnum.Z)
                            {
                                return EntityIsAdded;
                            }
                            if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                            {
                                return EntityIsAdded;
                            }
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddDrumBy4Points(ref collections);
                        if (!EntityIsAdded)
                        {
                            if (_nodes.Count < 3)
                            {
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[1].Point + Vector3.UnitX, _nodes.Collection[1].Point + Vector3.UnitY);
                            }
                            else
                            {
                                // In the second drum mode the height is picked on a vertical plane
                                // through the centre and the third pick, after both radii are
                                // known.
                                DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[3].Point, _nodes.Collection[1].Point + Vector3.UnitZ);
                            }
                        }
                        break;
                    }
                case ModeOfUseEnum.DesignBarrelVaultBy3Points:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddBarrelVaultBy3Point(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignBarrelVaultBy4Points:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddBarrelVaultBy4Point(ref collections);
                        break;
                    }
                case ModeOfUseEnum.DesignBarrelVaultBy8Points:
                    {
                        if (StoreyBottom.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Direction != DirectionEnum.Z)
                        {
                            return EntityIsAdded;
                        }
                        if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                        {
                            return EntityIsAdded;
                        }
                        if (byCoordinate)
                        {
                            AddNodeInNodes(ref collections, Point);
                        }
                        else
                        {
                            AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                        }

                        EntityIsAdded = TryAddBarrelVaultBy8Point(ref collections);
                        // During the first three vault picks, the current level follows the view.
                        // Once the four corners are known, the plane turns vertical so that the
                        // rises and angles can be picked above side 1 and then side 2.
                        if (_nodes.Count < 4)
                        {
                            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
                        }
                        if (_nodes.Count == 4 || _nodes.Count == 5)
                        {
                            DrawingPlane.SetBottomPlane(_nodes.Collection[1].Point, _nodes.Collection[2].Point, _nodes.Collection[1].Point + Vector3.UnitZ);
                        }

                        if (_nodes.Count == 6 || _nodes.Count == 7)
                        {
                            DrawingPlane.SetBottomPlane(_nodes.Collection[4].Point, _nodes.Collection[3].Point, _nodes.Collection[4].Point + Vector3.UnitZ);
                        }

                        break;
                    }
                case ModeOfUseEnum.DesignOpeningBy2Points:
                    {
                        if (_elementSelected != null && _elementSelected is GeometryPanel)
                        {
                            GeometryPanel geom = (GeometryPanel)_elementSelected;
                            if (byCoordinate)
                            {
                                AddNodeInNodes(ref collections, Point);
                            }
                            else
                            {
                                AddNodeInNodes(ref camera, ModeOfUse, ref collections);
                            }

                            EntityIsAdded = TryAddOpeningBy2Point(ref collections);
                            if (EntityIsAdded)
                            {
                                // The panel is deselected once the opening exists, so the next
                                // opening needs a new selection.
                                ModelSelector.DeSelect();
                            }
                        }

                        break;
                    }
                default:
                    {

                        break;
                    }
            }
            return EntityIsAdded;
        }
        private static bool TryAddLineReferenceBy2Points(ref Camera camera, ref Collections collections)
        {
            if (_nodes.Count == 2)
            {
                int layerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.LineReference);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                Node startnode = _nodes.Collection.First().Value;
                Node endnode = _nodes.Collection.Last().Value;
                LineReference lr = new LineReference(startnode.Point, endnode.Point, layerKey, false);
                collections.LineReferences.Insert(lr);

                // Only the end node is kept, so the next click draws a reference line that
                // continues from it. The method always returns false.
                ClearTempNodes();
                _nodes.Collection.TryAdd(_nodes.newKey, endnode);
                return false;
            }
            return false;
        }

        private static void TryAddNode(ref Collections Collections)
        {
            if (_nodes.Count == 1)
            {
                Node n = _nodes.Collection.Last().Value;
                // A node picked onto an existing model node is not inserted again.
                if (!Collections.Nodes.Collection.ContainsKey(n.Key))
                {

                    Node nd = _nodes.Collection.Last().Value;
                    nd.SetAsGeometric(true);
                    nd.LayerKey = Collections.Layers.LayerCurrent;
                    Collections.Nodes.Insert(nd);
                }

                ClearTempNodes();
            }
        }

        private static void TryAddGeometryPanelBy4Points(ref Collections Collections)
        {
            if (_nodes.Count == 4)
            {
                // The plane through the first three picks is the reference. A fourth pick off that
                // plane is dropped, so the user can pick again without losing the first three.
                Vector4 tempPlane = Matematics.Operations.GetPlane(_nodes.Get(1).Point, _nodes.Get(2).Point, _nodes.Get(3).Point);
                Node n = _nodes.Get(4);
                if (!Matematics.Operations.IsPointInPlane(tempPlane, n.Point))
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("The last point selected doesn't below to the plane detected by the other points. Please try again.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                    _nodes.RemoveByKey(4);
                    return;
                }

                int layerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                GeometryPanel geometryPanel = new GeometryPanel();
                geometryPanel.QuadLengthMax = Mesher.WallMesher.QuadLengthMax;
                geometryPanel.NodeKeys = new int[4];
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = layerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        // e1 runs from node 1 to node 2 and e2 from node 1 to node 4. Node 3 only
                        // closes the outline.
                        i = -nd.Point;
                        j = -nd.Point;
                        origine = nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 3)
                    {
                        j += nd.Point;
                    }

                    geometryPanel.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                // j is rebuilt from k and i so that the frame is orthonormal even when the quad is
                // not a rectangle.
                j = Vector3.Cross(k, i);
                j.Normalize();
                geometryPanel.ReferenceSystem.Set(i, j, k, origine);
                geometryPanel.MaterialKey = _masonryMaterialKey;
                geometryPanel.LayerKey = Collections.Layers.LayerCurrent;
                geometryPanel.SetProperties(_masonryMaterialKey, origine, origine + i, _horizzontalAlignment, _horizzontalAlignment, _GeomPanelThickness, _GeomPanelThickness);
                GeometryPanelOperations.AddInCollection(ref Collections, geometryPanel, true);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                // The last picked node is kept as the first node of the next panel, so clicking
                // continues along a chain of panels.
                _nodes.Collection.TryAdd(_nodes.newKey, n);
            }
        }

        private static void TryAddGeometryPanelBy2Points(ref Camera Camera, ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int layerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                int last = _nodes.lastKey;
                Node n0 = _nodes.Collection.First().Value;
                Node n1 = _nodes.Collection.Last().Value;
                if (Math.Abs(n0.Z - n1.Z) > Matematics.Operations.ToleranceNode)
                {
                    MessageBoxWindow.Show("Unable draw a GeometryPanel because points dont't have same Z", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                // Within the tolerance just checked, the second node is flattened onto the Z of
                // the first so that both base nodes lie exactly level.
                n1.Z = n0.Z;

                Objects.Object.GridCoordinate StoreyBottom = new Objects.Object.GridCoordinate();
                Objects.Object.GridCoordinate StoreyTop = new Objects.Object.GridCoordinate();
                // In the axonometric view the storey is the current grid level. In other views it
                // is the pair of grid levels that bracket the picked Z.
                if (Camera.ViewDirection == ViewDirectionEnum.View3D)
                {
                    StoreyBottom = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, true);
                    StoreyTop = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, false);
                }
                else
                {
                    StoreyBottom = ModelGridOperations.GetGridCoordinateEqualOrLowerThan(Collections, DirectionEnum.Z, n1.Z);
                    StoreyTop = ModelGridOperations.GetGridCoordinateUpperThan(Collections, DirectionEnum.Z, n1.Z);
                }
                if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                {
                    return;
                }
                // The upper edge goes to the other storey level. A wall picked on the bottom level
                // rises to the top level. A wall picked on the top level hangs down to the bottom
                // level.
                float n2z = StoreyTop.Coordinate;
                if ((n1.Z - StoreyBottom.Coordinate) < Matematics.Operations.ToleranceNode)
                {
                    n0.Z = StoreyBottom.Coordinate;
                    n1.Z = StoreyBottom.Coordinate;
                    n2z = StoreyTop.Coordinate;
                }
                else if ((n1.Z - StoreyTop.Coordinate) < Matematics.Operations.ToleranceNode)
                {
                    n0.Z = StoreyTop.Coordinate;
                    n1.Z = StoreyTop.Coordinate;
                    n2z = StoreyBottom.Coordinate;
                }
                else
                {
                    n2z = (n1.Point - n0.Point).Length();
                }

                // The two upper nodes are added in reverse order, first above the second pick and
                // then above the first. This makes the keys run around the panel: bottom 1, bottom
                // 2, top over 2, top over 1.
                Node n0sup = _nodes.Collection[last];
                Vector3 vst2 = new Vector3(n0sup.Point.X, n0sup.Point.Y, n2z);
                AddNodeInNodes(ref Collections, vst2, true);
                Node n1sup = _nodes.Collection[last - 1];
                Vector3 vst1 = new Vector3(n1sup.Point.X, n1sup.Point.Y, n2z);
                AddNodeInNodes(ref Collections, vst1, true);
                GeometryPanel geometryPanel = new GeometryPanel();
                geometryPanel.QuadLengthMax = Mesher.WallMesher.QuadLengthMax;
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = layerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    // i runs along the base, from pick 1 to pick 2. j runs from pick 1 to the
                    // fourth node, which lies above pick 1, so the panel's second axis points
                    // toward the upper edge.
                    if (n_x == 0)
                    {
                        i = -nx.Point;
                        j = -nx.Point;
                        origine = nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    if (n_x == 3)
                    {
                        j += nx.Point;
                    }

                    geometryPanel.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                geometryPanel.ReferenceSystem.Set(i, j, k, origine);
                geometryPanel.LayerKey = Collections.Layers.LayerCurrent;
                geometryPanel.SetProperties(_masonryMaterialKey, n0.Point, n1.Point, _horizzontalAlignment, _horizzontalAlignment, _GeomPanelThickness, _GeomPanelThickness);
                GeometryPanelOperations.AddInCollection(ref Collections, geometryPanel, true);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                // The second base node carries over, so the next wall starts where this one ended.
                _nodes.Collection.TryAdd(_nodes.newKey, n1);
            }
        }
        private static void TryAddArcoBy2Points(ref Camera Camera, ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int layerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Collection.First().Value;
                Node n1 = _nodes.Collection.Last().Value;

                // This is an exact float equality, so both springing points must share the same Z.
                // Otherwise the second pick is discarded and the first is kept.
                if (n0.Z != n1.Z)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("Unable draw an arch because points dont't have same Z", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information));
                    _nodes.RemoveByKey(_nodes.lastKey);
                    return;
                }

                Arch arc = new Arch();
                arc.QuadLengthMax = ArcoMesher.QuadLengthMax;
                arc.QuadNumMin = ArcoMesher.QuadNumMin;
                arc.NodeKeys = new int[2];
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = layerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        i = -nx.Point;
                        origine = nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    arc.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                // Arches always have a vertical k axis, so j is horizontal and perpendicular to
                // the span.
                k = Vector3.UnitZ;
                j = Vector3.Cross(k, i);
                arc.ReferenceSystem.Set(i, j, k, origine);
                // The arch span radius is half the distance between the springings. For example,
                // springings 600 apart give a radius of 300.
                arc.SetProperties(_masonryMaterialKey, n0.Point, n1.Point, _arcoAlignmentNodo1, _arcoAlignmentNodo2, _arcoShape, (n0.Point - n1.Point).Length() * 0.5f, _arcoLength, _arcoThicknessLaw, _arcoThicknessBase, _arcoThicknessChiave);
                arc.LayerKey = Collections.Layers.LayerCurrent;
                ArchOperations.AddInCollection(ref Collections, arc);

                // Each springing gets its own group object to collect its thrust. Index 0 is the
                // first node and index 1 the second.
                Objects.Object.GroupObjects goInf = new Objects.Object.GroupObjects();
                goInf.Name = "Arch (" + arc.Key.ToString() + ")  thrust at base section 1";
                GroupObjectOperations.AddInCollection(DefaultValues.PathSessionDir, ref Collections, goInf, 0, false);
                arc.GroupObjectsKeys[0] = goInf.Key;

                Objects.Object.GroupObjects goSup = new Objects.Object.GroupObjects();
                goSup.Name = "Arch (" + arc.Key.ToString() + ") thrust at base section 2";
                GroupObjectOperations.AddInCollection(DefaultValues.PathSessionDir, ref Collections, goSup, 1, true);
                arc.GroupObjectsKeys[1] = goSup.Key;

                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
            }
        }

        private static void TryAddAbsideBy3Points(ref Camera Camera, ref Collections collections)
        {
            if (_nodes.Count == 2)
            {
                int layerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                int last = _nodes.lastKey;
                Node n0 = _nodes.Collection.First().Value;
                Node n1 = _nodes.Collection.Last().Value;

                if (n0.Z != n1.Z)
                {
                    MessageBoxWindow.Show("Unable draw a GeometryPanel because points dont't have same Z", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                Objects.Object.GridCoordinate StoreyBottom = new Objects.Object.GridCoordinate();
                Objects.Object.GridCoordinate StoreyTop = new Objects.Object.GridCoordinate();
                if (Camera.ViewDirection == ViewDirectionEnum.View3D)
                {
                    StoreyBottom = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, true);
                    StoreyTop = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, false);
                }
                else
                {
                    StoreyBottom = ModelGridOperations.GetGridCoordinateEqualOrLowerThan(collections, DirectionEnum.Z, n1.Z);
                    StoreyTop = ModelGridOperations.GetGridCoordinateUpperThan(collections, DirectionEnum.Z, n1.Z);
                }
                if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                {
                    return;
                }

                float n2z = StoreyTop.Coordinate;
                if (n1.Z == StoreyBottom.Coordinate)
                {
                    n2z = StoreyTop.Coordinate;
                }
                else
                {
                    n2z = StoreyBottom.Coordinate;
                }

                // The same reverse-order rule applies as in the wall: the first new node goes
                // above the last pick so that the four keys go around the outline.
                Node n0sup = _nodes.Collection[last];
                Vector3 vst2 = new Vector3(n0sup.Point.X, n0sup.Point.Y, n2z);
                AddNodeInNodes(ref collections, vst2);
                Node n1sup = _nodes.Collection[last - 1];
                Vector3 vst1 = new Vector3(n1sup.Point.X, n1sup.Point.Y, n2z);
                AddNodeInNodes(ref collections, vst1);
                GeometryPanel geometryPanel = new GeometryPanel();
                int n_x = 0;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = layerKey;
                        nx.SetAsGeometric(true);
                        collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        i = -nx.Point;
                        j = -nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    if (n_x == 3)
                    {
                        j += nx.Point;
                    }

                    geometryPanel.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                geometryPanel.Thickness = _GeomPanelThickness;
                geometryPanel.ReferenceSystem.e1 = i;
                geometryPanel.ReferenceSystem.e2 = j;
                geometryPanel.ReferenceSystem.e3 = k;
                geometryPanel.MaterialKey = _masonryMaterialKey;
                geometryPanel.LayerKey = collections.Layers.LayerCurrent;
                GeometryPanelOperations.AddInCollection(ref collections, geometryPanel, true);
                ClearTempNodes();
                _nodes.Collection.TryAdd(_nodes.newKey, n1);
            }
        }
        private static bool TryAddBarrelVaultBy3Point(ref Collections Collections)
        {
            bool ret = false;
            if (_nodes.Count == 3)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Vector3 up = _nodes.Collection[2].Point - _nodes.Collection[1].Point;
                if (up.Length() < DefaultValues.ToleranceNode)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("Unable to insert BarrelVault: first and second points are coincident.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                }

                up.Normalize();
                Vector3 right = Vector3.Cross(Vector3.UnitZ, up);
                right.Normalize();
                Vector3 ortogonalDistance = _nodes.Collection[3].Point - _nodes.Collection[1].Point;
                float direction = Vector3.Dot(Vector3.Cross(up, ortogonalDistance), Vector3.UnitZ);
                if (Math.Abs(direction) < DefaultValues.ToleranceNode)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("Unable to insert BarrelVault: third point is alligned by other points", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                }

                // direction is the Z of cross(up, offset), with up of unit length. That makes it
                // the signed perpendicular distance of the third pick from the first edge. Scaling
                // right by it gives a vector whose length is the span and which points toward the
                // third pick. For example, with nodes (0,0) and (0,100) and a third pick at
                // (300,50), direction is -300, right is (-1,0,0)·-300 = (300,0,0), and the
                // opposite edge lands at X = 300.
                right = Vector3.Multiply(right, direction);
                Node n0, n1;
                n0 = _nodes.Get(1);
                n1 = _nodes.Get(2);
                _nodes.Clear();
                // The two picked nodes are re-keyed so that the four corners always wind the same
                // way, whichever side the third point was on. Keys 1 and 2 are reused because the
                // rest of the method reads Collection[1] and Collection[2].
                if (direction > 0)
                {
                    _nodes.Collection.TryAdd(1, n0);
                    _nodes.Collection.TryAdd(2, n1);
                    Vector3 points1 = Vector3.Add(n1.Point, right);
                    AddNodeInNodes(ref Collections, points1);
                    Vector3 points0 = Vector3.Add(n0.Point, right);
                    AddNodeInNodes(ref Collections, points0);
                }
                else
                {
                    _nodes.Collection.TryAdd(1, n1);
                    _nodes.Collection.TryAdd(2, n0);
                    Vector3 points0 = Vector3.Add(n0.Point, right);
                    AddNodeInNodes(ref Collections, points0);
                    Vector3 points1 = Vector3.Add(n1.Point, right);
                    AddNodeInNodes(ref Collections, points1);
                }

                var v = new BarrelVault();
                v.NodeKeys = new int[4];
                int nkey = 0;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    v.NodeKeys[nkey++] = nd.Key;
                }

                // Here the half-length of the first edge is passed as both rises to
                // SetVaultProperties. For example, an edge of 400 gives 200.
                float MaterialSlabThickness = (_nodes.Collection[2].Point - _nodes.Collection[1].Point).Length() / 2.0f;
                float cornice1x = Collections.Nodes.Get(v.NodeKey2).X;
                float cornice1y = Collections.Nodes.Get(v.NodeKey2).Y;
                float cornice3x = Collections.Nodes.Get(v.NodeKey1).X;
                float cornice3y = Collections.Nodes.Get(v.NodeKey1).Y;
                // ccmedio is the midpoint of corner nodes 2 and 1 in plan, so halfSpan1 is half the
                // distance between them. For example, corners 400 apart give halfSpan1 = 200.
                float ccmedioy = (cornice1x + cornice3x) / 2;
                float ccmedioz = (cornice1y + cornice3y) / 2;
                float halfSpan1 = Matematics.Operations.sqrt(Matematics.Operations.sq(cornice1x - ccmedioy) + Matematics.Operations.sq(cornice1y - ccmedioz));
                // The springing angle is atand(2·rise/half-edge), but it is never below
                // VaultBaseAngle1. For example, with rise 200 and half-edge 200, atand(2) = 63.4°.
                // With the default angle of 90, the result is 90.
                float thetat1 = Math.Max(Matematics.Operations.Atand(2 * MaterialSlabThickness / halfSpan1), _vaultBaseAngle1);
                v.SetVaultProperties(_masonryMaterialKey, MaterialSlabThickness, MaterialSlabThickness, thetat1, thetat1, ThicknessLawEnum.Linear, _VaultThicknessBase, _vaultThicknessChiave);
                Vector3 e1 = Collections.Nodes.Get(v.NodeKey2).Point - Collections.Nodes.Get(v.NodeKey1).Point;
                e1.Normalize();
                Vector3 e3 = Vector3.UnitZ;
                Vector3 e2 = Vector3.Cross(e3, e1);
                Vector3 pointu = Collections.Nodes.Get(v.NodeKey1).Point;
                v.ReferenceSystem.Set(e1, e2, e3, pointu);
                v.LayerKey = Collections.Layers.LayerCurrent;
                Collections.BarrelVaults.Insert(v);
                ClearTempNodes();
                ModelOperations.UpdateComputationalModel();
            }
            return ret;
        }
        private static bool TryAddBarrelVaultBy4Point(ref Collections Collections)
        {
            bool ret = false;
            if (_nodes.Count == 4)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                BarrelVault v = new BarrelVault();
                v.NodeKeys = new int[4];
                int i = 0;
                float Cornice1 = (_nodes.Collection[2].Point - _nodes.Collection[1].Point).Length() / 2.0f;
                float Cornice2 = (_nodes.Collection[3].Point - _nodes.Collection[4].Point).Length() / 2.0f;
                float theta1;
                float theta2;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }

                    v.NodeKeys[i++] = nd.Key;
                }

                float cornice1x = Collections.Nodes.Get(v.NodeKey2).X;
                float cornice1y = Collections.Nodes.Get(v.NodeKey2).Y;
                float cornice2x = Collections.Nodes.Get(v.NodeKey3).X;
                float cornice2y = Collections.Nodes.Get(v.NodeKey3).Y;
                float cornice3x = Collections.Nodes.Get(v.NodeKey1).X;
                float cornice3y = Collections.Nodes.Get(v.NodeKey1).Y;
                float cornice4x = Collections.Nodes.Get(v.NodeKey4).X;
                float cornice4y = Collections.Nodes.Get(v.NodeKey4).Y;
                float ccmedioy = (cornice1x + cornice3x) / 2;
                float ccmedioz = (cornice1y + cornice3y) / 2;
                float halfSpan1 = Matematics.Operations.sqrt(Matematics.Operations.sq(cornice1x - ccmedioy) + Matematics.Operations.sq(cornice1y - ccmedioz));
                float rigelmedioy1 = (cornice2x + cornice4x) / 2;
                float rigelmedioz1 = (cornice2y + cornice4y) / 2;
                float halfSpan2 = Matematics.Operations.sqrt(Matematics.Operations.sq(cornice2x - rigelmedioy1) + Matematics.Operations.sq(cornice2y - rigelmedioz1));
                // The two sides are handled independently. Side 1 uses corners 1 and 2 with
                // VaultBaseAngle1, and side 2 uses corners 3 and 4 with VaultBaseAngle2.
                theta1 = Math.Max(Matematics.Operations.Atand(2 * Cornice1 / halfSpan1), _vaultBaseAngle1);
                theta2 = Math.Max(Matematics.Operations.Atand(2 * Cornice2 / halfSpan2), _vaultBaseAngle2);
                // A negative signed area means the corners were picked clockwise in plan.
                // Reversing the four keys makes the order anticlockwise before the properties and
                // reference system are read from them.
                if (Matematics.Operations.Area(cornice3x, cornice3y, cornice1x, cornice1y, cornice2x, cornice2y, cornice4x, cornice4y, false) < 0)
                {
                    int[] copyarray = v.NodeKeys.ToArray();
                    v.NodeKeys[0] = copyarray[3];
                    v.NodeKeys[1] = copyarray[2];
                    v.NodeKeys[2] = copyarray[1];
                    v.NodeKeys[3] = copyarray[0];
                }

                v.SetVaultProperties(_masonryMaterialKey, Cornice1, Cornice2, theta1, theta2, ThicknessLawEnum.Linear, _VaultThicknessBase, _vaultThicknessChiave);
                Vector3 e1 = Collections.Nodes.Get(v.NodeKey2).Point - Collections.Nodes.Get(v.NodeKey1).Point;
                e1.Normalize();
                Vector3 e3 = Vector3.UnitZ;
                Vector3 e2 = Vector3.Cross(e3, e1);
                Vector3 pointu = Collections.Nodes.Get(v.NodeKey1).Point;
                v.ReferenceSystem.Set(e1, e2, e3, pointu);
                v.LayerKey = Collections.Layers.LayerCurrent;
                Collections.BarrelVaults.Insert(v);
                ClearTempNodes();
                ModelOperations.UpdateComputationalModel();
                ret = true;
            }
            return ret;
        }
        private static bool TryAddBarrelVaultBy8Point(ref Collections Collections)
        {
            bool ret = false;
            if (_nodes.Count == 8)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                BarrelVault v = new BarrelVault();
                v.NodeKeys = new int[4];
                float radq;
                float theta1z = 0;
                float theta1x = 0;
                float theta2z = 0;
                float theta2x = 0;
                float z0 = 0;
                Node n1 = null, n2 = null, n3 = null, n4 = null;
                Vector3 vec;
                Vector3 vec2;
                int n = 0;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    // Only the first four picks become vault corners. Picks 5 to 8 only supply
                    // rises and angles and are never inserted in the model.
                    if (n < 4)
                    {
                        if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                        {
                            nd.LayerKey = LayerKey;
                            nd.SetAsGeometric(true);
                            Collections.Nodes.Insert(nd);
                        }
                        v.NodeKeys[n] = nd.Key;
                    }

                    n += 1;
                    if (n == 1)
                    {
                        n1 = nd;
                    }

                    // z0 is reset on every pass, but it always holds the Z of the first pick.
                    // Every rise is relative to that level.
                    z0 = n1.Z;
                    if (n == 2)
                    {
                        n2 = nd;
                    }

                    if (n == 3)
                    {
                        n3 = nd;
                    }

                    if (n == 4)
                    {
                        n4 = nd;
                    }

                    // The fifth pick sets the rise on side 1, measured from the Z of the first
                    // node. A pick below that node gives a rise of 0, never a negative value.
                    if (n == 5)
                    {
                        theta1z = Math.Max(0, nd.Z - z0);
                    }

                    if (n == 6)
                    {
                        vec2 = n2.Point - n1.Point;
                        float vec2lenght = vec2.Length();
                        vec2.Normalize();
                        vec = nd.Point - n1.Point;
                        float vecdotvec2 = Vector3.Dot(vec, vec2);
                        // This is the springing angle in radians: atan(2·rise/span) plus 0.01π
                        // (1.8°) of margin. For example, with a rise of 100 and a span of 400,
                        // atan(0.5) = 0.4636 rad, so radq = 0.4636 + 0.0314 = 0.495 rad.
                        radq = (float)(Math.Atan(2 * theta1z / vec2lenght) + Math.PI * 0.01);
                        if (vecdotvec2 > 0)
                        {
                            // A sixth pick in front of the first node along the span gives the
                            // slope of the pick. That slope is used only if it is steeper than
                            // radq.
                            theta1x = (float)Math.Max(radq, Math.Atan(vec.Z / vecdotvec2));
                        }
                        else
                        {
                            // A pick behind or level with the first node along the span is treated
                            // as vertical when it is above, and as the minimum angle when it is
                            // not.
                            if (vec.Z > 0)
                            {
                                theta1x = (float)(Math.PI * 0.5);
                            }
                            else
                            {
                                theta1x = radq;
                            }
                        }
                    }

                    // The seventh and eighth picks repeat the fifth and sixth for side 2. They are
                    // measured from the fourth node along the span from node 4 to node 3.
                    if (n == 7)
                    {
                        theta2z = Math.Max(0, nd.Z - z0);
                    }

                    if (n == 8)
                    {
                        vec2 = n3.Point - n4.Point;
                        float vec2lenght = vec2.Length();
                        vec2.Normalize();
                        vec = nd.Point - n4.Point;
                        float vecdotvec2 = Vector3.Dot(vec, vec2);
                        radq = (float)(Math.Atan(2 * theta2z / vec2lenght) + Math.PI * 0.01);
                        if (vecdotvec2 > 0)
                        {
                            theta2x = (float)Math.Max(radq, Math.Atan(vec.Z / vecdotvec2));
                        }
                        else
                        {
                            if (vec.Z > 0)
                            {
                                theta2x = (float)(Math.PI * 0.5);
                            }
                            else
                            {
                                theta2x = radq;
                            }
                        }
                    }
                }
                float cornice1x = Collections.Nodes.Get(v.NodeKey2).X;
                float cornice1y = Collections.Nodes.Get(v.NodeKey2).Y;
                float cornice2x = Collections.Nodes.Get(v.NodeKey3).X;
                float cornice2y = Collections.Nodes.Get(v.NodeKey3).Y;
                float cornice3x = Collections.Nodes.Get(v.NodeKey1).X;
                float cornice3y = Collections.Nodes.Get(v.NodeKey1).Y;
                float cornice4x = Collections.Nodes.Get(v.NodeKey4).X;
                float cornice4y = Collections.Nodes.Get(v.NodeKey4).Y;

                float ccmedioy = (cornice1x + cornice3x) / 2;
                float ccmedioz = (cornice1y + cornice3y) / 2;
                float halfSpan1 = Matematics.Operations.sqrt(Matematics.Operations.sq(cornice1x - ccmedioy) + Matematics.Operations.sq(cornice1y - ccmedioz));

                float rigelmedioy1 = (cornice2x + cornice4x) / 2;
                float rigelmedioz1 = (cornice2y + cornice4y) / 2;
                float halfSpan2 = Matematics.Operations.sqrt(Matematics.Operations.sq(cornice2x - rigelmedioy1) + Matematics.Operations.sq(cornice2y - rigelmedioz1));
                float thetat1 = Math.Max(Matematics.Operations.Atand(2 * theta1z / halfSpan1), _vaultBaseAngle1);
                float thetat2 = Math.Max(Matematics.Operations.Atand(2 * theta2z / halfSpan2), _vaultBaseAngle2);
                // thetat1 and thetat2 are in degrees and theta1x and theta2x still in radians.
                if (theta1x * Operations.rad2deg <= thetat1)
                {
                    theta1x = (thetat1 + 1) * Operations.deg2rad;
                }

                if (theta2x * Operations.rad2deg <= thetat2)
                {
                    theta2x = (thetat2 + 1) * Operations.deg2rad;
                }

                // The same winding rule applies as in the four-point vault, once the picks have
                // been reduced to the four corners.
                if (Matematics.Operations.Area(cornice3x, cornice3y, cornice1x, cornice1y, cornice2x, cornice2y, cornice4x, cornice4y, false) < 0)
                {
                    int[] copyarray = v.NodeKeys.ToArray();
                    v.NodeKeys[0] = copyarray[3];
                    v.NodeKeys[1] = copyarray[2];
                    v.NodeKeys[2] = copyarray[1];
                    v.NodeKeys[3] = copyarray[0];
                }
                // Operations.rad2deg is 180/π, so this converts the angles from radians to degrees before
                // they reach SetVaultProperties. For example, π/2 rad becomes 90.
                theta1x = theta1x * Operations.rad2deg;
                theta2x = theta2x * Operations.rad2deg;
                v.SetVaultProperties(_masonryMaterialKey, theta1z, theta2z, theta1x, theta2x, ThicknessLawEnum.Linear, _VaultThicknessBase, _vaultThicknessChiave);
                v.LayerKey = Collections.Layers.LayerCurrent;
                Collections.BarrelVaults.Insert(v);
                ClearTempNodes();
                ModelOperations.UpdateComputationalModel();
                ret = true;
            }
            return ret;
        }
        public static int TryAddGeometryFrameBy2Point(ref Collections Collections, Vector3 p1, Vector3 p2, int beamColumnTemplateKey, FrameSectionAlignmentEnum align, float rigidOffset1, float rigidOffset2)
        {
            int key = 0;
            AddNodeInNodes(ref Collections, p1);
            AddNodeInNodes(ref Collections, p2);
            if (_nodes.Count == 2)
            {
                int layerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                GeometryFrame frm = new GeometryFrame(align, FrameLocalAxis, 0f, 0f);
                frm.NodeKeys = new int[2];
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j;
                Vector3 k;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = layerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        origine = nx.Point;
                        i = -nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    frm.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                j = Vector3.Cross(Vector3.UnitZ, i);
                // A vertical member makes cross(Z, i) vanish, so the Y axis is used as the
                // fallback for j.
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                k = Vector3.Cross(i, j);
                k.Normalize();
                frm.ReferenceSystem.Set(i, j, k, origine);
                frm.LocalAxesAngle = 0f;
                // Frames placed from code use the offsets passed in as custom rigid links. Frames
                // placed by click use the shared offsets without the custom flag.
                frm.CustomRigidLink1 = true;
                frm.CustomRigidLink2 = true;
                frm.RigidLink1 = rigidOffset1;
                frm.RigidLink2 = rigidOffset2;
                frm.BeamColumnTemplateKey = beamColumnTemplateKey;
                frm.LayerKey = Collections.Layers.LayerCurrent;
                GeometryFrameOperations.AddInCollection(ref Collections, frm);
                key = frm.Key;
                ClearTempNodes();
            }
            return key;
        }
        private static void TryAddGeometryFrameBy2Point(ref Camera camera, ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                // Element events are suspended while the frame is assembled and resumed before the
                // model update.
                Element.SuspendEvents = true;
                int layerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    layerKey = layerKeyTemplate.Value;
                }

                Node lastn = _nodes.LastNode();
                GeometryFrame frm = new GeometryFrame(FrameEndIAlignment, FrameLocalAxis, 0f, 0f);
                frm.NodeKeys = new int[2];
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j;
                Vector3 k;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = layerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        origine = nx.Point;
                        i = -nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    frm.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                j = Vector3.Cross(Vector3.UnitZ, i);
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                k = Vector3.Cross(i, j);
                k.Normalize();
                frm.ReferenceSystem.Set(i, j, k, origine);
                frm.LocalAxesAngle = 0f;
                frm.RigidLink1 = _rigidOffset1;
                frm.RigidLink2 = _rigidOffset2;
                frm.CustomRigidLink1 = false;
                frm.CustomRigidLink2 = false;
                frm.BeamColumnTemplateKey = _beamColumnTemplateKey;
                frm.LayerKey = Collections.Layers.LayerCurrent;
                GeometryFrameOperations.AddInCollection(ref Collections, frm);
                Element.SuspendEvents = false;
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                _nodes.Collection.TryAdd(_nodes.newKey, lastn);
            }
        }
        private static void TryAddGeometryFrameBy1Point(ref Camera Camera, ref Collections Collections)
        {
            if (_nodes.Count == 1)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.LastNode();
                Objects.Object.GridCoordinate StoreyBottom = new Objects.Object.GridCoordinate();
                Objects.Object.GridCoordinate StoreyTop = new Objects.Object.GridCoordinate();
                if (Camera.ViewDirection == ViewDirectionEnum.View3D)
                {
                    StoreyBottom = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, true);
                    StoreyTop = ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, false);
                }
                else if(ViewDirectionManager.Is3Dview(Camera.ViewDirection))
                {
                    StoreyBottom = ModelGridOperations.GetGridCoordinateEqualOrLowerThan(Collections, DirectionEnum.Z, n0.Z);
                    StoreyTop = ModelGridOperations.GetGridCoordinateUpperThan(Collections, DirectionEnum.Z, n0.Z);
                }
                if (StoreyTop.Coordinate <= StoreyBottom.Coordinate)
                {
                    return;
                }

                Vector3 n1point;
                // A base picked on the bottom level rises to the top level. Any other Z drops to
                // the bottom level.
                if (n0.Z == StoreyBottom.Coordinate)
                {
                    n1point = new Vector3(n0.X, n0.Y, StoreyTop.Coordinate);
                }
                else
                {
                    n1point = new Vector3(n0.X, n0.Y, StoreyBottom.Coordinate);
                }
                // A true result means the new end snapped to an existing node. The base is then
                // moved under it so that the pillar stays vertical.
                if (AddNodeInNodes(ref Collections, n1point))
                {
                    Node n1 = _nodes.LastNode();
                    n0.X = n1.X;
                    n0.Y = n1.Y;
                }
                GeometryFrame geometryFrame = new GeometryFrame(FrameEndIAlignment, FrameLocalAxis, 0f, 0f);
                geometryFrame.NodeKeys = new int[2];
                int n_x = 0;
                Vector3 i = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    n_x += 1;
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    switch (n_x)
                    {
                        case 1:
                            {
                                // The keys are stored in reverse. The computed end becomes node 0,
                                // and the picked node becomes node 1.
                                geometryFrame.NodeKeys[1] = nx.Key;
                                i = nx.Point;
                                Vector3 origine = nx.Point;
                                break;
                            }

                        case 2:
                            {
                                geometryFrame.NodeKeys[0] = nx.Key;
                                i -= nx.Point;
                                break;
                            }
                    }
                }
                i.Normalize();
                Vector3 j = Vector3.Cross(Vector3.UnitZ, i);
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                Vector3 k = Vector3.Cross(i, j);
                k.Normalize();
                // A zero-length pillar is rejected, and the picks are cleared so that the user
                // starts over.
                if (GeometryFrameOperations.GetLength(ref Collections, geometryFrame) == 0f)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("GeometryFrame has zero length!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                    ClearTempNodes();
                    return;
                }

                geometryFrame.LocalAxesAngle = 0f;
                geometryFrame.BeamColumnTemplateKey = _beamColumnTemplateKey;
                geometryFrame.LayerKey = Collections.Layers.LayerCurrent;
                GeometryFrameOperations.AddInCollection(ref Collections, geometryFrame);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
            }
        }
        public static bool TryAddGeometryPointRestraintBy1Point(ref Collections Collections, Vector3 p)
        {
            AddNodeInNodes(ref Collections, p);
            if (_nodes.Count == 1)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Collection.Last().Value;
                if (!Collections.Nodes.Collection.ContainsKey(n0.Key))
                {
                    n0.LayerKey = LayerKey;
                    n0.SetAsGeometric(true);
                    Collections.Nodes.Insert(n0);
                }

                GeometryPointRestraint nctc = new GeometryPointRestraint(n0.Key);
                nctc.H = _RestraintH;
                // A restraint on a node that already has one is refused. The method still returns
                // true, so the pick is consumed.
                if (GeometryPointRestraintOperations.CatchSame(Collections, nctc))
                {
                    MessageBoxWindow.Show("PointRestraint is coincident with another existing PointRestraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    ClearTempNodes();
                    return true;
                }
                nctc.LayerKey = Collections.Layers.LayerCurrent;
                Collections.GeometryPointRestraints.Insert(nctc);
                Objects.Object.GroupObjects goThrust = new Objects.Object.GroupObjects();
                goThrust.Name = "Point restraint (" + nctc.Key.ToString() + ")  thrust";
                // Every restraint gets a group object that collects its thrust.
                GroupObjectOperations.AddInCollection(PathSessionDir, ref Collections, goThrust, 0, false);
                nctc.KeyGroupObjects = goThrust.Key;
                ClearTempNodes();
                return true;
            }
            return false;
        }
        private static bool TryAddGeometryPointRestraintBy1Point(ref Collections Collections)
        {
            if (_nodes.Count == 1)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Collection.Last().Value;
                if (!Collections.Nodes.Collection.ContainsKey(n0.Key))
                {
                    n0.LayerKey = LayerKey;
                    n0.SetAsGeometric(true);
                    Collections.Nodes.Insert(n0);
                }

                GeometryPointRestraint nctc = new GeometryPointRestraint(n0.Key);
                nctc.H = _RestraintH;
                if (GeometryPointRestraintOperations.CatchSame(Collections, nctc))
                {
                    MessageBoxWindow.Show("PointRestraint is coincident with another existing PointRestraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    ClearTempNodes();
                    return true;
                }
                nctc.LayerKey = Collections.Layers.LayerCurrent;
                Collections.GeometryPointRestraints.Insert(nctc);
                Objects.Object.GroupObjects goThrust = new Objects.Object.GroupObjects();
                goThrust.Name = "Point restraint (" + nctc.Key.ToString() + ")  thrust";
                GroupObjectOperations.AddInCollection(PathSessionDir, ref Collections, goThrust, 0, false);
                nctc.KeyGroupObjects = goThrust.Key;
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                return true;
            }
            return false;
        }
        public static void TryAddGeometryLineRestraintBy2Points(ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node lastn = _nodes.LastNode();
                GeometryLineRestraint rel = new GeometryLineRestraint();
                int n_x = 0;
                Vector3 i = Vector3.Zero;
                Vector3 direction = Vector3.UnitZ;
                Vector3 j = Vector3.Zero;
                Vector3 origine = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }

                    if (n_x == 0)
                    {
                        origine = nx.Point;
                        i = -nx.Point;
                    }
                    else if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    rel.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                // A line parallel to Z uses Y as its reference direction, so that the cross
                // products below do not collapse.
                if (Math.Abs(Vector3.Dot(i, direction)) == 1f)
                {
                    direction = Vector3.UnitY;
                }

                // j is normal to the vertical plane that contains the line. It becomes the third
                // axis and the normal at both ends.
                j = Vector3.Cross(i, direction);
                direction = Vector3.Cross(j, i);
                rel.ReferenceSystem.Set(i, direction, j, origine);
                rel.SetNormal(0, j);
                rel.SetNormal(1, j);
                rel.H = _RestraintH;
                rel.B = _RestraintB;
                // The defaults are cloned so that later edits of RestraintK do not change
                // restraints already placed.
                rel.K = (_RestraintK.Clone() as Double[]);
                if (GeometryLineRestraintOperations.CatchSame(Collections, rel))
                {
                    MessageBoxWindow.Show("GeometryLineRestraint is coincident with another existing GeometryLineRestraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    ClearTempNodes();
                    return;
                }
                rel.LayerKey = Collections.Layers.LayerCurrent;
                GeometryLineRestraintOperations.AddInCollection(ref Collections, rel);

                Objects.Object.GroupObjects goThrust = new Objects.Object.GroupObjects();
                goThrust.Name = "Ground beam (" + rel.Key.ToString() + ")  thrust";
                GroupObjectOperations.AddInCollection(PathSessionDir, ref Collections, goThrust, 0, false);
                rel.KeyGroupObjects = goThrust.Key;

                // The line restraint is meshed at once. If it found no element to restrain, it is
                // deleted and only its end node is kept for a new try.
                SortedList<int, Element> meshedElements = GeometryLineRestraintOperations.Mesh(default(CancellationToken), Collections, rel);
                ModelMesher.TaskUpdateModelGeometry taskUpdate = new ModelMesher.TaskUpdateModelGeometry();
                taskUpdate.tempGeometryElement = rel;
                taskUpdate.StartUpdate(Collections, meshedElements, true, false, false, false, false, false, true, false, false, false, false, false, false, false, false, false, false);

                rel.IsGeometryModified = false;
                if (rel.RestraintKeys.Count() == 0)
                {
                    // This uses the node held under key 1 of the temporary list.
                    Node last = _nodes[1];
                    MessageBoxWindow.Show("Unable to add this GeometryLineRestraint because there aren't elements near to this or the face is not plane", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    GeometryLineRestraintOperations.Delete(Collections, rel);
                    ClearTempNodes();
                    _nodes.Collection.TryAdd(_nodes.newKey, last);
                    return;
                }
                ClearTempNodes();
                _nodes.Collection.TryAdd(_nodes.newKey, lastn);
            }
        }
        private static void TryAddSurfaceRestraintBy4Points(ref Collections Collections)
        {
            if (_nodes.Count == 4)
            {

                // All four picks must share a plane. If they do not, they are discarded together.
                if (!Matematics.Operations.SamePlane(_nodes.GetArray()))
                {
                    MessageBoxWindow.Show("Unable to input SurfaceRestraint: Points are not in same plane", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    ClearTempNodes();
                    return;
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                SurfaceRestraint surfaceRestraint = new SurfaceRestraint();
                int n_x = 0;
                Vector3 i = Vector3.Zero;
                Vector3 direction = Vector3.UnitZ;
                Vector3 j = Vector3.Zero;
                Vector3 origine = Vector3.Zero;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        origine = nx.Point;
                        i = -nx.Point;
                    }
                    else if (n_x == 1)
                    {
                        // i runs from pick 1 to pick 2, and the provisional normal direction from
                        // pick 2 to pick 3. Both are re-orthogonalised below.
                        i += nx.Point;
                        direction -= nx.Point;
                    }
                    else if (n_x == 2)
                    {
                        direction += nx.Point;
                    }

                    surfaceRestraint.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                direction.Normalize();
                j = Vector3.Cross(direction, i);
                direction = Vector3.Cross(i, j);
                surfaceRestraint.ReferenceSystem.Set(i, j, direction, origine);
                if (SurfaceRestraintOperations.CatchSame(Collections, surfaceRestraint))
                {
                    MessageBoxWindow.Show("SurfaceRestraint is coincident with another existing SurfaceRestraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    ClearTempNodes();
                    return;
                }
                surfaceRestraint.LayerKey = Collections.Layers.LayerCurrent;
                surfaceRestraint.H = _RestraintH;
                surfaceRestraint.K = _RestraintK.Clone() as Double[];

                SurfaceRestraintOperations.AddInCollection(ref Collections, surfaceRestraint);

                Objects.Object.GroupObjects goThrust = new Objects.Object.GroupObjects();
                goThrust.Name = "Surface restraint (" + surfaceRestraint.Key.ToString() + ")  thrust";
                GroupObjectOperations.AddInCollection(PathSessionDir, ref Collections, goThrust, 0, false);
                surfaceRestraint.KeyGroupObjects = goThrust.Key;
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
            }
        }
        /// <summary>
        /// The four picks of TryAddDomeBy4Points and a fifth on the base plane, whose distance from
        /// the centre is the second plan radius (Ray2, along e2).
        /// </summary>
        private static bool TryAddDomeBy5Points(ref Camera camera, ref Collections collections)
        {
            if (_nodes.Count == 5)
            {
                Vector3 point5 = _nodes.Get(5).Point;
                point5.Z = _nodes.Get(1).Z;
                _nodes.RemoveByKey(5);
                return TryAddDomeBy4Points(ref camera, ref collections, (point5 - _nodes.Get(1).Point).Length());
            }
            return false;
        }
        private static bool TryAddDomeBy4Points(ref Camera camera, ref Collections collections, float Ray2 = 0)
        {
            if (_nodes.Count == 4)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Get(1);
                Node n1 = _nodes.Get(2);
                Node n2 = _nodes.Get(3);
                Node n3 = _nodes.Get(4);
                Vector3 point1 = n1.Point;
                point1.Z = n0.Z;
                Vector3 point2 = n0.Point + ((n2.Point.Z - n0.Z) * Vector3.UnitZ);

                Dome dome = new Dome();
                dome.ThicknessBottom = _domeThickness;
                dome.ThicknessTop = _domeThickness;
                dome.Ray1 = (n0.Point - point1).Length();
                dome.Ray2 = Ray2 > 0 ? Ray2 : dome.Ray1;
                dome.Ray3 = (point2 - n0.Point).Length();
                dome.QuadLengthMax = Mesher.DomeMesher.QuadLengthMax;
                dome.QuadNumMinHorizontal = Mesher.DomeMesher.QuadNumMinHorizontal;
                dome.QuadNumMinVertical = Mesher.DomeMesher.QuadNumMinVertical;
                Vector3 e1 = n1.Point - n0.Point;
                e1.Normalize();
                Vector3 e2 = Vector3.Cross(Vector3.UnitZ, e1);
                dome.ReferenceSystem.Set(e1, e2, Vector3.UnitZ, n0.Point);
                // z3 is the distance from the centre to the fourth pick, and Ray3 is the height
                // picked with the third point. A dome with z3 equal to Ray3 is a full hemisphere,
                // and its top is raised by the thickness.
                float z3 = (n0.Point - n3.Point).Length();
                if (z3 == dome.Ray3)
                {
                    dome.Zsup = z3 + dome.ThicknessTop;
                }
                else
                {
                    dome.Zsup = z3;
                    if (z3 < dome.Ray3)
                    {
                        point2 = n0.Point + (dome.Zsup * Vector3.UnitZ);
                    }
                }
                float alfa;
                // alfa is the angle at which the dome is cut. For example, with Ray3 = 300 and z3
                // = 150, alfa = asin(0.5) = 30°. The upper ring then has a radius of Ray1·cos 30°
                // = 0.866·Ray1. If z3 is larger than Ray3, alfa is π/2.
                if (z3 > dome.Ray3)
                {
                    alfa = (float)(Math.PI / 2);
                }
                else if (z3 > 0)
                {
                    alfa = (float)Math.Asin(z3 / dome.Ray3);
                }
                else
                {
                    alfa = 0;
                }

                float rad = dome.Ray1 * (float)Math.Cos(alfa);
                float rad2 = dome.Ray2 * (float)Math.Cos(alfa);
                // The picked nodes are replaced by the nodes the dome stores: the centre, the top
                // centre, four base points on ±e1 and ±e2, and, if present, four ring points. Only
                // the centre node object is kept.
                _nodes.Clear();
                _nodes.Collection.TryAdd(1, n0);
                AddNodeInNodes(ref collections, point2);
                AddNodeInNodes(ref collections, n0.Point + (dome.Ray1 * e1));
                AddNodeInNodes(ref collections, n0.Point - (dome.Ray1 * e1));
                AddNodeInNodes(ref collections, n0.Point + (dome.Ray2 * e2));
                AddNodeInNodes(ref collections, n0.Point - (dome.Ray2 * e2));
                // Four extra nodes for the upper ring are added only when the dome is cut below
                // its crown, that is, when the ring radius is smaller than Ray1.
                if (rad < dome.Ray1)
                {
                    AddNodeInNodes(ref collections, point2 + (rad * e1));
                    AddNodeInNodes(ref collections, point2 - (rad * e1));
                    AddNodeInNodes(ref collections, point2 + (rad2 * e2));
                    AddNodeInNodes(ref collections, point2 - (rad2 * e2));
                }
                int n_x = 0;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        collections.Nodes.Insert(nx);
                    }

                    dome.NodeKeys[n_x++] = nx.Key;
                }
                dome.MaterialKey = _masonryMaterialKey;
                dome.LayerKey = collections.Layers.LayerCurrent;
                collections.Domes.Insert(dome);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                return true;
            }
            return false;
        }
        private static bool TryAddDomeBy4Points2(ref Collections collections)
        {
            if (_nodes.Count == 4)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Get(1);
                Node n1 = _nodes.Get(2);
                Node n2 = _nodes.Get(3);
                Node n3 = _nodes.Get(4);
                Vector3 point1 = n1.Point;
                point1.Z = n0.Z;
                Vector3 point2 = n0.Point + ((n2.Point.Z - n0.Z) * Vector3.UnitZ);
                float H = (n3.Point - point2).Length();
                Dome dome = new Dome();
                dome.ThicknessBottom = _domeThickness;
                dome.ThicknessTop = _domeThickness;
                dome.Ray1 = (n0.Point - point1).Length();
                dome.Ray2 = dome.Ray1;
                dome.QuadLengthMax = Mesher.DomeMesher.QuadLengthMax;
                dome.QuadNumMinHorizontal = Mesher.DomeMesher.QuadNumMinHorizontal;
                dome.QuadNumMinVertical = Mesher.DomeMesher.QuadNumMinVertical;
                float z3 = 0;
                float alfa = 0;
                float dz = (n0.Point - point2).Length();
                // alfa = acos(H/Ray1), where H is the distance from the top centre to the fourth
                // pick. A pick farther out than Ray1 gives π/2.
                if (H > dome.Ray1)
                {
                    alfa = (float)(Math.PI / 2);
                }
                else
                {
                    alfa = (float)Math.Acos(H / dome.Ray1);
                }

                // The sphere radius follows from the height: Ray3 = dz / sin(alfa). For example,
                // with Ray1 = 500, H = 300 and dz = 400, alfa = acos(0.6), sin(alfa) = 0.8, and
                // Ray3 = 500.
                if (alfa > 0)
                {
                    z3 = dz / (float)Math.Sin(alfa);
                }
                else
                {
                    z3 = dz;
                    dz = z3 + dome.ThicknessTop;
                }
                dome.Ray3 = z3;
                // Only the π/2 case adds the top thickness to Zsup, in the same way as the
                // full-hemisphere case of the first dome mode.
                if (alfa == (float)(Math.PI / 2))
                {
                    dome.Zsup = dz + dome.ThicknessTop;
                }
                else
                {
                    dome.Zsup = dz;
                }
                Vector3 e1 = n1.Point - n0.Point;
                e1.Normalize();
                Vector3 e2 = Vector3.Cross(Vector3.UnitZ, e1);
                dome.ReferenceSystem.Set(e1, e2, Vector3.UnitZ, n0.Point);
                _nodes.Clear();
                _nodes.Collection.TryAdd(1, n0);
                AddNodeInNodes(ref collections, point2);
                // In this mode the base and ring nodes lie on the global X and Y axes, not on the
                // picked direction.
                AddNodeInNodes(ref collections, n0.Point + (dome.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, n0.Point - (dome.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, n0.Point + (dome.Ray2 * Vector3.UnitY));
                AddNodeInNodes(ref collections, n0.Point - (dome.Ray2 * Vector3.UnitY));
                if (H <= dome.Ray1)
                {
                    AddNodeInNodes(ref collections, point2 + (H * Vector3.UnitX));
                    AddNodeInNodes(ref collections, point2 - (H * Vector3.UnitX));
                    AddNodeInNodes(ref collections, point2 + (H * Vector3.UnitY));
                    AddNodeInNodes(ref collections, point2 - (H * Vector3.UnitY));
                }
                int n_x = 0;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        collections.Nodes.Insert(nx);
                    }

                    dome.NodeKeys[n_x++] = nx.Key;
                }
                dome.MaterialKey = _masonryMaterialKey;
                dome.LayerKey = collections.Layers.LayerCurrent;
                collections.Domes.Insert(dome);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                return true;
            }
            return false;
        }
        private static bool TryAddDrumBy3Points(ref Collections collections)
        {
            if (_nodes.Count == 3)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Get(1);
                Node n1 = _nodes.Get(2);
                Node n2 = _nodes.Get(3);

                // The drum height comes only from the Z of the third pick. Its X and Y are not
                // used.
                Vector3 point2 = n0.Point + ((n2.Point.Z - n0.Z) * Vector3.UnitZ);

                Drum drum = new Drum();
                drum.ThicknessBottom = _drumThickness;
                drum.ThicknessTop = _drumThickness;
                drum.Ray1 = (n0.Point - n1.Point).Length();
                drum.Ray2 = drum.Ray1;
                drum.QuadLengthMax = Mesher.DrumMesher.QuadLengthMax;
                drum.QuadNumMinHorizontal = Mesher.DrumMesher.QuadNumMinHorizontal;
                drum.QuadNumMinVertical = Mesher.DrumMesher.QuadNumMinVertical;
                Vector3 e3 = Vector3.UnitZ;
                Vector3 e1 = n1.Point - n0.Point;
                e1.Normalize();
                Vector3 e2 = Vector3.Cross(e3, e1);
                // The reference system is set with the vertical axis first, followed by the picked
                // radial direction.
                drum.ReferenceSystem.Set(e3, e1, e2, n0.Point);
                // The drum nodes are rebuilt as the base centre, the top centre, and four points
                // on each ring at ±Ray1 and ±Ray2.
                _nodes.Clear();
                _nodes.Collection.TryAdd(1, n0);
                AddNodeInNodes(ref collections, point2);
                AddNodeInNodes(ref collections, n0.Point + (drum.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, n0.Point - (drum.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, n0.Point + (drum.Ray2 * Vector3.UnitY));
                AddNodeInNodes(ref collections, n0.Point - (drum.Ray2 * Vector3.UnitY));
                AddNodeInNodes(ref collections, point2 + (drum.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, point2 - (drum.Ray1 * Vector3.UnitX));
                AddNodeInNodes(ref collections, point2 + (drum.Ray2 * Vector3.UnitY));
                AddNodeInNodes(ref collections, point2 - (drum.Ray2 * Vector3.UnitY));
                int n_x = 0;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        collections.Nodes.Insert(nx);
                    }

                    drum.NodeKeys[n_x++] = nx.Key;
                }
                drum.MaterialKey = _masonryMaterialKey;
                drum.LayerKey = collections.Layers.LayerCurrent;
                collections.Drums.Insert(drum);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                return true;
            }
            return false;
        }
        private static bool TryAddDrumBy4Points(ref Collections collections)
        {
            if (_nodes.Count == 4)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Node n0 = _nodes.Get(1);
                Node n1 = _nodes.Get(2);
                Node n2 = _nodes.Get(3);
                Node n3 = _nodes.Get(4);

                // Here the height comes from the fourth pick.
                Vector3 point2 = n0.Point + ((n3.Point.Z - n0.Z) * Vector3.UnitZ);

                Drum drum = new Drum();
                drum.ThicknessBottom = _drumThickness;
                drum.ThicknessTop = _drumThickness;
                drum.Ray1 = (n0.Point - n1.Point).Length();
                // In the second drum mode the two radii may differ, one measured to each of the
                // second and third picks, which gives an elliptical section.
                drum.Ray2 = (n0.Point - n2.Point).Length();
                drum.QuadLengthMax = Mesher.DrumMesher.QuadLengthMax;
                drum.QuadNumMinHorizontal = Mesher.DrumMesher.QuadNumMinHorizontal;
                drum.QuadNumMinVertical = Mesher.DrumMesher.QuadNumMinVertical;
                Vector3 e3 = Vector3.UnitZ;
                Vector3 e1 = n1.Point - n0.Point;
                e1.Normalize();
                Vector3 e2 = Vector3.Cross(e3, e1);
                drum.ReferenceSystem.Set(e3, e1, e2, n0.Point);
                _nodes.Clear();
                _nodes.Collection.TryAdd(1, n0);
                AddNodeInNodes(ref collections, point2);
                AddNodeInNodes(ref collections, n0.Point + (drum.Ray1 * drum.ReferenceSystem.e2));
                AddNodeInNodes(ref collections, n0.Point - (drum.Ray1 * drum.ReferenceSystem.e2));
                AddNodeInNodes(ref collections, n0.Point + (drum.Ray2 * drum.ReferenceSystem.e3));
                AddNodeInNodes(ref collections, n0.Point - (drum.Ray2 * drum.ReferenceSystem.e3));
                AddNodeInNodes(ref collections, point2 + (drum.Ray1 * drum.ReferenceSystem.e2));
                AddNodeInNodes(ref collections, point2 - (drum.Ray1 * drum.ReferenceSystem.e2));
                AddNodeInNodes(ref collections, point2 + (drum.Ray2 * drum.ReferenceSystem.e3));
                AddNodeInNodes(ref collections, point2 - (drum.Ray2 * drum.ReferenceSystem.e3));
                int n_x = 0;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        collections.Nodes.Insert(nx);
                    }

                    drum.NodeKeys[n_x++] = nx.Key;
                }
                drum.MaterialKey = _masonryMaterialKey;
                drum.LayerKey = collections.Layers.LayerCurrent;
                collections.Drums.Insert(drum);
                ModelOperations.UpdateComputationalModel();
                ClearTempNodes();
                return true;
            }
            return false;
        }
        private static bool TryAddOpeningBy2Point(ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int? LayerKey = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                GeometryPanel geomPan = (GeometryPanel)_elementSelected;
                // Opening coordinates are measured from the first panel node, shifted by DuNode1,
                // along the panel's e1 (Alfa) and e2 (Z) axes.
                Vector3 geomNL_ = Collections.Nodes.Get(geomPan.NodeKeys[0]).Point + geomPan.DuNode1();
                Vector3 ldir = _elementSelected.ReferenceSystem.e1;
                Vector3 Uprime = _elementSelected.ReferenceSystem.e2;
                Node bottomN = _nodes.Collection.First().Value;
                Node topN = _nodes.Collection.Last().Value;
                // The temporary nodes are cleared before validation, so every rejection below also
                // restarts the opening from the first corner.
                _nodes.Clear();
                if (bottomN.Z == topN.Z)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("Unable draw a Opening because window height is zero", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information));
                    // Rejections return true, so the caller treats the attempt as finished and no
                    // partial corner stays pending.
                    return true;
                }
                Vector3 horDist = bottomN.Point - topN.Point;
                horDist.Z = 0f;
                if (horDist.Length() == 0f)
                {
                    JobDialogs.Show(() => MessageBoxWindow.Show("Unable draw a Opening because window width is zero", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information));
                    return true;
                }
                if (!GeometryPanelOperations.CheckIfPointIsInternal(Collections, bottomN.Point))
                {
                    return true;
                }
                if (!GeometryPanelOperations.CheckIfPointIsInternal(Collections, topN.Point))
                {
                    return true;
                }
                float Zbottom;
                float Ztop;
                float Alfa1;
                float Alfa2;
                // The two corners can be picked in any order. The branches make Zbottom belong to
                // the lower pick and Alfa1 to the pick that comes first along e1.
                if (bottomN.Z < topN.Z)
                {
                    Zbottom = Vector3.Dot(bottomN.Point - geomNL_, Uprime);
                    Ztop = Vector3.Dot(topN.Point - geomNL_, Uprime);
                    if (Vector3.Dot(topN.Point - bottomN.Point, ldir) >= 0f)
                    {
                        Alfa1 = Vector3.Dot(bottomN.Point - geomNL_, ldir);
                        Alfa2 = Vector3.Dot(topN.Point - geomNL_, ldir);
                    }
                    else
                    {
                        Alfa1 = Vector3.Dot(topN.Point - geomNL_, ldir);
                        Alfa2 = Vector3.Dot(bottomN.Point - geomNL_, ldir);
                    }
                }
                else
                {
                    Zbottom = Vector3.Dot(topN.Point - geomNL_, Uprime);
                    Ztop = Vector3.Dot(bottomN.Point - geomNL_, Uprime);
                    if (Vector3.Dot(topN.Point - bottomN.Point, ldir) > 0f)
                    {
                        Alfa1 = Vector3.Dot(bottomN.Point - geomNL_, ldir);
                        Alfa2 = Vector3.Dot(topN.Point - geomNL_, ldir);
                    }
                    else
                    {
                        Alfa1 = Vector3.Dot(topN.Point - geomNL_, ldir);
                        Alfa2 = Vector3.Dot(bottomN.Point - geomNL_, ldir);
                    }
                }
                Objects.Opening op = new Objects.Opening();
                op.LayerKey = Collections.Layers.LayerCurrent;
                op.ParentKey = _elementSelected.Key;
                op.ParentTypeElement = _elementSelected.TypeElem;
                op.Zbottom = Zbottom;
                op.Ztop = Ztop;
                op.Alfa1 = Alfa1;
                op.Alfa2 = Alfa2;
                OpeningOperations.AddInCollection(Collections, op);
                ClearTempNodes();
                return true;
            }
            return false;
        }

        private static bool TryAddCylindricalSolid(ref Collections collections)
        {
            // Any number of picks above three is accepted. Every pick except the last is a base
            // vertex, and the last one gives only the height, so each new click re-tests the
            // shape.
            if (_nodes.Count > 3)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Vector3[] punti_base = new Vector3[_nodes.Count - 1];
                Vector3[] punti_tetto = new Vector3[_nodes.Count - 1];
                int n_x = 0;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (n_x < _nodes.Count - 1)
                    {
                        punti_base[n_x++] = nd.Point;
                    }
                }
                Vector3 Gsup = Matematics.Operations.ComputeG(punti_base);
                // Only the first three base vertices define the plane, so the base is assumed to
                // be planar.
                Vector4 plane = Matematics.Operations.GetPlane(punti_base[0], punti_base[1], punti_base[2]);
                Vector3 z = new Vector3(plane.X, plane.Y, plane.Z);
                z.Normalize();
                // h is the signed height of the last pick above the base plane, measured along the
                // plane normal. Its sign decides which side the top face lies on.
                float h = Vector3.Dot(_nodes.Collection.Last().Value.Point - Gsup, z);
                if (h == 0)
                {
                    MessageBoxWindow.Show("Unable draw a Solid because height is zero", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return false;
                }
                else
                {
                    z = z * h; ;
                }

                // The height pick is removed before the top nodes are added, so _nodes holds the
                // base vertices followed by the top vertices in the same order.
                _nodes.RemoveByKey(_nodes.lastKey);
                for (int idx = 0; idx < punti_base.Count(); idx++)
                {
                    punti_tetto[idx] = punti_base[idx] + z;
                    AddNodeInNodes(ref collections, punti_tetto[idx]);
                }
                Solid solid = new Solid();
                solid.NodeKeysInf = new List<int>(Enumerable.Repeat<int>(0, punti_base.Count()));
                solid.NodeKeysSup = new List<int>(Enumerable.Repeat<int>(0, punti_base.Count()));
                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                int pos = 0;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        i = -nd.Point;
                        j = -nd.Point;
                        origine = nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 3)
                    {
                        j += nd.Point;
                    }

                    if (n_x < punti_base.Count())
                    {
                        solid.NodeKeysInf[pos] = nd.Key;
                    }
                    else
                    {
                        solid.NodeKeysSup[pos] = nd.Key;
                    }

                    n_x++;
                    pos++;
                    // Once the base count is reached, pos restarts at 0, so top vertex n lines up
                    // with base vertex n.
                    if (n_x == punti_tetto.Count())
                    {
                        pos = 0;
                    }
                }
                solid.Gsup = Matematics.Operations.ComputeG(punti_tetto);
                solid.Ginf = Matematics.Operations.ComputeG(punti_base);
                solid.G = 0.5f * (solid.Gsup + solid.Ginf);
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                solid.ReferenceSystem.Set(i, j, k, origine);
                solid.LayerKey = collections.Layers.LayerCurrent;
                solid.MaterialKey = _masonryMaterialKey;
                SolidOperations.AddInCollection(ref collections, solid);
                ClearTempNodes();
                // The top face is left as the temporary base, so the next height pick stacks a new
                // solid on this one. The method returns false because the sequence stays open.
                for (int x = 0; x < solid.NodeKeysSup.Count(); x++)
                {
                    _nodes.Collection.TryAdd(_nodes.newKey, collections.Nodes.Get(solid.NodeKeysSup[x]));
                }
                return false;
            }
            return false;
        }
        private static bool TryAddLinkBy2Points(ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Link lin = new Link();
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j;
                Vector3 k;
                foreach (Node nx in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nx.Key))
                    {
                        nx.LayerKey = LayerKey;
                        nx.SetAsGeometric(true);
                        Collections.Nodes.Insert(nx);
                    }
                    if (n_x == 0)
                    {
                        origine = nx.Point;
                        i = -nx.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nx.Point;
                    }

                    lin.NodeKeys[n_x++] = nx.Key;
                }
                i.Normalize();
                j = Vector3.Cross(Vector3.UnitZ, i);
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                k = Vector3.Cross(i, j);
                k.Normalize();
                lin.ReferenceSystem.Set(i, j, k, origine);
                lin.LocalAxesAngle = FrameLocalAxis;
                lin.ParentKey = 0;
                lin.ParentTypeElement = ElementTypeEnum.None;
                lin.LinkType = LinkType;
                lin.StiffnessType1 = StiffnessType1;
                lin.StiffnessType2 = StiffnessType2;
                lin.StiffnessType3 = StiffnessType3;
                lin.StiffnessType4 = StiffnessType4;
                lin.StiffnessType5 = StiffnessType5;
                lin.StiffnessType6 = StiffnessType6;
                lin.Stiffness1 = Stiffness1;
                lin.Stiffness2 = Stiffness2;
                lin.Stiffness3 = Stiffness3;
                lin.Stiffness4 = Stiffness4;
                lin.Stiffness5 = Stiffness5;
                lin.Stiffness6 = Stiffness6;
                lin.LayerKey = Collections.Layers.LayerCurrent;
                LinkOperations.AddInCollection(ref Collections, lin);
                Node last = _nodes.Collection.Last().Value;
                ClearTempNodes();
                // With no elements selected, the end node starts the next link, so clicking chains
                // links. With a selection, the sequence ends and the selection is cleared.
                if (ElementsSelected.Count() == 0)
                {
                    _nodes.Collection.TryAdd(_nodes.newKey, last);
                }
                else
                {
                    ModelSelector.DeSelect();
                    return true;
                }
            }
            return false;
        }

        public static bool TryAddQuad(ref Collections Collections, Vector3[] points, Vector3[] Normals, int MaterialKey)
        {
            for (int i = 0; i < 4; i++)
            {
                AddNodeInNodes(ref Collections, points[i], true);
            }
            // The normals are copied component by component into the shared fields. They last only
            // for this one quad.
            _DefaultNormals = false;
            _Normal1.X = Normals[0].X;
            _Normal1.Y = Normals[0].Y;
            _Normal1.Z = Normals[0].Z;
            _Normal2.X = Normals[1].X;
            _Normal2.Y = Normals[1].Y;
            _Normal2.Z = Normals[1].Z;
            _Normal3.X = Normals[2].X;
            _Normal3.Y = Normals[2].Y;
            _Normal3.Z = Normals[2].Z;
            _Normal4.X = Normals[3].X;
            _Normal4.Y = Normals[3].Y;
            _Normal4.Z = Normals[3].Z;
            return TryAddQuad(ref Collections, MaterialKey);
        }

        private static bool TryAddQuad(ref Collections Collections, int MaterialKey = -1)
        {
            if (_nodes.Count == 4)
            {
                if (MaterialKey < 0)
                {
                    MaterialKey = _masonryMaterialKey;
                }

                int n_x = 0;
                Vector3[] points = new Vector3[4];
                foreach (Node nd in _nodes.Collection.Values)
                {
                    points[n_x++] = nd.Point;
                }

                // The fourth point is tested against the plane of the first three. On failure the
                // tolerance and the measured error are shown, the picks are dropped, and the
                // normals return to their defaults.
                if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(points[0], points[1], points[2]), points[3], out float tolll, out float err))
                {
                    MessageBoxWindow.Show("Unable to perform the input of the quad element: points aren't in same plane! Error = " + err.ToString() + " > Toll = " + tolll.ToString(), Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    ClearTempNodes();
                    _DefaultNormals = true;
                    return true;
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Quad quadElement = HiStrA.Plugins.Manager.Quad();
                quadElement.NodeKeys = new int[4];
                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    // For quads, fibres, vertices and mesh lines, j aims at the third node, the
                    // diagonal corner. It is made orthogonal to i afterwards.
                    if (n_x == 2)
                    {
                        j += nd.Point;
                    }

                    quadElement.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                quadElement.ReferenceSystem.Set(i, j, k, origine);
                if (_SameThickness)
                {
                    quadElement.Thickness = new float[] { _Thickness1, _Thickness1, _Thickness1, _Thickness1 };
                }
                else
                {
                    quadElement.Thickness = new float[] { _Thickness1, _Thickness2, _Thickness3, _Thickness4 };
                }

                // When DefaultNormals is set, all corners share the face normal k. The public
                // TryAddQuad clears that flag so that the caller's normals are used, and every
                // outcome sets it back to true.
                if (_DefaultNormals)
                {
                    quadElement.Normal = new Vector3[] { k, k, k, k };
                }
                else
                {
                    quadElement.Normal = new Vector3[] { _Normal1, _Normal2, _Normal3, _Normal4 };
                }
                quadElement.SetNormalUser();
                quadElement.ParentKey = 0;
                quadElement.ParentTypeElement = ElementTypeEnum.None;
                quadElement.MaterialKey = MaterialKey;
                quadElement.LayerKey = Collections.Layers.LayerCurrent; ;
                quadElement.AddInCollection(true);
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }

        public static bool TryAddFiber(ref Collections Collections, int MaterialKey, object el, int idFace)
        {
            Vector3[] points = null;
            if (el is Quad)
            {
                Quad quad = el as Quad;
                if (quad.VInt == null)
                {
                    quad.Init(true, false);
                }
                // A quad that has not yet been initialised is built first so that the corners of
                // its face can be read.
                points = quad.GetNodeList(idFace).ToArray();
            }
            else if (el is Vertex)
            {
                points = (el as Vertex).GetVertici(idFace);
            }
            else
            {
                return false;
            }
            TryAddFiber(ref Collections, points, MaterialKey);
            return false;
        }

        public static bool TryAddFiber(ref Collections Collections, Vector3[] points, int MaterialKey)
        {
            for (int i = 0; i < 4; i++)
            {
                // Fibres on a face snap only within ToleranceNode, so they reuse the face's own
                // nodes and not nearby ones.
                AddNodeInNodes(ref Collections, points[i], false, Matematics.Operations.ToleranceNode);
            }
            return TryAddFiber(ref Collections, MaterialKey);
        }

        private static bool TryAddFiber(ref Collections Collections, int MaterialKey = -1)
        {
            if (_nodes.Count == 4)
            {
                if (MaterialKey < 0)
                {
                    MaterialKey = _fiberMaterialKey;
                }
                FiberMaterial fiberMaterialPlate = Collections.Templates[MaterialKey] as FiberMaterial;

                int n_x = 0;
                Vector3[] points = new Vector3[4];
                foreach (Node nd in _nodes.Collection.Values)
                {
                    points[n_x++] = nd.Point;
                }

                if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(points[0], points[1], points[2]), points[3], out float tolll, out float err))
                {
                    MessageBoxWindow.Show("Unable to perform the input of the fiber element: points aren't in same plane! Error = " + err.ToString() + " > Toll = " + tolll.ToString(), Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    ClearTempNodes();
                    return true;
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Fiber fiberElement = new Fiber();
                fiberElement.NodeKeys = new int[4];
                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 2)
                    {
                        j += nd.Point;
                    }

                    fiberElement.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                fiberElement.ReferenceSystem.Set(i, j, k, origine);
                // The thickness is taken from the template only when it is a FiberMaterial.
                // Otherwise the element keeps its own default.
                if (fiberMaterialPlate != null)
                {
                    fiberElement.Thickness = fiberMaterialPlate.Thickness;
                }

                fiberElement.ParentKey = 0;
                fiberElement.ParentTypeElement = ElementTypeEnum.None;
                fiberElement.MaterialKey = FiberMaterialKey;
                fiberElement.LayerKey = Collections.Layers.LayerCurrent; ;
                fiberElement.AddInCollection();
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }
        public static bool TryAddSteelBarMeshLine(ref Collections Collections, Vector3[] points, int MaterialKey)
        {
            for (int k = 0; k < 4; k++)
            {
                AddNodeInNodes(ref Collections, points[k], false, Matematics.Operations.ToleranceNode);
            }
            return TryAddSteelBarMeshLine(ref Collections, MaterialKey);
        }
        public static bool TryAddSteelBarMeshLine(ref Collections Collections, int MaterialKey = -1)
        {
            // A mesh line takes three or more nodes. i points toward the second node and j toward
            // the third.
            if (_nodes.Count > 2)
            {
                if (MaterialKey < 0)
                {
                    MaterialKey = _steelMaterialKey;
                }
                var templ = Collections.Templates[MaterialKey];

                int LayerKey = 1;
                // Mesh-line nodes go on the Link layer, not the Node layer.
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Link);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                SteelBarMeshLine smeshline = new SteelBarMeshLine();
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 2)
                    {
                        j += nd.Point;
                    }

                    smeshline.NodeKeys.Add(nd.Key);
                    n_x++;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                smeshline.ReferenceSystem.Set(i, j, k, origine);
                smeshline.MaterialKey = MaterialKey;
                smeshline.LayerKey = Collections.Layers.LayerCurrent; ;
                SteelBarMeshLineOperations.AddInCollection(ref Collections, smeshline, true);
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fiber geometry definition
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="MaterialKey"></param>
        /// <param name="el"></param>
        /// <param name="idFace"></param>
        public static bool TryAddGeometryFiber(ref Collections Collections, int MaterialKey, object el, int idFace)
        {
            Vector3[] points = null;
            if (el is Quad)
            {
                Quad quad = el as Quad;
                if (quad.VInt == null)
                {
                    quad.Init(true, false);
                }
                points = quad.GetNodeList(idFace).ToArray();
            }
            else if (el is Vertex)
            {
                points = (el as Vertex).GetVertici(idFace);
            }
            else
            {
                return false;
            }
            // The caller always gets false. The element itself is added inside the called
            // overload.
            TryAddGeometryFiber(ref Collections, points, MaterialKey);
            return false;
        }
        /// <summary>
        /// Fiber geometry definition
        /// </summary>
        public static bool TryAddGeometryFiber(ref Collections Collections, Vector3[] points, int MaterialKey)
        {
            for (int k = 0; k < 4; k++)
            {
                AddNodeInNodes(ref Collections, points[k], false, Matematics.Operations.ToleranceNode);
            }
            return TryAddGeometryFiber(ref Collections, MaterialKey);
        }

        private static bool TryAddGeometryFiber(ref Collections Collections, int MaterialKey = -1)
        {
            if (_nodes.Count == 4)
            {
                if (MaterialKey < 0)
                {
                    MaterialKey = _fiberMaterialKey;
                }
                FiberMaterial fiberMaterialPlate = Collections.Templates[MaterialKey] as FiberMaterial;

                int n_x = 0;
                Vector3[] points = new Vector3[4];
                foreach (Node nd in _nodes.Collection.Values)
                {
                    points[n_x++] = nd.Point;
                }

                if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(points[0], points[1], points[2]), points[3], out float tolll, out float err))
                {
                    MessageBoxWindow.Show("Unable to perform the input of the fiber element: points aren't in same plane! Error = " + err.ToString() + " > Toll = " + tolll.ToString(), Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    ClearTempNodes();
                    return true;
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                GeometryFiber fiberElement = new GeometryFiber();
                fiberElement.NodeKeys = new int[4];
                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 2)
                    {
                        j += nd.Point;
                    }

                    fiberElement.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                fiberElement.ReferenceSystem.Set(i, j, k, origine);
                if (fiberMaterialPlate != null)
                {
                    fiberElement.Thickness = fiberMaterialPlate.Thickness;
                }

                fiberElement.ParentKey = 0;
                fiberElement.ParentTypeElement = ElementTypeEnum.None;
                fiberElement.MaterialKey = FiberMaterialKey;
                fiberElement.LayerKey = Collections.Layers.LayerCurrent; ;
                GeometryFiberOperations.AddInCollection(ref Collections, fiberElement);
                ClearTempNodes();
                _DefaultNormals = true;
                ModelOperations.UpdateComputationalModel();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Slab geometry written with nodes
        /// </summary>
        public static bool TryAddGeometrySlab(ref Collections Collections, Vector3[] points, int SectionKey, bool update = true)
        {
            // Slab corners snap at the zoom-dependent radius, while fibre corners snap within
            // ToleranceNode.
            for (int k = 0; k < 4; k++)
            {
                AddNodeInNodes(ref Collections, points[k], false, -1);
            }
            return TryAddGeometrySlab(ref Collections, SectionKey, update);
        }

        private static bool TryAddGeometrySlab(ref Collections Collections, int SectionKey = -1, bool update = true)
        {
            if (_nodes.Count == 4)
            {
                if (SectionKey < 0)
                {
                    SectionKey = _slabSectionTemplateKey;
                }

                int n_x = 0;
                Vector3[] points = new Vector3[_nodes.Count];
                foreach (Node nd in _nodes.Collection.Values)
                {
                    points[n_x++] = nd.Point;
                }

                if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(points[0], points[1], points[2]), points[3], out float tolll, out float err))
                {
                    MessageBoxWindow.Show("Unable to perform the input of the GeometrySlab element: points aren't in same plane! Error = " + err.ToString() + " > Toll = " + tolll.ToString(), Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    ClearTempNodes();
                    return true;
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                GeometrySlab quadElement = new GeometrySlab();
                // The offset of 10 is fixed for every slab drawn here.
                quadElement.Offset = 10;
                quadElement.NodeKeys = new List<int>(Enumerable.Repeat<int>(0, _nodes.Count));
                quadElement.Alfa = new List<float>(Enumerable.Repeat<float>(0f, _nodes.Count));

                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                bool FistLenCalculated = true;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    origine += nd.Point;
                    if (n_x == 0)
                    {
                        i = -nd.Point;
                        j = -nd.Point;
                    }
                    else if (n_x == 1)
                    {
                        i += nd.Point;
                    }
                    else if (n_x > 1 & FistLenCalculated)
                    {
                        j += nd.Point;
                        if (Vector3.Dot(i, j) == 0)
                        {
                            j -= nd.Point;
                        }
                        else
                        {
                            FistLenCalculated = false;
                        }
                    }
                    quadElement.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                // As in the plain slab, the origin is the average of the four corners.
                origine /= _nodes.Count;
                quadElement.ReferenceSystem.Set(i, j, k, origine);
                quadElement.SectionKey = SectionKey;
                quadElement.SetOrditura(points);
                quadElement.LayerKey = Collections.Layers.LayerCurrent;
                GeometrySlabOperations.AddInCollection(ref Collections, quadElement);
                if (update)
                {
                    ModelOperations.UpdateComputationalModel();
                }
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Slab template definition
        /// </summary>
        public static bool TryAddSlab(ref Collections Collections, Vector3[] points, int SectionKey)
        {
            // The plain slab accepts any number of vertices, and each one is queued without
            // snapping.
            for (int i = 0, loopTo = points.Count(); i < loopTo; i++)
            {
                AddNodeInNodes(ref Collections, points[i], true);
            }
            return TryAddSlab(ref Collections, SectionKey);
        }

        public static bool TryAddSlab(ref Collections Collections, int SectionKey = -1)
        {
            int nNodes = _nodes.Count;
            if (nNodes > 2)
            {
                if (SectionKey < 0)
                {
                    SectionKey = _slabSectionTemplateKey;
                }

                int n_x = 0;
                Vector3[] points = new Vector3[nNodes];
                foreach (Node nd in _nodes.Collection.Values)
                {
                    points[n_x++] = nd.Point;
                }

                int idx3 = 2;
                // GetPlane gives NaN for collinear points. The third point moves forward until one
                // is found that is not collinear with the first two, and that same index later
                // becomes the j axis.
                Vector4 m = Matematics.Operations.GetPlane(points[0], points[1], points[idx3]);
                while (float.IsNaN(m.X))
                {
                    m = Matematics.Operations.GetPlane(points[0], points[1], points[++idx3]);
                }

                // Every point from the fourth onward must lie on the plane. One point off the
                // plane discards the whole outline.
                for (n_x = 3; n_x < nNodes; n_x++)
                {
                    if (!Matematics.Operations.IsPointInPlane(m, points[n_x], out float tolll, out float err))
                    {
                        MessageBoxWindow.Show("Unable to perform the input of the slab element: points aren't in same plane! Error = " + err.ToString() + " > Toll = " + tolll.ToString(), Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        ClearTempNodes();
                        return true;
                    }
                }

                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Slab by4NodeslabElement = new Slab();
                by4NodeslabElement.NodeKeys = new int[nNodes];
                n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    origine += nd.Point;
                    if (n_x == 0)
                    {
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == idx3)
                    {
                        j += nd.Point;
                    }

                    by4NodeslabElement.NodeKeys[n_x++] = nd.Key;
                }
                // The slab origin is the centroid of the vertices, not the first node. For
                // example, a 400×200 rectangle at the origin gives (200,100,0).
                origine /= nNodes;
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                by4NodeslabElement.ReferenceSystem.Set(i, j, k, origine);
                by4NodeslabElement.ParentKey = 0;
                by4NodeslabElement.ParentTypeElement = ElementTypeEnum.None;
                by4NodeslabElement.SectionKey = SectionKey;
                by4NodeslabElement.LayerKey = Collections.Layers.LayerCurrent;
                by4NodeslabElement.AddInCollection(Collections);
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }
        private static bool TryAddTruss(ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Truss tru = new Truss();
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j;
                Vector3 k;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    tru.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j = Vector3.Cross(Vector3.UnitZ, i);
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                k = Vector3.Cross(i, j);
                k.Normalize();
                tru.ReferenceSystem.Set(i, j, k, origine);
                tru.ParentKey = 0;
                tru.ParentTypeElement = ElementTypeEnum.None;
                tru.MaterialKey = _steelMaterialKey;
                tru.A = _trussArea;
                tru.ResistsCompression = _trussResistsCompression;
                tru.LayerKey = Collections.Layers.LayerCurrent;
                TrussOperations.AddInCollection(ref Collections, tru, true);
                Node last = _nodes.Collection.Last().Value;
                ClearTempNodes();
                // The same chaining rule applies as for links. A truss drawn between selected
                // elements ends the sequence.
                if (ElementsSelected.Count() == 0)
                {
                    _nodes.Collection.TryAdd(_nodes.newKey, last);
                }
                else
                {
                    ElementsSelected.Clear();
                    ModelSelector.DeSelect();
                    return true;
                }
            }
            return false;
        }
        private static bool TryAddFrame(ref Collections Collections)
        {
            if (_nodes.Count == 2)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Frame fra = new Frame();
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j;
                Vector3 k;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    fra.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j = Vector3.Cross(Vector3.UnitZ, i);
                if (j.Length() < DefaultValues.MesherAngularToll)
                {
                    j = Vector3.UnitY;
                }

                k = Vector3.Cross(i, j);
                k.Normalize();
                fra.ReferenceSystem.Set(i, j, k, origine);
                fra.LocalAxesAngle = FrameLocalAxis;
                fra.ParentKey = 0;
                fra.ParentTypeElement = ElementTypeEnum.None;
                // Frames drawn here always have five integration sections.
                fra.NSections = 5;
                fra.SectionTemplateKey = _sectionTemplateKey;
                // The length is measured between the two picks before the temporary nodes are
                // cleared.
                fra.L = (_nodes.Collection.First().Value.Point - _nodes.Collection.Last().Value.Point).Length();
                fra.LayerKey = Collections.Layers.LayerCurrent; ;
                FrameOperations.AddInCollection(fra);
                fra.Status = new FrameState(fra, false);
                Node last = _nodes.Collection.Last().Value;
                ClearTempNodes();
                // The same chaining rule applies. A frame drawn between selected elements ends the
                // sequence.
                if (ElementsSelected.Count() == 0)
                {
                    _nodes.Collection.TryAdd(_nodes.newKey, last);
                }
                else
                {
                    ModelSelector.DeSelect();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a triangular vertex element defined by three picked nodes
        /// </summary>
        public static bool TryAddVertex(ref Collections Collections)
        {
            if (_nodes.Count == 3)
            {
                int LayerKey = 1;
                int? layerKeyTemplate = Collections.Layers.getLayerKey(Tipi.LayerSetting.Node);
                if (layerKeyTemplate.HasValue)
                {
                    LayerKey = layerKeyTemplate.Value;
                }

                Vertex ver = new Vertex();
                ver.NodeKeys = new int[3];
                int n_x = 0;
                Vector3 origine = Vector3.Zero;
                Vector3 i = Vector3.Zero;
                Vector3 j = Vector3.Zero;
                Vector3 k = Vector3.Zero;
                foreach (Node nd in _nodes.Collection.Values)
                {
                    if (!Collections.Nodes.Collection.ContainsKey(nd.Key))
                    {
                        nd.LayerKey = LayerKey;
                        nd.SetAsGeometric(true);
                        Collections.Nodes.Insert(nd);
                    }
                    if (n_x == 0)
                    {
                        origine = nd.Point;
                        i = -nd.Point;
                        j = -nd.Point;
                    }

                    if (n_x == 1)
                    {
                        i += nd.Point;
                    }

                    if (n_x == 2)
                    {
                        j += nd.Point;
                    }

                    ver.NodeKeys[n_x++] = nd.Key;
                }
                i.Normalize();
                j.Normalize();
                k = Vector3.Cross(i, j);
                k.Normalize();
                j = Vector3.Cross(k, i);
                j.Normalize();
                ver.ReferenceSystem.Set(i, j, k, origine);
                // SameThickness applies Thickness1 to every corner and ignores Thickness2 and
                // Thickness3.
                if (_SameThickness)
                {
                    ver.Thickness = new float[] { _Thickness1, _Thickness1, _Thickness1 };
                }
                else
                {
                    ver.Thickness = new float[] { _Thickness1, _Thickness2, _Thickness3 };
                }

                if (_DefaultNormals)
                {
                    ver.Normal = new Vector3[] { k, k, k };
                }
                else
                {
                    ver.Normal = new Vector3[] { _Normal1, _Normal2, _Normal3 };
                }
                ver.SetNormalUser();
                ver.ParentKey = 0;
                ver.ParentTypeElement = ElementTypeEnum.None;
                ver.MaterialKey = _masonryMaterialKey;
                ver.LayerKey = Collections.Layers.LayerCurrent; ;
                ModelManagement.ComputationalElementsOperations.VertexOperations.AddInCollection(ref Collections, ver, true);
                ClearTempNodes();
                _DefaultNormals = true;
                return true;
            }
            return false;
        }

    }
}
