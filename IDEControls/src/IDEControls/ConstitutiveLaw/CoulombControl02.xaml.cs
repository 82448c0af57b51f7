/*
 * Reads friction-law parameters from unit-input child controls as floats, plus two enum choices
 * taken from combo boxes. Each getter reads its control at call time, so the result follows the
 * current UI. The enum getters fall back to fixed defaults when nothing is selected.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using UtilityLibrary.Tipi;


namespace IDEcontrols.ConstitutiveLaw
{
	/// <summary>
	/// Interaction logic for CoulombControl02.xaml
	/// </summary>
	public partial class CoulombControl02 : UserControl
	{
		public CoulombControl02()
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

		public float Ur()
		{
			return unitsControlUr.Value;
		}

		public float Ktan()
		{
			return  unitsControlKtan.Value;
		}

		public float AlphaU()
		{
			return unitsControlAlphaU.Value;
		}

		public float AlphaR()
		{
			return unitsControlAlphaR.Value;
		}

	public ShearYieldingDomainEnum StatusParameterTypeLaw()
	{
		// The selected item's Tag is converted to an int and cast to the enum, so each item's Tag
		// must hold an integer that matches a member. An integer with no matching member still
		// casts without error.
		if (ComboBoxLaw.SelectedItem != null) return (ShearYieldingDomainEnum)Convert.ToInt32((ComboBoxLaw.SelectedItem as ComboBoxItem).Tag);
		return ShearYieldingDomainEnum.Horizontal;
	}

	public HystereticTypeEnum HystereticType()
	{
		// Uses the same Tag-to-int conversion as the law combo box. With no selection the result
		// is Monotonic.
		if (ComboBoxHysteretic.SelectedItem != null) return (HystereticTypeEnum)Convert.ToInt32((ComboBoxHysteretic.SelectedItem as ComboBoxItem).Tag);
		return HystereticTypeEnum.Monotonic;
	}

	private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{

	}

	private void ComboBoxHysteretic_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{

	}

	private void ComboBoxLaw_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{

	}
	}
}
