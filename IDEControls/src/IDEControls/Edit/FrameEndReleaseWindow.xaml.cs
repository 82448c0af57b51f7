/*
 * Edits the end releases (My, Mz, Mt and N at node 1 and node 2) of all frames that are directly
 * selected. The constructor gathers those frames into _f and shows the flags of the first frame in
 * eight check boxes. Each check or uncheck then writes the matching flag straight onto every frame
 * in _f; the class has no confirm step. The torsion (Mt) and axial (N) releases are kept to one
 * end: releasing one end clears the other. The My and Mz flags can be set at both ends.
 */
namespace IDEcontrols.Edit
{
    using Objects;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using UtilityLibrary;

    /// <summary>
    /// Interaction logic for FrameEndReleaseWindow.xaml
    /// </summary>
    public partial class FrameEndReleaseWindow : Window
    {
        /// <summary>
        /// Set while the constructor fills the check boxes. The Checked and Unchecked events raised
        /// by that filling then return early and do not copy the first frame's flags onto every
        /// other frame.
        /// </summary>
        private bool suspendEvents = new bool();
        public System.Collections.Generic.List<Objects.Frame> _f;
        public FrameEndReleaseWindow()
        {
            InitializeComponent();
            this.Icon = ResourcesManager.ImageHelper.Icon;
            // Must be true before any IsChecked is assigned below and false only after, or the
            // handlers would run on the initial values.
            this.suspendEvents = true;
            _f = new System.Collections.Generic.List<Objects.Frame>();
            foreach (Element f in ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Collection.Values)
            {
                _f.Add(f.GetAs<Objects.Frame>());
            }
            // The boxes show only the first frame's flags, so at least one frame must be directly
            // selected. With a mixed selection, a box can show false while other frames have that
            // release set.
            CheckBoxMyNode1.IsChecked = _f[0].ReleaseMyNode1;
            CheckBoxMyNode2.IsChecked = _f[0].ReleaseMyNode2;
            CheckBoxMzNode1.IsChecked = _f[0].ReleaseMzNode1;
            CheckBoxMzNode2.IsChecked = _f[0].ReleaseMzNode2;
            CheckBoxMtNode1.IsChecked = _f[0].ReleaseMtNode1;
            CheckBoxMtNode2.IsChecked = _f[0].ReleaseMtNode2;
            CheckBoxNnode1.IsChecked = _f[0].ReleaseNnode1;
            CheckBoxNnode2.IsChecked = _f[0].ReleaseNnode2;
            this.Title = "Define end release of the frame elements selected";
            this.suspendEvents = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Sets the flag named by the checked box on every frame. For Mt and N it also clears the
        /// opposite end, so no frame ends up released at both ends for torsion or axial force.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.suspendEvents) return;
            var checkBox = sender as CheckBox;
            if(checkBox.Name == this.CheckBoxMyNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMyNode1 = true;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMyNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMyNode2 = true;
                }

                return;
            }
            if (checkBox.Name == this.CheckBoxMzNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMzNode1 = true;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMzNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMzNode2 = true;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMtNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMtNode1 = true;
                }
                // The check runs over all frames, not over the other box, because with a mixed
                // selection that box may already be false. For example, with three frames where
                // only the second has ReleaseMtNode2, the box stays false, no Unchecked event
                // fires, and the loop alone clears node 2 on all three.
                if (this._f.Exists(x => x.ReleaseMtNode2))
                {
                    // When this box was checked, setting it false raises CheckBox_Unchecked, which
                    // clears the same flags. The loop below still covers the case where the box
                    // was already false.
                    this.CheckBoxMtNode2.IsChecked = false;
                    for (int i = 0; i < this._f.Count; i++)
                    {
                        this._f[i].ReleaseMtNode2 = false;
                    }
                    return;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMtNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMtNode2 = true;
                }
                if (this._f.Exists(x => x.ReleaseMtNode1))
                {
                    this.CheckBoxMtNode1.IsChecked = false;
                    for (int i = 0; i < this._f.Count; i++)
                    {
                        this._f[i].ReleaseMtNode1 = false;
                    }
                    return;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxNnode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseNnode1 = true;
                }
                // Same rule as for Mt: an axial release at node 1 removes any node 2 axial release
                // on all selected frames.
                if (this._f.Exists(x => x.ReleaseNnode2))
                {
                    this.CheckBoxNnode2.IsChecked = false;
                    for (int j = 0; j < this._f.Count; j++)
                    {
                        this._f[j].ReleaseNnode2 = false;
                    }
                    return;
                }
                return;
            }
            else if (checkBox.Name == this.CheckBoxNnode2.Name)
            {
                for (int k = 0; k < this._f.Count; k++)
                {
                    this._f[k].ReleaseNnode2 = true;
                }
                if (this._f.Exists(x => x.ReleaseNnode1))
                {
                    this.CheckBoxNnode1.IsChecked = false;
                    for (int l = 0; l < this._f.Count; l++)
                    {
                        this._f[l].ReleaseNnode1 = false;
                    }
                }
            }

        }

        /// <summary>
        /// Clears the named flag on every frame. Unlike checking, it changes no other box, so
        /// clearing one end of Mt or N leaves the other end as it was.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.suspendEvents) return;
            var checkBox = sender as CheckBox;
            if (checkBox.Name == this.CheckBoxMyNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMyNode1 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMyNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMyNode2 = false;
                }

                return;
            }
            if (checkBox.Name == this.CheckBoxMzNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMzNode1 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMzNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMzNode2 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMtNode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMtNode1 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxMtNode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseMtNode2 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxNnode1.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseNnode1 = false;
                }
                return;
            }
            if (checkBox.Name == this.CheckBoxNnode2.Name)
            {
                for (int i = 0; i < this._f.Count; i++)
                {
                    this._f[i].ReleaseNnode2 = false;
                }
            }
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }
    }
}
