/*
 * Builds a vertical legend in stackPanel1: a bold header row, then one row per entry. The header
 * can also carry a refresh button, a color-mode selector and min/max editors. InitColorMap turns a
 * numeric range into evenly spaced, colored, unit-converted rows. The AddItem overloads append
 * single rows from text, an HTML color string or a spring phase. When the header is built with the
 * refresh button, its events are re-raised through this control's own events, so callers subscribe
 * here rather than to the header item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UtilityLibrary;
using UtilityLibrary.Units;
using UtilityLibrary.Tipi;

namespace CommonIDEControls.CustomStandard
{
    public partial class LegendControl : UserControl
    {

        #region Events

        /// <summary>
        /// Raised when the header's minimum or maximum editor changes, with both values wrapped in
        /// ExtremeValuesEventArgs; only wired when the header shows the refresh button.
        /// </summary>
        public delegate void ExtremeValuesEventHandler(object sender, ExtremeValuesEventArgs arg);
        public event ExtremeValuesEventHandler ExtremeValuesEvent;

        public delegate void ColorModeEventHandler(object sender, ColorModeEnum colorMode);
        public event ColorModeEventHandler ColorModeEvent;

        public delegate void RefreshEventHandler(object sender, System.EventArgs e);
        public event RefreshEventHandler RefreshEvent;

        #endregion


        public LegendControl()
        {
            InitializeComponent();
            // The header is added immediately, so a later Init call appends a second header rather
            // than replacing this one.
            Init("Legend");
        }

        public LegendControl(string title)
        {
            InitializeComponent();
            Init(title);
        }

        public void Init(string title, bool ShowRefreshButton = false, ColorModeEnum colorModeSelected = ColorModeEnum.ThreeColors,
            float? minValue = null, float? maxValue = null, DimensionalFigureEnum DimensionalFigure = DimensionalFigureEnum.Pure)
        {
            LegendItemControl it = new LegendItemControl
                (
                    title,
                    Brushes.Black, System.Windows.FontWeights.Bold, Brushes.WhiteSmoke, 2, Brushes.Black,
                    ShowRefreshButton, colorModeSelected, minValue, maxValue, DimensionalFigure
                );

            // Header events are forwarded only in this case, because only then does the header
            // show the button, combo box and editors that raise them.
            if (ShowRefreshButton)
            {
                it.RefreshEvent += new LegendItemControl.RefreshEventHandler(it_RefreshEvent);
                it.ColorModeEvent += new LegendItemControl.ColorModeEventHandler(it_ColorModeEvent);
                it.ExtremeValuesEvent += new LegendItemControl.ExtremeValuesEventHandler(it_ExtremeValuesEvent);
            }

            stackPanel1.Children.Add(it);
        }

        /// <summary>
        /// Repackages the header's two floats into event args. The sender passed on here and in the
        /// two handlers below stays the header item, not this control.
        /// </summary>
        private void it_ExtremeValuesEvent(object sender, float minValue, float maxValue)
        {
            ExtremeValuesEventArgs ex = new ExtremeValuesEventArgs(minValue, maxValue);

            if (ExtremeValuesEvent != null)
            {
                // Raises the event
                ExtremeValuesEvent(sender, ex);
            }
        }

        private void it_ColorModeEvent(object sender, UtilityLibrary.Tipi.ColorModeEnum colorMode)
        {
            if (ColorModeEvent != null)
            {
                // Raises the event
                ColorModeEvent(sender, colorMode);
            }
        }

        private void it_RefreshEvent(object sender, System.EventArgs e)
        {
            if (RefreshEvent != null)
            {
                // Raises the event
                RefreshEvent(sender, e);
            }
        }

        /// <summary>
        /// Appends color-scale rows, highest value first, for bounds given in base units. Existing
        /// rows, header included, are kept.
        /// </summary>
        public void InitColorMap(float valMax, float valMin, DimensionalFigureEnum DimensionalFigure, ColorModeEnum ColorMode,
            Int32 NumItems = 6, string formattazione = "F6")
        {
            if (ColorMode == ColorModeEnum.ThreeColors)
            {
                // A product below zero means the bounds have opposite signs. For valMax 10, valMin
                // -5 and NumItems 6, the upper call adds 10 down to 0 in 7 rows. The lower call
                // adds -0.83 down to -5 in 6 rows, skipping its own 0 so zero appears once. A
                // bound equal to zero gives a product of 0 and takes the single-range branch.
                if (valMax * valMin < 0)
                {
                    InitColorMapRange(valMax, 0, DimensionalFigure, NumItems, false, ColorMode, formattazione);
                    InitColorMapRange(0, valMin, DimensionalFigure, NumItems, true, ColorMode, formattazione);
                }
                else
                {
                    // A range on one side of zero is widened to reach zero, so ThreeColors always
                    // keeps zero at one end. For example 2..10 becomes 0..10.
                    if (valMin > 0) valMin = 0;
                    if (valMax < 0) valMax = 0;
                    InitColorMapRange(valMax, valMin, DimensionalFigure, NumItems, false, ColorMode, formattazione);
                }
            }
            else
            {
                // Schemes other than ThreeColors use one continuous range, so the entry count is
                // doubled to roughly match the two halves of a split ThreeColors scale.
                InitColorMapRange(valMax, valMin, DimensionalFigure, NumItems * 2, false, ColorMode, formattazione);
            }
        }

        /// <summary>
        /// Each row i, from NumItems down to 0, sits at valMin + (valMax - valMin) * i / NumItems,
        /// so the first row is valMax and the last is valMin. The first pass only checks whether
        /// the requested format prints two rows alike. The second pass colors, labels and adds the
        /// rows.
        /// </summary>
        private void InitColorMapRange(float valMax, float valMin, DimensionalFigureEnum DimensionalFigure, Int32 NumItems, bool SkipFirstValue, ColorModeEnum ColorMode, string formattazione)
        {
            string lab = "";
            // Equal bounds would only repeat one value, so the scale shrinks to two rows (i = 1
            // and 0).
            if (valMax == valMin) NumItems = 1;
            bool FormattazioneImposta = false;
            List<string> Entries = new List<string>();

            // determina se sia necessario aumentare il numero delle cifre di formattazione per evitare etichette ripetute
            for (int i = NumItems; i >= 0; i--)
            {
                // Repeats are judged after unit conversion, since that is the shown text. F6
                // prints both 0.0000008 and 0.000001 as 0.000001. The check also covers a row the
                // second pass skips.
                float rapporto = (float)i / NumItems;
                float val = valMin + (valMax - valMin) * rapporto;
                val = UnitsManagement.UnitSetDefault.ConvertFromBase(val, DimensionalFigure);
                string entry = val.ToString(formattazione);
                // A single repeat is enough to drop the requested format for every row of this
                // call, not only for the repeated ones.
                if (Entries.Contains(entry))
                {
                    FormattazioneImposta = true;
                }
                else
                {
                    Entries.Add(entry);
                }
            }

            for (int i = NumItems; i >= 0; i--)
            {
                // Drops only the i == NumItems row, which is the zero already shown by the upper
                // half when InitColorMap splits a range.
                if (SkipFirstValue)
                {
                    SkipFirstValue = false;
                    continue;
                }
                float rapporto = (float)i / NumItems;
                float val = valMin + (valMax - valMin) * rapporto;


                // The color comes from the base-unit value measured against the base-unit bounds,
                // so it has to be computed before the conversion below.
                Microsoft.Xna.Framework.Color col = CustomConverter.GetXNAColorFromValue(val, valMax, valMin, ColorMode, 5);

                val = UnitsManagement.UnitSetDefault.ConvertFromBase(val, DimensionalFigure);

                // The top row gets ≥ and the bottom row ≤. In a split scale, the upper half
                // therefore ends with a ≤ 0 row, and the lower half, having skipped its top row,
                // has no ≥ row.
                if (i == 0)
                {
                    lab = "≤ ";
                }
                else if (i == NumItems)
                {
                    lab = "≥ ";
                }
                else
                {
                    lab = "  ";
                }
                string entry;
                if (FormattazioneImposta)
                {
                    // General float formatting, without the fixed decimals of formattazione, so
                    // that neighbouring values are less likely to print alike.
                    entry = val.ToString();
                }
                else
                {
                    entry = val.ToString(formattazione);
                }

                this.AddItem(lab + entry + " " + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigure),
                    CustomConverter.ConvertXNAColorToString(col));
            }

        }

        /// <summary>
        /// Text-only row; the color swatch is hidden.
        /// </summary>
        public void AddItem(string content)
        {
            LegendItemControl it = new LegendItemControl(content);
            stackPanel1.Children.Add(it);
        }

        /// <summary>
        /// Both the text and the color name come from CustomConverter for the given phase and
        /// response type.
        /// </summary>
        public void AddItem(PhaseEnum SpringPhase, ResponseTypeEnum ResponseType)
        {
            AddItem(CustomConverter.GetSpringPhaseEnumToString(SpringPhase, ResponseType),
                CustomConverter.GetXNAColorNameFromSpringPhaseEnum(SpringPhase, ResponseType));
        }

        /// <summary>
        /// color is an HTML color string, turned into the brush that fills the swatch.
        /// </summary>
        public void AddItem(string content, string color)
        {
            Brush br = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(color);
            LegendItemControl it = new LegendItemControl(content, br);
            stackPanel1.Children.Add(it);
        }
        public void AddItem(string content, FontWeight fontWeight, string color)
        {
            Brush br = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(color);
            LegendItemControl it = new LegendItemControl(content, fontWeight, br);
            stackPanel1.Children.Add(it);
        }
        public void Clear()
        {
            stackPanel1.Children.Clear();
        }

        #region ExtremeValuesEventArgs

        /// <summary>
        /// The private parameterless constructor forces both bounds to be supplied; outside this
        /// class the values are read-only.
        /// </summary>
        public class ExtremeValuesEventArgs : EventArgs
        {
            public float minValue { get; private set; }
            public float maxValue { get; private set; }

            private ExtremeValuesEventArgs() { }

            public ExtremeValuesEventArgs(float MinValue, float MaxValue)
            {
                this.minValue = MinValue;
                this.maxValue = MaxValue;
            }
        }

        #endregion
    }
}
