/*
 * User control that shows a LivelloConoscenza level as three radio buttons, LC1 to LC3, and
 * reports the user's choice through the LCselected event. Call Init after construction: it takes
 * either the caller's level or, for a new item, the model's building-wide level, and checks the
 * matching button. Each rdbt_LCn_Checked handler stores its level in _LC and then raises
 * LCselected, so _LC always holds the most recently checked level.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using ModelLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per LCuserControl.xaml
    /// </summary>
    public partial class LCuserControl : UserControl
    {
        public class LCselectedEventArgs : EventArgs
        {
            public LivelloConoscenza LC;
            public LCselectedEventArgs(LivelloConoscenza LC)
            {
                this.LC = LC;
            }
        }
        public delegate void LCselectedEventHandler(object sender, LCselectedEventArgs e);
        public event LCselectedEventHandler LCselected;

        private LivelloConoscenza _LC;

        public LCuserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The ref parameter is only read, because the enum value is copied into _LC. Later changes
        /// never reach the caller's variable, so the caller learns the chosen level only through
        /// LCselected.
        /// </summary>
        public void Init(Model model, ref LivelloConoscenza LC ,bool isNew )
        {
    
            _LC = LC;
            if (isNew)
            {
                // A new item ignores the passed level and starts from the level stored in the
                // model's building info.
                _LC = model.Collections.ModelProperty.BuildingInfo.LC;

            }
            switch (_LC)
            {
                case LivelloConoscenza.LC1:
                    rdbt_LC1.IsChecked = true;
                    break;

                case LivelloConoscenza.LC2:
                    rdbt_LC2.IsChecked = true;
                    break;

                case LivelloConoscenza.LC3:
                    rdbt_LC3.IsChecked = true;
                    break;

                // Any value other than LC1, LC2 or LC3 checks no button and leaves the radio
                // buttons as they are.
                default:
                    break;
            }


        }

        /// <summary>
        /// The event args carry the current _LC, so each Checked handler must assign _LC before
        /// calling this. With no subscribers, nothing is raised.
        /// </summary>
        private void LCselectedEvent()
        {
            LCselectedEventArgs args = new LCselectedEventArgs(_LC);
            if (LCselected != null) 
                LCselected(this, args);

            args = null;
        }

        private void rdbt_LC3_Checked(object sender, RoutedEventArgs e)
        {
            _LC= LivelloConoscenza.LC3;
            LCselectedEvent();
        }

        private void rdbt_LC3_Unchecked(object sender, RoutedEventArgs e)
        {
        }


        private void rdbt_LC2_Checked(object sender, RoutedEventArgs e)
        {
            _LC = LivelloConoscenza.LC2;
            LCselectedEvent();

        }

        private void rdbt_LC2_Unchecked(object sender, RoutedEventArgs e)
        {

        }
        private void rdbt_LC1_Checked(object sender, RoutedEventArgs e)
        {
            _LC = LivelloConoscenza.LC1;
            LCselectedEvent();

        }
        private void rdbt_LC1_Unchecked(object sender, RoutedEventArgs e)
        {

        }





    }
}
