/*
 * Renders the model's surface elements: geometry panels, drums, domes, openings and barrel vaults,
 * each in a 3D view, a plan XY view, or both. Each drawing method filters one element collection
 * through the matching operations class's IsVisible test against the shared camera and returns
 * early when nothing passes. The vault, panel, drum and dome methods then pick an edge colour and
 * thickness from each element's Selected flag, and a body colour from that element type's
 * ViewColorElement setting: a fixed settings colour, the layer, the material template, or the
 * attached load elements. Selection then replaces the body colour with the shared selection
 * colour. The colours go, with the shared device and camera, to the operations class's draw call,
 * except in enabled texture mode, where a textured draw is made instead and the rest of that
 * iteration is skipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objects;
using Objects.Loads;
using ModelLibrary;
using ModelManagement;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework.Input;
using UtilityLibrary;
using System;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using XNALibrary;

namespace ModelManagement
{
    public static partial class ModelDrawer
    {
        /// <summary>
        /// Draws every visible geometry panel in the 3D view. The Where filter is lazy, so Count()
        /// and the foreach each run IsVisible over the whole collection. _colorBody is declared
        /// outside the loop, so for a ViewColorElement value that no case handles, a panel keeps
        /// whatever colour the previous iteration left, starting from the settings colour.
        /// Collections is passed by ref to every operations call, so a callee that reassigned it
        /// would change what later iterations read.
        /// </summary>
        private static void DrawGeometryPanelsView3D(Collections Collections, ModeOfUseEnum modeOfUse)
        {
            IEnumerable<Objects.GeometryPanel> lista = Collections.GeometryPanels.Collection.Values.Cast<Objects.GeometryPanel>().
                Where((g) => GeometryPanelOperations.IsVisible(Collections, _camera, g));

            if (lista.Count() == 0) return;

            Color _colorBody = GeometryPanelSettings.Color;
            Color _colorPerimeter;
            float _thicknessEdge;


            foreach (Objects.GeometryPanel g in lista)
            {
                // Local axes are drawn before the colour choice for every visible panel when
                // enabled, whether or not the texture path later skips the rest of the iteration.
                if(_geometryPanelSettings.LocalAxes ) GeometryPanelOperations.DrawReferenceSystem(ref Collections, g);

                if (g.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    // Selection is shown on the edge with the selection colour at bold thickness.
                    _thicknessEdge = ThicknessBold();
                }
                else
                {
                    _colorPerimeter = _colorNotSelected;
                    // Unselected panels in 3D get edge thickness 0, where the plan-view panel draw
                    // uses ThicknessFine.
                    _thicknessEdge = 0.0f;
                }

                switch (_geometryPanelSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        _colorBody = _geometryPanelSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(g.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pointLoadElements = LoadElementOperations.GetPointLoadElements(Collections, g);
                        // Exactly one attached point load whose template key is known gives that
                        // template's colour. Any other non-empty list falls back to the generic
                        // point-load colour, for example two loads even of the same template, or
                        // one load with an unknown template. A null or empty list gives the
                        // unloaded-element colour.
                        if (pointLoadElements != null && pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pointLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (pointLoadElements != null && pointLoadElements.Count() > 0)
                            _colorBody = _PointLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> lineLoadElements = LoadElementOperations.GetLineLoadElements(Collections, g);
                        // Same three-way rule as for point loads: one load with a known template,
                        // any other non-empty list, or none.
                        if (lineLoadElements != null && lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lineLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (lineLoadElements != null && lineLoadElements.Count() > 0)
                            _colorBody = _LineLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> areaLoadElements = LoadElementOperations.GetAreaLoadElements(Collections, g);
                        // Area loads follow the same rule; for example, three area loads give
                        // _AreaLoadSettings.Color because the count is not exactly one.
                        if (areaLoadElements != null && areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(areaLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (areaLoadElements != null && areaLoadElements.Count() > 0)
                            _colorBody = _AreaLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;
                        break;
                    case ViewColorElementEnum.byMaterial:
                        // Unlike the load cases, the material template is read without a
                        // ContainsKey check, so the panel's MaterialKey must be present in
                        // Templates.
                        _colorBody = Collections.Templates[g.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // The texture is found in two unchecked steps: from MaterialKey to its
                            // template, then from the template's IdTexture to the texture entry.
                            TextureF tex = Collections.Textures.Collection[Collections.Templates[g.MaterialKey].IdTexture];
                            // The textured draw uses a gray tint and the texture's scale factor.
                            // Because continue skips the selection override and the plain draw, a
                            // selected textured panel shows selection only through its edge colour
                            // and thickness.
                            GeometryElementsOperations.GeometryPanelOperations.DrawInView3D(ref _dev,
                            ref _camera, ref Collections, g, tex.Texture2DXNA, tex.ScaleFactor, Microsoft.Xna.Framework.Color.Gray, _colorPerimeter, _thicknessEdge);
                            continue;
                        }
                        else
                            _colorBody = GeometryPanelSettings.Color;
                        break;
                }

                // GetColorBodySelected always yields _colorSelected, so any colour chosen by the
                // switch is replaced for a selected panel.
                if (g.Selected)
                    _colorBody = GetColorBodySelected(_colorBody);

                // modeOfUse is forwarded only by this panel draw; the other draw calls in this
                // class take no such argument.
                GeometryPanelOperations.DrawInView3D(ref _dev, ref _camera, ref Collections, g, _colorBody, _geometryPanelSettings.Alpha, _colorPerimeter, _thicknessEdge, modeOfUse);
            }
        }
        /// <summary>
        /// Plan-view counterpart of the 3D panel draw, with the same visibility filter, local axes
        /// and load colour rules. It has no texture path, gives unselected panels ThicknessFine
        /// edges, and passes no mode of use.
        /// </summary>
        private static void DrawGeometryPanelsViewXY(Collections Collections)
        {
            IEnumerable<Objects.GeometryPanel> lista = Collections.GeometryPanels.Collection.Values.Cast<Objects.GeometryPanel>().
                Where((g) => GeometryPanelOperations.IsVisible(Collections, _camera, g));

            if (lista.Count() == 0) return;

            Color _colorBody = _geometryPanelSettings.Color;
            Color _colorPerimeter;
            float _thicknessEdge;


            foreach (Objects.GeometryPanel g in lista)
            {
                if (_geometryPanelSettings.LocalAxes) GeometryPanelOperations.DrawReferenceSystem(ref Collections, g);

                if (g.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    _thicknessEdge = ThicknessBold();
                }
                else
                {
                    _colorPerimeter = _colorNotSelected;
                    // A fine edge keeps unselected panel outlines visible in plan view, where the
                    // 3D method draws them at 0.
                    _thicknessEdge = ThicknessFine();
                }

                switch (_geometryPanelSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        _colorBody = _geometryPanelSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(g.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pointLoadElements = LoadElementOperations.GetPointLoadElements(Collections, g);
                        if (pointLoadElements != null && pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pointLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (pointLoadElements != null && pointLoadElements.Count() > 0)
                            _colorBody = _PointLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> lineLoadElements = LoadElementOperations.GetLineLoadElements(Collections, g);
                        if (lineLoadElements != null && lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lineLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (lineLoadElements != null && lineLoadElements.Count() > 0)
                            _colorBody = _LineLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> areaLoadElements = LoadElementOperations.GetAreaLoadElements(Collections, g);
                        if (areaLoadElements != null && areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(areaLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (areaLoadElements != null && areaLoadElements.Count() > 0)
                            _colorBody = _AreaLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;
                        break;
                    case ViewColorElementEnum.byTexture:
                    // In plan view texture mode is handled as material mode, so both take the
                    // material template's colour and no texture is ever looked up.
                    case ViewColorElementEnum.byMaterial:
                        _colorBody = Collections.Templates[g.MaterialKey].ColorXNA;
                        break;
                }

                // Selected panels take _colorSelected directly instead of through
                // GetColorBodySelected; the resulting colour is the same.
                if (g.Selected)
                    _colorBody = _colorSelected;

                // The settings alpha applies to every panel, selected or not.
                GeometryPanelOperations.DrawInViewXY(ref _dev, ref _camera, ref Collections, g, _colorBody, _geometryPanelSettings.Alpha,_colorPerimeter,_thicknessEdge);
            }
        }

        /// <summary>
        /// Draws every visible drum in 3D. Drums have no load-based colouring: byObject,
        /// byGeometryPanel and byAreaLoad all use the drum settings colour. Modes that reach
        /// default, such as byPointLoad or byLineLoad, leave _colorBody as the previous iteration
        /// set it. Drums draw no local axes.
        /// </summary>
        private static void DrawDrum(Collections Collections)
        {
            IEnumerable<Objects.Drum> lista = Collections.Drums.Collection.Values.Cast<Objects.Drum>().Where((d) =>
            GeometryElementsOperations.DrumOperations.IsVisible(Collections, _camera, d));
            if (lista.Count() == 0) return;

            // Starting value for the first drum, and the carried value for modes that reach the
            // default branch.
            Color _colorBody = _drumSettings.Color;
            Color _colorPerimeter;
            float _thicknessEdge;

            foreach (Objects.Drum d in lista)
            {
                // Selected drums get a bold edge in the selection colour; unselected ones a fine
                // edge in the normal colour.
                if (d.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    _thicknessEdge = ThicknessBold();
                }
                else
                {
                    _colorPerimeter = _colorNotSelected;
                    _thicknessEdge = ThicknessFine();
                }

                switch (_drumSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                    case ViewColorElementEnum.byGeometryPanel:
                    case ViewColorElementEnum.byAreaLoad:
                        _colorBody = _drumSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(d.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byMaterial:
                        // No ContainsKey check here either, so the drum's MaterialKey must exist
                        // in Templates.
                        _colorBody = Collections.Templates[d.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // Same two-step lookup as for panels: material template first, then
                            // its IdTexture in the texture collection.
                            TextureF tex = Collections.Textures.Collection[Collections.Templates[d.MaterialKey].IdTexture];
                            // Textured drums are tinted with the drum settings colour rather than
                            // gray. Continue skips both the selection override and the plain draw,
                            // so only the edge marks a selected textured drum.
                            GeometryElementsOperations.DrumOperations.DrawInView3D(ref _dev,
                            ref _camera, ref Collections, d, tex.Texture2DXNA, tex.ScaleFactor, _drumSettings.Color, _colorPerimeter, _thicknessEdge);
                            continue;
                        }
                        else
                            _colorBody = _drumSettings.Color;
                        break;
                    default:
                        break;
                }

                if (d.Selected)
                    _colorBody = GetColorBodySelected(_colorBody);

                // The argument order differs from the panel draw: alpha comes last, after the edge
                // colour and thickness.
                GeometryElementsOperations.DrumOperations.DrawInView3D(ref _dev,
                ref _camera, ref Collections, d, _colorBody, _colorPerimeter, _thicknessEdge, _drumSettings.Alpha);
            }
        }

        /// <summary>
        /// Returns _colorSelected for any arguments. A selected element's body colour therefore
        /// never depends on the colour passed in, and every caller's selected body looks the same.
        /// </summary>
        private static Color GetColorBodySelected(Color myColor, byte val = 20)
        {
            return _colorSelected;
        }

        /// <summary>
        /// Draws every visible dome in 3D with the drum rules. byObject, byGeometryPanel,
        /// byLineLoad and byAreaLoad give the dome settings colour, and modes that reach default,
        /// such as byPointLoad, keep the colour left by the previous iteration.
        /// </summary>
        private static void DrawDome(Collections Collections)
        {
            IEnumerable<Objects.Dome> lista = Collections.Domes.Collection.Values.Cast<Objects.Dome>().Where(
                (_d) => GeometryElementsOperations.DomeOperations.IsVisible(Collections, _camera, _d));
            if (lista.Count() == 0) return;

            Color _colorBody = _domeSettings.Color;
            Color _colorPerimeter;
            float _thicknessEdge;

            foreach (Objects.Dome d in lista)
            {
                if (d.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    // Bold selected edge and fine unselected edge, as for drums.
                    _thicknessEdge = ThicknessBold();                    
                }
                else
                {
                    _colorPerimeter = _colorNotSelected;
                    _thicknessEdge = ThicknessFine();
                }

                switch (_domeSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                    case ViewColorElementEnum.byGeometryPanel:
                    case ViewColorElementEnum.byLineLoad:
                    case ViewColorElementEnum.byAreaLoad:
                        _colorBody = _domeSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(d.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byMaterial:
                        // The dome's MaterialKey is read from Templates without a presence check.
                        _colorBody = Collections.Templates[d.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // Texture lookup goes through the dome's material template and its
                            // IdTexture.
                            TextureF tex = Collections.Textures.Collection[Collections.Templates[d.MaterialKey].IdTexture];
                            // The textured dome draw takes no tint colour. Continue skips the
                            // selection override and the plain draw below.
                            GeometryElementsOperations.DomeOperations.DrawInView3D(ref _dev,
                            ref _camera, ref Collections, d, tex.Texture2DXNA, tex.ScaleFactor, _colorPerimeter, _thicknessEdge);
                            continue;
                        }
                        else
                        _colorBody = _domeSettings.Color;
                        break;
                    default:
                        break;
                }

                if (d.Selected)
                    _colorBody = GetColorBodySelected(_colorBody);

                // Alpha from the dome settings is the last argument, matching the drum draw's
                // order.
                GeometryElementsOperations.DomeOperations.DrawInView3D(ref _dev,
                ref _camera, ref Collections, d, _colorBody, _colorPerimeter, _thicknessEdge, _domeSettings.Alpha);
            }
        }

        /// <summary>
        /// Draws, in the 3D view, only openings that are both visible and selected; this method
        /// never draws an unselected opening. Each one gets the selection colour for body and edge,
        /// a bold edge, and the opening settings alpha. ViewColorElement plays no part here.
        /// </summary>
        private static void DrawOpeningView3D(Collections Collections)
        {

            IEnumerable<Objects.Opening> Lista = Collections.Openings.Collection.Values.Cast<Objects.Opening>().
                    Where((op) => GeometryElementsOperations.OpeningOperations.IsVisible(Collections, _camera, op) && op.Selected);

            // Returns early when no opening is both visible and selected, which is the usual case
            // when nothing is selected.
            if (Lista.Count() == 0)
                return;

            Color _colorBody = Color.White;
            Color _colorPerimeter;
            float _bodyAlphaFactor = 1;
            float _thicknessEdge = ThicknessBold();
            float thicknessFine = ThicknessFine();

            foreach (Objects.Opening op in Lista)
            {                
                // Body and perimeter are set to the same selection colour on every pass, so all
                // drawn openings look alike.
                _colorBody = _colorSelected;
                _colorPerimeter = _colorSelected;
                _bodyAlphaFactor = _thicknessEdge;

                GeometryElementsOperations.OpeningOperations.DrawInView3D(ref _dev, ref _camera, ref Collections, op, _colorBody,
                    _colorPerimeter, _thicknessEdge, _openingSettings.Alpha);
            }
        }

        /// <summary>
        /// Plan-view opening draw. Unlike the 3D method, its filter has no Selected test, so every
        /// visible opening is drawn, each with the selection colour for body and edge at bold
        /// thickness and the opening settings alpha.
        /// </summary>
        private static void DrawOpeningViewXY(Collections Collections)
        {

            IEnumerable<Objects.Opening> Lista = Collections.Openings.Collection.Values.Cast<Objects.Opening>().
                    Where((op) => GeometryElementsOperations.OpeningOperations.IsVisible(Collections, _camera, op));

            if (Lista.Count() == 0)
                return;

            Color _colorBody = Color.White;
            Color _colorPerimeter;
            float _bodyAlphaFactor = 1;

            float _thicknessEdge = ThicknessBold();
            float thicknessFine = ThicknessFine();

            foreach (Objects.Opening op in Lista)
            {
                // Every visible opening, selected or not, gets the selection colour in plan view.
                _colorBody = _colorSelected;
                _colorPerimeter = _colorSelected;
                _bodyAlphaFactor = _thicknessEdge;

                GeometryElementsOperations.OpeningOperations.DrawInViewXY(ref _dev, ref _camera, ref Collections, op, _colorBody,
                    _colorPerimeter, _thicknessEdge, _openingSettings.Alpha);
            }
        }

        /// <summary>
        /// Draws every visible barrel vault in plan view with a body colour only, since the XY
        /// vault draw takes no edge colour or thickness.
        /// </summary>
        private static void DrawBarrelVaultsViewXY(Collections Collections)
        {
            IEnumerable<Objects.BarrelVault> lista = Collections.BarrelVaults.Collection.Values.Cast<Objects.BarrelVault>().Where((GV) => 
            GeometryElementsOperations.BarrelVaultOperations.IsVisible(Collections, _camera, GV));

            if (lista.Count() == 0) return;

            Color _colorBody = _barrelVaultSettings.Color;

            foreach (Objects.BarrelVault gv in lista)
            {
                // This selected or unselected colour survives only when the view mode matches no
                // case below, for example byGeometryPanel. Every listed case overwrites it.
                if (gv.Selected)
                    _colorBody = _colorSelected;
                else
                    _colorBody = _colorNotSelected;

                switch (_barrelVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        _colorBody = _barrelVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(gv.LayerKey).Color;
                        break;

                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pointLoadElements = LoadElementOperations.GetPointLoadElements(Collections, gv);
                        // Same load colour rule as for panels: one point load with a known
                        // template gives the template colour, other non-empty lists the generic
                        // colour, none the unloaded colour.
                        if (pointLoadElements != null && pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pointLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (pointLoadElements != null && pointLoadElements.Count() > 0)
                            _colorBody = _PointLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> lineLoadElements = LoadElementOperations.GetLineLoadElements(Collections, gv);
                        if (lineLoadElements != null && lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lineLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (lineLoadElements != null && lineLoadElements.Count() > 0)
                            _colorBody = _LineLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> areaLoadElements = LoadElementOperations.GetAreaLoadElements(Collections, gv);
                        if (areaLoadElements != null && areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(areaLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (areaLoadElements != null && areaLoadElements.Count() > 0)
                            _colorBody = _AreaLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;
                        break;

                    // In plan view texture mode shares the material case, so only the material
                    // template's colour is used.
                    case ViewColorElementEnum.byTexture:
                    case ViewColorElementEnum.byMaterial:
                        // The vault's MaterialKey must be present in Templates; it is read without
                        // a check.
                        _colorBody = Collections.Templates[gv.MaterialKey].ColorXNA;
                        break;
                }

                // Selected vaults end in the selection colour whatever the switch chose.
                if (gv.Selected)
                    _colorBody = GetColorBodySelected(_colorBody);

                // The plain XY draw receives only the body colour; selection has no separate edge
                // treatment in this view.
                BarrelVaultOperations.DrawViewXY(ref _dev,
                ref _camera, ref Collections, gv, _colorBody);
            }
        }
        /// <summary>
        /// Draws every visible barrel vault in 3D. Edges follow selection as for panels, and the
        /// body follows the vault settings' ViewColorElement, including load-based colours and,
        /// when enabled, a textured draw. A mode no case handles, such as byGeometryPanel, keeps
        /// the colour left by the previous iteration.
        /// </summary>
        private static void DrawBarrelVaultsView3D(Collections Collections)
        {
            IEnumerable<Objects.BarrelVault> lista = Collections.BarrelVaults.Collection.Values.Cast<Objects.BarrelVault>().Where((GV) =>
            GeometryElementsOperations.BarrelVaultOperations.IsVisible(Collections, _camera, GV));
            if (lista.Count() == 0) return;

            // Initial body colour, used for the first vault when the mode matches no case.
            Color _colorBody = _barrelVaultSettings.Color;
            Color _colorPerimeter;
            float _thicknessEdge;

            foreach (Objects.BarrelVault gv in lista)
            {
                if (gv.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    _thicknessEdge = ThicknessBold();
                }
                else
                {
                    _colorPerimeter = _colorNotSelected;
                    _thicknessEdge = ThicknessFine();
                }

                switch (_barrelVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(gv.LayerKey).Color;
                        break;
                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pointLoadElements = LoadElementOperations.GetPointLoadElements(Collections, gv);
                        if (pointLoadElements != null && pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pointLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (pointLoadElements != null && pointLoadElements.Count() > 0)
                            _colorBody = _PointLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> lineLoadElements = LoadElementOperations.GetLineLoadElements(Collections, gv);
                        if (lineLoadElements != null && lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lineLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (lineLoadElements != null && lineLoadElements.Count() > 0)
                            _colorBody = _LineLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> areaLoadElements = LoadElementOperations.GetAreaLoadElements(Collections, gv);
                        if (areaLoadElements != null && areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(areaLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (areaLoadElements != null && areaLoadElements.Count() > 0)
                            _colorBody = _AreaLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;
                        break;
                    case ViewColorElementEnum.byMaterial:
                        _colorBody = Collections.Templates[gv.MaterialKey].ColorXNA;
                        break;
                    case ViewColorElementEnum.byObject:
                        _colorBody = _barrelVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byTexture:
                        if (_drawTexture)
                        {
                            // Texture is found through the vault's material template and its
                            // IdTexture, with neither lookup checked.
                            TextureF tex = Collections.Textures.Collection[Collections.Templates[gv.MaterialKey].IdTexture];
                            // The textured vault draw takes the edge colour but no edge thickness.
                            // Continue skips the selection override and the plain draw.
                            GeometryElementsOperations.BarrelVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, gv,
                                tex.Texture2DXNA, tex.ScaleFactor, _colorPerimeter);
                            continue;
                        }
                        else
                            _colorBody = _barrelVaultSettings.Color;

                        break;
                }

                // For selected vaults _colorPerimeter was already set to _colorSelected above, so
                // the body is the only value that changes here.
                if (gv.Selected)
                {
                    _colorPerimeter = _colorSelected;
                    _colorBody = GetColorBodySelected(_colorBody);
                }

                // Alpha comes from the vault settings and sits between the body colour and the
                // edge arguments.
                BarrelVaultOperations.DrawView3D(ref _dev, ref _camera, ref Collections, gv, _colorBody,
                    _barrelVaultSettings.Alpha, _colorPerimeter, _thicknessEdge);
            }
        }

        /// <summary>
        /// Walks the BarrelVaults collection with the barrel-vault visibility test and plan-view
        /// draw, so it draws the same vaults as DrawBarrelVaultsViewXY. It omits the selection
        /// override after the switch, so a vault keeps its mode colour. Only a mode no case handles
        /// leaves the selected or unselected colour set at the top of the loop.
        /// </summary>
        private static void DrawCrossVaultsViewXY(Collections Collections)
        {
            IEnumerable<Objects.BarrelVault> lista = Collections.BarrelVaults.Collection.Values.Cast<Objects.BarrelVault>().Where((GV) =>
            GeometryElementsOperations.BarrelVaultOperations.IsVisible(Collections, _camera, GV));

            if (lista.Count() == 0) return;

            Color _colorBody = _barrelVaultSettings.Color;
            foreach (Objects.BarrelVault gv in lista)
            {

                // This colour stays only for unhandled modes; each listed case below replaces it.
                if (gv.Selected)
                    _colorBody = _colorSelected;
                else
                    _colorBody = _colorNotSelected;

                switch (_barrelVaultSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        _colorBody = _barrelVaultSettings.Color;
                        break;
                    case ViewColorElementEnum.byLayer:
                        _colorBody = Collections.Layers.Get(gv.LayerKey).Color;
                        break;

                    case ViewColorElementEnum.byPointLoad:
                        List<PointLoadElement> pointLoadElements = LoadElementOperations.GetPointLoadElements(Collections, gv);
                        // One point load with a known template gives its colour, any other
                        // non-empty list the generic point-load colour, and none the unloaded
                        // colour.
                        if (pointLoadElements != null && pointLoadElements.Count() == 1 && Collections.Templates.ContainsKey(pointLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[pointLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (pointLoadElements != null && pointLoadElements.Count() > 0)
                            _colorBody = _PointLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byLineLoad:
                        List<LineLoadElement> lineLoadElements = LoadElementOperations.GetLineLoadElements(Collections, gv);
                        if (lineLoadElements != null && lineLoadElements.Count() == 1 && Collections.Templates.ContainsKey(lineLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[lineLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (lineLoadElements != null && lineLoadElements.Count() > 0)
                            _colorBody = _LineLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;

                        break;
                    case ViewColorElementEnum.byAreaLoad:
                        List<AreaLoadElement> areaLoadElements = LoadElementOperations.GetAreaLoadElements(Collections, gv);
                        if (areaLoadElements != null && areaLoadElements.Count() == 1 && Collections.Templates.ContainsKey(areaLoadElements[0].IdLoadTemplate))
                            _colorBody = Collections.Templates[areaLoadElements[0].IdLoadTemplate].ColorXNA;
                        else if (areaLoadElements != null && areaLoadElements.Count() > 0)
                            _colorBody = _AreaLoadSettings.Color;
                        else _colorBody = _colorUnloadedElement;
                        break;

                    // Texture and material modes both use the material template's colour, which
                    // must exist for the vault's MaterialKey.
                    case ViewColorElementEnum.byTexture:
                    case ViewColorElementEnum.byMaterial:
                        _colorBody = Collections.Templates[gv.MaterialKey].ColorXNA;
                        break;
                }

                // Body colour only; the XY vault draw takes no edge colour, thickness or alpha.
                GeometryElementsOperations.BarrelVaultOperations.DrawViewXY(ref _dev, ref _camera, ref Collections, gv, _colorBody);

            }
        }

    }
}
