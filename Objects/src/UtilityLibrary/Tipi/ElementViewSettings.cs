/*
 * Holds how one kind of element is displayed: visibility, shrink, extrusion, labels, section,
 * local axes, force and moment display, colour, alpha and scale. Draw turns these settings into
 * the colours and border thickness for a single element. It reads the model singleton's
 * Collections for templates, layers and line loads. The body colour is settled in a fixed order:
 * the configured colour, then the colouring mode, then the element's own selection flag, which
 * always wins.
 */
using System.Linq;
using ModelLibrary;
using Objects.Loads;
using Objects.Section;
using UtilityLibrary;
using XNALibrary;
using Color = Microsoft.Xna.Framework.Color;

namespace UtilityLibrary.Tipi
{
	public class ElementViewSettings
	{
		private bool _isVisible=true;
		private float _shrinkDistance=0.2f;
		private Color _color=Color.Black;
		private ViewColorElementEnum _viewColorElement=ViewColorElementEnum.byElementType;
		private float _alpha = 1;
		private float _scaleFactor=1;

		public float ScaleFactor { get => _scaleFactor; set => _scaleFactor = value; }
		public float Alpha { get => _alpha; set => _alpha = value; }
		public float ShrinkDistance { get => _shrinkDistance; set => _shrinkDistance = value; }

		public ViewColorElementEnum ViewColorElement { get => _viewColorElement; set => _viewColorElement = value; }
		public Color Color { get => _color; set => _color = value; }

		public bool IsVisible { get => _isVisible; set => _isVisible = value; }

		private bool _isShrink;

		public bool IsShrink { get => _isShrink; set => _isShrink = value; }


		/// <summary>When off, only the slabs drawn from extrusions are drawn.</summary>
		public bool DrawOutExtruded { get; set; } = true;

		private bool _isExtruded;
		public bool IsExtruded { get => _isExtruded; set => _isExtruded = value; }

		private bool _label;

		public bool Label { get => _label; set => _label = value; }

		private bool _section;

		public bool Section { get => _section; set => _section = value; }

		private bool _localAxes;

		public bool LocalAxes { get => _localAxes; set => _localAxes = value; }

		private bool _showForces;

		public bool ShowForces { get => _showForces; set => _showForces = value; }

		private bool _showMoments;

		public bool ShowMoments { get => _showMoments; set => _showMoments = value; }

		
	/// <summary>
	/// Copies each argument into its field, replacing the field initialisers; DrawOutExtruded is
	/// not a parameter and stays true.
	/// </summary>
	public
	 ElementViewSettings(bool IsVisible, bool IsExtruded, bool IsShrink, float ShrinkDistance, bool Label, bool Section, bool LocalAxes, Color Color, float Alpha, 
		   ViewColorElementEnum ViewColorElement = ViewColorElementEnum.byElementType, float scaleFactor = 1, bool ShowForces = false, bool ShowMoments = false)
		{
			this._isExtruded = IsExtruded;
			this._isShrink = IsShrink;
			this._isVisible = IsVisible;
			this._label = Label;
			this._section = Section;
			this._localAxes = LocalAxes;
			this._color = Color;
			this._shrinkDistance = ShrinkDistance;
			this._alpha = Alpha;
			this._viewColorElement = ViewColorElement;
			this._scaleFactor = scaleFactor;
			this._showForces = ShowForces;
			this._showMoments = ShowMoments;
		}

		/// <summary>
		/// Body starts as the configured colour and is replaced by any mode other than ElementType
		/// when that mode finds a colour, or by selection.
		/// </summary>
		public void Draw(Objects.Element e, bool Selected,out Microsoft.Xna.Framework.Color Body, out float alpha, out Color Border, out float ThicknessBorder)
		{
			// The body keeps the configured colour whenever the chosen mode finds no template, and
			// always in byElementType mode.
			Body = Color;
			alpha=Alpha;

			// Border and thickness come from the Selected argument, while the body highlight
			// further down comes from e.Selected; the two can differ.
			if (Selected)
			{
				Border=ModelManagement.ModelDrawer.ColorSelected;
				ThicknessBorder = ModelManagement.ModelDrawer.ThicknessBold();
			}
			else
			{
				Border=ModelManagement.ModelDrawer.ColorNotSelected;
				ThicknessBorder = ModelManagement.ModelDrawer.ThicknessFine();
			}


			Collections c = ModelLibrary.Model.GetIstance().Collections;

			switch (ViewColorElement)
			{
				// XNA Color times a float scales all four channels, so an Alpha of 0.5 halves both
				// the section colour and its transparency.
				case ViewColorElementEnum.bySection:
					int key = e.GetSectionTemplateKey();
					if (c.Templates.ContainsKey(key))
					{
						Body = c.Templates[key].ColorXNA * Alpha;
						break;
					}
					break;
				// The material colour is looked up through the section template's material key in
				// the same Templates dictionary; template kinds other than frame or slab leave the
				// body unchanged.
				case ViewColorElementEnum.byMaterial:
					key = e.GetSectionTemplateKey(); //esiste solo sezioe
					if (c.Templates.ContainsKey(key))
					{
						var t = c.Templates[key];

						if (t is FrameSectionTemplateBase)
						{
							Body = c.Templates[((FrameSectionTemplateBase)t).GetMaterialKey()].ColorXNA * Alpha;
							break;
						}
						else if (t is SlabSectionTemplateBase)
						{
							Body = c.Templates[((SlabSectionTemplateBase)t).GetMaterialKey()].ColorXNA * Alpha;
							break;
						}

					}
					break;
				case ViewColorElementEnum.byLayer:
					// Layer and line-load colours are taken as they are, not scaled by Alpha.
					Body = c.Layers.Get(e.LayerKey).Color;
					break;
				case ViewColorElementEnum.byElementReference:
					Body = ModelManagement.ModelDrawer.ColorUnloadedElement;
					break;
				case ViewColorElementEnum.byLineLoad:

					System.Collections.Generic.List<LineLoadElement> elementLineLoad = ModelManagement.Load.LoadElementOperations.GetLineLoadElements(c, e);

					// The first line load found decides the colour; an element with no line loads
					// gets key 0 and is shown in the unloaded colour unless a template is stored
					// under that key.
					int loadTemplateKey = elementLineLoad.Count > 0 ? elementLineLoad.First().IdLoadTemplate : 0;
					if (c.Templates.ContainsKey(loadTemplateKey))
					{
						Body = c.Templates[loadTemplateKey].ColorXNA;
					}
					else
					{
						Body = ModelManagement.ModelDrawer.ColorUnloadedElement;
					}
					break;

				case ViewColorElementEnum.byElementType:
					break;
				default:
					break;
			}
			// Checked last so that a selected element shows the selection colour whatever mode is
			// chosen.
			if (e.Selected)
			{
				Body = ModelManagement.ModelDrawer.ColorSelected;
			}





		}

	}
}
