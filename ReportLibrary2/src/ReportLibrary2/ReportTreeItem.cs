namespace ReportLibrary2
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// One entry of frmTab2's report trees: a report table (ReportTableEnum of this library) with
    /// its caption, whether it may be chosen and whether it is ticked. Ticking a node ticks its
    /// children; the parent shows the common state of its children, or null when they differ.
    /// </summary>
    public class ReportTreeItem : INotifyPropertyChanged
    {
        bool _isEnabled = true;
        bool? _isChecked = false;
        ReportTreeItem _parent;

        public ReportTreeItem(String name, bool isEnabled = true)
        {
            this.Name = name;
            this.Children = new List<ReportTreeItem>();
            this.ReportTable = ReportTableEnum.None;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// The initial tick is stored as given, without reaching parent or children: the tree is
        /// linked later by Initialize.
        /// </summary>
        public ReportTreeItem(ReportTableEnum reportTable, bool isEnabled, String name, bool? isChecked = false)
        {
            this.Name = name;
            this.Children = new List<ReportTreeItem>();
            this.ReportTable = reportTable;
            IsEnabled = isEnabled;
            _isChecked = isChecked;
        }

        /// <summary>
        /// Links each child to its parent, recursively. Call it after the tree is built.
        /// </summary>
        public void Initialize()
        {
            foreach (ReportTreeItem child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }

        public List<ReportTreeItem> Children { get; set; }

        public bool IsInitiallySelected { get; set; }

        public String Name { get; set; }

        public ReportTableEnum ReportTable { get; set; }

        public ReportTreeItem Parent => _parent;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { this.SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// A disabled node never changes state and never passes a change on; a mixed (null) value is
        /// not pushed to children.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked || !this._isEnabled)
                return;

            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
        }

        void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                    state = current;
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
