/*
 * Draws the vault elements (cross, domical, cloister and Specchio), the surface, line and point
 * restraints and the interfaces held in a Collections instance in the 3D view. Each method filters
 * one collection through a visibility test. For each visible element it picks a body colour from
 * the ViewColorElement mode of that type's settings, and an outline colour and, for most types, an
 * outline thickness from the selection state. It then hands these to the matching operations class
 * or to the element's own Draw method. The methods read static state of the partial ModelDrawer
 * class, such as the device _dev, the camera _camera, the per-type settings objects and the
 * selection colours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Loads;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{
    public static partial class ModelDrawer
    {
        #region "DRAW ELEMENTI GEOMETRICI E CARICHI"

        #region "DRAW 3D"

        /// <summary>
        /// Rende visibili tutti i cross vaults visibili in base al sistema di spessori impostati
        /// </summary>
        private static void DrawCrossVaultsView3D(Collections Collections)
        {
            // The query is lazy, so Count() below runs IsVisible over every cross vault and the
            // foreach runs it again; visibility is evaluated twice per vault in each call.
            var CrossVaults = from Obj in Collections.CrossVaults.Collection.Values.Cast<CrossVault>()
                              where ModelManagement.GeometryElementsOperations.CrossVaultOperations.IsVisible(Collections, _camera, Obj)
                              select Obj;

            // With no visible cross vault the method returns before reading any settings or
            // touching the device.
            if (CrossVaults.Count() == 0)
            {
                return;
            }

            // color lives outside the loop and is reassigned for each vault by the switch. In the
            // default branch it keeps the value left by the previous vault, or this settings
            // colour for the first one.
            Color color = _crossVaultSettings.Color;
            // Assigned only in the textured branch of the switch.
            TextureF textureF;

            foreach (CrossVault cv in CrossVaults)
            {
                // cfg and fine are the outline colour and outline thickness passed to the coloured
                // DrawView3D overload. Selection switches them to the selected colour and the bold
                // thickness.
                Color cfg;
                float fine;
                if (cv.Selected)
                {
                    cfg = _colorSelected;
                    fine = ThicknessBold();
                }
                else
                {
                    cfg = _colorNotSelected;
                    fine = ThicknessFine();
                }
                // Every branch except the textured one with _drawTexture set falls through to the
                // selection override and the coloured draw below.
                switch (_crossVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        // Layer mode takes the colour of the layer named by the vault's LayerKey.
                        color = Collections.Layers.Get(cv.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        // The list holds the point load elements the load operations associate
                        // with this vault.
                        List<PointLoadElement> _pointLoadElements = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, cv);
                        // Exactly one load whose template exists gives that template's colour. One
                        // load with an unknown template, or several loads, give the generic
                        // point-load colour. A null or empty list gives the unloaded colour.
                        // Example: two point loads on the vault yield _PointLoadSettings.Color
                        // even if both use the same template.
                        if (_pointLoadElements != null && _pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_pointLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_pointLoadElements != null && _pointLoadElements.Count() > 0)
                        {
                            color = _PointLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byLineLoad:
                        // Same three-way rule as the point-load branch, with line loads and
                        // _LineLoadSettings.Color for the many-loads case.
                        List<LineLoadElement> _lineLoadElements = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, cv);
                        if (_lineLoadElements != null && _lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_lineLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_lineLoadElements != null && _lineLoadElements.Count() > 0)
                        {
                            color = _LineLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        // Same rule again for area loads, falling back to _AreaLoadSettings.Color
                        // when there are several loads or the single template is unknown.
                        List<AreaLoadElement> _areaLoadElements = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, cv);
                        if (_areaLoadElements != null && _areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_areaLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_areaLoadElements != null && _areaLoadElements.Count() > 0)
                        {
                            color = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byMaterial:
                        // Unlike the load branches, there is no ContainsKey check here, so
                        // MaterialKey must be a key of Templates.
                        color = Collections.Templates[cv.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byElementType:
                        color = _crossVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byTexture:
                        // Texture mode draws a texture only when _drawTexture is set; otherwise
                        // the vault gets the plain cross-vault colour.
                        if (_drawTexture)
                        {
                            // The texture is found in two lookups: material key to template, then
                            // the template's IdTexture to a texture. Both keys must be present.
                            textureF = Collections.Textures.Collection[Collections.Templates[cv.MaterialKey].IdTexture];
                            // The textured overload receives no outline colour, thickness or
                            // alpha.
                            GeometryElementsOperations.CrossVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, textureF.Texture2DXNA, textureF.ScaleFactor);
                            // continue skips the selection override and the coloured draw, so a
                            // selected textured vault is drawn with its texture and not in the
                            // selected colour.
                            continue;
                        }
                        else
                        {
                            color = _crossVaultSettings.Color;
                            break;
                        }
                    default:
                        break;
                }

                // For cross vaults, selection replaces the body colour outright, whatever the mode
                // chose.
                if (cv.Selected)
                {
                    color = _colorSelected;
                }

                // Alpha comes from the cross-vault settings in every colour mode.
                GeometryElementsOperations.CrossVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, color, _crossVaultSettings.Alpha, cfg, fine);
            }
        }

        /// <summary>
        /// Rende visibili tutti i domical vaults visibili in base al sistema di spessori impostati
        /// </summary>
        private static void DrawDomicalVaultsView3D(Collections Collections)
        {
            // Domical vaults go through the same flow as cross vaults. The lazy query again runs
            // IsVisible once for Count() and once for the loop.
            var DomicalVaults = from Obj in Collections.DomicalVaults.Collection.Values.Cast<DomicalVault>()
                                where ModelManagement.GeometryElementsOperations.DomicalVaultOperations.IsVisible(Collections, _camera, Obj)
                                select Obj;

            if (DomicalVaults.Count() == 0)
            {
                return;
            }

            // Carries over between iterations in the default branch, as in the cross-vault method.
            Color color = _domicalVaultSettings.Color;
            TextureF textureF;

            foreach (DomicalVault g in DomicalVaults)
            {
                Color cfg;
                float fine;
                if (g.Selected)
                {
                    cfg = _colorSelected;
                    fine = ThicknessBold();
                }
                else
                {
                    cfg = _colorNotSelected;
                    fine = ThicknessFine();
                }

                // Mirrors the cross-vault switch, reading _domicalVaultSettings instead.
                switch (_domicalVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        color = Collections.Layers.Get(g.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> _pointLoadElements = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, g);

                        //Se esiste un elemento di carico puntuale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_pointLoadElements != null && _pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_pointLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_pointLoadElements != null && _pointLoadElements.Count() > 0)
                        {
                            color = _PointLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> _lineLoadElements = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, g);

                        //Se esiste un elemento di carico lineare che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_lineLoadElements != null && _lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_lineLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_lineLoadElements != null && _lineLoadElements.Count() > 0)
                        {
                            color = _LineLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                        
                    case ViewColorElementEnum.byAreaLoad:

                        List<AreaLoadElement> _areaLoadElements = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, g);

                        //Se esiste un elemento di carico areale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_areaLoadElements != null && _areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_areaLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_areaLoadElements != null && _areaLoadElements.Count() > 0)
                        {
                            color = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;

                    case ViewColorElementEnum.byMaterial:
                        // MaterialKey must be present in Templates; there is no guard.
                        color = Collections.Templates[g.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byElementType:
                        color = _domicalVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // Both the material template and its texture id must exist in their
                            // collections.
                            textureF = Collections.Textures.Collection[Collections.Templates[g.MaterialKey].IdTexture];
                            GeometryElementsOperations.DomicalVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, g, textureF.Texture2DXNA, textureF.ScaleFactor);
                            // Also skips the selected tint below, so selected textured domical
                            // vaults show no body highlight.
                            continue;
                        }
                        else
                        {
                            color = _domicalVaultSettings.Color;
                            break;
                        }
                    default:
                        break;
                }

                // A selected domical vault keeps its mode colour passed through
                // GetColorBodySelected with 20, instead of being painted in _colorSelected as
                // cross vaults are.
                if (g.Selected)
                {
                    color = GetColorBodySelected(color, 20);
                }

                // Outline colour and thickness still come from cfg and fine, so selection shows
                // both in the body and in the outline.
                GeometryElementsOperations.DomicalVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, g, color, _domicalVaultSettings.Alpha, cfg, fine);
            }
        }

        /// <summary>
        /// Rende visibili tutti i cloister vaults visibili in base al sistema di spessori impostati
        /// </summary>
        private static void DrawCloisterVaultsView3D(Collections Collections)
        {
            // Cloister vaults follow the same visibility, early-exit and colour-mode flow.
            var cloisterVaults = from Obj in Collections.CloisterVaults.Collection.Values.Cast<CloisterVault>()
                                 where ModelManagement.GeometryElementsOperations.CloisterVaultOperations.IsVisible(Collections, _camera, Obj)
                                 select Obj;

            if (cloisterVaults.Count() == 0)
            {
                return;
            }

            // As in the other vault methods, this value can carry over to later vaults through the
            // default branch.
            Color color = _cloisterVaultSettings.Color;
            TextureF textureF;

            foreach (CloisterVault cv in cloisterVaults)
            {
                Color cfg;
                float fine;
                if (cv.Selected)
                {
                    cfg = _colorSelected;
                    fine = ThicknessBold();
                }
                else
                {
                    cfg = _colorNotSelected;
                    fine = ThicknessFine();
                }

                // Same colour-mode switch as the other vaults, reading _cloisterVaultSettings.
                switch (_cloisterVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        color = Collections.Layers.Get(cv.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> _pointLoadElements = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, cv);

                        //Se esiste un elemento di carico puntuale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_pointLoadElements != null && _pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_pointLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_pointLoadElements != null && _pointLoadElements.Count() > 0)
                        {
                            color = _PointLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> _lineLoadElements = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, cv);

                        //Se esiste un elemento di carico lineare che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_lineLoadElements != null && _lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_lineLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_lineLoadElements != null && _lineLoadElements.Count() > 0)
                        {
                            color = _LineLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                        
                    case ViewColorElementEnum.byAreaLoad:

                        List<AreaLoadElement> _areaLoadElements = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, cv);

                        //Se esiste un elemento di carico areale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_areaLoadElements != null && _areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_areaLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_areaLoadElements != null && _areaLoadElements.Count() > 0)
                        {
                            color = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;

                    case ViewColorElementEnum.byMaterial:
                        // Requires MaterialKey to be a key of Templates.
                        color = Collections.Templates[cv.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byElementType:
                        color = _cloisterVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // Two chained lookups, both of which must succeed.
                            textureF = Collections.Textures.Collection[Collections.Templates[cv.MaterialKey].IdTexture];
                            GeometryElementsOperations.CloisterVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, textureF.Texture2DXNA, textureF.ScaleFactor);
                            // The textured draw ends this vault's iteration.
                            continue;
                        }
                        else
                        {
                            color = _cloisterVaultSettings.Color;
                            break;
                        }
                    default:
                        break;
                }

                // Cloister vaults have no body-colour step for selection, so only cfg and fine,
                // the outline colour and thickness, mark a selected vault.
                GeometryElementsOperations.CloisterVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, color, _cloisterVaultSettings.Alpha, cfg, fine);
            }
        }

        /// <summary>
        /// Draws visible SpecchioVault elements exactly as cloister vaults are drawn, using
        /// _specchioVaultSettings.
        /// </summary>
        private static void DrawSpecchioVaultsView3D(Collections Collections)
        {
            var SpecchioVaults = from Obj in Collections.SpecchioVaults.Collection.Values.Cast<SpecchioVault>()
                                 where ModelManagement.GeometryElementsOperations.SpecchioVaultOperations.IsVisible(Collections, _camera, Obj)
                                 select Obj;

            if (SpecchioVaults.Count() == 0)
            {
                return;
            }

            // Carries over between vaults in the default branch, as above.
            Color color = _specchioVaultSettings.Color;
            TextureF textureF;

            foreach (SpecchioVault cv in SpecchioVaults)
            {
                Color cfg;
                float fine;
                if (cv.Selected)
                {
                    cfg = _colorSelected;
                    fine = ThicknessBold();
                }
                else
                {
                    cfg = _colorNotSelected;
                    fine = ThicknessFine();
                }
                switch (_specchioVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        color = Collections.Layers.Get(cv.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> _pointLoadElements = ModelManagement.Load.LoadElementOperations.GetPointLoadElements(Collections, cv);

                        //Se esiste un elemento di carico puntuale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_pointLoadElements != null && _pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_pointLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_pointLoadElements != null && _pointLoadElements.Count() > 0)
                        {
                            color = _PointLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> _lineLoadElements = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(Collections, cv);

                        //Se esiste un elemento di carico lineare che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_lineLoadElements != null && _lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_lineLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_lineLoadElements != null && _lineLoadElements.Count() > 0)
                        {
                            color = _LineLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;
                        
                    case ViewColorElementEnum.byAreaLoad:

                        List<AreaLoadElement> _areaLoadElements = ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(Collections, cv);

                        //Se esiste un elemento di carico areale che coinvolge nel datto elemento di carico, assegna il colore del pattern di quel carico, altrimenti
                        //assegna il colore delle linee di carico
                        if (_areaLoadElements != null && _areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(_areaLoadElements[0].IdLoadTemplate))
                        {
                            color = Collections.Templates[_areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        }
                        else if (_areaLoadElements != null && _areaLoadElements.Count() > 0)
                        {
                            color = _AreaLoadSettings.Color;
                        }
                        else
                        {
                            color = _colorUnloadedElement;
                        }
                        break;

                    case ViewColorElementEnum.byMaterial:
                        // No ContainsKey guard on MaterialKey here either.
                        color = Collections.Templates[cv.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byElementType:
                        color = _specchioVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            textureF = Collections.Textures.Collection[Collections.Templates[cv.MaterialKey].IdTexture];
                            // Textured Specchio vaults skip the coloured draw through the continue
                            // that follows.
                            GeometryElementsOperations.SpecchioVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, textureF.Texture2DXNA, textureF.ScaleFactor);
                            continue;
                        }
                        else
                        {
                            color = _specchioVaultSettings.Color;
                            break;
                        }
                    default:
                        break;
                }

                // As with cloister vaults, selection changes only the outline colour and
                // thickness, never the body colour.
                GeometryElementsOperations.SpecchioVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, cv, color, _specchioVaultSettings.Alpha, cfg, fine);
            }
        }

        /// <summary>
        /// Draws visible surface restraints, coloured by layer or by the restraint settings colour,
        /// with optional local axes.
        /// </summary>
        private static void DrawSurfaceRestraint(Collections Collections)
        {
            var surfaceRestraints = from Obj in Collections.SurfaceRestraints.Collection.Values.Cast<SurfaceRestraint>()
                                    where ModelManagement.GeometryElementsOperations.SurfaceRestraintOperations.IsVisible(Collections, _camera, Obj)
                                    select Obj;

            if (surfaceRestraints.Count() == 0)
            {
                return;
            }

            foreach (SurfaceRestraint r in surfaceRestraints)
            {
                // Local axes are drawn only when the settings ask for them and _drawTexture is
                // also set. They are drawn before the restraint body.
                if (_surfaceRestraintSettings.LocalAxes && _drawTexture)
                {
                    GeometryElementsOperations.SurfaceRestraintOperations.DrawReferenceSystem(ref Collections, r);
                }

                // Here fine is the outline colour and _thick the outline thickness, the reverse of
                // the naming in the vault methods.
                Color fine, color;
                float _thick;

                if (r.Selected)
                {
                    fine = _colorSelected;
                    _thick = ThicknessBold();
                }
                else
                {
                    fine = _colorNotSelected;
                    _thick = ThicknessFine();
                }

                // Only byLayer is honoured. Every other ViewColorElement value, load and material
                // modes included, uses the settings colour.
                if (_surfaceRestraintSettings.ViewColorElement == ViewColorElementEnum.byLayer)
                {
                    color = Collections.Layers.Get(r.LayerKey).Color;
                }
                else
                {
                    color = _surfaceRestraintSettings.Color;
                }

                if (r.Selected)
                {
                    // A selected restraint keeps its mode colour passed through
                    // GetColorBodySelected with 20, as domical vaults do.
                    color = GetColorBodySelected(color, 20);
                }

                // The argument order differs from the vault draws: body colour, outline colour,
                // thickness, alpha, then the collections and the restraint.
                GeometryElementsOperations.SurfaceRestraintOperations.Draw(ref _dev, ref _camera, color, fine, _thick, _surfaceRestraintSettings.Alpha, Collections, r);
            }
        }

        /// <summary>
        /// Draws visible line restraints; a selected one is painted entirely in the selected
        /// colour.
        /// </summary>
        private static void DrawGeometryLineRestraint(Collections Collections)
        {
            var geometryLineRestraints = from Obj in Collections.GeometryLineRestraints.Collection.Values.Cast<GeometryLineRestraint>()
                                         where ModelManagement.GeometryElementsOperations.GeometryLineRestraintOperations.IsVisible(Collections, _camera, Obj)
                                         select Obj;

            if (geometryLineRestraints.Count() == 0)
            {
                return;
            }

            foreach (GeometryLineRestraint r in geometryLineRestraints)
            {
                // As with surface restraints, the axes need both LocalAxes and _drawTexture.
                if (_geometryLineRestraintSettings.LocalAxes && _drawTexture)
                {
                    // A new ReferenceSystem is built from the restraint's own for the axes
                    // drawing.
                    ReferenceSystem refSys = new ReferenceSystem(r.ReferenceSystem);
                    float fineThickness = ThicknessFine();
                    // The axes are shifted along minus E2 by 50 fine thicknesses plus the
                    // restraint height H. Example: a fine thickness of 0.02 and H of 1 give
                    // distAxes = 50 × 0.02 + 1 = 2, so the offset is −2·E2.
                    float distAxes = 50f * fineThickness + r.H;
                    DrawReferenceSystem(refSys, -r.ReferenceSystemE2* distAxes, 0f);
                }

                Color fine, color;
                float _thick;

                // A selected restraint takes _colorSelected for both body and outline, with the
                // bold thickness; the colour mode is not consulted.
                if (r.Selected)
                {
                    fine = _colorSelected;
                    _thick = ThicknessBold();
                    color = _colorSelected;
                }
                else
                {
                    fine = _colorNotSelected;
                    // Unselected line restraints are drawn with zero outline thickness.
                    _thick = 0f;
                    // Only byLayer differs from the settings colour; every other mode uses
                    // _geometryLineRestraintSettings.Color.
                    if (_geometryLineRestraintSettings.ViewColorElement == ViewColorElementEnum.byLayer)
                    {
                        color = Collections.Layers.Get(r.LayerKey).Color;
                    }
                    else
                    {
                        color = _geometryLineRestraintSettings.Color;
                    }
                }

                // Draw takes the collections and the restraint before the colours, alpha and
                // thickness.
                GeometryElementsOperations.GeometryLineRestraintOperations.Draw(ref _dev, ref _camera, Collections, r, color, _geometryLineRestraintSettings.Alpha, fine, _thick);
            }
        }

        /// <summary>
        /// Draws visible point restraints and, when enabled, their local axes offset below them.
        /// </summary>
        private static void DrawGeometryPointRestraint(Collections Collections)
        {
            var geometryPointRestraints = from Obj in Collections.GeometryPointRestraints.Collection.Values.Cast<GeometryPointRestraint>()
                                          where ModelManagement.GeometryElementsOperations.GeometryPointRestraintOperations.IsVisible(Collections, _camera, Obj)
                                          select Obj;

            if (geometryPointRestraints.Count() == 0)
            {
                return;
            }

            foreach (GeometryPointRestraint r in geometryPointRestraints)
            {
                //Disegno degli assi locali
                if (_geometryPointRestraintSettings.LocalAxes && _drawTexture)
                {
                    ReferenceSystem refSys = new ReferenceSystem(r.ReferenceSystem);
                    // The offset runs along global −Z, twice the restraint height, not along the
                    // restraint's own axes. For example, H = 0.5 gives the offset (0, 0, −1).
                    Vector3 pos = -Vector3.UnitZ * 2 * r.H;
                    DrawReferenceSystem(refSys, pos, 0f);
                }

                Color fine, color;
                float _thick;

                // Selection changes only the outline: the selected colour with the bold thickness,
                // against zero thickness when unselected.
                if (r.Selected)
                {
                    fine = _colorSelected;
                    _thick = ThicknessBold();
                }
                else
                {
                    fine = _colorNotSelected;
                    _thick = 0f;
                }

                // Colori
                switch (_geometryPointRestraintSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byElementType:
                        color = _geometryPointRestraintSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        color = Collections.Layers.Get(r.LayerKey).Color;
                        break;
                    default:
                        color = _geometryPointRestraintSettings.Color;
                        break;
                }

                // Selected point restraints keep their body colour; no tint is applied.
                GeometryElementsOperations.GeometryPointRestraintOperations.Draw(ref _dev, ref _camera, Collections, r, color, _geometryPointRestraintSettings.Alpha, fine, _thick);
            }
        }

        /// <summary>
        /// Draws interfaces through the Interface objects' own methods rather than through an
        /// operations class.
        /// </summary>
        private static void DrawInterfaces(Collections Collections)
        {
            // Each interface is asked for visibility through its parameterless IsVisible, with no
            // camera argument. The enumerable is first passed through ReflectUti.Secure.
            var Interfaces = from Obj in ReflectUti.Secure(Collections.Interfaces.Collection.Values.Cast<Interface>())
                             where Obj.IsVisible()
                             select Obj;

            // There is no early return for an empty set; the loop simply does nothing.
            foreach (Interface I in Interfaces)
            {
                // Here local axes depend on LocalAxes alone; _drawTexture is not consulted, unlike
                // for the restraints.
                if (_interfaceSettings.LocalAxes)
                {
                    I.DrawReferenceSystem();
                }

                if (I.Selected)
                {
                    // Selected interfaces are drawn opaque, with alpha 1, in the selected colour,
                    // whatever the mode.
                    I.Draw(_dev, _camera, _colorSelected, 1f);
                }
                else
                {
                    // Only byLayer and the four listed modes draw. Any other mode, such as a
                    // load-based one, reaches default, and the unselected interface is not drawn
                    // at all.
                    switch (_interfaceSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byLayer:
                            I.Draw(_dev, _camera, Collections.Layers.Get(I.LayerKey).Color, _interfaceSettings.Alpha);
                            break;
                        case ViewColorElementEnum.byElementType:
                        case ViewColorElementEnum.byFront:
                        case ViewColorElementEnum.byMaterial:
                        case ViewColorElementEnum.byTexture:
                            // These four modes share the single interface settings colour and
                            // alpha.
                            I.Draw(_dev, _camera, _interfaceSettings.Color, _interfaceSettings.Alpha);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the displacement view of visible interfaces for the current ResponseType.
        /// </summary>
        private static void DrawInterfacesDisplacements(Collections Collections)
        {
            var Interfaces = from Obj in ReflectUti.Secure(Collections.Interfaces.Collection.Values.Cast<Interface>())
                             where Obj.IsVisible()
                             select Obj;

            // Count() enumerates the lazy query once before the loop enumerates it again.
            if (Interfaces.Count() > 0)
            {
                // The bold thickness is computed once per call and used only for selected
                // interfaces.
                float thick = ThicknessBold();
                foreach (Interface I in Interfaces)
                {
                    if (_interfaceSettings.LocalAxes)
                    {
                        I.DrawReferenceSystem();
                    }

                    if (I.Selected)
                    {
                        // Unlike DrawInterfaces, selected interfaces keep the settings alpha
                        // rather than 1.
                        I.DrawDisplacements(_dev, _camera, ResponseType, _colorSelected, _interfaceSettings.Alpha, thick);
                    }
                    else
                    {
                        // There is no ViewColorElement switch here: unselected interfaces always
                        // use the settings colour, with zero thickness.
                        I.DrawDisplacements(_dev, _camera, ResponseType, _interfaceSettings.Color, _interfaceSettings.Alpha, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Draws InterfaceMF elements with the same colour rules as DrawInterfaces, but through the
        /// static InterfaceMFOperations helpers and a camera-based visibility test.
        /// </summary>
        private static void DrawInterfacesMF(Collections Collections)
        {
            // Reuses _interfaceSettings, so plain and MF interfaces share one colour mode, alpha
            // and local-axes switch.
            var InterfacesMF = from Obj in ReflectUti.Secure(Collections.InterfacesMF.Collection.Values.Cast<InterfaceMF>())
                               where InterfaceMFOperations.IsVisible(Collections, _camera, Obj)
                               select Obj;

            foreach (InterfaceMF interf in InterfacesMF)
            {
                if (_interfaceSettings.LocalAxes)
                {
                    // Axes are drawn before the body, again without checking _drawTexture.
                    InterfaceMFOperations.DrawReferenceSystem(ref Collections, interf);
                }

                if (interf.Selected)
                {
                    // Selected MF interfaces are drawn opaque in the selected colour.
                    InterfaceMFOperations.Draw(ref _dev, ref _camera, interf, _colorSelected, 1f);
                }
                else
                {
                    // Modes outside the five listed cases leave unselected MF interfaces undrawn.
                    switch (_interfaceSettings.ViewColorElement)
                    {
                        case ViewColorElementEnum.byLayer:
                            InterfaceMFOperations.Draw(ref _dev, ref _camera, interf, Collections.Layers.Get(interf.LayerKey).Color, _interfaceSettings.Alpha);
                            break;
                        case ViewColorElementEnum.byElementType:
                        case ViewColorElementEnum.byFront:
                        case ViewColorElementEnum.byMaterial:
                        case ViewColorElementEnum.byTexture:
                            InterfaceMFOperations.Draw(ref _dev, ref _camera, interf, _interfaceSettings.Color, _interfaceSettings.Alpha);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
