/*
 * Reads hysteretic-law parameters from unit-input child controls, grouped in pairs by p and n
 * suffixes, and returns each as a float on every call. Two curve-type getters map combo box
 * positions to enum values and default to Parabolic. HystereticType returns a stored field instead
 * of reading the UI. Nothing is cached, so each getter reflects the input at the moment it is
 * called.
 */
using System.Windows.Controls;
using System.Windows;
using UtilityLibrary.Tipi;


namespace IDEcontrols.ConstitutiveLaw
{
	/// <summary>
	/// Interaction logic for HystereticControl.xaml
	/// </summary>
	public partial class HystereticControl : UserControl
	{
		/// <summary>
		/// Returned as is by HystereticType() rather than read from a control.
		/// </summary>
		HystereticTypeEnum _hystereticType;

		public HystereticControl()
		{
			this.InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			
		}

		public float m1p()
		{
			return unitsControlM1p.Value;
		}

		public float r1p()
		{
			return unitsControlR1p.Value;
		}

		public float m2p()
		{
			return unitsControlM2p.Value;
		}

		public float r2p()
		{
			return unitsControlR2p.Value;
		}

		public float m3p()
		{
			return unitsControlM3p.Value;
		}

		public float r3p()
		{
			return unitsControlR3p.Value;
		}

		public float m1n()
		{
			return unitsControlM1n.Value;
		}

		public float r1n()
		{
			return unitsControlR1n.Value;
		}

		public float m2n()
		{
			return unitsControlM2n.Value;
		}

		public float r2n()
		{
			return unitsControlR2n.Value;
		}

		public float m3n()
		{
			return unitsControlM3n.Value;
		}

		public float r3n()
		{
			return unitsControlR3n.Value;
		}

		public float pinchXp()
		{
			return unitsControlPinchXp.Value;
		}

		public float pinchYp()
		{
			return unitsControlPinchYp.Value;
		}

		public float d1p()
		{
			return unitsControlD1p.Value;
		}

		public float d2p()
		{
			return unitsControlD2p.Value;
		}

		public float bp()
		{
			return unitsControlBp.Value;
		}

		public float pinchXn()
		{
			return unitsControlPinchXn.Value;
		}

		public float pinchYn()
		{
			return unitsControlPinchYn.Value;
		}

		public float d1n()
		{
			return unitsControlD1n.Value;
		}

		public float d2n()
		{
			return unitsControlD2n.Value;
		}

		public float bn()
		{
			return unitsControlBn.Value;
		}

	public HystereticTensileCurveTypeEnum tensileCurveType()
	{
		// Parabolic covers any index not matched below, including -1 when nothing is selected.
		HystereticTensileCurveTypeEnum forReturn = HystereticTensileCurveTypeEnum.Parabolic;
		// Maps by position, so the combo box must list Parabolic first and Exponential second.
		// Reordering the items swaps the result.
		switch (comboBoxCurveP.SelectedIndex)
		{
			case 0: forReturn = HystereticTensileCurveTypeEnum.Parabolic; break;
			case 1: forReturn = HystereticTensileCurveTypeEnum.Exponential; break;
			default: break;
		}

		return forReturn;
	}

	public HystereticCompressiveCurveTypeEnum compressiveCurveType()
	{
		// Uses the same position mapping as tensileCurveType, but over comboBoxCurveN. An index of
		// -1 or above 1 keeps Parabolic.
		HystereticCompressiveCurveTypeEnum forReturn = HystereticCompressiveCurveTypeEnum.Parabolic;
		switch (comboBoxCurveN.SelectedIndex)
		{
			case 0: forReturn = HystereticCompressiveCurveTypeEnum.Parabolic; break;
			case 1: forReturn = HystereticCompressiveCurveTypeEnum.Exponential; break;
			default: break;
		}

		return forReturn;
	}

	public HystereticTypeEnum HystereticType()
	{
		return _hystereticType;
	}

	private void comboBoxCurveN_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		compressiveCurveType();
	}

	private void comboBoxCurveP_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		tensileCurveType();
	}
	}
}
