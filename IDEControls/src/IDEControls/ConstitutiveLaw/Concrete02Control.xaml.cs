/*
 * Reads concrete material parameters from unit-input child controls and returns each as a float on
 * every call. E() and Ets() are derived, and Ets goes through E, so both always follow the current
 * inputs.
 */
using System.Windows.Controls;
using System.Windows;


namespace IDEcontrols.ConstitutiveLaw
{
	/// <summary>
	/// Interaction logic for Concrete02Control.xaml
	/// </summary>
	public partial class Concrete02Control : UserControl
	{
		public Concrete02Control()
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
		/// Computed as Fpc / Epsc0. A zero Epsc0 gives a float Infinity or NaN, not an exception.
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

		/// <summary>
		/// The entered ratio times E, e.g. 0.1 × 15000 = 1500.
		/// </summary>
		public float Ets()
		{
			return unitsControlEtsOverE.Value * E();
		}

		public float FpcU()
		{
			return unitsControlfpcU.Value;
		}

		public float Ft()
		{
			return unitsControlFt.Value;
		}

		public float Lambda()
		{
			return unitsControlLambda.Value;
		}
	}
}
