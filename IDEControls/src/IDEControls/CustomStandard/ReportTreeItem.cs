/*
 * Models a tree of report entries for checkbox binding, with a nullable check state that
 * propagates both ways. Setting IsChecked to true or false pushes that value down to all enabled
 * descendants, and then each ancestor recomputes its own state from its children. A parent whose
 * children disagree becomes null, which means indeterminate. Parent links exist only after
 * Initialize has walked the tree, so it must run once the children are added.
 */
namespace IDEcontrols.CustomStandard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// This type exposes properties that facilitate data binding
    /// to a CheckBox's properties in an ItemsControl.
    /// </summary>
    public class ReportTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns a single root inside a list, which suits an ItemsSource binding. The root has no
        /// children here, so Initialize has nothing to link yet.
        /// </summary>
        public static List<ReportTreeItem> CreateTree()
        {
            var root = new ReportTreeItem("Root")
            {
                IsInitiallySelected = false
            };
            root.Initialize();
            
            return new List<ReportTreeItem> { root };
        }

        #region Data
        bool _isEnabled = true;
        bool? _isChecked = false;
        ReportTreeItem _parent;

        public ReportTreeItem(String name, bool isEnabled = true)
        {
            this.Name = name;
            this.Children = new List<ReportTreeItem>();

            this.ReportTable = UtilityLibrary.Tipi.ReportTableEnum.None;


            IsEnabled = isEnabled;

        }

        public ReportTreeItem(UtilityLibrary.Tipi.ReportTableEnum ReportTable, bool isEnabled = true)
        {
            this.Name = UtilityLibrary.CustomConverter.GetReportSheetName(ReportTable);
            this.Children = new List<ReportTreeItem>();

            this.ReportTable = ReportTable;

            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Links each child to this item recursively. Without these links a child's change never
        /// reaches its parent's state.
        /// </summary>
        public void Initialize()
        {
            foreach (ReportTreeItem child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }
        #endregion // Data

        #region Properties
        public List<ReportTreeItem> Children { get; set; }

        public bool IsInitiallySelected { get; set; }

        public String Name { get; set; }
        
        public UtilityLibrary.Tipi.ReportTableEnum ReportTable { get; set; }

        #region IsEnabled

        public bool IsEnabled
        {
            get { return _isEnabled; }

            set
            {
                // No change notification is raised, and disabling an item does not change its
                // check state.
                _isEnabled = value;

            }
        }
        #endregion // IsEnabled

        #region IsChecked

        /// <summary>
        /// Gets/sets the state of the associated UI toggle (ex. CheckBox).
        /// The return value is calculated based on the check state of all
        /// child FooViewModels.  Setting this property to true or false
        /// will set all children to the same check state, and setting it 
        /// to any value will cause the parent to verify its check state.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { this.SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// A disabled item ignores every change, including changes from its parent or children, so
        /// its state can make a parent indeterminate. Children are updated with updateParent false,
        /// so the parent recomputes once rather than once for each child. A null value is not
        /// pushed down.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked
                || !this._isEnabled)
                return;

            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Takes the first child's state and switches to null at the first child that differs. For
        /// example true, true, false gives null. The result is then passed upward, but never back
        /// down.
        /// </summary>
        void VerifyCheckState()
        {
            
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        

        #endregion // IsChecked
        #endregion // Properties

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised only for IsChecked, after the change has propagated to children and parent.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion // INotifyPropertyChanged Members

    }
}
