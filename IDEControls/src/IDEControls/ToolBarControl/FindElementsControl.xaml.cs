/*
 * Search box and result list for model elements. Typing raises FindElementsEvent with the text,
 * and subscribers are expected to fill the public ListElementsFound with Element objects during
 * that call, because the list is read right afterwards to build the rows. Picking a row selects
 * that element in ModelSelector and raises FindElementsSelectedEvent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ModelManagement;
using DBModelManager;
using Objects;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace IDEcontrols.ToolBarControl {
    public partial class FindElementsControl {

        public class FindElementsEventArgs : System.EventArgs {
            public string Name { get; private set; }
            public FindElementsEventArgs(string name) {
                Name = name;
            }
        }
        public delegate void FindElementsEventHandler(object sender, FindElementsEventArgs e);
        public event FindElementsEventHandler FindElementsEvent;

        public class FindElementsSelectedEventArgs : System.EventArgs {
            public Element ElementSelected { get; private set; }
            public FindElementsSelectedEventArgs(Element el) {
                ElementSelected = el;
            }
        }
        public delegate void FindElementsSelectedEventHandler(object sender, FindElementsSelectedEventArgs e);
        public event FindElementsSelectedEventHandler FindElementsSelectedEvent;
        /// <summary>
        /// Set while the constructor runs, so setting the placeholder text there triggers neither a
        /// search nor a selection.
        /// </summary>
        private bool _suspendEvents;
        private List<ListViewFindElementsData> _listElementsFound = new List<ListViewFindElementsData>();
        /// <summary>
        /// Filled by FindElementsEvent subscribers; each entry is cast to Element when the rows are
        /// built, so entries of any other type throw.
        /// </summary>
        public List<object> ListElementsFound = new List<object>();

        #region Init
        public FindElementsControl() {
            _suspendEvents = true;
            InitializeComponent();
            init();
            _suspendEvents = false;
        }

        public void init() {
            TextBoxSearch.Text = "Search elements...";
            ListElementsFound.Clear();
            _listElementsFound.Clear();
            ListViewElementsFound.ItemsSource = null;
        }
        #endregion


        #region Event
        private void TextBoxSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (_suspendEvents) return;
            ListElementsFound.Clear();
            _listElementsFound.Clear();

            if (FindElementsEvent != null) FindElementsEvent(this, new FindElementsEventArgs(TextBoxSearch.Text));

            int k = 0;
            // Keys are given as 0, 1, 2… in list order, so each Key equals the row index that the
            // ListView reports as SelectedIndex.
            foreach (Element el in ListElementsFound) {
                _listElementsFound.Add(new ListViewFindElementsData(el, k++));
            }
            // The placeholder row has no element, so selecting it is ignored by the selection
            // handler.
            if (_listElementsFound.Count == 0)
                _listElementsFound.Add(new ListViewFindElementsData("No elements found"));

            // Resetting to null first makes the ListView rebind, even though the same list
            // instance is assigned again.
            ListViewElementsFound.ItemsSource = null;
            ListViewElementsFound.ItemsSource = _listElementsFound;
        }

        #region Event Selected Element
        private void ListViewElementsFound_MouseUp(object sender, MouseButtonEventArgs e) {
            // Mouse-up runs the selection again, so clicking the row that is already selected
            // selects its element once more, which SelectionChanged alone would not do.
            ListViewElementsFound_SelectedObject(sender, null);
        }

        private void ListViewElementsFound_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            ListViewElementsFound_SelectedObject(sender, e);
        }

        private void ListViewElementsFound_SelectedObject(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (_suspendEvents) return;
            // Matches the selected row by Key; rows without an element, such as the placeholder,
            // never match.
            IEnumerable<ListViewFindElementsData> searchList =
                from x in _listElementsFound
                where x.element != null && x.Key == ListViewElementsFound.SelectedIndex
                select x;

            if (searchList.Count() > 0) {
                // Clears the current model selection before the found element is added to it.
                ModelSelector.DeSelect();
                ModelSelector.TryAddElementSelected(searchList.First().element);
                if (FindElementsSelectedEvent != null) FindElementsSelectedEvent(this, new FindElementsSelectedEventArgs(searchList.First().element));
            }
        }
        #endregion

        /// <summary>
        /// Row of the result list: its text is the element type followed by the name in brackets,
        /// and for the placeholder Key stays 0.
        /// </summary>
        public class ListViewFindElementsData {
            public int Key { get; set; }
            public string Message { get; set; }
            public Element element { get; set; }
            public ListViewFindElementsData(Element e, int key) {
                Message = e.TypeElem + " [" + e.Name + "]";
                element = e;
                Key = key;
            }
            public ListViewFindElementsData(string Message) {
                this.Message = Message;
                element = null;
            }
        }
        #endregion
    }
}
