/*
 * Reads friction-law parameters from the unit-input child controls named after each getter and
 * returns each current value as a float on every call. No value is cached, checked or derived from
 * another, so callers see exactly what the inputs hold when they ask.
 */
using System.Windows.Controls;
using System.Windows;
using UtilityLibrary.Tipi;


namespace IDEcontrols.ConstitutiveLaw
{
	/// <summary>
	/// Interaction logic for CoulombControl.xaml
	/// </summary>
	public partial class CoulombControl : UserControl
	{
		public CoulombControl()
		{
			this.InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			
		}

		public float K()
		{
			return unitsControlK.Value;
		}

		public float TanPhi()
		{
			return unitsControlTanPhi.Value;
		}

		public float C()
		{
			return unitsControlC.Value;
		}

		public float Urc()
		{
			return unitsControlUrc.Value;
		}

		public float Urt()
		{
			return unitsControlUrt.Value;
		}

		public float Ktan()
		{
			return  unitsControlKtan.Value;
		}

		public float AlphaUc()
		{
			return unitsControlAlphaUc.Value;
		}

		public float AlphaUt()
		{
			return unitsControlAlphaUt.Value;
		}
	}
}
