/*
 * Pairs a colour with a float value, giving one entry of a colour map.
 */
using Microsoft.Xna.Framework;

namespace UtilityLibrary.Tipi
{
	public class ColorMapItem
	{
		public Color Color { get; set; }
		public float Value { get; set; }

		public ColorMapItem() { }

		public ColorMapItem(Color Color, float Value)
		{
			this.Color = Color;
			this.Value = Value;
		}
	}
}
