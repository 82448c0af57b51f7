/*
 * Reads concrete material parameters from unit-input child controls and returns each as a float on
 * every call, with no caching; E() is the only value derived from others.
 */
using System.Windows.Controls;
using System.Windows;


namespace IDEcontrols.ConstitutiveLaw
{
	/// <summary>
	/// Interaction logic for Concrete01Control.xaml
	/// </summary>
	public partial class Concrete01Control : UserControl
	{
		public Concrete01Control()
		{
			this.InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			
		}

		public float Fpc()
		{
			return unitsControlFpc.Value;
		}

		/// <summary>
		/// Computed as Fpc / Epsc0 from the current inputs, e.g. 30 / 0.002 = 15000.
		/// </summary>
		public float E()
		{
			return Fpc() / Epsc0();
		}

		public float Epsc0()
		{
			return unitsControlEpsc0.Value;
		}

		public float EpscU()
		{
			return unitsControlEpsU.Value;
		}

		public float FpcU()
		{
			return unitsControlfpcU.Value;
		}
	}
}
