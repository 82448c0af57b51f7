/*
 * User control that shows an image with a caption for an element of a given purpose type. The
 * text, element type and image can be given to the constructor or set through the properties.
 * Nothing reaches the visual parts until Init copies the image source and caption into them, so
 * later property changes need another Init call.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using CommonIDEControls.CustomStandard;

namespace IDEcontrols.CustomStandard
{
    /// <summary>
    /// Interaction logic for dropboxImage.xaml
    /// </summary>
    public partial class dropboxImage : UserControl
    {
        #region private variables

        Image _img = new Image();
        string _text = "";
        Tipi.PurposeTypeEnum _elementType;

        #endregion

        #region public

        public Image Img
        {
            get { return _img; }
            set { _img = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Tipi.PurposeTypeEnum ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }

        #endregion

        #region constructors

        public dropboxImage()
        {
            InitializeComponent();
        }

        public dropboxImage(string Text, Tipi.PurposeTypeEnum ElementType, Image Img)
        {
            this._text = Text;
            this._elementType = ElementType;
            this._img = Img;

            InitializeComponent();
        }
        
        #endregion

        //parameters have been set from constructor
        public void Init()
        {
            // Copies only the Source, so the passed Image element is not placed in the tree. With
            // the parameterless constructor, _img is a new empty Image and its Source is null.
            image.Source = _img.Source;
            txtItem.Text = _text;
        }

    }
}//end namespace
