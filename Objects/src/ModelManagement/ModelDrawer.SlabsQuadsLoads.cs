/*
 * Renders slabs, quads, MF interface displacements and load elements through the shared static
 * state of the ModelDrawer partial class: the device, the camera, the per-element display settings
 * and the load-condition selection. For slabs and quads, each element's fill color comes from the
 * active ViewColorElement mode, which can come from the element type, its layer, the loads on it,
 * its material or a texture. Load drawing first runs SetMaxLoadElements over the main and preview
 * collections and only then draws them. The maxAreaLoad, maxLineLoad and maxPointLoad maxima it
 * fills are kept in shared fields. UpdateMaxPointLoadReaction fills the reaction maxima in the
 * same way from interfaces attached to visible restraints.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Microsoft.VisualBasic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.ComputationalElements;
using Objects.Loads;
using XNALibrary.UIDeviceControl;
using Extensions = UtilityLibrary.Extensions;
using Model = ModelLibrary.Model; 


namespace ModelManagement
{
    /// <summary>
    /// classe contenente le funzioni di disegno degli elementi del modello
    /// </summary>
    public static partial class ModelDrawer
    {
        #region Metodi

        /// <summary>
        /// metodo per la visualizzazioni delle mesh delaementi Interface a 1° caso di carico
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawInterfacesMFDisplacements(Collections Collections)
        {
            // Only interfaces that pass InterfaceMFOperations.IsVisible for the current camera are
            // kept; the query is deferred, so it is evaluated once by Count and again by the
            // foreach.
            var myQuery = TeltaZo.ReflectUti.Secure(Collections.InterfacesMF.Collection.Values).Cast<InterfaceMF>().
                            Where(I => ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.IsVisible(Collections, _camera, I));
            if (myQuery.Count() > 0)
            {
                // The bold thickness is computed once, outside the loop, and only when at least
                // one interface will be drawn.
                var thicknessBold = ThicknessBold();
                foreach (var item in myQuery)
                {
                    // Selected interfaces get the selection color and the bold outline; the others
                    // use the interface settings color and the default thickness of the
                    // DrawDisplacements overload.
                    if (item.Selected)
                    {
                        ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.DrawDisplacements(ref _dev, ref
                            _camera, ref Collections, item, ResponseType, _colorSelected, _interfaceSettings.Alpha, thicknessBold);
                    }
                    else
                    {
                        ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.DrawDisplacements(ref _dev, ref
_camera, ref Collections, item, ResponseType, _interfaceSettings.Color, _interfaceSettings.Alpha);
                    }
                }
            }
        }

        /// <summary>
        /// metodo per la visualizzazioni degli elementi slab
        /// </summary>
        private static void DrawSlabs(Collections Collections)
        {
            // Slabs are drawn in two passes, unselected first and selected second, so selected
            // slabs are always submitted to the device after all unselected ones.
            var myQuery = Collections.Slabs.Collection.Values.Cast<Slab>().
                Where(q => q.IsVisible(Collections, _camera, _viewType) && !q.Selected);
            DrawSlabs(Collections, myQuery);

            // The same visibility filter is reused with the opposite selection test, so every
            // visible slab is drawn exactly once across the two passes.
            myQuery = Collections.Slabs.Collection.Values.Cast<Slab>().
                Where(q => q.IsVisible(Collections, _camera, _viewType) && q.Selected);
            DrawSlabs(Collections, myQuery);
        }

        /// <summary>
        /// Draws the given slabs one by one; the fill color comes from the ViewColorElement mode,
        /// while the selection color and outline thickness come from the Selected flag.
        /// </summary>
        private static void DrawSlabs(Collections Collections, IEnumerable<Slab> myQuery)
        {
            if (myQuery.Count() == 0) return;
            if (myQuery != null)
            {
                //disegno degli elementi
                foreach (Slab s in myQuery)
                {
                    // Starting value of the fill color; modes without a case in the switch below,
                    // such as byMaterial, keep it.
                    Color thisColor = SlabSettings.Color;
                    if (_slabSettings.LocalAxes)
                    {
                        s.DrawReferenceSystem(Collections);
                    }
                    Color thisColorSelected;
                    float thisThicknessBold;
                    // A selected slab gets the selection color and the bold outline thickness, and
                    // an unselected one gets the not-selected color and a thickness of 0.
                    if (s.Selected)
                    {
                        thisColorSelected = _colorSelected;
                        thisThicknessBold = ThicknessBold();
                    }
                    else
                    {
                        thisColorSelected = _colorNotSelected;
                        thisThicknessBold = 0;
                    }
                    // Only the fill color depends on the mode here; the selection color and
                    // thickness chosen above are passed to Draw unchanged.
                    switch (_slabSettings.ViewColorElement)
                        {
                        case ViewColorElementEnum.byElementType:
                            thisColor = _slabSettings.Color;
                            break;

                        case ViewColorElementEnum.byLayer:
                        thisColor = Collections.Layers.Get(s.LayerKey).Color;
                        break;

                        // The three load modes share one rule. Exactly one load whose template
                        // exists uses that template's color. One or more loads otherwise use the
                        // settings color for that load type. No loads at all use the unloaded
                        // color.
                        case ViewColorElementEnum.byPointLoad:
                        var pointLoadsSlabs = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, s);
                        // Example: a single point load with a known template gives the template
                        // color. Two point loads give _PointLoadSettings.Color even if both
                        // templates exist. A single load whose template is missing also falls
                        // through to the settings color, because its count is still above zero.
                        if (pointLoadsSlabs != null && pointLoadsSlabs.Count() == 1 && Collections.Templates.ContainsKey(pointLoadsSlabs[0].IdLoadTemplate))
                        {
                            thisColor = Collections.Templates[pointLoadsSlabs[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (pointLoadsSlabs != null && pointLoadsSlabs.Count() > 0)
                        {
                            thisColor = _PointLoadSettings.Color;
                        }
                        else
                        {
                            thisColor = _colorUnloadedElement;
                        }
                        break;

                        // Same three-way choice as the point-load case, based on the line loads
                        // found for this slab.
                        case ViewColorElementEnum.byLineLoad:
                        var lineLoads1 = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, s);
                        if (lineLoads1 != null && lineLoads1.Count() == 1 && Collections.Templates.ContainsKey(lineLoads1[0].IdLoadTemplate))
                        {
                            thisColor = Collections.Templates[lineLoads1[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (lineLoads1 != null && lineLoads1.Count() > 0)
                        {
                            thisColor = _LineLoadSettings.Color;
                        }
                        else
                        {
                            thisColor = _colorUnloadedElement;
                        }
                        break;

                        // Same three-way choice, based on the area loads found for this slab.
                        case ViewColorElementEnum.byAreaLoad:
                        var areaLoadsSlabs = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, s);
                        if (areaLoadsSlabs != null && areaLoadsSlabs.Count() == 1 && Collections.Templates.ContainsKey(areaLoadsSlabs[0].IdLoadTemplate))
                        {
                            thisColor = Collections.Templates[areaLoadsSlabs[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (areaLoadsSlabs != null && areaLoadsSlabs.Count() > 0)
                        {
                            thisColor = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            thisColor = _colorUnloadedElement;
                        }
                        break;

                    }
                    s.Draw(thisColor, thisColorSelected, thisThicknessBold, _slabSettings.Alpha);
                }
            }
        }

        /// <summary>
        /// metodo per la visualizzazioni delle rigidezze di elementi slab
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawSlabsDisplacements(Collections Collections)
        {
            // Displacement view for slabs; there is no selected or unselected split here, so slabs
            // are drawn in collection order.
            var myQuery = Collections.Slabs.Collection.Values.Cast<Slab>().Where(q => q.IsVisible(Collections, _camera, ViewType));
            if (myQuery.Count() == 0) return;
            if (myQuery != null)
            {
                Color thisColor = _slabSettings.Color;
                //disegno degli elementi
                foreach (Slab s in myQuery)
                {

                    // A selected slab is drawn in the selection color at once and skips the
                    // load-based coloring below.
                    if (s.Selected)
                        {
                            thisColor = _colorSelected;
                        s.DrawDisplacements(ref _dev, ref _camera, ref Collections, thisColor, _slabSettings.Alpha, ScaleFactorResponse);
                    }
                        else
                        {
                            thisColor = _slabSettings.Color;
                            // For unselected slabs byElementType keeps the settings color, and
                            // byLayer has no case here, so it also ends with the settings color in
                            // this view.
                            switch (_slabSettings.ViewColorElement)
                            {
                                case ViewColorElementEnum.byElementType:
                                    break;

                                // Same rule as in DrawSlabs: a single templated load gives its
                                // template color, any other non-empty set gives the point-load
                                // settings color, and none gives the unloaded color.
                                case ViewColorElementEnum.byPointLoad:
                                    var loadElementsP = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, s);
                                    if (loadElementsP != null && loadElementsP.Count() == 1 && Collections.Templates.ContainsKey(loadElementsP[0].IdLoadTemplate))
                                    {
                                        thisColor = Collections.Templates[loadElementsP[0].IdLoadTemplate].ColorXNA;
                                    }
                                    else if (loadElementsP != null && loadElementsP.Count() > 0)
                                    {
                                        thisColor = _PointLoadSettings.Color;
                                    }
                                    else
                                    {
                                        thisColor = _colorUnloadedElement;
                                    }
                                    break;

                                case ViewColorElementEnum.byLineLoad:
                                    var loadElementsL = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, s);
                                    if (loadElementsL != null && loadElementsL.Count() == 1 && Collections.Templates.ContainsKey(loadElementsL[0].IdLoadTemplate))
                                    {
                                        thisColor = Collections.Templates[loadElementsL[0].IdLoadTemplate].ColorXNA;
                                    }
                                    else if (loadElementsL != null && loadElementsL.Count() > 0)
                                    {
                                        thisColor = _LineLoadSettings.Color;
                                    }
                                    else
                                    {
                                        thisColor = _colorUnloadedElement;
                                    }
                                    break;
                                case ViewColorElementEnum.byAreaLoad:
                                    var loadElementsA = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, s);
                                    if (loadElementsA != null && loadElementsA.Count() == 1 && Collections.Templates.ContainsKey(loadElementsA[0].IdLoadTemplate))
                                    {
                                        thisColor = Collections.Templates[loadElementsA[0].IdLoadTemplate].ColorXNA;
                                    }
                                    else if (loadElementsA != null && loadElementsA.Count() > 0)
                                    {
                                        thisColor = _AreaLoadSettings.Color;
                                    }
                                    else
                                    {
                                        thisColor = _colorUnloadedElement;
                                    }
                                    break;

                            }                       
                            s.DrawDisplacements(ref _dev, ref _camera, ref Collections, thisColor, _slabSettings.Alpha, ScaleFactorResponse);
                        }
                }

            }
        }

        /// <summary>
        /// metodo per la visualizzazioni degli elementi quad
        /// </summary>
        private static void DrawQuads(Collections Collections)
        {
            // Quads are split into unselected and selected passes like slabs, but visibility is
            // tested with the parameterless IsVisible, which does not take the camera or view
            // type.
            var myQuery = Collections.Quads.Collection.Values.Cast<Quad>().
                                Where(q => q.IsVisible() && !q.Selected);
            DrawQuads(Collections, myQuery);

            // Second pass over the same collection keeping only selected visible quads, so they
            // are drawn after the unselected ones.
            myQuery = Collections.Quads.Collection.Values.Cast<Quad>().
                                Where(q => q.IsVisible() && q.Selected);
            DrawQuads(Collections, myQuery);
        }

        /// <summary>
        /// Draws the given quads; QuadColorSelected is always the not-selected color and the
        /// thickness is always 0, so selection shows only through the fill color applied after the
        /// switch.
        /// </summary>
        private static void DrawQuads(Collections Collections, IEnumerable<Quad> myQuery)
        {
            if (myQuery.Count() == 0) return;
            if (myQuery != null)
            {
                Color quadColor = QuadSettings.Color;
                foreach (Quad q in myQuery)
                {
                    // Local axes are drawn only in the geometric-model response, not in result
                    // views.
                    if (_responseType == ResponseTypeEnum.GeometricModel && _quadSettings.LocalAxes)
                    {
                        q.DrawReferenceSystem();
                    }
                    var QuadColorSelected = _colorNotSelected;
                    float thicknessBold = 0;
                    switch (_quadSettings.ViewColorElement)
                        {
                            // In element-type mode a quad tied to a master element is red, and it
                            // turns blue when its master is itself, meaning the key and the
                            // element type both match its own.
                            case ViewColorElementEnum.byElementType:
                                quadColor = _quadSettings.Color;
                                if (q.MasterElementType != ElementTypeEnum.None)
                                {
                                    quadColor = Color.Red;
                                    // Example: a quad with key K and type T whose MasterElementKey
                                    // is K and MasterElementType is T is blue; if either value
                                    // differs it stays red.
                                    if(q.MasterElementKey ==q.Key && q.MasterElementType==q.TypeElem)
                                    {
                                        quadColor = Color.Blue;
                                    }
                                }
                            break;

                            case ViewColorElementEnum.byLayer:
                                quadColor = Collections.Layers.Get(q.LayerKey).Color;
                            break;

                            case ViewColorElementEnum.byPointLoad:
                                var pLoadElements = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, q);
                                if (pLoadElements != null && pLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pLoadElements[0].IdLoadTemplate))
                                {
                                    quadColor = Collections.Templates[pLoadElements[0].IdLoadTemplate].ColorXNA;
                                }
                                else if (pLoadElements != null && pLoadElements.Count() > 0)
                                {
                                quadColor = _PointLoadSettings.Color;
                            }
                            else
                            {
                                quadColor = _colorUnloadedElement;
                            }
                            break;

                             case ViewColorElementEnum.byLineLoad:
                                var lLoadElements = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, q);
                                if (lLoadElements != null && lLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lLoadElements[0].IdLoadTemplate))
                                {
                                    quadColor = Collections.Templates[lLoadElements[0].IdLoadTemplate].ColorXNA;
                                }
                                else if (lLoadElements != null && lLoadElements.Count() > 0)
                                {
                                    quadColor = _LineLoadSettings.Color;
                                }
                                else
                                {
                                    quadColor = _colorUnloadedElement;
                                }
                                break;
                            case ViewColorElementEnum.byAreaLoad:
                                var aLoadElements = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, q);
                                if (aLoadElements != null && aLoadElements.Count() == 1 && Collections.Templates.ContainsKey(aLoadElements[0].IdLoadTemplate))
                                {
                                    quadColor = Collections.Templates[aLoadElements[0].IdLoadTemplate].ColorXNA;
                                }
                                else if (aLoadElements != null && aLoadElements.Count() > 0)
                                {
                                    quadColor = _AreaLoadSettings.Color;
                            }
                            else
                            {
                                quadColor = _colorUnloadedElement;
                            }
                            break;

                            // The material key is looked up in the template collection; when no
                            // template matches, the color already held in quadColor is kept.
                            case ViewColorElementEnum.byMaterial:
                                if (Collections.Templates.ContainsKey(q.MaterialKey))
                                {
                                    quadColor = Collections.Templates[q.MaterialKey].ColorXNA;
                                }
                                break;

                            // Texture mode falls back to element-type coloring when the material
                            // has no template or its texture has no Texture2D loaded.
                            case ViewColorElementEnum.byTexture:
                                if (!Collections.Templates.ContainsKey(q.MaterialKey))
                                {
                                    goto case ViewColorElementEnum.byElementType;
                                }
                                // The texture is fetched by the IdTexture of the material
                                // template, so the template must refer to an existing entry in
                                // Textures.
                                TextureF fastTextureNew = Collections.Textures.Collection[Collections.Templates[q.MaterialKey].IdTexture];
                                if (fastTextureNew.Texture2DXNA != null)
                                {
                                    // A textured quad is drawn here and the loop moves on with
                                    // continue, so the selection override and the flat-color Draw
                                    // below are skipped for it.
                                    q.Draw(fastTextureNew.Texture2DXNA, QuadColorSelected, fastTextureNew.ScaleFactor);
                                continue;
                            }
                            else
                            {
                                goto case ViewColorElementEnum.byElementType;
                            }
                      }
                        // Selection overrides whatever fill color the mode produced, including the
                        // element-type, layer and load colors.
                        if (q.Selected)
                        {
                            quadColor = ColorSelected;
                        }
                        q.Draw(quadColor, QuadColorSelected, thicknessBold, _quadSettings.Alpha);
                }
            }
        }

        /// <summary>
        /// Metodo per il disegno delel variabili di carico
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawLoadElements(Collections Collections)
        {
            // The maxima must be computed before any load is drawn: the main collection resets
            // them to zero, and the preview call passes false so its values are added on top
            // instead of replacing them.
            SetMaxLoadElements(Collections, Collections.LoadElements);
            // Example: if the main loads give a maximum area load of 5 and the preview loads reach
            // 8, the shared maximum becomes 8. A preview load of 3 leaves it at 5.
            SetMaxLoadElements(Collections, Collections.LoadElementsPreview, false);
            DrawLoadElements(Collections, Collections.LoadElements);
            DrawLoadElements(Collections, Collections.LoadElementsPreview);
        }

        /// <summary>
        /// Draws each load in a collection on its target element, skipping loads that are hidden by
        /// the settings, attached to missing elements, or outside the visible region.
        /// </summary>
        private static void DrawLoadElements(Collections Collections, LoadElementCollection LoadElements)
        {
            foreach (LoadElement le in LoadElements.Collection.Values)
            {
                // Vault loads depend only on their own visibility switch; every other load type is
                // skipped while _idLoadConditionView is 0.
                if (le is VaultLoadElement)
                {
                    if (!_VaultLoadSettings.IsVisible) continue;
                } 
                else
                {
                    if (_idLoadConditionView == 0) continue;
                }
                // The target element is resolved from the load's element key and type.
                Element element = Collections.TryGetElement(le.ElementKey, le.ElementType);
                LoadElement loadelementdummy = null;
                
                // A load whose element no longer exists is removed from the main LoadElements
                // collection and not drawn.
                if (element == null)
                {
                    Collections.LoadElements.Collection.TryRemove(le.Key, out loadelementdummy);
                    continue;
                }

                // Controlla se l'elemento è visibile
                bool temp = false;
                // In bridge models the visibility test is skipped, so temp stays false and the
                // load is never hidden by it.
                if (!Model.GetIstance().IsBridge && !ModelOperations.IsVisible(_camera, _viewType, Collections, element))
                {
                    temp = true;
                }

                //Gestisse frame figli in vista 3D
                if (ViewType == ViewTypeEnum.View3D && element is Frame)
                {
                    // In the 3D view, a load on a hidden Frame is moved to the Frame's parent
                    // element and drawn there if the parent is visible; a visible Frame keeps its
                    // own element.
                    var parentElement = Collections.TryGetElement(element.GetParentKey(), element.GetParentTypeElement());
                    if (temp)
                    {
                        if (!Model.GetIstance().IsBridge && !ModelOperations.IsVisible(_camera, _viewType, Collections, parentElement))
                        {
                            continue;
                        }
                        element = parentElement;
                    }
                }
                else
                {
                    if (temp)
                        continue;
                }

                // The base color is the color of the load template; for area, line, point and
                // vehicle loads it is replaced by the type's settings color when that type is
                // shown byElementType.
                Color loadColor = _collections.Templates[le.IdLoadTemplate].ColorXNA;
                if (le is VaultLoadElement)
                {
                    ModelOperations.DrawVaultLoad(ref _dev, ref _camera, Collections, element, (VaultLoadElement)le, loadColor, _VaultLoadSettings.Alpha, Color.Gray, _ThicknessFine, _idLoadConditionView);
                }
                else if (le is AreaLoadElement)
                {
                    // Area loads choose a renderer by target: geometry panels go through
                    // GeometryPanelOperations, arches through ArchOperations, and any other
                    // element through ModelOperations.
                    if (_AreaLoadSettings.ViewColorElement == ViewColorElementEnum.byElementType)
                    {
                        loadColor = _AreaLoadSettings.Color;
                    }

                    // For geometry panels the panel is fetched again from GeometryPanels by key,
                    // instead of using the element resolved above.
                    if (le.ElementType == ElementTypeEnum.GeometryPanel)
                    {
                        var element2=Collections.GeometryPanels.Get(le.ElementKey).GetAs<GeometryPanel>();
                        GeometryElementsOperations.GeometryPanelOperations.DrawLoadArea(ref _dev, ref _camera, ref Collections, element2, (AreaLoadElement)le, loadColor, _AreaLoadSettings.Alpha, Color.Gray, _ThicknessFine, _idLoadConditionView);
                    }
                    else if (element is Arch)
                    {
                        // The first vault load on the same element, or null if it has none, is
                        // passed along with the area load to the arch and generic area renderers.
                        var vaultLoad1 = Load.LoadElementOperations.GetVaultLoadElements(Collections, element).FirstOrDefault();
                        ModelManagement.GeometryElementsOperations.ArchOperations.DrawAreaLoadInView3D(ref _dev, ref _camera, ref Collections, (Arch)element, (AreaLoadElement)le, vaultLoad1, loadColor, _AreaLoadSettings.Alpha, Color.Gray, _ThicknessFine, _idLoadConditionView);
                    }
                    else
                    {
                        var areaLoadElement1 = (AreaLoadElement)le;
                        var vaultLoad2 = Load.LoadElementOperations.GetVaultLoadElements(Collections, element).FirstOrDefault();
                        ModelOperations.DrawLoadArea(ref _dev, ref _camera, ref Collections, element, areaLoadElement1, vaultLoad2, loadColor, _AreaLoadSettings.Alpha, Color.Gray, 0, _idLoadConditionView);
                    }
                }
                else if (le is LineLoadElement)
                {
                    if (_LineLoadSettings.ViewColorElement == ViewColorElementEnum.byElementType)
                    {
                        loadColor = _LineLoadSettings.Color;
                    }
                    // Line loads are drawn with a black outline and a thickness of 0.
                    ModelOperations.DrawLoadLine(ref _dev, ref _camera, ref Collections, element, (LineLoadElement)le, loadColor, _LineLoadSettings.Alpha, Color.Black, 0, _idLoadConditionView);
                }
                else if (le is PointLoadElement)
                {
                    if (_PointLoadSettings.ViewColorElement == ViewColorElementEnum.byElementType)
                    {
                        loadColor = _PointLoadSettings.Color;
                    }
                    // Point loads pass the load color both as fill and as the second color
                    // argument.
                    ModelOperations.DrawLoadPoint(ref _dev, ref _camera, ref Collections, element, (PointLoadElement)le, loadColor, _PointLoadSettings.Alpha, loadColor,_idLoadConditionView);
                }
                else if (le is VehicleLoadElement)
                {
                    if (_VehicleSettings.ViewColorElement == ViewColorElementEnum.byElementType)
                    {
                        loadColor = _VehicleSettings.Color;
                    }
                    // Vehicle loads use the vehicle settings and are drawn by BridgeOperations.
                    ModelManagement.GeometryElementsOperations.BridgeOperations.DrawVehichleLoadElement(ref _dev, ref _camera, ref Collections, element, (VehicleLoadElement)le, loadColor, _VehicleSettings.Alpha, loadColor,0,_idLoadConditionView);
                }
            }
        }

     
        /// <summary>
        /// Fills maxAreaLoad, maxLineLoad and maxPointLoad with the largest absolute template value
        /// for the current load condition. It uses the same existence and visibility filtering as
        /// DrawLoadElements, so only loads that will be drawn count.
        /// </summary>
        private static void SetMaxLoadElements(Collections Collections, LoadElementCollection LoadElements, bool setzero = true)
        {
            // With setzero false the earlier maxima are kept, which lets several collections add
            // up to one shared scale.
            if (setzero)
            {
                maxAreaLoad = 0;
                maxLineLoad = 0;
                maxPointLoad = 0;
            }
            // Vault loads never count toward the maxima, and nothing counts while
            // _idLoadConditionView is 0.
            foreach (LoadElement le in LoadElements.Collection.Values)
            {
                if (!(le is VaultLoadElement))
                {
                    if (_idLoadConditionView != 0)
                    {
                            // As in drawing, a load with no matching element is removed from the
                            // main collection and skipped.
                            Element element = Collections.TryGetElement(le.ElementKey, le.ElementType);
                            LoadElement loadelementdummy = null;

                            if (element == null)
                            {
                                Collections.LoadElements.Collection.TryRemove(le.Key, out loadelementdummy);
                                continue;
                            }

                            // Controlla se l'elemento è visibile
                            bool temp = false;
                            // Same visibility rule as drawing: bridge models bypass the camera
                            // test, and in 3D a hidden Frame falls back to its visible parent.
                            if (!Model.GetIstance().IsBridge && !ModelOperations.IsVisible(_camera, _viewType, Collections, element))
                            {
                                temp = true;
                            }

                            //Gestisse frame figli in vista 3D
                            if (ViewType == ViewTypeEnum.View3D && element is Frame)
                            {
                                var parentElement = Collections.TryGetElement(element.GetParentKey(), element.GetParentTypeElement());
                                if (temp)
                                {
                                    if (!Model.GetIstance().IsBridge && !ModelOperations.IsVisible(_camera, _viewType, Collections, parentElement))
                                    {
                                        continue;
                                    }
                                    element = parentElement;
                                }
                            }
                            else
                            {
                                if (temp)
                                    continue;
                            }

                            // Only the items of the load's template that belong to the load
                            // condition being viewed are kept, so values from other conditions
                            // never raise the maxima.
                            IEnumerable<LoadTemplateItem> loadTemplateItemList = ((LoadTemplate)Collections.Templates[le.IdLoadTemplate]).LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == _idLoadConditionView);
                            if (le is AreaLoadElement)
                            {
                                foreach (var item in loadTemplateItemList)
                                {
                                    // Absolute values are used, so a load of -12 raises a maximum
                                    // of 10 to 12.
                                    maxAreaLoad = Math.Max(maxAreaLoad, Math.Abs(item.LoadValue));
                                }
                            }
                            else if (le is LineLoadElement)
                            {
                                foreach (var item in loadTemplateItemList)
                                {
                                    maxLineLoad = Math.Max(maxLineLoad, Math.Abs(item.LoadValue));
                                }
                            }

                            else if (le is PointLoadElement)
                            {
                                foreach (var item in loadTemplateItemList)
                                {
                                    maxPointLoad = Math.Max(maxPointLoad, Math.Abs(item.LoadValue));
                                }
                            }

                            else if (le is VehicleLoadElement)
                            {
                                // Vehicle loads are added to maxPointLoad, so they share one scale
                                // with point loads.
                                foreach (var item in loadTemplateItemList)
                                {
                                    maxPointLoad = Math.Max(maxPointLoad, Math.Abs(item.LoadValue));
                                }
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the largest force and moment reaction per unit area over the interfaces
        /// attached to visible restraints; both maxima are first set to 0 and stay 0 unless a
        /// result view is active and forces or moments are shown.
        /// </summary>
        public static void UpdateMaxPointLoadReaction()
        {
            maxPointLoadReaction = 0;
            maxPointMomentReaction = 0;
            // In the geometric-model response there are no results, so the maxima remain zero.
            if (ResponseType != ResponseTypeEnum.GeometricModel)
            {
                if (_collections != null)
                {
                    if (_restraintSettings.ShowForces || _restraintSettings.ShowMoments)
                    {
                        foreach (Restraint r in _collections.Restraints.Collection.Values)
                        {
                            if (r.Visible)
                            {
                                // An interface belongs to a restraint when either of its two
                                // parent references matches both the restraint's key and its
                                // element type.
                                foreach (Interface itfc in _collections.Interfaces.Collection.Values.Cast<Interface>().Where(ii => (ii.ParentElementKey1 == r.Key && ii.ParentTypeElement1 == r.TypeElem) || (ii.ParentElementKey2 == r.Key && ii.ParentTypeElement2 == r.TypeElem)))
                                {
                                    // The first interface found with a null Status ends the whole
                                    // method, so the maxima keep only what was gathered before it.
                                    if (itfc.Status == null)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        // Each reaction is divided by the interface area. Example:
                                        // R1 = 10, R2 = -30, R3 = 5 on an area of 2 give 5, 15 and
                                        // 2.5, so maxPointLoadReaction becomes at least 15.
                                        float iA = itfc.Area();
                                        if (_restraintSettings.ShowForces)
                                        {
                                            // Forces and moments are tracked separately, each over
                                            // the absolute values of its three components, and
                                            // only when the matching ShowForces or ShowMoments
                                            // switch is on.
                                            maxPointLoadReaction = Math.Max(maxPointLoadReaction, Math.Abs(itfc.R1 / iA));
                                            maxPointLoadReaction = Math.Max(maxPointLoadReaction, Math.Abs(itfc.R2 / iA));
                                            maxPointLoadReaction = Math.Max(maxPointLoadReaction, Math.Abs(itfc.R3 / iA));
                                        }
                                        if (_restraintSettings.ShowMoments)
                                        {
                                            maxPointMomentReaction = Math.Max(maxPointMomentReaction, Math.Abs(itfc.M1 / iA));
                                            maxPointMomentReaction = Math.Max(maxPointMomentReaction, Math.Abs(itfc.M2 / iA));
                                            maxPointMomentReaction = Math.Max(maxPointMomentReaction, Math.Abs(itfc.M3 / iA));
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }
        #endregion Metodi
    }
}
