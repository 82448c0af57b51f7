/*
 * Offers the six signed coordinate axes in a drop-down, each pairing a label with a unit Vector3,
 * and reports the chosen entry through ComboDirezioneSelectionChange. GetDirectionString maps an
 * analysis direction back to one of the same labels when the direction lies on an axis, or to its
 * three components otherwise. Exceptions during selection handling are discarded without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;
using Objects.Analyses;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for combodirezione.xaml
    /// </summary>
    public partial class ComboDirezione : UserControl
    {
        List<ContentComboBox> comboSource;
        public event ComboBoxSelectionChangeEventHandler ComboDirezioneSelectionChange;
        public ComboDirezione()
        {
            comboSource = new List<ContentComboBox>();
            InitializeComponent();
            // Entries appear in the order added: +X, -X, +Y, -Y, +Z, -Z. Their labels are the same
            // strings that GetDirectionString returns.
            ContentComboBox c = new ContentComboBox();
            c.StringDirection = "+X";
            c.Direction = Vector3.UnitX;
            comboSource.Add(c);

            c = new ContentComboBox();
            c.StringDirection = "-X";
            c.Direction = -Vector3.UnitX;
            comboSource.Add(c);

            c = new ContentComboBox();
            c.StringDirection = "+Y";
            c.Direction = Vector3.UnitY;
            comboSource.Add(c);

            c = new ContentComboBox();
            c.StringDirection = "-Y";
            c.Direction = -Vector3.UnitY;
            comboSource.Add(c);

            c = new ContentComboBox();
            c.StringDirection = "+Z";
            c.Direction = Vector3.UnitZ;
            comboSource.Add(c);

            c = new ContentComboBox();
            c.StringDirection = "-Z";
            c.Direction =  -Vector3.UnitZ;
            comboSource.Add(c);
            // Bound only after all six entries are added.
            this.combodirezione.ItemsSource = comboSource;
        }

        private void combodirezione_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection gives a null SelectedItem, which is passed on as a null
                // NuovoValore.
                ContentComboBox content = (ContentComboBox)((ComboBox)e.OriginalSource).SelectedItem;

                SelectionEventChange(content);
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// event triggers by user
        /// </summary>
        protected virtual void SelectionEventChange(ContentComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                // Any exception raised here, whether from a handler or from the call itself, is
                // discarded by the empty catch and leaves no trace.
                ComboDirezioneSelectionChange(this, e);
                e = null;
            }
            catch (Exception)
            {
            }
        }

        public class ContentComboBox
        {
            public string StringDirection { get; set; }

            public Vector3 Direction { get; set; }
        }
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        /// <summary>
        /// Gets the Direction string from an analysis
        /// </summary>
        /// <param name="an"></param>
        /// <returns></returns>
        public static string GetDirectionString(Analysis an)
        {
            // A component counts as plus or minus one when its absolute value lies strictly
            // between 0.99999 and 1.00001.
            double small = 0.00001;
            // Axes are tested in the order X, Y, Z, and the first match wins. Example: (0,
            // -0.999995, 0) gives "-Y", and (1, 1, 0) gives "+X".
            if ((System.Math.Abs(an.DirX) > 1 - small) && (System.Math.Abs(an.DirX) < 1 + small))
            {
                if (an.DirX > 0) return "+X";
                else return "-X";
            }

            if ((System.Math.Abs(an.DirY) > 1 - small) && (System.Math.Abs(an.DirY) < 1 + small))
            {
                if (an.DirY > 0) return "+Y";
                else return "-Y";
            }
            if ((System.Math.Abs(an.DirZ) > 1 - small) && (System.Math.Abs(an.DirZ) < 1 + small))
            {
                if (an.DirZ > 0) return "+Z";
                else return "-Z";
            }

            // Off-axis directions are printed with ToString, which formats for the current
            // culture, so (0.6, 0.8, 0) may appear as "0.6, 0.8, 0" or with comma decimals.
            return an.DirX.ToString() + ", " + an.DirY.ToString() + ", " + an.DirZ.ToString();
        }
    }
}
