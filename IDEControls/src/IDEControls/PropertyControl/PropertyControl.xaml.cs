/*
 * Builds a WPF property sheet for one selected model object or several, turning each browsable or
 * dynamic property into a row of a per-category Grid held in an Expander. An Init overload stores
 * the model, lock flag and selection, then InitNow clears the panel, creates the category grids,
 * fills rows by value type, lists the load elements on the selected elements and adds each
 * non-empty expander to StackPanel1. Each editing control keeps its PropertyDescriptor in Tag, and
 * its change handler calls PropertySetValue to write the converted value back to the stored
 * selection. Deleting a load rebuilds the panel from that selection.
 */
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.Load;
using Objects;
using Objects.Loads;
using Objects.Material;
using Objects.Object;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static IDEcontrols.PropertyControl.PropertyControl;

namespace IDEcontrols.PropertyControl
{
    /// <summary>
    /// Interaction logic for propertyControl.xaml
    /// </summary>
    [Serializable]
    public partial class PropertyControl : UserControl
    {
        /// <summary>
        /// The single selected object, set by Init(object) and cleared to null by Init(object[]);
        /// PropertySetValue and LoadElementDelete act on whichever of the two selection fields is
        /// non-null.
        /// </summary>
        object _selectedObject;
        /// <summary>
        /// The multi-selection array, set by Init(object[]) and cleared to null by Init(object), so
        /// after either Init at most one of the two selection fields is in use.
        /// </summary>
        object[] _selectedObjects;

        /// <summary>
        /// Model whose Collections supply layers, templates, load elements and element lookups; it
        /// is also handed to ModelOperations.UpdateComputationalModel after a multi-selection edit.
        /// </summary>
        ModelLibrary.Model _model;

        /// <summary>
        /// Lock flag given to Init; while it is true the Add*InGrid helpers create controls
        /// disabled or read-only unless a property's EnabledAttribute allows editing when locked.
        /// </summary>
        bool _isLocked;

        /// <summary>
        /// Raised when a text box or unit control that references another element is clicked,
        /// carrying that element and its type name.
        /// </summary>
        public event ShowLabelEventHandler ShowLabelEvent;

        /// <summary>
        /// Expanders keyed by category name; filled by TryAddCategoryControl together with _grids
        /// and emptied by Clear, so both dictionaries hold the same keys.
        /// </summary>
        Dictionary<string, Expander> _expanders = new Dictionary<string, Expander>();
        /// <summary>
        /// Content grids keyed by category name; a category's expander is shown only if its grid
        /// gained at least one row, and a property whose category has no key here gets no row at
        /// all.
        /// </summary>
        Dictionary<string, Grid> _grids = new Dictionary<string, Grid>();

        /// <summary>
        /// Height in pixels of every grid row and of the row controls; the expander minimum height
        /// is this plus 5, so 30.
        /// </summary>
        const int _rowHeight = 25;

        /// <summary>
        /// True when the selection holds a Truss whose ResistsCompression is false;
        /// IsTemplateVisibleForSelectedElement uses it to narrow the truss material templates
        /// offered in combos.
        /// </summary>
        bool _trussNoResistsCompression;

        /// <summary>
        /// Keeps the most recent load-element context menu built by
        /// MainMenuContestualeLoadElements.
        /// </summary>
        ContextMenu _context;

        public PropertyControl()
        {
            // InitializeComponent creates StackPanel1 from the XAML; every rebuild clears it and
            // refills it with expanders.
            InitializeComponent();
            _selectedObject = null;
        }

        /// <summary>
        /// Shows the properties of a single object. The panel is collapsed first and made visible
        /// only if InitNow completes, so any exception during the build leaves it collapsed and is
        /// only logged.
        /// </summary>
        public void Init(ref Model model, bool isLocked, object SelectedObject)
        {

            _model = model;

            _isLocked = isLocked;

            _selectedObject = SelectedObject;

            // Clearing the multi-selection makes PropertySetValue and LoadElementDelete act on
            // SelectedObject alone.
            _selectedObjects = null;

            this.Visibility = Visibility.Collapsed;

            try
            {
                InitNow(SelectedObject);
                this.Visibility = Visibility.Visible;
            }
            catch
            {
                Logger.Log("Eccezione in PropertyControl.Init(ref Collections Collections, bool isLocked, object SelectedObject)", DebugLevel.Exception);
            }

        }

        /// <summary>
        /// Rebuilds the panel for one object. Category grids must exist before any row is added,
        /// since the row builders look grids up by category name; expanders are attached only at
        /// the end, once row counts and first-column widths are known.
        /// </summary>
        void InitNow(object SelectedObject)
        {
            // Clearing first drops the previous grids, so TryAddCategoryControl creates every
            // category afresh instead of appending to old rows.
            Clear();

            // Reset on each rebuild so a flag left by a previous truss selection does not filter
            // the templates of the new object.
            _trussNoResistsCompression = false;
            if (SelectedObject is Truss)
            {
                Truss truss = SelectedObject as Truss;
                if (!truss.ResistsCompression)
                    _trussNoResistsCompression = true;
            }

            TryAddCategoryControl();
            
            // Only properties marked Browsable(true) are listed; descriptors come from the runtime
            // type, so properties declared on a subclass are included.
            Attribute[] attrs = new Attribute[] { new BrowsableAttribute(true) };
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(_selectedObject.GetType(), attrs);
            // Single selection passes true for AddloadcategoryAttribute, so properties in the
            // "Load" category are shown here but skipped for a multi-selection.
            AddPropertiesOneSelectedObject(pdc);

            // Load rows are added after the static properties and before the dynamic ones, so they
            // follow any static "Load" category rows already in that grid.
            AddLoadPropertyInGridRow(_selectedObject);

            // A BaseObject can expose extra descriptors at run time through DynamicProperties;
            // they are read and later written against the same object as the static ones.
            if (_selectedObject is BaseObject)
            {
                pdc = ((BaseObject)_selectedObject).DynamicProperties;
                AddPropertiesOneSelectedObject(pdc);
            }

            // Run last so every grid has its final rows and label width before the expanders are
            // sized and attached.
            TryAddExpanderInStackPanel1();

        }

        #region # PropertyControl single selected Element #

        /// <summary>
        /// Adds one row per descriptor, reading each value from _selectedObject. A
        /// List&lt;string&gt; value is split so that each string goes through its own
        /// AddThisPropertyInGridRow call under the same descriptor; a null collection adds nothing.
        /// </summary>
        void AddPropertiesOneSelectedObject(PropertyDescriptorCollection pdc)
        {
            if (pdc == null)
                return;

            for (int i = 0; i < pdc.Count; i++)
            {
                var value = pdc[i].GetValue(_selectedObject);

                if (value is List<string>)
                {
                    List<string> values = value as List<string>;
                    for (int j = 0; j < values.Count; j++)
                        AddThisPropertyInGridRow(ref pdc, i, values[j], false, false, _selectedObject, true);
                }
                else
                {
                    AddThisPropertyInGridRow(ref pdc, i, value, true, false, _selectedObject, true);
                }

            }
        }

        /// <summary>
        /// Lists the load elements applied to a single Element in the "Load" grid; any other object
        /// returns at once. Each load gets a row with a delete button in column 0, a swatch
        /// coloured with its template brush in column 1, the load type in column 2 and its info in
        /// column 4, column 3 being the splitter column. Right-clicking any of the row's text boxes
        /// opens the load context menu.
        /// </summary>
        private void AddLoadPropertyInGridRow(object SelectedObject)
        {
            Element element = SelectedObject as Element;

            if (element == null)
                return;

            List<LoadElement> loads = LoadElementOperations.GetLoadElements(_model.Collections, element);
            
            // The "Load" grid exists here because InitNow calls TryAddCategoryControl before this
            // method.
            Grid grid = _grids["Load"];
            Brush foreground = Brushes.Black;
            FontWeight fontweight = FontWeights.Normal;

            // Unlike the property rows, this lookup does not filter by BrowsableAttribute, so the
            // vault height descriptors below are found by name whatever their browsable setting.
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(_selectedObject.GetType());

            for (int i = 0; i < loads.Count; i++)
            {
                AddRowInGrid(ref grid, _rowHeight);
                // The row just added is the last one, so its index is Count - 1; with three rows
                // already present, the new row is index 3.
                int rowIndex = grid.RowDefinitions.Count - 1;
                // Templates is indexed by the load's IdLoadTemplate; the template name is passed
                // into the info text of column 4.
                string Name = _model.Collections.Templates[loads[i].IdLoadTemplate].Name;

                // --- button della riga ---
                AddButtonLoadElementDeleteInGrid(ref grid, loads[i], "X", "Delete load", rowIndex, 0, Brushes.White, FontWeights.Bold, HorizontalAlignment.Center, VerticalAlignment.Center, -1);

                // --- testo della 1° colonna ---
                Brush b = _model.Collections.Templates[loads[i].IdLoadTemplate].Brush;
                TextBox label1 = AddTextBoxInGrid(ref grid, null, "", "", rowIndex, 1, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center, b);
                // The load kept in Tag tells the context menu handler which load was
                // right-clicked.
                label1.Tag = loads[i];
                label1.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                // --- testo della 2° colonna ---
                TextBox label2 = AddTextBoxInGrid(ref grid, null, loads[i].GetTipoCarico(), loads[i].GetTipoCaricoDescrizione(), rowIndex, 2, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center, null);
                label2.Tag = loads[i];
                label2.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                // --- testo della 4° colonna ---
                TextBox label4 = AddTextBoxInGrid(ref grid, null, loads[i].GetInfoCarico(Name), loads[i].GetInfoCaricoDescrizione(Name), rowIndex, 4, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center, null);
                label4.Tag = loads[i];
                label4.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                // A vault load gets extra rows for its heights, edited through descriptors of the
                // selected element rather than of the load.
                if (loads[i] is VaultLoadElement)
                {
                    string prefixName = null;
                    prefixName = "HeightTopVaultLoad";

                    PropertyDescriptor pd;
                    // PropertyDescriptorCollection returns null for a missing name; the unit
                    // control then has a null Tag, and AddUnitsControlInGrid attaches no
                    // ValueChanged handler, so the value is shown but not written back.
                    pd = pdc[prefixName];

                    AddRowInGrid(ref grid, _rowHeight);
                    // Each extra row goes to the end of the grid, so incrementing keeps rowIndex
                    // on the newest row.
                    rowIndex++;

                    // --- testo della 1° colonna ---
                    label1 = AddTextBoxInGrid(ref grid, null, "", "", rowIndex, 1, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center, b);
                    label1.Tag = loads[i];
                    label1.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                    // --- testo della 2° colonna ---
                    label2 = AddTextBoxInGrid(ref grid, null, "Htop", "Top level height", rowIndex, 2, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center, null);
                    label2.Tag = loads[i];
                    label2.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                    // The shown value comes from GetTopHeightVaultLoad on the element, while edits
                    // go through the HeightTopVaultLoad descriptor kept in Tag and are written by
                    // units_ValueChanged through PropertySetValue.
                    AddUnitsControlInGrid(ref grid, pd, element.GetTopHeightVaultLoad(),
                                            "Htop",
                                            new DimensionAttribute(DimensionalFigureEnum.Len),
                                            new ValidationAttribute(ValidationTypeEnum.Interval),
                                            new UnitSetAttribute(UnitSetEnum.Default),
                                            rowIndex, 4, false, true);



                    // Arch, Quad and Vertex elements get only the top height row; every other
                    // element type also gets a bottom height row.
                    if (!(element is Arch ||
                    element is Quad ||
                    element is Vertex))
                    {
                        AddRowInGrid(ref grid, _rowHeight);
                        rowIndex++;

                        // --- testo della 1° colonna ---
                        label1 = AddTextBoxInGrid(ref grid, null, "", "", rowIndex, 1, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center, b);
                        label1.Tag = loads[i];
                        label1.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                        // --- testo della 2° colonna ---
                        label2 = AddTextBoxInGrid(ref grid, null, "Hbot", "Bottom level height", rowIndex, 2, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center, null);
                        label2.Tag = loads[i];
                        label2.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                        AddUnitsControlInGrid(ref grid, pdc["HeightBotVaultLoad"], element.GetBotHeightVaultLoad(),
                                                "Hbot",
                                                new DimensionAttribute(DimensionalFigureEnum.Len),
                                                new ValidationAttribute(ValidationTypeEnum.Interval),
                                                new UnitSetAttribute(UnitSetEnum.Default),
                                                rowIndex, 4, false, true);
                    }

                }
            }
            // With no loads the five load columns are replaced by one star column holding a "No
            // loads applied" box, and TryAddExpanderInStackPanel1 then adds no splitter because
            // the grid has a single column.
            if (loads.Count == 0)
            {
                grid.ColumnDefinitions.Clear();
                AddColInGrid(ref grid, "Col1", 1, GridUnitType.Star);
                AddRowInGrid(ref grid, _rowHeight);
                int rowIndex = grid.RowDefinitions.Count - 1;
                AddTextBoxInGrid(ref grid, null, "No loads applied", "No loads applied", rowIndex, 0, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center);
            }
        }

        /// <summary>
        /// Right-click handler shared by the load text boxes; forwards to
        /// MainMenuContestualeLoadElements with the clicked box as sender.
        /// </summary>
        private void ContextMenuLoadElementItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainMenuContestualeLoadElements(sender, e);
        }

        #endregion

        #region # PropertyControl multi selected Element #

        /// <summary>
        /// Multi-selection version: collects the loads of every selected object into one list and
        /// shows each with its owning element's type and name in the info text. Unlike the single
        /// version it adds no vault height rows and gives the colour swatch no Tag or right-click
        /// handler.
        /// </summary>
        void AddLoadPropertyInGridRow(object[] SelectedObjects)
        {

            List<LoadElement> loads = new List<LoadElement>();

            for (int i = 0; i < SelectedObjects.Length; i++)
            {
                Element element = SelectedObjects[i] as Element;
                // Every selected object is passed here, including one that is not an Element, in
                // which case element is null.
                List<LoadElement> ls = LoadElementOperations.GetLoadElements(_model.Collections, element);
                loads.AddRange(ls);
            }

            Grid grid = _grids["Load"];
            Brush foreground = Brushes.Black;
            FontWeight fontweight = FontWeights.Normal;

            for (int i = 0; i < loads.Count; i++)
            {
                AddRowInGrid(ref grid, _rowHeight);
                int rowIndex = grid.RowDefinitions.Count - 1;
                // The owning element is looked up again from the load's key and type to build the
                // prefix; a type printing as "T", a name "A" and template name "W" give the text
                // "T(A): W".
                Element element = _model.Collections.TryGetElement(loads[i].ElementKey, loads[i].ElementType);
                string Name = element.TypeElem.ToString() + "(" + element.Name + "): ";
                Name += _model.Collections.Templates[loads[i].IdLoadTemplate].Name;

                // --- button della riga ---
                AddButtonLoadElementDeleteInGrid(ref grid, loads[i], "X", "Delete load", rowIndex, 0, Brushes.White, FontWeights.Bold, HorizontalAlignment.Center, VerticalAlignment.Center, -1);

                // --- testo della 1° colonna ---
                Brush b = _model.Collections.Templates[loads[i].IdLoadTemplate].Brush;
                TextBox label1 = AddTextBoxInGrid(ref grid, null, "", "", rowIndex, 1, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center,b);

                // --- testo della 2° colonna ---
                TextBox label2 = AddTextBoxInGrid(ref grid, null, loads[i].GetTipoCarico(), loads[i].GetTipoCaricoDescrizione(), rowIndex, 2, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center,null);
                label2.Tag = loads[i];
                label2.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);

                // --- testo della 4° colonna ---
                TextBox label4 = AddTextBoxInGrid(ref grid, null, loads[i].GetInfoCarico(Name), loads[i].GetInfoCaricoDescrizione(Name), rowIndex, 4, true, true, foreground, fontweight, false, HorizontalAlignment.Left, VerticalAlignment.Center,null);
                label4.Tag = loads[i];
                label4.MouseRightButtonDown += new MouseButtonEventHandler(ContextMenuLoadElementItem_MouseRightButtonDown);
            }
            if (loads.Count == 0)
            {
                grid.ColumnDefinitions.Clear();
                AddColInGrid(ref grid, "Col1", 1, GridUnitType.Star);
                AddRowInGrid(ref grid, _rowHeight);
                int rowIndex = grid.RowDefinitions.Count - 1;
                AddTextBoxInGrid(ref grid, null, "No loads applied", "No loads applied", rowIndex, 0, true, true, foreground, fontweight, false, HorizontalAlignment.Right, VerticalAlignment.Center);
            }
        }

        /// <summary>
        /// Reports whether the object's type, or any of its base types since inherit is true,
        /// carries a LoadAttribute.
        /// </summary>
        bool CheckIfLoadAttributeApplied(object SelectedObject)
        {
            var cats = SelectedObject.GetType().GetCustomAttributes(typeof(LoadAttribute), true);
            if (cats != null && cats.Length > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Shows the properties common to several objects. The panel is hidden rather than
        /// collapsed while it is rebuilt, so it keeps its layout space; an exception is logged and
        /// leaves it hidden.
        /// </summary>
        public void Init(ref Model model, bool isLocked, object[] SelectedObjects)
        {
            _model = model;
            _isLocked = isLocked;
            _selectedObjects = SelectedObjects;
            _selectedObject = null;

            this.Visibility = Visibility.Hidden;

            try
            {
                InitNow(SelectedObjects);
                this.Visibility = Visibility.Visible;
            }
            catch
            {
                Logger.Log("Eccezione in PropertyControl.Init(ref Collections Collections, bool isLocked, object[] SelectedObjects)", DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Rebuilds the panel for a set of objects, taking property descriptors from the first
        /// object's type. A null array throws at the Length check and is caught and logged by Init;
        /// an empty array leaves the panel cleared.
        /// </summary>
        void InitNow(object[] SelectedObjects)
        {
            Clear();

            if (SelectedObjects.Length == 0)
                return;

            _trussNoResistsCompression = false;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
            {
                // A single truss that does not resist compression is enough to restrict the truss
                // material templates for the whole selection.
                if (SelectedObjects.Where(x => x is Truss && ((Truss)x).ResistsCompression == false).Count() > 0)
                    _trussNoResistsCompression = true;
            }

            TryAddCategoryControl();

            Attribute[] attrs = new Attribute[] { new BrowsableAttribute(true) };
            object selectedObject = SelectedObjects.First();
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(selectedObject.GetType(), attrs);
            // Only properties that each other selected object also exposes are added; see
            // AddPropertiesManySelectedObjects.
            AddPropertiesManySelectedObjects(SelectedObjects, pdc);

            // Dynamic properties are taken from the first object only and then matched by name
            // against the browsable properties of the others.
            if (selectedObject != null && selectedObject is BaseObject)
            {
                pdc = ((BaseObject)selectedObject).DynamicProperties;
                AddPropertiesManySelectedObjects(SelectedObjects, pdc);
            }

            // Uses the field, which Init set to the same array as the parameter.
            AddLoadPropertyInGridRow(_selectedObjects);

            TryAddExpanderInStackPanel1();
        }

        /// <summary>
        /// Adds a row for each descriptor of the first object that every other object also exposes
        /// among its browsable properties, matched by name ignoring case. The row shows the first
        /// object's value, and same becomes false once another object holds a different non-null
        /// value. With three objects holding 2, 2 and 5 the row is added with same false; if the
        /// third lacked the property the row is skipped. Rows get no SelectedObject, so template
        /// filtering sees ElementTypeEnum.None.
        /// </summary>
        void AddPropertiesManySelectedObjects(object[] SelectedObjects, PropertyDescriptorCollection pdc)
        {
            if (SelectedObjects == null)
                return;
            if (pdc == null)
                return;

            Attribute[] attrs = new Attribute[] { new BrowsableAttribute(true) };
            object selectedObject = SelectedObjects.First();
            Type t = selectedObject.GetType();
            for (int i = 0; i < pdc.Count; i++)
            {
                int j = 0;
                bool found = true;
                bool same = true;
                var value = pdc[i].GetValue(selectedObject);
                // j starts at 0 and is pre-incremented, so the loop visits objects 1 to Length - 1
                // and stops early once the property is missing on one of them.
                while (found && j < SelectedObjects.Length - 1)
                {
                    object o = SelectedObjects[++j];
                    PropertyDescriptorCollection localpdc = TypeDescriptor.GetProperties(o.GetType(), attrs);
                    if (localpdc.Find(pdc[i].Name, true) == null)
                        found = false;
                    else
                    {
                        var locValue = localpdc[pdc[i].Name].GetValue(o);
                        // A null value on another object is not counted as a difference.
                        if (locValue != null && !locValue.Equals(value))
                            same = false;
                    }
                }

                if (found)
                    AddThisPropertyInGridRow(ref pdc, i, value, same, true, null);
            }
        }

        #endregion

        #region # Metodi generali per PropertyControl #

        /// <summary>
        /// Creates the grid and expander for each of the eleven categories, each starting expanded
        /// or collapsed as last stored in PropertyToolBoxCategory. Only "Load" gets the extra
        /// delete and colour columns.
        /// </summary>
        void TryAddCategoryControl()
        {
            TryAddCategoryControl("Common", PropertyToolBoxCategory.CommonIsExpanded);
            TryAddCategoryControl("Response", PropertyToolBoxCategory.ResponseIsExpanded);
            TryAddCategoryControl("Parent", PropertyToolBoxCategory.ParentIsExpanded);
            TryAddCategoryControl("ModelPoints", PropertyToolBoxCategory.ModelPointsIsExpanded);
            TryAddCategoryControl("Geometry", PropertyToolBoxCategory.GeometryIsExpanded);
            TryAddCategoryControl("Truss", PropertyToolBoxCategory.TrussIsExpanded);
            TryAddCategoryControl("Material", PropertyToolBoxCategory.MaterialIsExpanded);
            TryAddCategoryControl("Load", PropertyToolBoxCategory.LoadIsExpanded,true);
            TryAddCategoryControl("Restraint", PropertyToolBoxCategory.RestraintIsExpanded);
            TryAddCategoryControl("ReferenceSystem", PropertyToolBoxCategory.ReferenceSystemIsExpanded);
            TryAddCategoryControl("Advanced", PropertyToolBoxCategory.AdvancedIsExpanded);
        }

        /// <summary>
        /// Attaches the expanders to StackPanel1 in this fixed order, which sets their order on
        /// screen; "Parent" sits near the end although it is created third. Each name here must
        /// have been created by TryAddCategoryControl, since the lookup uses the dictionary
        /// indexer.
        /// </summary>
        void TryAddExpanderInStackPanel1()
        {
            TryAddExpanderInStackPanel1("Common");
            TryAddExpanderInStackPanel1("Response");
            TryAddExpanderInStackPanel1("ModelPoints");
            TryAddExpanderInStackPanel1("Geometry");
            TryAddExpanderInStackPanel1("Truss");
            TryAddExpanderInStackPanel1("Material");
            TryAddExpanderInStackPanel1("Load");
            TryAddExpanderInStackPanel1("Restraint");
            TryAddExpanderInStackPanel1("ReferenceSystem");
            TryAddExpanderInStackPanel1("Parent");
            TryAddExpanderInStackPanel1("Advanced");

        }

        /// <summary>
        /// Returns at once when the category already exists, so repeated calls within one build add
        /// no duplicates. The default layout is a 60 pixel label column, a 6 pixel column that
        /// holds the splitter, and a star column for the value control. With buttonDelete two 30
        /// pixel columns come first, for the delete button and the template colour, shifting those
        /// three to indices 2 to 4.
        /// </summary>
        void TryAddCategoryControl(string CategoryName, bool IsExpanded,bool buttonDelete=false)
        {
            if (_grids.ContainsKey(CategoryName))
                return;

            Grid grid = new Grid();
            
            if (buttonDelete)
            {
                AddColInGrid(ref grid, "CX", 30, GridUnitType.Pixel);
                AddColInGrid(ref grid, "Ccolor", 30, GridUnitType.Pixel);
                AddColInGrid(ref grid, "C1", 60, GridUnitType.Pixel);
                AddColInGrid(ref grid, "C2", 6, GridUnitType.Pixel);
                AddColInGrid(ref grid, "C3", 2, GridUnitType.Star);
            }
            else
            {
                AddColInGrid(ref grid, "C1", 60, GridUnitType.Pixel);
                AddColInGrid(ref grid, "C2", 6, GridUnitType.Pixel);
                AddColInGrid(ref grid, "C3", 2, GridUnitType.Star);
            }

            Expander expander = new Expander()
            {
                Header = CategoryName,
                MinHeight = _rowHeight + 5,
                Margin = new Thickness(0, 5, 5, 0),
                BorderBrush = Brushes.White,
                Foreground = Brushes.Orange,
                Background = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString("#FF292929"),
                Content = grid,
                IsExpanded = IsExpanded
            };

            // Both events go to one handler, which stores the new IsExpanded under the header name
            // so the next rebuild restores it.
            expander.Expanded += new RoutedEventHandler(expander_Expanded);
            expander.Collapsed += new RoutedEventHandler(expander_Expanded);


            Extensions.TryAdd(_grids, CategoryName, grid);
            Extensions.TryAdd(_expanders, CategoryName, expander);

        }

        /// <summary>
        /// Maps the expander header back to its PropertyToolBoxCategory flag; a header not listed
        /// is ignored, so the header must equal the category name given to TryAddCategoryControl.
        /// </summary>
        void expander_Expanded(object sender, RoutedEventArgs e)
        {
            Expander expander = sender as Expander;
            string name = expander.Header.ToString();
            switch (name)
            {
                case "Advanced":
                    PropertyToolBoxCategory.AdvancedIsExpanded = expander.IsExpanded;
                    break;
                case "Common":
                    PropertyToolBoxCategory.CommonIsExpanded = expander.IsExpanded;
                    break;
                case "Geometry":
                    PropertyToolBoxCategory.GeometryIsExpanded = expander.IsExpanded;
                    break;
                case "Load":
                    PropertyToolBoxCategory.LoadIsExpanded = expander.IsExpanded;
                    break;
                case "Material":
                    PropertyToolBoxCategory.MaterialIsExpanded = expander.IsExpanded;
                    break;
                case "ModelPoints":
                    PropertyToolBoxCategory.ModelPointsIsExpanded = expander.IsExpanded;
                    break;
                case "Parent":
                    PropertyToolBoxCategory.ParentIsExpanded = expander.IsExpanded;
                    break;
                case "ReferenceSystem":
                    PropertyToolBoxCategory.ReferenceSystemIsExpanded = expander.IsExpanded;
                    break;
                case "Response":
                    PropertyToolBoxCategory.ResponseIsExpanded = expander.IsExpanded;
                    break;
                case "Restraint":
                    PropertyToolBoxCategory.RestraintIsExpanded = expander.IsExpanded;
                    break;
                case "Truss":
                    PropertyToolBoxCategory.TrussIsExpanded = expander.IsExpanded;
                    break;
            }

        }

        /// <summary>
        /// Adds a category's expander only if its grid has rows. For ordinary grids the label
        /// column is widened to the widest first column among all grids, so labels line up across
        /// expanders: if Common needs 112 pixels and Geometry 60, Geometry is set to 112, and the
        /// splitter then spans every row in column 1. The Load grid keeps its own widths and gets
        /// its splitter in column 3 only while it still has more than one column.
        /// </summary>
        void TryAddExpanderInStackPanel1(string CategoryName)
        {
            if (_grids[CategoryName].RowDefinitions.Count > 0)
            {
                Grid grid = _grids[CategoryName];
                double maxMinWidthFirstColumn = 0;
                foreach (var myGrid in _grids.Values)
                    maxMinWidthFirstColumn = Math.Max(maxMinWidthFirstColumn, myGrid.ColumnDefinitions[0].Width.Value);

                if (CategoryName!="Load")
                {
                    if (grid.ColumnDefinitions[0].Width.Value < maxMinWidthFirstColumn)
                        grid.ColumnDefinitions[0].Width = new GridLength(maxMinWidthFirstColumn);
                    AddSplitColInGrid(ref grid, grid.RowDefinitions.Count, 1);
                }
                else
                {
                    if (grid.ColumnDefinitions.Count>1)
                        AddSplitColInGrid(ref grid, grid.RowDefinitions.Count, 3);
                }
                
                StackPanel1.Children.Add(_expanders[CategoryName]);
            }
        }

        /// <summary>
        /// Pixels allowed per character of a display name when sizing the label column.
        /// </summary>
        double GetFactorCol1()
        {
            return 7;
        }

        /// <summary>
        /// Reads the descriptor's attributes into out parameters, putting a Default
        /// UnitSetAttribute in place of a missing one.
        /// </summary>
        void GetAttributes(PropertyDescriptor pd, out CategoryAttribute categoryAttribute, out ReadOnlyAttribute readOnlyAttribute, out DisplayNameAttribute nameAttribute, out DescriptionAttribute descriptionAttribute, out TemplateAttribute templateAttribute, out DimensionAttribute dimensionAttribute, out ValidationAttribute validationAttribute, out StyleAttribute styleAttribute, out UnitSetAttribute unitsetAttribute, out EscludiNameAttribute escludiNameAttribute)
        {

            categoryAttribute = (CategoryAttribute)pd.Attributes[typeof(CategoryAttribute)];
            readOnlyAttribute = (ReadOnlyAttribute)pd.Attributes[typeof(ReadOnlyAttribute)];
            nameAttribute = (DisplayNameAttribute)pd.Attributes[typeof(DisplayNameAttribute)];
            descriptionAttribute = (DescriptionAttribute)pd.Attributes[typeof(DescriptionAttribute)];
            templateAttribute = (TemplateAttribute)pd.Attributes[typeof(TemplateAttribute)];
            dimensionAttribute = (DimensionAttribute)pd.Attributes[typeof(DimensionAttribute)];
            validationAttribute = (ValidationAttribute)pd.Attributes[typeof(ValidationAttribute)];
            styleAttribute = (StyleAttribute)pd.Attributes[typeof(StyleAttribute)];
            unitsetAttribute = (UnitSetAttribute)pd.Attributes[typeof(UnitSetAttribute)];
            escludiNameAttribute = (EscludiNameAttribute)pd.Attributes[typeof(EscludiNameAttribute)];

            if (unitsetAttribute == null)
                unitsetAttribute = new UnitSetAttribute(UnitSetEnum.Default);

        }

        /// <summary>
        /// Adds one row for a property value to the grid of its category: a label in column 0, then
        /// a control in column 2 chosen first by TemplateAttribute and otherwise by the value's
        /// runtime type. sameValue false makes the control show the placeholder for differing
        /// values, and MultipleSelection makes check boxes three-state. A value of any other type
        /// still gets its label row but no control.
        /// </summary>
        void AddThisPropertyInGridRow(ref PropertyDescriptorCollection pdc, int i, object myValue,bool sameValue, bool MultipleSelection, object SelectedObject, bool AddloadcategoryAttribute = false)
        {
            // cross-check: se è una stringa ed è la keyword di invisbilità allora non aggiunge nulla all'interfaccia utente
            if (myValue is string && ((string)myValue).Equals(DefaultValues.Invisible))
                return;

            CategoryAttribute categoryAttribute = (CategoryAttribute)pdc[i].Attributes[typeof(CategoryAttribute)];
            ReadOnlyAttribute readOnlyAttribute = (ReadOnlyAttribute)pdc[i].Attributes[typeof(ReadOnlyAttribute)];
            DisplayNameAttribute nameAttribute = (DisplayNameAttribute)pdc[i].Attributes[typeof(DisplayNameAttribute)];
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)pdc[i].Attributes[typeof(DescriptionAttribute)];
            TemplateAttribute templateAttribute = (TemplateAttribute)pdc[i].Attributes[typeof(TemplateAttribute)];
            DimensionAttribute dimensionAttribute = (DimensionAttribute)pdc[i].Attributes[typeof(DimensionAttribute)];
            ValidationAttribute validationAttribute = (ValidationAttribute)pdc[i].Attributes[typeof(ValidationAttribute)];
            StyleAttribute styleAttribute = (StyleAttribute)pdc[i].Attributes[typeof(StyleAttribute)];
            UnitSetAttribute unitsetAttribute = (UnitSetAttribute)pdc[i].Attributes[typeof(UnitSetAttribute)];
            EscludiNameAttribute escludiNameAttribute = (EscludiNameAttribute)pdc[i].Attributes[typeof(EscludiNameAttribute)];
            EnabledAttribute enabledAttribute = (EnabledAttribute)pdc[i].Attributes[typeof(EnabledAttribute)];

            // Load category properties are skipped unless the caller asks for them, which only the
            // single-selection path does.
            if (!AddloadcategoryAttribute)
                if (categoryAttribute.Category == "Load")
                    return;

            List<string> EscludiNames = null;
            // The exclusion list is used only when it names at least one enum member; the enum
            // combo then leaves those names out.
            if (escludiNameAttribute != null)
                if (escludiNameAttribute.Names.Count > 0)
                    EscludiNames = escludiNameAttribute.Names;

            if (descriptionAttribute == null)
                descriptionAttribute = new DescriptionAttribute();
            if (styleAttribute == null)
                styleAttribute = new StyleAttribute(0, ElementTypeEnum.None);
            if (enabledAttribute == null)
                enabledAttribute = new EnabledAttribute(false);

            Brush foreground = Brushes.Black;
            FontWeight fontweight = FontWeights.Normal;
            // IdStyle 0 means plain black text; any other id takes entry IdStyle - 1 of
            // DefaultValues.ColorBrushes, so id 1 uses the first colour, together with
            // DefaultValues.NodeFontWeight.
            if (styleAttribute.IdStyle == 0)
            {
                foreground = Brushes.Black;
                fontweight = FontWeights.Normal;
            }
            else
            {
                foreground = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(DefaultValues.ColorBrushes[styleAttribute.IdStyle - 1]);
                fontweight = DefaultValues.NodeFontWeight;
            }

            // A property whose category has no grid is dropped without a row.
            if (_grids.ContainsKey(categoryAttribute.Category))
            {

                Grid Mygrid = _grids[categoryAttribute.Category];
                AddRowInGrid(ref Mygrid, _rowHeight);
                int rowIndex = Mygrid.RowDefinitions.Count - 1;

                // --- testo della 1° colonna ---
                AddTextBoxInGrid(ref Mygrid, null, nameAttribute.DisplayName, descriptionAttribute.Description, rowIndex, 0, true, true, foreground, fontweight, enabledAttribute.EnabledIfIsLocked, HorizontalAlignment.Left);

                // ricalcolo la larghezza minima della 1° colonna del Grid[categoryAttribute.Category]  
                double newMinWidthFirstColumn = nameAttribute.DisplayName.Length * GetFactorCol1();
                // The label column only grows. At 7 pixels per character a 9 character name needs
                // 63 pixels and widens the default 60, while an 8 character name needs 56 and
                // leaves it unchanged.
                if (Mygrid.ColumnDefinitions[0].Width.Value < newMinWidthFirstColumn)
                    Mygrid.ColumnDefinitions[0].Width = new GridLength(newMinWidthFirstColumn);

                // A TemplateAttribute other than All turns the value into a key chosen from a
                // combo of layers, load conditions, or model templates of a compatible purpose.
                // The value must then be a boxed int, since it is unboxed directly.
                if (templateAttribute != null && templateAttribute.PurposeType != PurposeTypeEnum.All)
                {
                    if (templateAttribute.PurposeType == PurposeTypeEnum.Layer)
                        AddComboBoxInGrid(ref Mygrid, pdc[i], _model.Collections.Layers, (int)myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue);
                    else if (templateAttribute.PurposeType == PurposeTypeEnum.LoadCondition)
                        AddComboBoxLoadConditionsInGrid(ref Mygrid, pdc[i], (int)myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue);
                    else
                    {

                        // verifico la compatibilità tra il tipo di templata e il tipo di elemento selezionato.
                        ElementTypeEnum selectedElemType = ElementTypeEnum.None;

                        if (SelectedObject is BaseObject)
                            selectedElemType = ((BaseObject)SelectedObject).TypeElem;

                        // Keeps templates whose purpose fits both the selected element type and
                        // the property's purpose type, and that pass the truss compression filter.
                        List<TemplateBase> templates = _model.Collections.Templates
                            .Where(x => PurposeTypeManager.SamePurposeTypeGroupForPropertyControl(selectedElemType, x.Value.PurposeType, templateAttribute.PurposeType) &&
                            IsTemplateVisibleForSelectedElement(x.Value, templateAttribute.PurposeType))
                            .Select(x => x.Value)
                            .ToList();
                        AddComboBoxInGrid(ref Mygrid, pdc[i], templates, (int)myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue, templateAttribute.AddNothingItem(), enabledAttribute.EnabledIfIsLocked);
                    }
                    return;
                }

                // Strings become text boxes. With ElementFromTextbox a value of the form
                // "TypeName:Key" is split at the colon and both parts trimmed into an element type
                // and an integer key, so "12" after the colon gives key 12; any other form keeps
                // the style's element type and key 0.
                if (myValue is string)
                {

                    ElementTypeEnum eltype = styleAttribute.ElementType;
                    int key = 0;
                    if (eltype == ElementTypeEnum.ElementFromTextbox)
                    {
                        string[] keyeltype = ((string)myValue).Split(':');
                        if (keyeltype.Length == 2)
                        {
                            string typeText = keyeltype[0].Trim();
                            string keyText = keyeltype[1].Trim();
                            eltype = CustomConverter.StringToEnum<ElementTypeEnum>(typeText);
                            key = Convert.ToInt32(keyText);
                        }
                    }

                    AddTextBoxInGrid(ref Mygrid, pdc[i], (string)myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue, foreground, fontweight, enabledAttribute.EnabledIfIsLocked, eltype: eltype, key: key);

                    return;
                }
                else if (myValue is int || myValue is Int32 || myValue is float || myValue is double)
                {
                    if (dimensionAttribute == null)
                        dimensionAttribute = new DimensionAttribute(DimensionalFigureEnum.Pure);
                    if (validationAttribute == null)
                        validationAttribute = new ValidationAttribute(ValidationTypeEnum.None);
                    if (unitsetAttribute == null)
                        unitsetAttribute = new UnitSetAttribute(UnitSetEnum.Default);
                    ElementTypeEnum eltype = styleAttribute.ElementType;

                    AddUnitsControlInGrid(ref Mygrid, pdc[i], Convert.ToSingle(myValue), descriptionAttribute.Description, dimensionAttribute, validationAttribute, unitsetAttribute, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue, elemType: eltype, EnabledIfIsLocked: enabledAttribute.EnabledIfIsLocked);

                    return;
                }
                else if (myValue is bool)
                {
                    AddCheckBoxInGrid(ref Mygrid, pdc[i], (bool)myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue, MultipleSelection, enabledAttribute.EnabledIfIsLocked);

                    return;
                }
                else if (myValue is Enum)
                {
                    AddComboBoxInGrid(ref Mygrid, pdc[i], myValue, descriptionAttribute.Description, rowIndex, 2, readOnlyAttribute.IsReadOnly, sameValue, EscludiNames, enabledAttribute.EnabledIfIsLocked);

                    return;
                }
                else if (myValue is Vector3)
                {
                    AddTextBoxInGrid(ref Mygrid, pdc[i], myValue.ToString(), descriptionAttribute.Description, rowIndex, 2, true, sameValue, foreground, fontweight, enabledAttribute.EnabledIfIsLocked);
                    return;
                }
            }
        }

        /// <summary>
        /// Filters templates only while _trussNoResistsCompression is set and the property's
        /// purpose belongs to the truss material group. Then truss materials appear only if they
        /// are reinforcement steel, truss templates always appear, and any other template is
        /// hidden. A TrussMaterial template must be a SteelMaterial for the cast to succeed.
        /// </summary>
        bool IsTemplateVisibleForSelectedElement(TemplateBase t, PurposeTypeEnum PurposeType)
        {
            bool visible = true;
            if (_trussNoResistsCompression && PurposeTypeManager.SamePurposeTypeGroupForPropertyControlTruss(PurposeType, PurposeTypeEnum.TrussMaterial))
            {
                if (t.PurposeType == PurposeTypeEnum.TrussMaterial)
                {
                    if (((SteelMaterial)t).SteelType != SteelTypeEnum.reinforcementSteel)
                        visible = false;
                }
                else if (t.PurposeType == PurposeTypeEnum.TrussTemplate)
                    visible = true;
                else
                    visible = false;
            }
            return visible;
        }

        /// <summary>
        /// Empties both dictionaries and removes every expander, so the next TryAddCategoryControl
        /// calls create fresh grids. Being public, it lets a caller blank the panel without giving
        /// a new selection.
        /// </summary>
        public void Clear()
        {
            _grids.Clear();
            _expanders.Clear();
            StackPanel1.Children.Clear();
        }

        /// <summary>
        /// Builds the load context menu, checking the model's own IsLocked rather than the
        /// _isLocked flag given to Init. "Set direction" has two children that set the direction
        /// from the template or to custom, and "Delete load" removes the load; each item carries
        /// the clicked load in Tag. Any exception while building is swallowed.
        /// </summary>
        private void MainMenuContestualeLoadElements(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!_model.IsLocked)
                {
                    LoadElement loads = (sender as FrameworkElement)?.Tag as LoadElement;
                    _context = new ContextMenu();

                    MenuItem item = new MenuItem();
                    item.Header = "Set direction";
                    _context.Items.Add(item);
                    MenuItem itemchild = new MenuItem();
                    itemchild.Header = "From template (default)";
                    itemchild.Click += new RoutedEventHandler(SetLoadDirectionFromTemplateItem_Click);
                    itemchild.Tag = loads;
                    item.Items.Add(itemchild);
                    itemchild = null;
                    itemchild = new MenuItem();
                    itemchild.Header = "Custom";
                    itemchild.Click += new RoutedEventHandler(SetLoadDirectionCustomItem_Click);
                    itemchild.Tag = loads;
                    item.Items.Add(itemchild);
                    itemchild = null;
                    item = null;

                    item = new MenuItem();
                    item.Header = "Delete load";
                    item.Tag = loads;
                    item.Click += new RoutedEventHandler(DeleteLoadElementItem_Click);
                    _context.Items.Add(item);
                    item = null;

                    if (_context.Items.Count > 0)
                        _context.IsOpen = true;

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only sets the property on the load; the panel is not rebuilt and no redraw is requested
        /// here.
        /// </summary>
        private void SetLoadDirectionFromTemplateItem_Click(object sender, RoutedEventArgs e)
        {
            var loadElement = (sender as MenuItem).Tag as LoadElement;
            loadElement.LoadElementDirection = LoadElementDirectionEnum.FromTemplate;
        }

        private void SetLoadDirectionCustomItem_Click(object sender, RoutedEventArgs e)
        {
            var loadElement = (sender as MenuItem).Tag as LoadElement;
            loadElement.LoadElementDirection = LoadElementDirectionEnum.Custom;
        }

        /// <summary>
        /// Routes the menu item's load through the same delete path as the row's X button.
        /// </summary>
        private void DeleteLoadElementItem_Click(object sender, RoutedEventArgs e)
        {
            LoadElement loads = (sender as MenuItem).Tag as LoadElement;

            LoadElementDelete(loads);
        }

        /// <summary>
        /// Keeps one splitter per grid in the grid's Tag. On a later call it only updates the row
        /// span and re-adds the splitter as the last child so it draws above the row controls; the
        /// col argument is then ignored.
        /// </summary>
        void AddSplitColInGrid(ref Grid myGrid, int rowSpan = 1, int col = 0)
        {
            if (myGrid.Tag != null)
            {
                GridSplitter localgs = (GridSplitter)myGrid.Tag;
                Grid.SetRowSpan(localgs, rowSpan);
                myGrid.Children.Remove(localgs);
                myGrid.Children.Add(localgs);
                return;
            }

            GridSplitter gs = new GridSplitter();
            gs.Width = 8;
            gs.Background = Brushes.DarkGray;
            gs.VerticalAlignment = VerticalAlignment.Stretch;
            gs.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Grid.SetColumn(gs, col);
            Grid.SetRowSpan(gs, rowSpan);
            myGrid.Children.Add(gs);

            myGrid.Tag = gs;
        }

        /// <summary>
        /// Adds a column of the given width and unit; 30 with Pixel is fixed, while 2 with Star
        /// takes two shares of the width left after fixed columns.
        /// </summary>
        void AddColInGrid(ref Grid myGrid, string Name, int width = 1, GridUnitType type = GridUnitType.Star)
        {
            ColumnDefinition col = new ColumnDefinition();
            col.Name = Name;
            col.Width = new GridLength(width, type);

            myGrid.ColumnDefinitions.Add(col);
        }

        /// <summary>
        /// Every row has a fixed height; the default is _rowHeight, 25 pixels.
        /// </summary>
        void AddRowInGrid(ref Grid myGrid, int height = _rowHeight)
        {
            RowDefinition row = new RowDefinition() { Height = new GridLength(height) };
            myGrid.RowDefinitions.Add(row);
        }

        /// <summary>
        /// Places a Label with a light salmon background in the given cell, the text centred by
        /// default.
        /// </summary>
        void AddLabelInGrid(ref Grid myGrid, string content, string toolTip, int row = 0, int col = 0, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center)
        {
            Label label = new Label();
            label.Content = content;
            label.HorizontalContentAlignment = horAlign;
            label.VerticalContentAlignment = verAlign;
            label.Background = Brushes.LightSalmon;
            label.ToolTip = toolTip;

            Grid.SetRow(label, row);
            Grid.SetColumn(label, col);
            myGrid.Children.Add(label);
        }

        /// <summary>
        /// Combo of load conditions, read from the Model.GetIstance() instance rather than _model.
        /// When values differ, a placeholder item comes first and stays selected; otherwise the
        /// condition whose Id matches is selected, and with no match nothing is selected. A locked
        /// panel disables it whatever the property's attributes.
        /// </summary>
        void AddComboBoxLoadConditionsInGrid(ref Grid myGrid, object tag, int LoadConditionKey, string toolTip, int row, int col, bool IsReadOnly, bool sameValue, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center)
        {
            var LoadConditions = ModelLibrary.Model.GetIstance().Collections.LoadConditions;

            ComboBoxItem item;
            ComboBox combo = new ComboBox();
            int selectedIndex = -1;
            int i = -1;

            if (sameValue == false)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = DefaultValues.JollyValue;
                item.Tag = DefaultValues.JollyValue;
                combo.Items.Add(item);
                selectedIndex = i;
            }
            foreach (LoadCondition l in LoadConditions.Values)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = l.Name;
                item.Tag = l;
                combo.Items.Add(item);
                if (sameValue == true && l.Id == LoadConditionKey)
                    selectedIndex = i;
            }

            combo.ToolTip = toolTip;
            combo.Tag = tag;
            combo.SelectedIndex = selectedIndex;
            combo.IsReadOnly = IsReadOnly;
            if (_isLocked)
                combo.IsEnabled = false;

            // The handler is attached after SelectedIndex is set, so filling the combo does not
            // write the initial selection back to the objects.
            combo.SelectionChanged += new SelectionChangedEventHandler(combo_SelectionChanged);

            Grid.SetRow(combo, row);
            Grid.SetColumn(combo, col);
            myGrid.Children.Add(combo);
        }

        /// <summary>
        /// Combo of layers, selecting the layer whose Key matches GroupKey, with the same
        /// placeholder rule as the load condition combo; a locked panel enables it only when
        /// EnabledIfIsLocked is set.
        /// </summary>
        void AddComboBoxInGrid(ref Grid myGrid, object tag, CommonObjectCollection.LayerCollection groups, int GroupKey, string toolTip, int row, int col, bool IsReadOnly, bool sameValue, bool EnabledIfIsLocked = false, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center)
        {
            ComboBoxItem item;
            ComboBox combo = new ComboBox();
            int selectedIndex = -1;
            int i = -1;

            if (sameValue == false)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = DefaultValues.JollyValue;
                item.Tag = DefaultValues.JollyValue;
                combo.Items.Add(item);
                selectedIndex = i;
            }
            foreach (Layer l in groups.Collection.Values)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = l.Name;
                item.Tag = l;
                combo.Items.Add(item);
                if (sameValue == true && l.Key == GroupKey)
                    selectedIndex = i;
            }

            combo.ToolTip = toolTip;
            combo.Tag = tag;
            combo.SelectedIndex = selectedIndex;
            combo.IsReadOnly = IsReadOnly;
            if (_isLocked)
                combo.IsEnabled = EnabledIfIsLocked;

            combo.SelectionChanged += new SelectionChangedEventHandler(combo_SelectionChanged);

            Grid.SetRow(combo, row);
            Grid.SetColumn(combo, col);
            myGrid.Children.Add(combo);
        }

        /// <summary>
        /// Combo of templates with optional leading items. With both a Nothing item and a
        /// placeholder the order is Nothing, placeholder, templates, and the placeholder stays
        /// selected. With equal values the template whose Key equals TemplateKey is chosen:
        /// templates with keys 4 and 7 after a Nothing item sit at indices 1 and 2, so key 7
        /// selects 2, and an unmatched key leaves Nothing selected. Nothing carries a null Tag,
        /// which combo_SelectionChanged writes as 0.
        /// </summary>
        void AddComboBoxInGrid(ref Grid myGrid, object tag, List<TemplateBase> templates, int TemplateKey, string toolTip, int row, int col, bool IsReadOnly, bool sameValue, bool AddNothingItem, bool EnabledIfIsLocked, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center)
        {
            if (templates.Count > 0)
                PurposeTypeManager.SamePurposeTypeGroup(templates.First().PurposeType, PurposeTypeEnum.GeometryMaterialTemplate);
            ComboBox combo = new ComboBox();
            ComboBoxItem item;
            int selectedIndex = -1;
            int i = -1;

            if (AddNothingItem == true)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = DefaultValues.NothingValue;
                item.Tag = null;
                combo.Items.Add(item);
                selectedIndex = i;
            }

            if (sameValue == false)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = DefaultValues.JollyValue;
                item.Tag = DefaultValues.JollyValue;
                combo.Items.Add(item);
                selectedIndex = i;
            }

            for (int j = 0; j < templates.Count; j++)
            {
                i++;
                TemplateBase t = templates[j];
                item = new ComboBoxItem();
                item.Content = t.Name;
                item.Tag = t;
                combo.Items.Add(item);
                if (sameValue == true && t.Key == TemplateKey)
                    selectedIndex = i;
            }

            combo.ToolTip = toolTip;
            combo.Tag = tag;
            combo.SelectedIndex = selectedIndex;
            combo.IsReadOnly = IsReadOnly;
            // A locked panel disables the combo unless the property allows editing while locked.
            if (_isLocked && EnabledIfIsLocked == false)
                combo.IsEnabled = false;

            combo.SelectionChanged += new SelectionChangedEventHandler(combo_SelectionChanged);

            Grid.SetRow(combo, row);
            Grid.SetColumn(combo, col);

            myGrid.Children.Add(combo);
        }

        /// <summary>
        /// Combo of enum member names, each item tagged with the parsed enum value. The counter i
        /// advances only for items actually added, so selectedIndex stays aligned with the items
        /// after excluded names are skipped.
        /// </summary>
        void AddComboBoxInGrid<TypeOfEnum>(ref Grid myGrid, object tag, TypeOfEnum value, string toolTip, int row, int col, bool IsReadOnly, bool sameValue, List<string> EscludiNames, bool EnabledIfIsLocked = false, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center)
        {
            Type t = value.GetType();
            ComboBoxItem item;
            ComboBox combo = new ComboBox();
            combo.IsEditable = false;
            combo.IsReadOnly = IsReadOnly;
            // Read-only disables the combo here; on a locked panel IsEnabled is later set to
            // EnabledIfIsLocked, replacing both this and the next assignment.
            combo.IsEnabled = !IsReadOnly;
            if (_isLocked)
                combo.IsEnabled = false;
            var names = Enum.GetNames(t);

            // This enum type offers only its Elastic and ElastoPlasticFragile members, whatever
            // other members it declares.
            if (t == typeof(MechanicalBehaviourTypeEnum))
                names = new string[] { MechanicalBehaviourTypeEnum.Elastic.ToString(), MechanicalBehaviourTypeEnum.ElastoPlasticFragile.ToString() };

            int selectedIndex = -1;
            int i = -1;

            if (sameValue == false)
            {
                i++;
                item = new ComboBoxItem();
                item.Content = DefaultValues.JollyValue;
                item.Tag = DefaultValues.JollyValue;
                combo.Items.Add(item);
                selectedIndex = i;
            }
            for (int j = 0; j < names.Length; j++)
            {
                var name = names[j];

                if (EscludiNames == null || !EscludiNames.Contains(name))
                {
                    i++;
                    var enumValue = CustomConverter.CallStringToEnum(t, name);
                    item = new ComboBoxItem();
                    item.Content = name;
                    item.Tag = enumValue;
                    combo.Items.Add(item);
                    if (sameValue && enumValue.Equals(value))
                        selectedIndex = i;
                }
            }

            combo.ToolTip = toolTip;
            combo.Tag = tag;
            combo.SelectedIndex = selectedIndex;
            combo.IsReadOnly = IsReadOnly;
            if (_isLocked)
                combo.IsEnabled = EnabledIfIsLocked;
            combo.SelectionChanged += new SelectionChangedEventHandler(combo_SelectionChanged);

            Grid.SetRow(combo, row);
            Grid.SetColumn(combo, col);

            myGrid.Children.Add(combo);
        }

        /// <summary>
        /// Looks up a public method of CustomConverter by name, closes it over typeArg and invokes
        /// it statically with the single value as argument.
        /// </summary>
        object CallMethodInCustomConverterByReflection(string name, Type typeArg, object value)
        {
            return typeof(CustomConverter).GetMethod(name).MakeGenericMethod(typeArg).Invoke(null, new object[] { value });
        }

        /// <summary>
        /// Adds the per-row delete button of the load grid. It is disabled on a locked panel, a
        /// positive _width fixes its width, and a null tag leaves it without a click handler.
        /// </summary>
        void AddButtonLoadElementDeleteInGrid(ref Grid myGrid, object tag, string content, string toolTip, int row, int col, Brush brush, FontWeight weight, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center, double _width = -1)
        {
            Button button = new Button()
            {
                Tag = tag,
                Height = 25,
                ToolTip = toolTip,
                Foreground = brush,
                FontWeight = weight
            };

            if (_width > 0)
                button.Width = _width;

            if (_isLocked)
                button.IsEnabled = false;
            if (tag != null)
                button.Click += new RoutedEventHandler(_buttonLoadElementDelete_Click);

            button.Content = content;

            Grid.SetRow(button, row);
            Grid.SetColumn(button, col);
            myGrid.Children.Add(button);
        }

        /// <summary>
        /// The button's Tag holds the load to remove.
        /// </summary>
        private void _buttonLoadElementDelete_Click(object sender, RoutedEventArgs e)
        {
            LoadElement loads = (sender as Button).Tag as LoadElement;
            LoadElementDelete(loads);
        }

        /// <summary>
        /// Removes the load from the model by key, then rebuilds the panel from the current
        /// selection and calls OnRedraw on the selected element, or on the first selected one, so
        /// the load list and the view follow the removal.
        /// </summary>
        void LoadElementDelete(LoadElement l)
        {
            _model.Collections.LoadElements.RemoveByKey(l.Key);
            if (_selectedObjects != null)
            {
                InitNow(_selectedObjects);
                if (_selectedObjects.Length > 0 && _selectedObjects[0] is Element)
                    ((Element)_selectedObjects[0]).OnRedraw();
            }
            else if (_selectedObject != null)
            {
                InitNow(_selectedObject);
                if (_selectedObject is Element)
                    ((Element)_selectedObject).OnRedraw();

            }
        }

        /// <summary>
        /// Adds a text box that shows the placeholder instead of content when values differ. A
        /// locked panel makes it read-only unless EnabledIfIsLocked, replacing isReadOnly. Only a
        /// box with a Tag commits edits, on losing focus or on Enter, and an element type other
        /// than None replaces the Tag with a key and type pair and adds a click handler.
        /// </summary>
        TextBox AddTextBoxInGrid(ref Grid myGrid, object tag, string content, string toolTip, int row, int col, bool isReadOnly, bool SameValue, Brush brush, FontWeight weight, bool EnabledIfIsLocked = false, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center, Brush backgroundBrush = null, int key = 0, ElementTypeEnum eltype = ElementTypeEnum.None)
        {
            if (backgroundBrush == null)
                backgroundBrush = Brushes.White;

            TextBox textbox = new TextBox()
            {
                Tag = tag,
                IsReadOnly = isReadOnly,
                Height = 25,
                ToolTip = toolTip,
                Foreground = brush,
                Background = backgroundBrush,
                FontWeight = weight,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            if (_isLocked)
                textbox.IsReadOnly = !EnabledIfIsLocked;

            if (tag != null)
            {
                textbox.LostFocus += new RoutedEventHandler(textBox_LostFocus);
                textbox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            }

            if (eltype!=ElementTypeEnum.None)
            {
                textbox.Tag = new KeyElementTypePair(key, eltype);
                textbox.PreviewMouseDown += new MouseButtonEventHandler(textBox_MouseLeftButtonDown);
            }

            if (SameValue == false)
                textbox.Text = DefaultValues.JollyValue;
            else
                textbox.Text = content;

            Grid.SetRow(textbox, row);
            Grid.SetColumn(textbox, col);
            myGrid.Children.Add(textbox);

            return textbox;
        }

        /// <summary>
        /// Reacts only when the Tag is a KeyValuePair&lt;int, ElementTypeEnum&gt; and the box does
        /// not show the placeholder; it then raises ShowLabelEvent for the element found by key and
        /// type, and does nothing when no element matches or nobody has subscribed.
        /// </summary>
        private void textBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.Tag is KeyValuePair<int, ElementTypeEnum> && tb.Text != DefaultValues.JollyValue)
            {
                KeyValuePair<int, ElementTypeEnum> pair = (KeyValuePair<int, ElementTypeEnum>)tb.Tag;
                Element element = _model.Collections.TryGetElement(pair.Key, pair.Value);
                if (element != null)
                    if (ShowLabelEvent != null)
                        ShowLabelEvent(this, new ShowLabelEventArgs()
                        {
                            content = element.TypeElem.ToString(),
                            obj = element
                        });
            }
        }

        /// <summary>
        /// Adds a UnitsControl taking its dimension, validation range and unit set from the
        /// attributes. A locked panel makes it read-only unless EnabledIfIsLocked. A Tag is needed
        /// for edits to be written through units_ValueChanged, and an element type makes a click
        /// open the referenced element.
        /// </summary>
        void AddUnitsControlInGrid(ref Grid myGrid, object tag, float value, string toolTip, DimensionAttribute dimension, ValidationAttribute validation, UnitSetAttribute unitset, int row, int col, bool isReadOnly, bool SameValue, HorizontalAlignment horAlign = HorizontalAlignment.Center, VerticalAlignment verAlign = VerticalAlignment.Center, ElementTypeEnum elemType = ElementTypeEnum.None, bool EnabledIfIsLocked = false)
        {

            CommonIDEControls.CustomStandard.UnitsControl unit = new CommonIDEControls.CustomStandard.UnitsControl()
            {
                Value = value,
                Dimension = dimension.DimensionFigure,
                Tag = tag,
                IsReadOnly = isReadOnly,
                Height = 25,
                MinValue = validation.MinValue,
                MaxValue = validation.MaxValue,
                Validation = validation.ValidationType,
                UnitSetCurrent = unitset.UnitSetEnum,
                ToolTip = toolTip,
                ElementTypeTag = elemType
            };

            if (_isLocked)
                unit.IsReadOnly = !EnabledIfIsLocked;


            if (tag != null)
                unit.ValueChanged += new CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventHandler(units_ValueChanged);

            if (elemType != ElementTypeEnum.None)
                unit.MouseDown += new MouseButtonEventHandler(units_MouseDown);

            Grid.SetRow(unit, row);
            Grid.SetColumn(unit, col);

            // Differing values show the placeholder as Content, while Value still holds the first
            // object's number.
            if (SameValue == false)
                unit.Content = DefaultValues.JollyValue; ;

            myGrid.Children.Add(unit);


        }

        /// <summary>
        /// Treats the control's value as an element key of ElementTypeTag, so a value of 12 looks
        /// up element 12; if one is found it raises ShowLabelEvent and rebuilds the panel for that
        /// element. A control showing the placeholder does nothing.
        /// </summary>
        void units_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonIDEControls.CustomStandard.UnitsControl unit = sender as CommonIDEControls.CustomStandard.UnitsControl;
            if (unit.Content == DefaultValues.JollyValue)
                return;

            int key = Convert.ToInt32(unit.Value);
            Element element = _model.Collections.TryGetElement(key, unit.ElementTypeTag);
            if (element != null)
            {
                if (ShowLabelEvent != null)
                    ShowLabelEvent(this, new ShowLabelEventArgs()
                    {
                        content = element.TypeElem.ToString(),
                        obj = element
                    }); ;
                // Init(object) sets _selectedObjects to null, so this replaces any current
                // multi-selection with the clicked element alone.
                Init(ref _model, _model.IsLocked, element);
            }
        }

        /// <summary>
        /// Adds a check box whose Tag is a PropertyDescriptorContainer holding the descriptor and
        /// whether the starting state was mixed. Read-only disables it, and a locked panel then
        /// sets IsEnabled to EnabledIfIsLocked, replacing that. Handlers are attached before a
        /// mixed state is set to null; a null state raises Indeterminate, not Checked or Unchecked,
        /// so nothing is written while building.
        /// </summary>
        void AddCheckBoxInGrid(ref Grid myGrid, PropertyDescriptor pd, bool value, string toolTip, int row, int col, bool isReadOnly, bool SameValue, bool IsThreeState, bool EnabledIfIsLocked = false, HorizontalAlignment horAlign = HorizontalAlignment.Left, VerticalAlignment verAlign = VerticalAlignment.Center)
        {

            PropertyDescriptorContainer pdc = new PropertyDescriptorContainer();
            pdc.PropertyDecriptor = pd;
            pdc.previousValueIsNull = !SameValue;

            CheckBox checkbox = new CheckBox()
            {
                IsChecked = value,
                Tag = pdc,
                ToolTip = toolTip,
                IsThreeState = IsThreeState,
                HorizontalAlignment = horAlign,
                VerticalAlignment = verAlign
            };

            if (isReadOnly)
                checkbox.IsEnabled = false;

            if (_isLocked)
                checkbox.IsEnabled = EnabledIfIsLocked;

            if (pd != null)
            {
                checkbox.Checked += new RoutedEventHandler(checkBox_Checked);
                checkbox.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            }


            if (SameValue == false)
                checkbox.IsChecked = null;

            Grid.SetRow(checkbox, row);
            Grid.SetColumn(checkbox, col);
            myGrid.Children.Add(checkbox);
        }

        /// <summary>
        /// Writes the unchecked state whether or not the starting state was mixed, then clears the
        /// mixed flag.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            PropertyDescriptorContainer descriptorContainer = (PropertyDescriptorContainer)cb.Tag;
            PropertyDescriptor pd = descriptorContainer.PropertyDecriptor;
            if (!descriptorContainer.previousValueIsNull)
                PropertySetValue<bool>(pd, cb.IsChecked);
            else
                PropertySetValue<bool>(pd, cb.IsChecked);

            descriptorContainer.previousValueIsNull = false;
        }

        /// <summary>
        /// Writes the checked state only if the starting state was not mixed, so the first Checked
        /// after a mixed start writes nothing; the mixed flag is cleared either way, so later
        /// changes are written.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            PropertyDescriptorContainer descriptorContainer = (PropertyDescriptorContainer)cb.Tag;
            PropertyDescriptor pd = descriptorContainer.PropertyDecriptor;

            if (!descriptorContainer.previousValueIsNull)
                PropertySetValue<bool>(pd, cb.IsChecked);

            descriptorContainer.previousValueIsNull = false;
        }

        /// <summary>
        /// Writes only values that pass the control's validation. The target type comes from the
        /// descriptor, float, int or double, and any other property type is not written. For an int
        /// property Convert.ChangeType rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private void units_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            CommonIDEControls.CustomStandard.UnitsControl unit = (CommonIDEControls.CustomStandard.UnitsControl)sender;
            if (unit.IsValidated == false)
                return;

            PropertyDescriptor pd = (PropertyDescriptor)unit.Tag;

            if (pd.PropertyType == typeof(Single))
                PropertySetValue<Single>(pd, unit.Value);
            else if (pd.PropertyType == typeof(int))
                PropertySetValue<int>(pd, unit.Value);
            else if (pd.PropertyType == typeof(Int32))
                PropertySetValue<int>(pd, unit.Value);
            else if (pd.PropertyType == typeof(Double))
                PropertySetValue<double>(pd, unit.Value);

        }

        /// <summary>
        /// Enter commits the text the same way as leaving the box.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                textBox_LostFocus(sender, e);
        }

        /// <summary>
        /// Only boxes whose Tag is a PropertyDescriptor write back; boxes tagged with anything else
        /// are display only.
        /// </summary>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;

            if (textbox.Tag is PropertyDescriptor)
            {
                PropertyDescriptor pd = (PropertyDescriptor)textbox.Tag;
                int key;
                // Text that parses as an integer is written as Int32 only to a property that is
                // not a string. A string property, such as Name, always stays a string, so a
                // value such as "12" is not converted.
                if (((pd.PropertyType != typeof(string)) && (Int32.TryParse(textbox.Text, out key))))
                    PropertySetValue<Int32>(pd, key);
                else
                    PropertySetValue<string>(pd, textbox.Text);
            }
        }

        /// <summary>
        /// Turns the selected item's Tag into the value to write: null, from the Nothing item,
        /// becomes 0; templates and layers give their Key, load conditions their Id, and enum items
        /// their value. The placeholder item writes nothing, and any other Tag shows an error box
        /// and is logged.
        /// </summary>
        private void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            PropertyDescriptor pd = ((PropertyDescriptor)combo.Tag);

            ComboBoxItem item = combo.SelectedItem as ComboBoxItem;
            if (item.Tag == null)
                PropertySetValue<Int32>(pd, 0);
            else if (item.Tag is TemplateBase)
                PropertySetValue<Int32>(pd, ((TemplateBase)item.Tag).Key);
            else if (item.Tag is Layer)
                PropertySetValue<Int32>(pd, ((Layer)item.Tag).Key);
            else if (item.Tag is LoadCondition)
                PropertySetValue<Int32>(pd, ((LoadCondition)item.Tag).Id);
            else if (item.Tag is Enum)
                PropertySetValue<Enum>(pd, item.Tag);
            else if (!(item.Tag is string && item.Tag.ToString() == DefaultValues.JollyValue))
            {
                string str = "Error100 in PropertyControl: case not available!";
                MessageBoxWindow.Show(str, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(str, DebugLevel.FolderFailed);
            }
        }

        /// <summary>
        /// Converts the value to the type argument, then writes it to each selected object that
        /// exposes this descriptor among its type properties or its dynamic properties, skipping
        /// objects that have neither. Conversion and setter failures are caught and logged.
        /// </summary>
        void PropertySetValue<type>(PropertyDescriptor pd, object value)
        {
            try
            {
                type mivalue = ConvertObject<type>(value);

                // After either Init only one of the two selection fields is non-null, so only one
                // of these branches runs.
                if (_selectedObject != null)
                {
                    if (TypeDescriptor.GetProperties(_selectedObject).Contains(pd))
                        pd.SetValue(_selectedObject, mivalue);
                    else if (_selectedObject is BaseObject && ((BaseObject)_selectedObject).DynamicProperties.Contains(pd))
                        pd.SetValue(_selectedObject, mivalue);
                }
                if (_selectedObjects != null)
                {
                    int n = _selectedObjects.Length;
                    // Element events are suspended while the multi-selection is written, so each
                    // object does not raise its own change notifications. The computational model
                    // is then updated once for the whole set. An exception inside the loop goes to
                    // the catch, which clears SuspendEvents again.
                    Element.SuspendEvents = true;
                    for (int j = 0; j < _selectedObjects.Length; j++)
                    {
                        object o = _selectedObjects[j];
                        if (TypeDescriptor.GetProperties(o).Contains(pd))
                            pd.SetValue(o, mivalue);
                        else if (o is BaseObject && ((BaseObject)o).DynamicProperties.Contains(pd))
                            pd.SetValue(o, mivalue);
                    }
                    Element.SuspendEvents = false;

                    ModelOperations.UpdateComputationalModel(_model, _selectedObjects);

                }
            }
            catch (Exception f)
            {
                Element.SuspendEvents = false;
                Logger.Log("Error in PropertyControl>PropertySetValue(): " + f.Message, DebugLevel.FolderFailed);
            }

        }

        /// <summary>
        /// Uses Convert.ChangeType, so a value of the wrong kind throws and is caught by
        /// PropertySetValue; for example the string "abc" to Int32 throws a FormatException.
        /// </summary>
        T ConvertObject<T>(object value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }

        #endregion

        /// <summary>
        /// Payload of ShowLabelEvent: obj is the referenced element and content is its type name.
        /// </summary>
        public class ShowLabelEventArgs : EventArgs
        {
            public object obj { get; set; }
            public string content { get; set; }
        }

        /// <summary>
        /// Signature of ShowLabelEvent handlers; sender is the PropertyControl that raised it.
        /// </summary>
        public delegate void ShowLabelEventHandler(object sender, ShowLabelEventArgs e);

    }

}
