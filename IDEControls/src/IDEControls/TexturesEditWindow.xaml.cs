/*
 * Lists the textures stored for a session directory and lets the user edit the name, file name and
 * scale factor of the selected one. Each texture becomes a MyImageClass in an observable
 * collection bound to the list, so its position matches the list's selected index. Text box edits
 * write into that item and rebind the list, with a flag that keeps the rebinding out of the
 * selection handler. On closing, the edited values are copied into model textures with the same
 * key, and the whole list is saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for TexturesEditWindow.xaml
    /// </summary>
    public partial class TexturesEditWindow : Window
    {
        ModelLibrary.Model _model;
        /// <summary>
        /// Set by the text box handlers while they rebind the list, because clearing ItemsSource
        /// and then restoring the index each raise SelectionChanged.
        /// </summary>
        private bool _suspendEvents;
        public delegate void TextureSelectedEventHandler(TextureSelectedEventArgs e);
        public event TextureSelectedEventHandler TextureSelected;
        private string _PathSessionDir = "";

        /// <summary>
        /// Key picks the texture selected at start. Textures are loaded from PathSessionDir but
        /// saved to the model's PathSessionDir on closing.
        /// </summary>
        public TexturesEditWindow(ref ModelLibrary.Model model, string PathSessionDir, int key = 1)
        {
            InitializeComponent();
            this.Icon = ResourcesManager.ImageHelper.Icon;
            _model = model;
            _PathSessionDir = PathSessionDir;
            Init(key);
        }

        private ObservableCollection<MyImageClass> _myImages = new ObservableCollection<MyImageClass>();
        public ObservableCollection<MyImageClass> MyImages
        {
            get { return _myImages; }
            set { _myImages = value; }
        }

        /// <summary>
        /// Items are added in the order the manager returns them. selected ends as the index of the
        /// last texture whose Key equals key, or -1 to leave nothing selected; for keys 3, 1, 7 and
        /// key 1 it is 1.
        /// </summary>
        private void Init(int key)
        {
            DBModelManager.dbModelManager dbmodel = new DBModelManager.dbModelManager();
            List<Objects.TextureF> list = dbmodel.GetTextures(_PathSessionDir);
            int count = 0;
            int selected = -1;

            foreach (Objects.TextureF texture in list)
            {
                if (texture.Key == key) selected = count;
                _myImages.Add(new MyImageClass(texture.Key, texture.Name, texture.FileName, texture.ScaleFactor, ResourcesManager.ImageHelper.GetBitmapImageFromTexturesDir(texture.FileName)));
                count++;
            }

            ListView1.ItemsSource = null;
            ListView1.ItemsSource = MyImages;

            // This runs inside the constructor, so TextureSelected has no subscribers yet and only
            // the text boxes are filled.
            ListView1.SelectedIndex = selected;
        }

        /// <summary>
        /// MyImageClass raises no change notifications, so the list is rebound to show edited
        /// values. The selected index is restored because clearing ItemsSource drops the selection.
        /// </summary>
        private void RefreshListView()
        {
            int idx = ListView1.SelectedIndex;
            ListView1.ItemsSource = null;
            ListView1.ItemsSource = MyImages;
            ListView1.SelectedIndex = idx;
        }


        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {

        }

        private void ListView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;

            if(ListView1.SelectedItem != null)
            {
                // Setting these texts fires the TextChanged handlers, which write the same values
                // back into the item and rebind the list with events suspended.
                textBoxScaleFactor.Text = _myImages[ListView1.SelectedIndex].ScaleFactor.ToString();
                textBoxName.Text = _myImages[ListView1.SelectedIndex].NameTexture;
                textBoxPath.Text = _myImages[ListView1.SelectedIndex].FileName;

                if (TextureSelected != null)
                {
                    TextureSelectedEventArgs e1 = new TextureSelectedEventArgs(_myImages[ListView1.SelectedIndex].Key);
                    TextureSelected(e1);
                }
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<Objects.TextureF> l = new List<Objects.TextureF>();
            foreach (MyImageClass it in _myImages)
            {
                l.Add(new Objects.TextureF() { Key = it.Key, Name = it.NameTexture, FileName = it.FileName, ScaleFactor = it.ScaleFactor });

                // The query runs again for Count() and for each First(). Only the first model
                // texture with a matching key is updated, and items with no match are still saved.
                var els = from x in _model.Collections.Textures.Collection
                          where x.Value.Key == it.Key
                          select x;
                if(els.Count() > 0)
                {
                    els.First().Value.Name = it.NameTexture;
                    els.First().Value.FileName = it.FileName;
                    els.First().Value.ScaleFactor = it.ScaleFactor;
                }
            }

            DBModelManager.dbModelManager dBModel = new DBModelManager.dbModelManager();
            dBModel.SaveTextures(_model.PathSessionDir, l);
        }

        /// <summary>
        /// Carries the selected texture's Key, not its position in the list.
        /// </summary>
        public class TextureSelectedEventArgs : EventArgs
        {
            public int IdTexture;

            public TextureSelectedEventArgs(int IdTexture)
            {
                this.IdTexture = IdTexture;
            }
        }

        private void textBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListView1 == null || ListView1.SelectedIndex < 0) return;
            _suspendEvents = true;
            _myImages[ListView1.SelectedIndex].NameTexture = textBoxName.Text;
            RefreshListView();
            _suspendEvents = false;
        }

        private void textBoxPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListView1 == null || ListView1.SelectedIndex < 0) return;
            _suspendEvents = true;
            _myImages[ListView1.SelectedIndex].FileName = textBoxPath.Text;
            RefreshListView();
            _suspendEvents = false;
        }

        private void textBoxScaleFactor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListView1 == null || ListView1.SelectedIndex < 0) return;
            _suspendEvents = true;
            float value = 1.0f;
            // Parsed with the current culture. Text that does not parse, such as an empty box,
            // leaves the stored scale factor and the list as they were.
            if (float.TryParse(textBoxScaleFactor.Text, out value))
            {
                _myImages[ListView1.SelectedIndex].ScaleFactor = value;
                RefreshListView();
            }
            _suspendEvents = false;
        }
    }

    /// <summary>
    /// Holds one row of the list. Image is loaded once when the window starts, so changing FileName
    /// does not change the picture shown.
    /// </summary>
    public class MyImageClass
    {
        public MyImageClass(int IdTexture, string title, string PathFile, float ScaleFactor, ImageSource image)
        {
            Key = IdTexture;
            NameTexture = title;
            FileName = PathFile;
            this.ScaleFactor = ScaleFactor;
            Image = image;
        }

        public int Key { get; set; }
        public string NameTexture { get; set; }
        public string FileName { get; set; }
        public float ScaleFactor { get; set; }
        public ImageSource Image { get; set; }
    }
}
