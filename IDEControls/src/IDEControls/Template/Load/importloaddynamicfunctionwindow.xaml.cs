/*
 * Reads a delimited text file of time-history rows into the Values list of a LoadDynamicFunction.
 * Browsing records the chosen path and previews up to the first 50 lines in ListView1. Import then
 * reads the whole file again. It skips the set number of leading lines and any blank ones, splits
 * each remaining line, and routes its columns through SetData into Time and Value1 to Value3.
 * Items already in the list are overwritten by position until they run out, and later rows are
 * appended. Every row takes a new key from the counter passed to the constructor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.Loads;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using MessageBox = System.Windows.MessageBox;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace IDEcontrols.Template.Load
{
    /// <summary>
    /// Interaction logic for ImportLoadDynamicFunctionWindow.xaml
    /// </summary>
    public partial class ImportLoadDynamicFunctionWindow : Window
    {
        /// <summary>
        /// The function whose Values list the import clears, overwrites or extends.
        /// </summary>
        private readonly LoadDynamicFunction _loadDynamicFunction;
        /// <summary>
        /// The last key handed out. Each imported row takes ++_lastKey, so numbering continues from
        /// the value the caller passes in.
        /// </summary>
        private int _lastKey;

        /// <summary>
        /// One preview row: the 1-based line number as text and the raw line read from the file.
        /// </summary>
        public class MessageData
        {
            public string Id { get; set; }
            public string Message { get; set; }
        }

        public ImportLoadDynamicFunctionWindow()
        {
            InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;
        }

        public ImportLoadDynamicFunctionWindow(ref LoadDynamicFunction _loadDynamicFunction, int lastKey)
        {
            _lastKey                          = lastKey;
            this._loadDynamicFunction         = _loadDynamicFunction;
            InitializeComponent();
            Icon                              = ResourcesManager.ImageHelper.Icon;
            Init();
        }

        private void Init()
        {
           // Fixed time step is the default mode, with a step of 0.020 in the units control's
           // current unit.
           RadioButtonTimeStepSize.IsChecked = true;
           UnitsControlTimeStepSize.Value    = 0.020f;
        }

        /// <summary>
        /// Appends one preview row. The number is the line's position among the lines shown.
        /// </summary>
        private void AddContentToListView(int num, string content)
        {
            var item = new MessageData() { Id = num.ToString(), Message = content };
            ListView1.Items.Add(item);
        }


        private void UnitsControlSkippedRows_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {

        }

        private void UnitsControlIndexColumn_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Path set by browsing and read again on import. While it is empty, File.Exists fails and
        /// import only reports that the file was not found.
        /// </summary>
        string _filename = "";

        private void ButtonBrowseDynamicFunction_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the start folder. Tag 0 opens the LoadFunctions folder under
            // the application's base directory, and any other tag keeps the dialog's default.
            var indBTN = Convert.ToInt32((sender as Button).Tag);

            var dialog = new System.Windows.Forms.OpenFileDialog();
            if (indBTN == 0)
                dialog.InitialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoadFunctions");
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            if (!File.Exists(dialog.FileName)) return;

            ListView1.Items.Clear();
            _filename         = dialog.FileName;
            string line;
            // Only the preview is limited to 50 lines; import reads every line. The read happens
            // before the count test, so the 51st line is read but not shown.
            var showFirstRows = 50;
            using (var file = new StreamReader(dialog.FileName))
            {
                int cont = 0;
                while ((line = file.ReadLine()) != null && cont < showFirstRows)
                {
                    AddContentToListView(++cont, line);
                }
            }

            ListView1.UpdateLayout();
            ListView1.ScrollIntoView(line);
        }

        private void RadioButtonTimeStepSize_Checked(object sender, RoutedEventArgs e)
        {
            RadioButtonTime();
        }
        private void RadioButtonTimeIndexColumn_Checked(object sender, RoutedEventArgs e)
        {
            RadioButtonTime();
        }
        /// <summary>
        /// Shared by both radio buttons. Before the window has loaded (for example when Init checks
        /// the step button) it does nothing. After loading, the step box is enabled only in
        /// fixed-step mode.
        /// </summary>
        private void RadioButtonTime()
        {
            if (!IsLoaded) return;
            UnitsControlTimeStepSize.IsEnabled = RadioButtonTimeStepSize.IsChecked.Value;
        }

        private void TextBoxColSeparator_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void UnitsControlIndexColumn_UnitSetChanged(object sender, UnitsControl.UnitSetChangedEventArgs e)
        {

        }


        /// <summary>
        /// Reads the whole file into the function, then closes the window. Any exception is logged
        /// and shown, and the window stays open with whatever rows were already written.
        /// </summary>
        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (File.Exists(_filename))
                {
                    // The unit set chosen in the unit control, used by GetAccelerationValue to
                    // bring acceleration values to base units.
                    var unitset    = UnitsManagement.GetUnitSetByUnitSetEnum(UnitsControlUnitMeasurement.UnitSetCurrent);

                    float DeltaTime = UnitsControlTimeStepSize.Value;
                    float actualTime = 0F;                                               // tempo


                    // Each combo's index is cast to DataAccelerogramEnum and names the quantity
                    // held by one value column. The first, second and third value columns feed
                    // these three choices in order.
                    DataAccelerogramEnum colDataH1 = (DataAccelerogramEnum)ComboBoxColumn1.SelectedIndex;// h1 // with  x
                    DataAccelerogramEnum colDataH2 = (DataAccelerogramEnum)ComboBoxColumn2.SelectedIndex;// h2 // with  y
                    DataAccelerogramEnum colDataV = (DataAccelerogramEnum)ComboBoxColumn3.SelectedIndex; // v  // with  z
                    // With all three set to None, a message is shown and the import returns before
                    // the function is touched.
                    if (colDataH1 == DataAccelerogramEnum.None && colDataH2 == DataAccelerogramEnum.None &&
                        colDataV == DataAccelerogramEnum.None)
                    {
                        MessageBox.Show("No direction is specified. Check the setting", Software.NameHiStrA);
                        return;
                    }

           
                    using (var file = new StreamReader(_filename))
                    {
                        // The separator box must hold exactly one character, or Convert.ToChar
                        // throws and the import stops before the function is changed.
                        char separator = Convert.ToChar(TextBoxColSeparator.Text);

                        // With Delete checked, the list is emptied first, so every row is appended
                        // as a new item.
                        if (CheckBoxDelete.IsChecked.Value) _loadDynamicFunction.Values.Clear();    // clears the data
                        // Rows overwrite existing items in order while any remain. Example: with 3
                        // existing items and 5 data rows, rows 1 to 3 overwrite them and rows 4
                        // and 5 are appended. If the file has fewer rows than items, the extra
                        // items keep their old data.
                        int indCountExtDataArray = _loadDynamicFunction.Values.Count;                // index for update data
                        bool UpdateData          = (indCountExtDataArray > 0);                       // true if it is necessary to update, false is all data and added
     
                        string lineText;
                        int ind = 0;
                        int indextData = 0;
               
                        LoadDynamicFunctionItem item;
                        string[] splitted = null;
                        while ((lineText = file.ReadLine()) != null)
                        {

                            // Counts every line read, blank ones included, so the skip count
                            // refers to raw file lines.
                            ind++;

                            lineText = lineText.Trim();
                            var split_oldvalue = lineText;
                 
                            // Collapses runs of spaces until a pass changes nothing. Example: "1
                            // 2" becomes "1  2" and then "1 2". This keeps space-split rows free
                            // of empty fields.
                            do
                            {
                                split_oldvalue = lineText;
                                lineText = lineText.Replace("  ", " ");
                            } while ((lineText.Length != split_oldvalue.Length));

                            if (ind <= UnitsControlSkippedRows.Value) continue;
                            if (lineText.Length == 0) continue;
 

                            // With a space separator, a line holding a space is split on spaces.
                            // Any other line is split on tabs, so tab-separated files also work. A
                            // line with both is split on spaces only.
                            if (separator == ' ')
                            {
 
             
                                if (lineText.Contains(" "))
                                {
                                    splitted =  splitted = lineText.Split(separator);
                                }
                                else if (lineText.Contains("\t"))
                                {
                                    splitted =  splitted = lineText.Split('\t');
 
                                }
                                else splitted = lineText.Split('\t');
                            }
                            else
                            {
                                // Any other single character (for example ';') is used as given.
                                splitted = lineText.Split(separator);
                            }


                           var colCount = splitted.Length;
                            // Once a row goes past the existing items, UpdateData becomes false
                            // and stays false, so all later rows are appended.
                            if (UpdateData && indCountExtDataArray > indextData)
                            {
 
                                item = _loadDynamicFunction.Values[indextData];
                            }
                            else
                            {
                                UpdateData = false;
                                item = new LoadDynamicFunctionItem();
                            }

                            if (colCount > 0)
                            {   
                                // With a fixed step, the row's time is 0, dt, 2dt, and so on,
                                // counting every non-skipped, non-blank row. Value columns then start at
                                // index 0; with a time column they shift by one.
                                if (!RadioButtonTimeIndexColumn.IsChecked.Value)
                                {
                                    item.Time = actualTime;
                                    actualTime += DeltaTime;



                                    SetData(ref item, splitted, unitset, colDataH1, 0);
                                    SetData(ref item, splitted, unitset, colDataH2, 1);
                                    SetData(ref item, splitted, unitset, colDataV, 2);
                                }
                                else
                                {
                                    // In time-column mode, column 0 is read as the time, and the
                                    // configured value columns are columns 1 to 3.
                                    SetData(ref item, splitted, unitset, DataAccelerogramEnum.Time, 0);
                                    SetData(ref item, splitted, unitset, colDataH1, 1);
                                    SetData(ref item, splitted, unitset, colDataH2, 2);
                                    SetData(ref item, splitted, unitset, colDataV, 3);
                                }

    
                            }

                            // Every row, overwritten or new, gets a fresh key and takes the
                            // function's key as its parent.
                            item.Key = ++_lastKey;
                            item.ParentKey = _loadDynamicFunction.Key;
                            if (!UpdateData)
                                _loadDynamicFunction.Values.Add(item);
 
                            // Counts only the rows actually used, which is the position checked
                            // against the existing items.
                            ++indextData;


                        }
                    }

                    // The window closes only after the whole file has been read without an
                    // exception.
                    Close();
                    
                }
                else MessageBoxWindow.Show("Error: file not found!", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
            catch (Exception exception)
            {
                Logger.Log(exception, DebugLevel.Error);
                MessageBoxWindow.Show("Error: " + exception.Message, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Writes column indCol into the field chosen by DataCol. If the row has no such column, or
        /// DataCol is any other value (None included), the item keeps what it had: the default for
        /// a new item, the old value for an overwritten one.
        /// </summary>
        private void SetData(ref LoadDynamicFunctionItem item, string[] splitted, UnitSet unitset, DataAccelerogramEnum DataCol, int indCol)
        {
            if (splitted.Length > indCol)
            {
                switch (DataCol)
                {
                    case DataAccelerogramEnum.Time: item.Time = GetValue(splitted[indCol]); break;
                    case DataAccelerogramEnum.X: item.Value1 = GetAccelerationValue(unitset, splitted[indCol]); break;
                    case DataAccelerogramEnum.Y: item.Value2 = GetAccelerationValue(unitset, splitted[indCol]); break;
                    case DataAccelerogramEnum.Z: item.Value3 = GetAccelerationValue(unitset, splitted[indCol]); break;
                }
            }
        }

        /// <summary>
        /// Commas become points before invariant parsing, so "9,81" reads as 9.81. Text that fails
        /// to parse gives 0. In dimensionless mode, a G value other than 1 scales the number (0.3
        /// with G 9.81 gives 2.943). With G equal to 1, the number is converted from the chosen
        /// unit set to base acceleration instead.
        /// </summary>
        private float GetAccelerationValue(UnitSet unitset, string txt)
        {
            var acceleration = 0.0f;
            txt = txt.Replace(',', '.');
            float.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out acceleration);
            if (RadioButtonAdimensionalValues.IsChecked.Value)
            {
                if (UnitsControlG.Value != 1.0f)
                    acceleration = acceleration * UnitsControlG.Value;
                else
                    acceleration = unitset.ConvertToBase(acceleration, DimensionalFigureEnum.Acceleration);
            }

            return acceleration;
        }

        /// <summary>
        /// Same parsing as GetAccelerationValue, with no scaling. Used for the time column.
        /// </summary>
        private float GetValue(string txt)
        {
            var value = 0.0f;
            txt = txt.Replace(',', '.');
            float.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private void ComboBoxColumn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var name_control = (sender as ComboBox).Name;
            if (name_control == "ComboBoxColumn1")
            {

            }
            else if (name_control == "ComboBoxColumn2")
            {

            }
            else if (name_control == "ComboBoxColumn3")
            {

            }
            else if (name_control == "ComboBoxColumn4")
            {

            }
        }


    }
}
