/*
 * Draws the model's vertexes, bridges, solids, steel bar mesh lines, links, truss elements, frames
 * and restraints, in their undeformed shape and, for most types, in a displaced shape. Nearly
 * every method takes the elements of one type that pass a visibility test, returns early when none
 * pass, chooses a fill color, an outline color and a thickness for each element from the type's
 * settings and its selection state, and hands the drawing to that type's operations class or to
 * the element itself. The methods share the class's static state: the device, camera, view type,
 * per-type settings, selection colors and the response scale factor. SetBridgeLoadsPreview instead
 * rebuilds the shared collections' preview list of bridge loads for the load condition being
 * viewed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelLibrary.ComputationalElements;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.ComputationalElements;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{  
    public static partial class ModelDrawer
    { 
        #region Methods

        #region Draw Elements
        /// <summary>
        /// The caller supplies the vertexes, so this method applies no visibility filter of its
        /// own; a null or empty sequence draws nothing. Count() runs the sequence once before the
        /// loop enumerates it again.
        /// </summary>
        private static void DrawVertexes(Collections Collections, IEnumerable<Vertex> myQuery)
        {
            if (myQuery == null || myQuery.Count() == 0) return;

            #region Disegna gli elementi
            Color color = _vertexSettings.Color;
            foreach (Vertex v in myQuery)
            {
                // Disegna il sistema di riferimento
                if (_responseType == ResponseTypeEnum.Mesh && _vertexSettings.LocalAxes) 
                    ModelManagement.ComputationalElementsOperations.VertexOperations.DrawReferenceSystem(ref Collections, v);

                // Vertexes always get the unselected outline color and a thickness of zero;
                // selection changes only the fill color below.
                Color colorLine = _colorNotSelected;
                float bold = 0;

                // The view mode picks the fill color; each listed case assigns it, and the texture
                // case draws the vertex itself.
                switch (_vertexSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        color = _vertexSettings.Color;
                        // A vertex whose MasterElementType is not None is red, and turns blue when
                        // its master key and type are its own key and type.
                        if (v.MasterElementType != ElementTypeEnum.None)
                        {
                            color = Color.Red;

                            // se Model
                            if (v.MasterElementKey ==v.Key && v.MasterElementType == v.TypeElem) color = Color.Blue;
                        }
                        break;
                    case ViewColorElementEnum.byLayer:
                        color = Collections.Layers.Get(v.LayerKey).Color;
                        break;
                    // Exactly one point load whose template exists gives that template's color.
                    // Several loads, or a single load whose template is missing, give the generic
                    // point load color. A null or empty list gives the unloaded color. Example:
                    // two loads with the same template still give _PointLoadSettings.Color.
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pl = LoadElementOperations.GetPointLoadElements(Collections, v);
                        if (pl != null && pl.Count() == 1 && Collections.Templates.ContainsKey(pl[0].IdLoadTemplate)) {
                            color = Collections.Templates[pl[0].IdLoadTemplate].ColorXNA;
                        } else if (pl != null && pl.Count() > 0) {
                            color = _PointLoadSettings.Color;
                        } else {
                            color = _colorUnloadedElement;
                        }
                        break;
                    // Same three-way choice as the point load case, using the vertex's line loads
                    // and the line load color.
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> ll = LoadElementOperations.GetLineLoadElements(Collections, v);
                        if (ll != null && ll.Count() == 1 && Collections.Templates.ContainsKey(ll[0].IdLoadTemplate)) {
                            color = Collections.Templates[ll[0].IdLoadTemplate].ColorXNA;
                        } else if (ll != null && ll.Count() > 0) {
                            color = _LineLoadSettings.Color;
                        } else {
                            color = _colorUnloadedElement;
                        }
                        break;
                    // Same three-way choice again, using the vertex's area loads and the area load
                    // color.
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> al = LoadElementOperations.GetAreaLoadElements(Collections, v);
                        if (al != null && al.Count() == 1 && Collections.Templates.ContainsKey(al[0].IdLoadTemplate)) {
                            color = Collections.Templates[al[0].IdLoadTemplate].ColorXNA;
                        } else if (al != null && al.Count() > 0) {
                            color = _AreaLoadSettings.Color;
                        } else {
                            color = _colorUnloadedElement;
                        }
                        break;
                    // Unlike the load cases, there is no ContainsKey check, so the vertex's
                    // MaterialKey must exist in Templates.
                    case ViewColorElementEnum.byMaterial:
                        color = Collections.Templates[v.MaterialKey].ColorXNA;
                        break;
                    // The texture is found through the material template's IdTexture, so both keys
                    // must exist. The textured Draw overload also takes the device, camera and
                    // texture scale factor.
                    case ViewColorElementEnum.byTexture:
                        TextureF t = Collections.Textures.Collection[Collections.Templates[v.MaterialKey].IdTexture];
                        ModelManagement.ComputationalElementsOperations.VertexOperations.Draw(ref _dev,ref _camera,ref Collections, v, t.Texture2DXNA, colorLine, bold, t.ScaleFactor);
                        // continue skips both the selection override and the standard Draw call,
                        // so a selected vertex keeps its texture and is not drawn in the selection
                        // color.
                        continue;
                }

                // In every mode except texture, selection replaces whatever fill color the view
                // mode chose.
                if (v.Selected) color = ColorSelected;

                ModelManagement.ComputationalElementsOperations.VertexOperations.Draw(v, color, colorLine, bold, _vertexSettings.Alpha,_vertexSettings.IsExtruded);
            }
            #endregion
        }

        /// <summary>
        /// The preview list is cleared before any other check. This drops stale previews even when
        /// the method then returns early because there are no bridges, no matching load condition,
        /// or a load condition of another kind.
        /// </summary>
        private static void SetBridgeLoadsPreview() {
            if (_collections == null) return;

            _collections.LoadElementsPreview.Clear();

            if (_collections.Bridges.Count == 0) return;

            if(!_collections.LoadConditions.ContainsKey(IdLoadConditionView)) return;

            // Previews are built only for load conditions that this test accepts. Vehicles are
            // added first and then the lane loads, both at _positionVehicle and following _schema.
            if(!_collections.LoadConditions[IdLoadConditionView].IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga()) return;

            BridgeOperations.AddVehichles_In_LoadElementsPreview(_collections,_idLoadConditionView,_schema, _positionVehicle);
            BridgeOperations.AddCorsiaLoad_In_LoadElementsPreview(_collections, _idLoadConditionView, _schema, _positionVehicle);
        }

        /// <summary>
        /// A bridge is drawn only when BridgeOperations.IsVisible accepts it for the current camera
        /// and its own Visible flag is also set.
        /// </summary>
        private static void DrawBridge(Collections Collections)
        {
            IEnumerable<Bridge> myQuery = null;
            IEnumerable<Bridge> subQuery = from s in Collections.Bridges.Collection.Values.Cast<Bridge>()
                                  where BridgeOperations.IsVisible(Collections, _camera,s)
                                  select s;

            if (subQuery.Count() == 0) return;
            myQuery = subQuery;

            // disegna
            if(myQuery != null)
            {
                Color color;
                Color colorLine;
                float bold;
                foreach (Bridge b in myQuery)
                {
                    if(b.Visible)
                    {
                        // A selected bridge uses the selection color for both fill and outline,
                        // with bold thickness. Any other bridge uses the bridge settings color, a
                        // black outline and a thickness of zero.
                        if (b.Selected)
                        {
                            color = ColorSelected;
                            colorLine = ColorSelected;
                            bold = ThicknessBold();
                        }
                        else
                        {
                            color = _bridgeSettings.Color;
                            colorLine = Color.Black;
                            bold = 0 ;
                        }

                        BridgeOperations.DrawBridge(ref _dev, ref _camera, ref Collections, b, color, _bridgeSettings.Alpha, colorLine, bold);
                    }
                }
            }
        }
        /// <summary>
        /// Solids pass a visibility test that depends on the camera and the view type.
        /// </summary>
        private static void DrawSolids(Collections Collections)
        {
            IEnumerable<Solid> myQuery = null;
            IEnumerable<Solid> subQuery =  from s in Collections.Solids.Collection.Values.Cast<Solid>()
                                                where ModelManagement.ComputationalElementsOperations.SolidOperations.IsVisible(Collections, _camera, _viewType, s)
                                                select s ;
            if (subQuery.Count() == 0) return;
            myQuery = subQuery;
            // disegna
            if (myQuery != null)
            {
                Color color = SolidSettings.Color;
                foreach (Solid s in myQuery)
                {
                    bool drawReferenceSystem = _solidSettings.LocalAxes;

                    Color colorLine;
                    float bold;
                    // Selection changes only the outline color and thickness here. The fill always
                    // comes from the view mode, so a selected solid keeps its normal fill.
                    if (s.Selected==true)
                    {
                        colorLine = _colorSelected;
                        bold = ThicknessBold();
                    }
                    else
                    {
                        colorLine = _colorNotSelected;
                        bold = ThicknessFine();
                    }

                    // Only the layer and material modes give each solid its own color. The texture
                    // and load modes fall back to the solid settings color, and the material mode
                    // needs MaterialKey in Templates.
                    switch (_solidSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                        case ViewColorElementEnum.byTexture:
                        case ViewColorElementEnum.byAreaLoad:
                        case ViewColorElementEnum.byLineLoad:
                        case ViewColorElementEnum.byPointLoad:
                            color = _solidSettings.Color;
                            break;
                        case ViewColorElementEnum.byLayer:
                            color = Collections.Layers.Get(s.LayerKey).Color;
                            break;
                        case ViewColorElementEnum.byMaterial:
                            color = Collections.Templates[s.MaterialKey].ColorXNA;
                            break;
                        default:
                            break;
                    }

                    SolidOperations.Draw(s, color, _solidSettings.Alpha, colorLine, bold);
                }
            }

        }
        /// <summary>
        /// Filtering and color choice are the same as in DrawSolids. Only the final call differs:
        /// it draws the displaced solid and is given the device and camera.
        /// </summary>
        private static void DrawSolidsDisplacements(Collections Collections)
        {
            IEnumerable<Solid> myQuery = null;
            IEnumerable<Solid> subQuery = from s in Collections.Solids.Collection.Values.Cast<Solid>()
                                          where ModelManagement.ComputationalElementsOperations.SolidOperations.IsVisible(Collections, _camera, _viewType, s)
                                          select s;
            if (subQuery.Count() == 0) return;
            myQuery = subQuery;
            // disegna
            if (myQuery != null)
            {
                Color color = SolidSettings.Color;
                foreach (Solid s in myQuery)
                {
                    bool drawReferenceSystem = _solidSettings.LocalAxes;

                    Color colorLine;
                    float bold;
                    if (s.Selected == true)
                    {
                        colorLine = _colorSelected;
                        bold = ThicknessBold();
                    }
                    else
                    {
                        colorLine = _colorNotSelected;
                        bold = ThicknessFine();
                    }

                    switch (_solidSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                        case ViewColorElementEnum.byTexture:
                        case ViewColorElementEnum.byAreaLoad:
                        case ViewColorElementEnum.byLineLoad:
                        case ViewColorElementEnum.byPointLoad:
                            color = _solidSettings.Color;
                            break;
                        case ViewColorElementEnum.byLayer:
                            color = Collections.Layers.Get(s.LayerKey).Color;
                            break;
                        case ViewColorElementEnum.byMaterial:
                            color = Collections.Templates[s.MaterialKey].ColorXNA;
                            break;
                        default:
                            break;
                    }

                    // Unlike the steel bar, link and truss displacement methods, no
                    // ScaleFactorResponse is passed to this call.
                    SolidOperations.DrawDisplacements(ref _dev, ref _camera, ref Collections, s, color, _solidSettings.Alpha, colorLine, bold);
                }
            }

        }

        /// <summary>
        /// Steel bar mesh lines are filtered by camera and view type. Local axes are drawn before
        /// each line when the steel bar settings ask for them.
        /// </summary>
        private static void DrawSteelBar(Collections Collections)
        {
            IEnumerable<SteelBarMeshLine> myQuery = null;
            IEnumerable<SteelBarMeshLine> subQuery = from q in Collections.SteelBarMeshLines.Collection.Values.Cast<SteelBarMeshLine>()
                                          where SteelBarMeshLineOperations.IsVisible(Collections, _camera, _viewType, q)
                                          select q;
            if (subQuery.Count() == 0) return;
            myQuery = subQuery;

            // disegna
            if (myQuery != null)
            {
                Color color = _linkSettings.Color;
                foreach (SteelBarMeshLine l in myQuery)
                {
                    if (_steelBarMeshLineSettings.LocalAxes)
                    {
                        SteelBarMeshLineOperations.DrawReferenceSystem(ref Collections, l);
                    }

                    // Only the layer mode gives each line its own color. The material, texture,
                    // load and object modes all use the steel bar settings color.
                    switch (_steelBarMeshLineSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                        case ViewColorElementEnum.byMaterial:
                        case ViewColorElementEnum.byTexture:
                        case ViewColorElementEnum.byAreaLoad:
                        case ViewColorElementEnum.byLineLoad:
                        case ViewColorElementEnum.byPointLoad:
                            color = _steelBarMeshLineSettings.Color;
                            break;
                        case ViewColorElementEnum.byLayer:
                            color = Collections.Layers.Get(l.LayerKey).Color;
                            break;
                        default:
                            break;
                    }

                    // Selection overrides the fill color after the view mode has chosen it.
                    if (l.Selected) color = _colorSelected;

                    SteelBarMeshLineOperations.Draw(ref _dev, ref _camera, ref Collections, l, color, _steelBarMeshLineSettings.Alpha);
                }
            }
        }

        private static void DrawSteelBarDisplacements(Collections Collections)
        {
            // This draws the displaced steel bar mesh lines, using the steel bar settings and
            // ScaleFactorResponse.
            IEnumerable<SteelBarMeshLine> myQuery = from q in Collections.SteelBarMeshLines.Collection.Values.Cast<SteelBarMeshLine>()
                                          where SteelBarMeshLineOperations.IsVisible(Collections, _camera, _viewType, q)
                                          select q;
            if (myQuery.Count() == 0) return;

            // disegna
            Color color = _steelBarMeshLineSettings.Color;
            foreach (SteelBarMeshLine l in myQuery)
            {
                // The else branch resets the color for every line, so one selected line does not
                // pass the selection color on to the lines after it.
                if (l.Selected) color = _colorSelected;
                else color = _steelBarMeshLineSettings.Color;

                SteelBarMeshLineOperations.DrawDisplacements(ref _dev, ref _camera, ref Collections, l, color, _steelBarMeshLineSettings.Alpha, ScaleFactorResponse);
            }
        }
        /// <summary>
        /// Links use the same visibility filter and the same local-axes step as steel bars.
        /// </summary>
        private static void DrawLink(Collections Collections)
        {
            IEnumerable<Link> myQuery = null;
            IEnumerable<Link> subQuery = from q in Collections.Links.Collection.Values.Cast<Link>()
                                          where LinkOperations.IsVisible(Collections, _camera, _viewType, q)
                                          select q;
            if (subQuery.Count() == 0) return;
            myQuery = subQuery;

            // disegna
            if (myQuery != null)
            {
                Color color = _linkSettings.Color;
                foreach (Link l in myQuery)
                {
                    if (_linkSettings.LocalAxes)
                    {
                        LinkOperations.DrawReferenceSystem(ref Collections, l);
                    }

                    switch (_linkSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                        case ViewColorElementEnum.byMaterial:
                        case ViewColorElementEnum.byTexture:
                        case ViewColorElementEnum.byAreaLoad:
                        case ViewColorElementEnum.byLineLoad:
                        case ViewColorElementEnum.byPointLoad:
                            color = _linkSettings.Color;
                            break;
                        case ViewColorElementEnum.byLayer:
                            color = Collections.Layers.Get(l.LayerKey).Color;
                            break;
                        default:
                            break;
                    }

                    if (l.Selected) color = _colorSelected;

                    // Drawing receives the link settings object and the link's selection flag.
                    LinkOperations.Draw(l, _linkSettings, l.Selected);
                }
            }
        }

        /// <summary>
        /// Each link's color is either the selection color or the link settings color; view modes
        /// are not used for displacements. The scaled response is drawn with ScaleFactorResponse.
        /// </summary>
        private static void DrawLinkDisplacements(Collections Collections)
        {
            IEnumerable<Link> myQuery = from q in Collections.Links.Collection.Values.Cast<Link>()
                                          where LinkOperations.IsVisible(Collections, _camera, _viewType, q)
                                          select q;
            if (myQuery.Count() == 0) return;

            // disegna
            Color color = _linkSettings.Color;
            foreach (Link l in myQuery)
            {
                if (l.Selected) color = _colorSelected;
                else color = _linkSettings.Color;

                LinkOperations.DrawDisplacements(ref _dev, ref _camera, ref Collections, l, color, _linkSettings.Alpha, ScaleFactorResponse);
            }
        }

        /// <summary>
        /// Truss elements use the same filter, local-axes step and selection override as steel
        /// bars, and add a material mode.
        /// </summary>
        private static void DrawTruss(Collections Collections)
        {
            IEnumerable<Truss> myQuery = null;
            IEnumerable<Truss> subQuery = from q in Collections.Truss.Collection.Values.Cast<Truss>()
                                         where TrussOperations.IsVisible(Collections, _camera,_viewType, q)
                                         select q;
            if (subQuery.Count() == 0) return;
            myQuery = subQuery;

            // disegna
            if (myQuery != null)
            {
                Color color = _trussSettings.Color;
                foreach (Truss t in myQuery)
                {
                    // Resetting the color at the start of each iteration means a view mode that
                    // the switch does not list gets the truss settings color, not a color left
                    // over from the previous element.
                    color = _trussSettings.Color;

                    if (_trussSettings.LocalAxes)
                    {
                        TrussOperations.DrawReferenceSystem(ref Collections, t);
                    }

                    switch (_trussSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                        case ViewColorElementEnum.byTexture:
                        case ViewColorElementEnum.byAreaLoad:
                        case ViewColorElementEnum.byLineLoad:
                        case ViewColorElementEnum.byPointLoad:
                            color = _trussSettings.Color;
                            break;
                        case ViewColorElementEnum.byLayer:
                            color = Collections.Layers.Get(t.LayerKey).Color;
                            break;
                        // The material mode needs the truss element's MaterialKey to exist in
                        // Templates.
                        case ViewColorElementEnum.byMaterial:
                            color = Collections.Templates[t.MaterialKey].ColorXNA;
                            break;
                        default:
                            break;
                    }
                    float alpha = _trussSettings.Alpha;

                    if (t.Selected) color = _colorSelected;

                    TrussOperations.Draw(ref _dev, ref _camera, ref Collections, t, color,alpha);
                }
            }
        }
        /// <summary>
        /// Displaced truss elements are colored only by selection state, then drawn scaled by
        /// ScaleFactorResponse.
        /// </summary>
        private static void DrawTrussDisplacements(Collections Collections)
        {
            IEnumerable<Truss> myQuery = from q in Collections.Truss.Collection.Values.Cast<Truss>()
                                          where TrussOperations.IsVisible(Collections, _camera, _viewType, q)
                                          select q;
            if (myQuery.Count() == 0) return;

            // disegna
            Color color = _trussSettings.Color;
            foreach (Truss t in myQuery)
            {
                if (t.Selected) color = _colorSelected;
                else color = _trussSettings.Color;

                TrussOperations.DrawDisplacements(ref _dev, ref _camera, ref Collections, t, color, _trussSettings.Alpha, ScaleFactorResponse);
            }
        }

        /// <summary>
        /// The frame visibility test takes only the frame, with no camera or view type. Local axes
        /// are drawn first, then the frame body from the frame settings.
        /// </summary>
        private static void DrawFrames(Collections collections)
        {
            IEnumerable<Frame> myQuery = from f in collections.Frames.Collection.Values.Cast<Frame>()
                                         where FrameOperations.IsVisible(f)
                                         select f;
            if (myQuery.Count() == 0) return;

            Color colorAxesFrame = Color.Yellow;
            Color colorFrame = _frameSettings.Color * _frameSettings.Alpha;

            foreach (Frame f in myQuery)
            {
                if (_frameSettings.LocalAxes)
                {
                    FrameOperations.DrawReferenceSystem(f);
                }

                FrameOperations.Draw(f, _frameSettings);
                // Each frame's nodes are drawn right after that frame. A node key listed by
                // several frames is therefore passed once for each frame.
                NodeOperations.Draw(f.NodeKeys);
            }

        }
        /// <summary>
        /// For displacements, local axes are drawn after the displaced frame rather than before it,
        /// and no nodes are drawn.
        /// </summary>
        private static void DrawFrameDisplacements(Collections Collections)
        {
            IEnumerable<Frame> myQuery = from f in Collections.Frames.Collection.Values.Cast<Frame>()
                                          where FrameOperations.IsVisible(f)
                                          select f;
            if (myQuery.Count() == 0) return;

            foreach (Frame f in myQuery)
            {
                FrameOperations.DrawDisplacements(f);
                
                if (_frameSettings.LocalAxes)
                {
                    FrameOperations.DrawReferenceSystem(f);
                }
            }

        }

        /// <summary>
        /// A restraint decides its own visibility through IsVisible, and it draws itself.
        /// </summary>
        private static void DrawRestraints(Collections Collections)
        {
            IEnumerable<Restraint> myQuery = from q in Collections.Restraints.Collection.Values.Cast<Restraint>()
                                             where q.IsVisible()
                                             select q;
            if (myQuery.Count() == 0) return;

            // disegna
            Color color = _restraintSettings.Color;
            Color colorLine;
            float bold = 0;
            foreach (Restraint p in myQuery)
            {
                // Disegna il sistema di riferimento
                if (_restraintSettings.LocalAxes && _drawTexture)
                {
                    // Inizializza un sistema di riferimento che ha origine dalla base del Restraint
                    ReferenceSystem rs = new ReferenceSystem(p.ReferenceSystem);
                    // La direzione è rispetto all'origine del sistema di riferimento
                    float THIN = ThicknessFine();
                    // The offset is 50 fine thicknesses plus the restraint height H. Example: THIN
                    // = 0.02 and H = 1 gives dist = 2, so the axes are moved 2 units against
                    // ReferenceSystemE2.
                    float dist = 50 * THIN + p.H;
                    DrawReferenceSystem(rs, -p.ReferenceSystemE2* dist, 0);
                }

                // A selected restraint gets the selection color for its outline with bold
                // thickness. Others get a black outline with fine thickness; bold is set on every
                // pass.
                if (p.Selected)
                {
                    colorLine = _colorSelected;
                    bold = ThicknessBold();
                }
                else
                {
                    colorLine = Color.Black;
                    bold = ThicknessFine();
                }

                p.Draw(color, colorLine, bold, _restraintSettings.Alpha);
            }
        }
        /// <summary>
        /// Displaced restraints draw no local axes. Unselected ones get thickness zero here, not
        /// the fine thickness used in DrawRestraints.
        /// </summary>
        private static void DrawRestraintsDisplacements(Collections Collections)
        {
            IEnumerable<Restraint> myQuery = from q in Collections.Restraints.Collection.Values.Cast<Restraint>()
                                             where q.IsVisible()
                                             select q;
            if (myQuery.Count() == 0) return;

            // disegna
            Color color = _restraintSettings.Color;
            Color colorLine;
            float bold = 0;
            foreach (Restraint p in myQuery)
            {
                if (p.Selected)
                {
                    colorLine = _colorSelected;
                    bold = ThicknessBold();
                }
                else
                {
                    colorLine = Color.Black;
                    bold = 0;
                }

                // The fill is always the restraint settings color; only the outline and thickness
                // depend on selection.
                p.DrawDisplacements(color, colorLine, bold, _restraintSettings.Alpha);
            }
        }
        #endregion

        #endregion
    }
}
