/*
 * Rebuilds all items of a load template as a pattern of downward point loads for a vehicle. OK
 * asks for confirmation and then gets a starting key from the database manager. It clears the item
 * list and places nl load positions along x on two lines, at y = +c_b/2 and y = -c_b/2, centred on
 * the origin. Each load goes through AddPointLoad, which advances both the key counter and the
 * item's list number. Changing the axle type shows or hides the inputs that only the three-load
 * pattern uses.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using Objects.Loads;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Template.Load
{
    /// <summary>
    /// Interaction logic for QuickSetVehicleLoad.xaml
    /// </summary>
    public partial class QuickSetVehicleLoad : Window
    {
        /// <summary>
        /// The template edited in place. OK replaces its whole item list.
        /// </summary>
        private LoadTemplate _loadTemplate;
        /// <summary>
        /// Passed to the database manager to find the last template item key.
        /// </summary>
        private SortedList<int, TemplateBase> _listOfLoadTemplates;

        public QuickSetVehicleLoad(ref LoadTemplate LoadTemplate, SortedList<int, TemplateBase> ListOfLoadTemplates)
        {
            _loadTemplate         = LoadTemplate;
            _listOfLoadTemplates  = ListOfLoadTemplates;
            InitializeComponent();
            Icon                  = ResourcesManager.ImageHelper.Icon;
            Title                 = UtilityLibrary.Software.NameHiStrA+" - Quick set vehicle";
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            var dialogresult = EventLoggerAndDebug.MessageBoxWindow.Show(
                "You are modifying the load distribution of this vehicle. Are you sure to continue?",
                Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question,MessageBoxResult.Yes);
            if (dialogresult != MessageBoxResult.Yes) return;
            var dbManager = new DBModelManager.dbModelManager();
            // Keys start one past the value returned and rise by one per load created.
            int key = 1 + dbManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates);

            dbManager = null;

            _loadTemplate.LoadtemplateItemList.Clear();
            // The list has just been cleared, so numbering from 1 gives each new item a distinct
            // list key.
            int newChiave = 1;

            float psi0 = UnitsControlPsi0.Value;
            float psi1 = UnitsControlPsi1.Value;
            float psi2 = UnitsControlPsi2.Value;
            float LoadCentral = UnitsControlCentralLoad.Value;
            float LoadLateral = UnitsControlLateralLoad.Value;
            int nl = (int)UnitsControlNL.Value;
            float dist3 = UnitsControl_dist3.Value;


            float x, y;
            float c_b = UnitsControlBinaryDistance.Value;
            float d_l = UnitsControl_dL.Value;
            // Length spanned by the positions. Example: nl = 4 and d_l = 1.5 give l = 4.5, so x
            // runs -2.25, -0.75, 0.75 and 2.25. With nl = 1, l is 0 and the single position is at
            // x = 0. With nl = 0, no loads are made.
            float l = d_l * (nl - 1);
            string post = "";
            // Index 0 places three loads at each position on each line: lateral at x - dist3,
            // central at x, and lateral at x + dist3. Their names are A/B/C on the +y line and
            // D/E/F on the -y line, followed by the position number. That gives 6 × nl loads.
            if (ComboBoxLoadAxle.SelectedIndex == 0)
            {
                //caso treno

                x = -l / 2;
                y = c_b / 2;
                for (int i = 0; i < nl; i++)
                {
                    post = (i + 1).ToString();

                    AddPointLoad(ref key, ref newChiave, "A" + post, LoadLateral, x - dist3, y, psi0, psi1, psi2);
                    AddPointLoad(ref key, ref newChiave, "B" + post, LoadCentral, x, y, psi0, psi1, psi2);
                    AddPointLoad(ref key, ref newChiave, "C" + post, LoadLateral, x + dist3, y, psi0, psi1, psi2);
  

                    x += d_l;
                }

                // x restarts for the second line, so both lines have the same positions.
                x = -l / 2;
                y = -c_b / 2;
                for (int i = 0; i < nl; i++)
                {
                    post = (i + 1).ToString();
 
                    AddPointLoad(ref key, ref newChiave, "D" + post, LoadLateral, x  - dist3, y, psi0, psi1, psi2);
                    AddPointLoad(ref key, ref newChiave, "E" + post, LoadCentral, x, y, psi0, psi1, psi2);
                    AddPointLoad(ref key, ref newChiave, "F" + post, LoadLateral, x + dist3, y, psi0, psi1, psi2);
 

                    x += d_l;
                }
 
            }
            else
            {
                // Other axle types place one lateral-intensity load per position: A on the +y line
                // and B on the -y line, 2 × nl loads in all. The central load and dist3 are not
                // used.
                x = -l / 2;
                y = c_b / 2;
                for (int i = 0; i < nl; i++)
                {
                    post = (i + 1).ToString();

                    AddPointLoad(ref key, ref newChiave, "A" + post, LoadLateral, x, y, psi0, psi1, psi2);
                    x += d_l;
                }

                x = -l / 2;
                y = -c_b / 2;
                for (int i = 0; i < nl; i++)
                {
                    post = (i + 1).ToString();
 

                    AddPointLoad(ref key, ref newChiave, "B"+post, LoadLateral, x , y, psi0, psi1, psi2);
 

                    x += d_l;
                }

            }

            Close();
        }

        /// <summary>
        /// Builds one projected force load at (X, Y) pointing along -Z, with the name also used as
        /// its description. Both counters are passed by ref and incremented, so the next call
        /// continues the numbering.
        /// </summary>
        private void AddPointLoad(ref int _id ,ref int newChiave, string name,
            float LoadValue, float X, float Y,float psi0, float psi1, float psi2)
        {
            var loadItemForPoint = new LoadTemplateItem()
            {
                Key = _id, Chiave = newChiave, Name = name, Description = name,
                IdLoadTemplate = _loadTemplate.Key,
                IdLoadCondition = 6,
                IdTypeLoad = TypeLoadEnum.Force,
                IdUseDestination = 20,
                IdLoadDirection = 0,
                DirX = 0, DirY = 0, DirZ = -1,
                IsLoadAbscissaNormalized = false, LoadAbscissa = 0,
                LoadValue = LoadValue, Psi0 = psi0,Psi1 = psi1,Psi2 = psi2,
                IsProjected = true, X = X,Y = Y
            };

            // The item is stored under its list number (Chiave), while Key carries the key counted
            // from the database value.
            _loadTemplate.LoadtemplateItemList.Add(loadItemForPoint.Chiave, loadItemForPoint);

            _id++;
            newChiave++;
        }

        private void ComboBoxLoadAxle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips the selection change raised while the window is still being built.
            if (!IsLoaded) return ;
             

            // Index 0 shows the central load and dist3 inputs and labels the other loads as
            // lateral. Other types hide them, matching the single-load pattern built in
            // ButtonOk_Click.
            if (ComboBoxLoadAxle.SelectedIndex == 0)
            {
 
                LabelDist3.Visibility = Visibility.Visible;
                UnitsControl_dist3.Visibility = Visibility.Visible;

                UnitsControlCentralLoad.Visibility = Visibility.Visible;
                LabelCentralLoad.Visibility = Visibility.Visible;
                LabelLateralLoads.Content = "Intensity of lateral point loads";
            }
            else
            {
 
                LabelDist3.Visibility = Visibility.Collapsed;
                UnitsControl_dist3.Visibility = Visibility.Collapsed;

                UnitsControlCentralLoad.Visibility = Visibility.Collapsed;
                LabelCentralLoad.Visibility = Visibility.Collapsed;

                LabelLateralLoads.Content = "Intensity of point loads";
            }
        }
    }
}
