/*
 * Plain data holder for one grid row: two integer ids, a name, a description, a Color and a
 * SolidColorBrush, each exposed through a get/set property over a private field with no validation
 * or change notification. The Color and the brush are stored separately, so setting one does not
 * update the other.
 */
using ModelLibrary;
using ResourcesManager;
using System.Windows;
using System.Windows.Media;


namespace IDEcontrols
{
    public class GridElementItem 
    {
        private int idItem, idTemplate ;

        private string ElementStringName, ElementStringDescription ; 
        private System.Windows.Media.Color _colore ;
        private System.Windows.Media.SolidColorBrush _mysolidColor;
 

        public int IdItem { get { return idItem; } set { idItem = value; } }
        public int IdTemplate { get { return idTemplate; } set { idTemplate = value; } }
         

        public System.Windows.Media.SolidColorBrush MysolidColor
        {
            get { return _mysolidColor; }
            set { _mysolidColor = value; }

        }


        public System.Windows.Media.Color Colore
        {   get { return _colore; }
            set { _colore = value; }
        }

        /// <summary>
        /// The properties ending in 1 wrap the private fields of the same name without the suffix.
        /// </summary>
        public string ElementStringName1 { get {   return ElementStringName; }   set { ElementStringName = value; }   }

        public string ElementStringDescription1 { get { return ElementStringDescription; }  set { ElementStringDescription = value; }    }


     }
    }
