/*
 * Draws the model's quads, geometry fibers, straight fibers and vertices, either in place or
 * shifted by the chosen analysis response scaled by a response factor. Each routine first filters
 * an element collection by visibility. Most routines then pick a colour for every element from the
 * shared view settings: selection colour, fixed colour, layer, material template, assigned load
 * template or, for quads, spring phase. They hand that colour to the element's own drawing call.
 * The settings, camera, device and scale factor are shared static members of the partial
 * ModelDrawer class, and the in-place fiber and vertex routines draw unselected elements in one
 * pass and selected ones in a second.
 */
#region using

using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.UIDeviceControl;

#endregion using

namespace ModelManagement
{
    /// <summary>
    /// Contiene le procedure di disegno del modello
    /// </summary>
    public static partial class ModelDrawer
    {
        #region Private Methods


        #region drawQuadsDisplacements

        /// <summary>
        /// Disegna i quads spostati in funzione dell'analisi scelta
        /// </summary>
        private static void DrawQuadsDisplacements(Collections Collections)
        {
            // The query is deferred, so the visibility test runs again each time it is enumerated:
            // here by Count(), by the pressure-curve lookup for every group key, and by the
            // drawing loop.
            var myQuery = from q in Collections.Quads.Collection.Values.Cast<Quad>()
                          where q.IsVisible()
                          select q;

            // With no visible quad nothing is drawn, pressure curves included.
            if (myQuery.Count() == 0)
                return;


            // colX is reassigned for every quad before it is used, by the selected path or by a
            // switch branch, so this starting value never reaches a draw call.
            Color colX = _quadSettings.Color;


            #region disegno delle curve  pressioni

            // Pressure curves are drawn before any quad, for every group listed in
            // groupsForDrawingPressureCurves and every quad key in that group.
            if (groupsForDrawingPressureCurves.Count > 0)
            {
                foreach (Objects.Object.GroupObjects gruppo in groupsForDrawingPressureCurves)
                {
                    // Only keys tagged as Quad that match a currently visible quad are kept.
                    // FirstOrDefault re-runs the visibility query for every key, so the cost grows
                    // with the number of group keys times the number of quads.
                    foreach (KeyElementTypePair quadkey in gruppo.ElementKeys.Where(e => e.Value == ElementTypeEnum.Quad && myQuery.FirstOrDefault(q => q.Key == e.Key) != null))
                    {
                        // The curve is scaled by the _scaleFactorResponse field and receives the
                        // group, so a quad listed in two groups gets one curve per group.
                        Collections.Quads.Get(quadkey.Key).DrawCurvaPressioni(_scaleFactorResponse, gruppo);

                    }

                }
            }
            #endregion disegno delle curve  pressioni


            // For each visible quad: optional local axes, then exactly one displaced draw, either
            // in the selected branch or at the end of the loop.
            foreach (Quad q in myQuery)
            {
                // Local axes are drawn for selected quads too, because this runs before the
                // selection check.
                if (_quadSettings.LocalAxes)
                {
                    q.DrawReferenceSystem();
                }


                // A selected quad always takes the selection colour and skips the colouring
                // switch; continue prevents a second draw at the end of the loop.
                if (q.Selected)
                {
                    colX = _colorSelected;
                    q.DrawDisplacements(colX, _quadSettings.Alpha, ScaleFactorResponse);
                    continue;
                }

                // The colour mode comes from the quad view settings. Modes not listed here, such
                // as byLayer or byTexture, fall to the default branch and get the object colour.
                switch (_quadSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:

                        #region ByColor



                        colX = QuadSettings.Color;
                        #endregion


                        break;

                    case ViewColorElementEnum.byMaterial:
                        #region ByMaterial


                        // Material colour is read from the template stored under the quad's
                        // MaterialKey.
                        colX = Collections.Templates[q.MaterialKey].ColorXNA;



                        #endregion
                        break;

                    case ViewColorElementEnum.byPointLoad:
                        #region By assigned loads


                        // Load colour rule shared by every load case in this file. Exactly one
                        // load element whose IdLoadTemplate is a known template gives that
                        // template's colour. Any other non-empty list gives the generic point-load
                        // colour, and a null or empty list gives the unloaded colour. For example,
                        // two point loads, or a single one whose template key is absent, both
                        // yield _PointLoadSettings.Color.
                        List<Objects.Loads.PointLoadElement> element = Load.LoadElementOperations.GetPointLoadElements(Collections, q);
                        if (element != null && element.Count() == 1 && Collections.Templates.ContainsKey(element[0].IdLoadTemplate))
                        {
                            colX = Collections.Templates[element[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element != null && element.Count() > 0)
                        {
                            colX = _PointLoadSettings.Color;
                        }
                        else
                        {
                            colX = _colorUnloadedElement;
                        }

                        #endregion

                        break;

                    case ViewColorElementEnum.byLineLoad:

                        #region By assigned loads
                        // Same rule as the point-load case, using line-load elements and
                        // _LineLoadSettings.Color as the shared colour.
                        List<Objects.Loads.LineLoadElement> element2 = Load.LoadElementOperations.GetLineLoadElements(Collections, q);
                        if (element2 != null && element2.Count() == 1 && Collections.Templates.ContainsKey(element2[0].IdLoadTemplate))
                        {
                            colX = Collections.Templates[element2[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element2 != null && element2.Count() > 0)
                        {
                            colX = _LineLoadSettings.Color;
                        }
                        else
                        {
                            colX = _colorUnloadedElement;
                        }

                        #endregion

                        break;

                    case ViewColorElementEnum.byAreaLoad:

                        #region By assigned loads
                        // Same rule again for area-load elements, with _AreaLoadSettings.Color for
                        // several loads or an unknown template.
                        List<Objects.Loads.AreaLoadElement> element3 = Load.LoadElementOperations.GetAreaLoadElements(Collections, q);
                        if (element3 != null && element3.Count() == 1 && Collections.Templates.ContainsKey(element3[0].IdLoadTemplate))
                        {
                            colX = Collections.Templates[element3[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element3 != null && element3.Count() > 0)
                        {
                            colX = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            colX = _colorUnloadedElement;
                        }

                        #endregion

                        break;

                    case ViewColorElementEnum.byResponseQuadDiagPhase:
                        // The colour follows the phase of the quad's Spring, converted for the
                        // QuadDiagonalPhase response type.
                        colX = CustomConverter.GetXNAcolorFromSpringPhaseEnum(q.Spring.Phase, ResponseTypeEnum.QuadDiagonalPhase);
                        break;

                    default:
                        colX = QuadSettings.Color;
                        break;
                }

                // Unselected quads are drawn here with the switch colour, the quad alpha and the
                // ScaleFactorResponse property.
                q.DrawDisplacements(colX, _quadSettings.Alpha, ScaleFactorResponse);

            }
        }
        #endregion drawQuadsDisplacements

   

        #region draw GeometryFibers



        /// <summary>
        /// disegna le geometrie fibra
        /// </summary>
        private static void DrawGeometryFibers(Collections Collections)
        {
            // Unselected visible fibers are drawn first and selected ones in a second call, so
            // selected fibers are drawn after the rest. Visibility for geometry fibers also
            // depends on the camera and the view type.
            var myQueryNotSelected = from f in Collections.GeometryFibers.Collection.Values.Cast<Objects.GeometryFiber>()
                                     where ModelManagement.GeometryElementsOperations.GeometryFiberOperations.IsVisible(Collections, _camera, _viewType, f) && !f.Selected
                                     select f;
            DrawGeometryFibers(Collections, myQueryNotSelected);



            // The visibility test is evaluated again over the whole collection for the selected
            // pass.
            var myQuerySelected = from f in Collections.GeometryFibers.Collection.Values.Cast<Objects.GeometryFiber>()
                                  where ModelManagement.GeometryElementsOperations.GeometryFiberOperations.IsVisible(Collections, _camera, _viewType, f) && f.Selected
                                  select f;
            DrawGeometryFibers(Collections, myQuerySelected);


        }

        /// <summary>
        /// Draws one batch of geometry fibers. The fill colour comes from the fiber view settings,
        /// while each fiber's own Selected flag sets the outline colour and the line thickness.
        /// </summary>
        private static void DrawGeometryFibers(Collections Collections, IEnumerable<GeometryFiber> myQuery)
        {
            // An empty batch returns at once; the query is enumerated here and again by the loop.
            if (myQuery.Count() == 0)
                return;

            //disegno delle fibre visibili
            if (myQuery != null)
            {
                // For modes the switch does not handle, such as byResponseQuadDiagPhase, col keeps
                // this starting value, or the selection colour set for an earlier selected fiber.
                Color col = FiberSettings.Color;
                Color colSelection;
                float thickness;
                foreach (Objects.GeometryFiber p in myQuery)
                {
                    // Local axes are drawn through GeometryFiberOperations, which takes the
                    // collections by ref.
                    if (_fiberSettings.LocalAxes)
                    {
                        GeometryFiberOperations.DrawReferenceSystem(ref Collections, p);
                    }


                    // Selected fibers get the selection colour and the bold thickness, and the
                    // others get the not-selected colour and the fine thickness. These become the
                    // outline arguments of the draw calls below.
                    if (p.Selected)
                    {
                        colSelection = _colorSelected;
                        thickness = ThicknessBold();
                    }
                    else
                    {
                        colSelection = _colorNotSelected;
                        thickness = ThicknessFine();
                    }

                    // The colour mode comes from the fiber view settings, the same settings the
                    // straight-fiber drawer reads.
                    switch (_fiberSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:

                            #region ByColor

                            col = _fiberSettings.Color;


                            #endregion

                            break;

                        case ViewColorElementEnum.byLayer:

                            #region ByColorLayer

                            // Layer colour is read from the layer stored under the fiber's
                            // LayerKey.
                            col = Collections.Layers.Get(p.LayerKey).Color;

                            #endregion

                            break;

                        case ViewColorElementEnum.byPointLoad:

                            #region by assigned load

                            // Same load colour rule as for quads, applied to the geometry fiber.
                            List<Objects.Loads.PointLoadElement> element = Load.LoadElementOperations.GetPointLoadElements(Collections, p);
                            if (element != null && element.Count() == 1 && Collections.Templates.ContainsKey(element[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element != null && element.Count() > 0)
                            {
                                col = _PointLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }


                            #endregion
                            break;
                        case ViewColorElementEnum.byLineLoad:

                            #region By assigned loads
                            List<Objects.Loads.LineLoadElement> element2 = Load.LoadElementOperations.GetLineLoadElements(Collections, p);
                            if (element2 != null && element2.Count() == 1 && Collections.Templates.ContainsKey(element2[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element2[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element2 != null && element2.Count() > 0)
                            {
                                col = _LineLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        case ViewColorElementEnum.byAreaLoad:

                            #region By assigned loads
                            List<Objects.Loads.AreaLoadElement> element3 = Load.LoadElementOperations.GetAreaLoadElements(Collections, p);
                            if (element3 != null && element3.Count() == 1 && Collections.Templates.ContainsKey(element3[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element3[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element3 != null && element3.Count() > 0)
                            {
                                col = _AreaLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        case ViewColorElementEnum.byMaterial:

                            #region By material 

                            // Material colour is read from the template under the fiber's
                            // MaterialKey.
                            col = Collections.Templates[p.MaterialKey].ColorXNA;

                            #endregion

                            break;
                        case ViewColorElementEnum.byTexture:

                            #region By Texture

                            // The texture is found through the material template's IdTexture. When
                            // it has no loaded Texture2DXNA, the case jumps to byObject, so the
                            // fiber falls back to the plain fiber colour and the normal draw
                            // below.
                            Objects.TextureF tx2d = Collections.Textures.Collection[Collections.Templates[p.MaterialKey].IdTexture];
                            if (tx2d.Texture2DXNA == null)
                            {
                                goto case ViewColorElementEnum.byObject;
                            }

                            Objects.GeometryFiber geoCol = p;




                            // The textured draw uses the texture's scale factor and the selection
                            // colour, with no thickness or alpha argument.
                            GeometryFiberOperations.Draw(ref _dev, ref _camera, ref Collections,
                                geoCol, tx2d.Texture2DXNA, colSelection, tx2d.ScaleFactor);

                            tx2d = null;
                            #endregion



                            // continue skips the selected override and the plain draw, so a
                            // textured fiber is drawn once.
                            continue;
                        default:
                            break;
                    }

                    // A selected fiber overrides whatever colour its mode produced; a textured
                    // fiber never reaches this line.
                    if (p.Selected)
                    {
                        col = _colorSelected;
                    }

                    // Plain draw with fill colour, outline colour, thickness, and the alpha taken
                    // from _quadSettings.
                    GeometryFiberOperations.Draw(ref _dev, ref _camera, ref Collections,
                          p, col, colSelection, thickness, _quadSettings.Alpha);


                }
            }
        }

        #endregion draw GeometryFibers



        #region draw Fibers
        /// <summary>
        /// disegna le fibre rette
        /// </summary>
        private static void DrawFibers(Collections Collections)
        {
            // Straight fibers are filtered by their own IsVisible, without camera or view type.
            // They are drawn in two passes, unselected first and selected second.
            var myQueryNotSelected = from f in Collections.Fibers.Collection.Values.Cast<Objects.Fiber>()
                                     where f.IsVisible() && !f.Selected
                                     select f;
            DrawFibers(Collections, myQueryNotSelected);



            var myQuerySelected = from f in Collections.Fibers.Collection.Values.Cast<Objects.Fiber>()
                                  where f.IsVisible() && f.Selected
                                  select f;
            DrawFibers(Collections, myQuerySelected);


        }



        /// <summary>
        /// Mirrors the geometry-fiber batch drawer, but calls the fiber's own DrawReferenceSystem
        /// and Draw instead of the static GeometryFiberOperations methods.
        /// </summary>
        private static void DrawFibers(Collections Collections, IEnumerable<Objects.Fiber> myQuery)
        {
            if (myQuery.Count() == 0)
                return;

            //disegno delle fibre visibili
            if (myQuery != null)
            {
                // As in the geometry-fiber drawer, unhandled modes keep this colour, or a
                // selection colour left by an earlier fiber in the batch.
                Color col = FiberSettings.Color;
                Color colSelection;
                float thickness;
                foreach (Objects.Fiber p in myQuery)
                {
                    if (_fiberSettings.LocalAxes)
                    {
                        p.DrawReferenceSystem();
                    }
                    if (p.Selected)
                    {
                        colSelection = _colorSelected;
                        thickness = ThicknessBold();
                    }
                    else
                    {
                        colSelection = _colorNotSelected;
                        thickness = ThicknessFine();
                    }
                    switch (_fiberSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:

                            #region ByColor

                            col = _fiberSettings.Color;


                            #endregion

                            break;
                        case ViewColorElementEnum.byLayer:

                            #region ByColorLayer
                            // Layer colour is read from the layer under the fiber's LayerKey.
                            col = Collections.Layers.Get(p.LayerKey).Color;

                            #endregion

                            break;
                        case ViewColorElementEnum.byPointLoad:

                            #region By assigned loads


                            // Same load colour rule as for quads, applied to the straight fiber.
                            List<Objects.Loads.PointLoadElement> element = Load.LoadElementOperations.GetPointLoadElements(Collections, p);
                            if (element != null && element.Count() == 1 && Collections.Templates.ContainsKey(element[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element != null && element.Count() > 0)
                            {
                                col = _PointLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }


                            #endregion
                            break;
                        case ViewColorElementEnum.byLineLoad:

                            #region By assigned loads
                            List<Objects.Loads.LineLoadElement> element2 = Load.LoadElementOperations.GetLineLoadElements(Collections, p);
                            if (element2 != null && element2.Count() == 1 && Collections.Templates.ContainsKey(element2[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element2[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element2 != null && element2.Count() > 0)
                            {
                                col = _LineLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        case ViewColorElementEnum.byAreaLoad:

                            #region By assigned loads
                            List<Objects.Loads.AreaLoadElement> element3 = Load.LoadElementOperations.GetAreaLoadElements(Collections, p);
                            if (element3 != null && element3.Count() == 1 && Collections.Templates.ContainsKey(element3[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element3[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element3 != null && element3.Count() > 0)
                            {
                                col = _AreaLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        case ViewColorElementEnum.byMaterial:
                            col = Collections.Templates[p.MaterialKey].ColorXNA;

                            break;
                        case ViewColorElementEnum.byTexture:

                            #region By Texture

                            // The texture is looked up through the material template. A missing
                            // Texture2DXNA sends the fiber back to byObject and the plain draw.
                            Objects.TextureF tx2d = Collections.Textures.Collection[Collections.Templates[p.MaterialKey].IdTexture];
                            if (tx2d.Texture2DXNA == null)
                            {
                                goto case ViewColorElementEnum.byObject;
                            }

                            // Textured draw through the fiber itself, scaled by the texture's
                            // ScaleFactor and outlined with the selection colour.
                            p.Draw(tx2d.Texture2DXNA, colSelection, tx2d.ScaleFactor);

                            tx2d = null;
                            #endregion

                            // Skips the plain draw so a textured fiber is drawn only once.
                            continue;
                        default:
                            break;
                    }

                    if (p.Selected)
                    {
                        col = _colorSelected;
                    }
                    // Plain draw with the alpha from _quadSettings, the same as for geometry
                    // fibers.
                    p.Draw(col, colSelection, thickness, _quadSettings.Alpha);

                }
            }

        }


        #endregion draw Fibers

        #region drawFibersDisplacements
        /// <summary>
        /// Disegna i frame fibre spostate in funzione dell'analisi scelta
        /// </summary>
        private static void DrawFibersDisplacements(Collections Collections)
        {
            // All visible straight fibers are drawn in a single pass, without separating selected
            // ones.
            var myQuery = from f in Collections.Fibers.Collection.Values.Cast<Objects.Fiber>()
                          where f.IsVisible()
                          select f;

            if (myQuery.Count() == 0)
                return;

            // aux is reassigned for every fiber before its draw, because the selected path and
            // every switch branch set it.
            Color aux = _quadSettings.Color;
            foreach (Objects.Fiber Fiber in myQuery)
            {
                //disegno delle fibre

                if (Fiber.Selected)
                {
                    // Selected fibers take the selection colour, skip the switch, and are drawn
                    // once here.
                    aux = _colorSelected;
                    Fiber.DrawDisplacements(aux, _fiberSettings.Alpha, ScaleFactorResponse);
                    continue;
                }


                // There is no texture case in this view, so byTexture ends in the default fiber
                // colour.
                switch (_fiberSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:

                        #region ByColor



                        aux = _fiberSettings.Color;
                        #endregion



                        break;
                    // In the displaced view, byLayer shows the fiber settings colour rather than a
                    // layer colour.
                    case ViewColorElementEnum.byLayer:

                        aux = _fiberSettings.Color;

                        break;

                    case ViewColorElementEnum.byMaterial:
                        // Material colour is read from the template under the fiber's MaterialKey.
                        aux = Collections.Templates[Fiber.MaterialKey].ColorXNA;


                        break;
                    case ViewColorElementEnum.byPointLoad:

                        #region By assigned loads


                        // Same load colour rule as for quads, applied to the displaced fiber.
                        List<Objects.Loads.PointLoadElement> element = Load.LoadElementOperations.GetPointLoadElements(Collections, Fiber);
                        if (element != null && element.Count() == 1 && Collections.Templates.ContainsKey(element[0].IdLoadTemplate))
                        {
                            aux = Collections.Templates[element[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element != null && element.Count() > 0)
                        {
                            aux = _PointLoadSettings.Color;
                        }
                        else
                        {
                            aux = _colorUnloadedElement;
                        }


                        #endregion
                        break;

                    case ViewColorElementEnum.byLineLoad:

                        #region By assigned loads
                        List<Objects.Loads.LineLoadElement> element2 = Load.LoadElementOperations.GetLineLoadElements(Collections, Fiber);
                        if (element2 != null && element2.Count() == 1 && Collections.Templates.ContainsKey(element2[0].IdLoadTemplate))
                        {
                            aux = Collections.Templates[element2[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element2 != null && element2.Count() > 0)
                        {
                            aux = _LineLoadSettings.Color;
                        }
                        else
                        {
                            aux = _colorUnloadedElement;
                        }

                        #endregion

                        break;

                    case ViewColorElementEnum.byAreaLoad:

                        #region By assigned loads
                        List<Objects.Loads.AreaLoadElement> element3 = Load.LoadElementOperations.GetAreaLoadElements(Collections, Fiber);
                        if (element3 != null && element3.Count() == 1 && Collections.Templates.ContainsKey(element3[0].IdLoadTemplate))
                        {
                            aux = Collections.Templates[element3[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (element3 != null && element3.Count() > 0)
                        {
                            aux = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            aux = _colorUnloadedElement;
                        }

                        #endregion

                        break;

                    case ViewColorElementEnum.byResponseQuadDiagPhase:
                        // For fibers, the quad diagonal phase mode yields the unloaded colour.
                        aux = _colorUnloadedElement;
                        break;

                    default:
                        aux = _fiberSettings.Color;
                        break;
                }
                // Displaced fibers use the fiber alpha and the ScaleFactorResponse property.
                Fiber.DrawDisplacements(aux, _fiberSettings.Alpha, ScaleFactorResponse);
            }

        }

        #endregion

        #region drawVertexesDisplacements

        /// <summary>
        /// Disegna i vertex spostati in funzione dell'analisi scelta
        /// </summary>
        private static void DrawVertexesDisplacements(Collections Collections)
        {
            // Vertex visibility depends on the camera and the ViewType property.
            var myQuery = from v in Collections.Vertices.Collection.Values.Cast<Vertex>()
                          where ModelManagement.ComputationalElementsOperations.VertexOperations.IsVisible(Collections, _camera, ViewType, v)
                          select v;
            if (myQuery.Count() == 0)
                return;
            // col needs no starting value, because the selected branch and every switch branch
            // assign it before the draw.
            Color col;
            foreach (Vertex v in myQuery)
            {
                //rappresenta il sistema di coordinate locali
                if (_vertexSettings.LocalAxes)
                {
                    // Local axes are drawn for selected vertices too, since this runs before the
                    // selection check.
                    ModelManagement.ComputationalElementsOperations.VertexOperations.DrawReferenceSystem(ref Collections, v);
                }

                // Selected vertices take the selection colour and only the others run the switch.
                // Both paths end in the same draw call.
                if (v.Selected)
                {
                    col = _colorSelected;
                }
                else
                {
                    // Vertex settings are coloured by object, material or assigned load; any other
                    // mode gets the vertex colour from the default branch.
                    switch (_vertexSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byObject:
                            col = _vertexSettings.Color;
                            break;

                        case ViewColorElementEnum.byMaterial:
                            // Material colour is read from the template under the vertex's
                            // MaterialKey.
                            col = Collections.Templates[v.MaterialKey].ColorXNA;
                            break;

                        case ViewColorElementEnum.byPointLoad:

                            #region By assigned loads


                            // Same load colour rule as for quads, applied to the vertex.
                            List<Objects.Loads.PointLoadElement> element = Load.LoadElementOperations.GetPointLoadElements(Collections, v);
                            if (element != null && element.Count() == 1 && Collections.Templates.ContainsKey(element[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element != null && element.Count() > 0)
                            {
                                col = _PointLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }


                            #endregion
                            break;
                        case ViewColorElementEnum.byLineLoad:

                            #region By assigned loads
                            List<Objects.Loads.LineLoadElement> element2 = Load.LoadElementOperations.GetLineLoadElements(Collections, v);
                            if (element2 != null && element2.Count() == 1 && Collections.Templates.ContainsKey(element2[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element2[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element2 != null && element2.Count() > 0)
                            {
                                col = _LineLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        case ViewColorElementEnum.byAreaLoad:

                            #region By assigned loads
                            List<Objects.Loads.AreaLoadElement> element3 = Load.LoadElementOperations.GetAreaLoadElements(Collections, v);
                            if (element3 != null && element3.Count() == 1 && Collections.Templates.ContainsKey(element3[0].IdLoadTemplate))
                            {
                                col = Collections.Templates[element3[0].IdLoadTemplate].ColorXNA;
                            }
                            else if (element3 != null && element3.Count() > 0)
                            {
                                col = _AreaLoadSettings.Color;
                            }
                            else
                            {
                                col = _colorUnloadedElement;
                            }

                            #endregion

                            break;

                        default:
                            col = _vertexSettings.Color;
                            break;
                    }
                }
                // Each visible vertex is drawn once with its colour, the vertex alpha and
                // ScaleFactorResponse; device, camera and collections are passed by ref.
                ModelManagement.ComputationalElementsOperations.VertexOperations.DrawDisplacements(ref _dev, ref _camera, ref Collections, v,
                        col, _vertexSettings.Alpha, ScaleFactorResponse);
            }
        }

        #endregion drawVerticesDisplacemnts
        #region draw Vertexes


        /// <summary>
        /// Disegna i vertexes
        /// </summary>
        private static void DrawVertexes(Collections Collections)
        {
            // Unselected visible vertices are passed first and selected ones second to the
            // two-argument DrawVertexes overload, so selected vertices are drawn after the rest.
            var myQueryNotSelected = from v in Collections.Vertices.Collection.Values.Cast<Vertex>()
                                     where ModelManagement.ComputationalElementsOperations.VertexOperations.IsVisible(Collections, _camera, ViewType, v) && !v.Selected
                                     select v;
            DrawVertexes(Collections, myQueryNotSelected);


            // The visibility test runs again over the whole vertex collection for this pass.
            var myQuerySelected = from v in Collections.Vertices.Collection.Values.Cast<Vertex>()
                                  where ModelManagement.ComputationalElementsOperations.VertexOperations.IsVisible(Collections, _camera, ViewType, v) && v.Selected
                                  select v;
            DrawVertexes(Collections, myQuerySelected);
        }

        #endregion draw Vertexes



        #endregion Private Methods 


    }
}
