/*
 * Edits a multilinear plastic concrete material. Init copies the material's name, description and
 * eight numeric parameters into the text boxes and unit controls, and the change handlers then
 * write each edit straight back into that same material object. Init raises _suspendEvents while
 * it fills the controls, so the change events this raises do not echo the values back. The model's
 * lock state decides which inputs stay editable. On load, and whenever the preview control raises
 * its run event, strains taken from the preview control are passed to the material's GetStress and
 * the resulting stress-strain curve is plotted, so Init must run before the control loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Objects.Material;
using ModelLibrary;
using CommonIDEControls.CustomStandard;


namespace IDEcontrols.Material
{
	/// <summary>
	/// Interaction logic for ConcreteMultiLinearPlasticMaterialsUserControl.xaml
	/// </summary>
	public partial class ConcreteMultiLinearPlasticMaterialsUserControl : UserControl
	{
		#region[ Material ]
		ConcreteMultiLinearPlasticMaterial	_conc			= null;
		/// <summary>
		/// True only while Init fills the controls; the guarded handlers return early so
		/// programmatic updates are not written back into the material.
		/// </summary>
		private bool						_suspendEvents	= false;
		ModelLibrary.Model					_model			= null;
		
		#endregion[ Material ]
		
		public ConcreteMultiLinearPlasticMaterialsUserControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}
			
		#region[ Functions ]
		public void Init(ref ConcreteMultiLinearPlasticMaterial conc, ref Model model)
		{
			_suspendEvents	= true;
			_conc			= conc;
			_model			= model;
			
			tBox01.Text = _conc.Name;
			tBox02.Text = _conc.Description;
			
			this.UnitsControlEc1.Value	= _conc.Ec1;
			this.UnitsControlfc1.Value	= _conc.fc1;
			this.UnitsControlEc2.Value	= _conc.Ec2;
			this.UnitsControlfc2.Value	= _conc.fc2;
			this.UnitsControlEt1.Value	= _conc.Et1;
			this.UnitsControlft.Value	= _conc.ft;
			this.UnitsControlEt2.Value	= _conc.Et2;
			this.UnitsControlW.Value	= _conc.Gamma;
			SetReadOnly();
			
			_suspendEvents	= false;
		}
		
		/// <summary>
		/// When the model is locked, disables the description box and makes every unit control
		/// read-only; the name box is not changed here.
		/// </summary>
		private void SetReadOnly()
		{
			bool isLocked = _model.IsLocked;
				
			tBox02.IsEnabled	= !isLocked;
			
			this.UnitsControlEc1.IsReadOnly		= isLocked;
			this.UnitsControlfc1.IsReadOnly		= isLocked;
			this.UnitsControlEc2.IsReadOnly		= isLocked;
			this.UnitsControlfc2.IsReadOnly		= isLocked;
			this.UnitsControlEt1.IsReadOnly		= isLocked;
			this.UnitsControlft.IsReadOnly		= isLocked;
			this.UnitsControlEt2.IsReadOnly		= isLocked;
			this.UnitsControlW.IsReadOnly		= isLocked;
		}
		
		/// <summary>
		/// Renames the material and shows the name in the label; the name text box is left as it
		/// is.
		/// </summary>
		public void ChangeNameTemplate(string name)
		{
			_conc.Name		= name;
			Lb_Nome.Content	= name;
		}
		
		public bool IsValidated()
		{
			// Uses non-short-circuit & so every control's IsValidated is evaluated; the result is
			// true only if all eight report valid.
			return UnitsControlEc1.IsValidated & UnitsControlfc1.IsValidated & UnitsControlEc2.IsValidated & UnitsControlfc2.IsValidated & UnitsControlEt1.IsValidated & UnitsControlft.IsValidated & UnitsControlEt2.IsValidated & UnitsControlW.IsValidated;
		}
		#endregion[ Functions ]
		
		#region[ Event Handler ]
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			InitPreview();
		}
		
		private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			// _conc stays null until Init runs, so edits made earlier are ignored.
			if(_conc != null)
				_conc.Name = tBox01.Text;
		}
		
		private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			if(_conc != null)
				_conc.Description = tBox02.Text;
		}
		
		
		private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
		}
		
		private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = null;
		}
		
		private void UnitsControlEc1_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			_conc.Ec1	= this.UnitsControlEc1.Value;

		}
		
		private void UnitsControlfc1_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			_conc.fc1	= this.UnitsControlfc1.Value;

		}
		
		private void UnitsControlEc2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			_conc.Ec2	= this.UnitsControlEc2.Value;

		}
		
		private void UnitsControlfc2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			_conc.fc2	= this.UnitsControlfc2.Value;

		}

		private void UnitsControlEt1_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			if(_suspendEvents)
				return;
			_conc.Et1	= this.UnitsControlEt1.Value;

		}
		
		private void UnitsControlft_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			_conc.ft	= this.UnitsControlft.Value;

		}
		
		private void UnitsControlEt2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			_conc.Et2	= this.UnitsControlEt2.Value;

		}
		
		private void UnitsControlW_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
		{
			_conc.Gamma		= ((UnitsControl)sender).Value;

		}
		

		private void PreviewConstitutiveLaw_RunEvent(object sender, EventArgs e)
		{
			UpdatePreview();
		}

		#region[ Preview ]
		private void InitPreview()
        {
			// Example: ft = 3 and Et1 = 30000 give 3/30000/5 = 0.00002, and the second argument
			// passed below is then 0.02.
			float minstrain				= (float) (_conc.ft / _conc.Et1 / 5) ;
			float maxstrain				= Math.Max((float) (_conc.ft / _conc.Et1 + _conc.ft / _conc.Et2), (float) (_conc.fc1 / _conc.Ec1 + (_conc.fc2 - _conc.fc1) / _conc.Ec2));
			PreviewConstitutiveLaw1.UpdateTable(minstrain, minstrain * 1000, 3, 10);
			UpdatePreview();
        }
		private void UpdatePreview()
		{
			double[] strain;
			// The preview control supplies the strain samples; the material maps each one to a
			// stress, and both arrays go back to the control for plotting.
			PreviewConstitutiveLaw1.GetStrain(out strain);
			double[] stress = _conc.GetStress(strain);
			PreviewConstitutiveLaw1.UpdateGraphStressStrain(strain, stress);
		}
		#endregion
		#endregion[ Event Handler ]
		
	}
}
