/*
 * Item control that shows an image and a caption. The two-argument constructor stores them and
 * calls Init, which copies the image's Source into the image element and the text into txtItem.
 * The parameterless constructor and the property setters only store values, so Init must be called
 * afterwards for them to appear.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for dropboxImage.xaml
    /// </summary>
    public partial class dropboxImage : UserControl
    {

        private Image _img = new Image(); //Immagine
        public Image Img
        {
            get { return _img; }
            set { _img = value; }
        }

        private string _text = ""; //Testo
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public dropboxImage()
        {
            InitializeComponent();
        }

        public dropboxImage(string Text,Image Img=null)
        {
            InitializeComponent();
            this._text = Text;
            this._img = Img;

            Init();
        }

        public void Init()
        {
            //Assegno l'immagine a quella dello stesso componente predefinito del ide
            if (this._img != null)
                this.image.Source = this._img.Source;
            this.txtItem.Text = this._text;
        }
    }
}
