/*
 * Shows a dialog that collects the settings for adding fibers to the selected elements: a fiber
 * material template, a thickness, a face id and four (u, v) corner coordinates. The corner values
 * live in static fields shared by every instance. init copies them into the controls, and
 * UnitsControl_ValueChanged writes each edit back. The next dialog therefore opens with the last
 * values entered. After the dialog closes, the caller reads the chosen template key, the thickness
 * and the face through the public properties; ButtonOk_Click and ButtonCancel_Click only set
 * DialogResult.
 */
namespace IDEcontrols.Edit
{
    using CommonIDEControls.CustomStandard;
    using ModelLibrary;
    using Objects.Loads;
    using Objects.Template;
    using ResourcesManager;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using UtilityLibrary.Tipi;

    /// <summary>
    /// Logica di interazione per FibersWindow.xaml
    /// </summary>
    public partial class FibersWindow
    {
        #region Private Members

        private Model _model;

        /// <summary>
        /// The four corners default to the square from (-1,-1) to (1,1), taken in turn around it:
        /// (-1,-1), (1,-1), (1,1), (-1,1). They are static, so a value changed in one dialog
        /// carries over to the next, whether that dialog was confirmed or cancelled.
        /// </summary>
        public static float u1 = -1;
        public static float v1 = -1;

        public static float u2 = 1;
        public static float v2 = -1;

        public static float u3 = 1;
        public static float v3 = 1;

        public static float u4 = -1;
        public static float v4 = 1;

        #endregion

        #region Public Properties

        public float Thickness
        {
            get { return UnitsControlThickness.Value; }
        }

        public int FiberKey
        {
            get 
            {
                var selectedItem = ComboBoxFiber.SelectedItem as ComboBoxItem;
                // The Key of the TemplateBase stored in the selected item's Tag, or 0 when no item
                // is selected or the item has no tag.
                if (selectedItem != null && selectedItem.Tag != null) return (selectedItem.Tag as TemplateBase).Key;
                else return 0;
            }
        }

        /// <summary>
        /// The face id of the chosen item (as Quad.GetNodeList and Vertex.GetVertici read it), -1
        /// when nothing is chosen.
        /// </summary>
        public int Face
        {
            get
            {
                // Reads the face id from the item's Tag, not from its index. With a vertex
                // selected, face 3 is skipped, so index 3 holds face 4 and this returns 4.
                return (ComboBoxFace.SelectedItem as ComboBoxItem)?.Tag as int? ?? -1;
            }
        }

        #endregion

        #region Private Methodss

        public FibersWindow(Model model)
        {
            this._model = model;
            
            this.InitializeComponent();

            this.init();
        }

        private void Window_Loaded (object sender, RoutedEventArgs e)
        {
        }

        private void init()
        {
            this.Icon = ResourcesManager.ImageHelper.Icon;

            // Each control is loaded from its shared static, so the fields show the values from
            // the last use of the dialog rather than fixed defaults.
            this.UnitsControlU1.Value = u1;
            this.UnitsControlV1.Value = v1;

            this.UnitsControlU2.Value = u2;
            this.UnitsControlV2.Value = v2;

            this.UnitsControlU3.Value = u3;
            this.UnitsControlV3.Value = v3;

            this.UnitsControlU4.Value = u4;
            this.UnitsControlV4.Value = v4;

            // The faces of the selected elements: a quad's six (GetNodeList), a vertex's five
            // (GetVertici: 0-2 and the end faces 4-5; its VInt has no row 3).
            bool vertices = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Count > 0;
            foreach (int face in new[] { 0, 1, 2, 3, 4, 5 }.Where(f => f != 3 || !vertices))
                this.ComboBoxFace.Items.Add(new ComboBoxItem() { Content = "Face " + face, Tag = face });
            this.ComboBoxFace.SelectedIndex = 0;
            
            // Only templates whose PurposeType is FiberMaterial are offered; each item keeps the
            // template in its Tag for FiberKey to read.
            var l = this._model.Collections.Templates
                        .Where(x => x.Value.PurposeType == PurposeTypeEnum.FiberMaterial)
                        .Select(x => x.Value).ToList();

            for(int i = 0; i < l.Count; i++)
            {
                var template = l[i];

                var item = new ComboBoxItem()
                {
                    Content = template.Name,
                    Tag = template
                };

                this.ComboBoxFiber.Items.Add(item);
            }

            this.ComboBoxFiber.SelectedIndex = 0;
        }

        #endregion

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        private void UnitsControlThickness_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Finds which corner control raised the event by comparing its Name with each of the eight
        /// controls. It then stores the new value in the matching static, so the edit takes effect
        /// at once and not only on OK.
        /// </summary>
        private void UnitsControl_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            var uc = sender as UnitsControl;

            var name = uc.Name;

            var val = uc.Value;

            if (name == this.UnitsControlU1.Name)
            {
                u1 = val;
                return;
            }

            if (name == this.UnitsControlU2.Name)
            {
                u2 = val;
                return;
            }

            if (name == this.UnitsControlU3.Name)
            {
                u3 = val;
                return;
            }

            if (name == this.UnitsControlU4.Name)
            {
                u4 = val;
                return;
            }

            if (name == this.UnitsControlV1.Name)
            {
                v1 = val;
                return;
            }

            if (name == this.UnitsControlV2.Name)
            {
                v2 = val;
                return;
            }

            if (name == this.UnitsControlV3.Name)
            {
                v3 = val;
                return;
            }

            if (name == this.UnitsControlV4.Name)
            {
                v4 = val;
                return;
            }
        }
    }
}
