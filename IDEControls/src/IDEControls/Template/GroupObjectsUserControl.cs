using ModelLibrary;
using Objects.Object;
using Objects.Template;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;

namespace IDEcontrols.Template
{
    /// <summary>
    /// Detail panel of a group of objects (PurposeType GroupObjects), built by
    /// ElementDetailUImanager: the name and description can be edited; the members (element key
    /// and type) and the child groups are listed read-only, since they are set from the model's
    /// context menu (Add to group).
    /// </summary>
    public class GroupObjectsUserControl : UserControl
    {
        private GroupObjects _group;
        private Model _model;
        private SortedList<int, TemplateBase> _templates;
        private bool _suspendEvents = false;

        private readonly TextBox tBox01 = new TextBox();
        private readonly TextBox tBox02 = new TextBox();
        private readonly DataGrid dataGridElements = new DataGrid() { IsReadOnly = true, AutoGenerateColumns = true };
        private readonly DataGrid dataGridChildren = new DataGrid() { IsReadOnly = true, AutoGenerateColumns = true };

        public GroupObjectsUserControl()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            AddRow(grid, 0, new Label() { Content = "Name" }, tBox01);
            AddRow(grid, 1, new Label() { Content = "Description" }, tBox02);
            AddRow(grid, 2, new Label() { Content = "Elements" }, dataGridElements);
            AddRow(grid, 3, new Label() { Content = "Children groups" }, dataGridChildren);

            tBox01.TextChanged += tBox01_TextChanged;
            tBox02.TextChanged += tBox02_TextChanged;
            Content = grid;
        }

        private static void AddRow(Grid grid, int row, UIElement label, UIElement value)
        {
            Grid.SetRow(label, row);
            Grid.SetRow(value, row);
            Grid.SetColumn(value, 1);
            grid.Children.Add(label);
            grid.Children.Add(value);
        }

        /// <summary>
        /// Edits in the panel are written into the group held here. A child key with no template
        /// in the list is shown without a name.
        /// </summary>
        public void Init(ref GroupObjects group, ref Model model, ref SortedList<int, TemplateBase> Templates)
        {
            _suspendEvents = true;
            _group = group;
            _model = model;
            _templates = Templates;
            tBox01.Text = _group.Name;
            tBox02.Text = _group.Description;
            tBox01.IsReadOnly = _model.IsLocked;
            tBox02.IsReadOnly = _model.IsLocked;

            dataGridElements.ItemsSource = _group.ElementKeys
                .Select(p => new MainGridGroupObjectsItem() { ElementId = p.Key, ElementType = p.Value }).ToList();

            dataGridChildren.ItemsSource = _group.ChildrenKeys
                .Select(p => new ChildreenGridGroupObjectsItem() { Id = p.Key, Name = _templates != null && _templates.ContainsKey(p.Key) ? _templates[p.Key].Name : "" }).ToList();
            _suspendEvents = false;
        }

        /// <summary>
        /// Updates the group and the name box.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _group.Name = name;
            _suspendEvents = true;
            tBox01.Text = name;
            _suspendEvents = false;
        }

        /// <summary>
        /// A group needs a name.
        /// </summary>
        public bool IsValidated()
        {
            return _group == null || !string.IsNullOrWhiteSpace(_group.Name);
        }

        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            if (_group != null)
                _group.Name = tBox01.Text;
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            if (_group != null)
                _group.Description = tBox02.Text;
        }
    }
}
