/*
 * User control that wraps a combo box, turns its selection into a ContentCombo and raises it
 * through the ComboEditableItemsSelectionChange event. A ThreeTextBoxItem entry supplies a vector
 * read through GetValues, a TextBlock entry supplies plain text, and any other content is reported
 * as null. Exceptions in both the conversion and the event raise are caught and dropped.
 */
using Microsoft.Xna.Framework;

using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for ComboEditableItems.xaml
    /// </summary>
    public partial class ComboEditableItems : UserControl
    {
        public ComboEditableItems()
        {
            InitializeComponent();
        }

        //Evento
        public event ComboEditableItemsSelectionChangeEventHandler ComboEditableItemsSelectionChange;

        private void mycombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Se ho scelto il selezionato
                ContentCombo contenutocombo = null; //Contenitore
                // Assumes the selected item is a ComboBoxItem; any other item throws on the cast,
                // the catch below swallows it, and no event is raised.
                ComboBoxItem itemselez = (ComboBoxItem)(e.OriginalSource as ComboBox).SelectedItem;

                //Se è il ThreeTextBoxItem
                if (itemselez.Content is ThreeTextBoxItem)
                {
                    //Ottengo il selezionato
                    contenutocombo = new ContentCombo();
                    // When GetValues gives no vector, the ContentCombo keeps its defaults: null
                    // text, null vector and false.
                    Vector3? risvett = ((itemselez.Content as ThreeTextBoxItem).GetValues());
                    if (risvett.HasValue)
                    {
                        // A vector (1, 2, 3) shows as "X=1;Y=2;Z=3"; Personalizzato is true only
                        // on this path.
                        contenutocombo.StringaToVisualize = "X=" + risvett.Value.X + ";Y=" + risvett.Value.Y + ";Z=" + risvett.Value.Z; 
                        contenutocombo.Vettore = risvett;
                        contenutocombo.Personalizzato = true;
                    }
                }
                else if(itemselez.Content is TextBlock)
                {
                    contenutocombo = new ContentCombo();
                    TextBlock text = (TextBlock)itemselez.Content;

                    contenutocombo.StringaToVisualize = text.Text;
                    contenutocombo.Vettore = null;
                    contenutocombo.Personalizzato = false;
                }
                SelectionEventChange(contenutocombo);
            }
            catch(Exception exc) { }
        }

        protected virtual void SelectionEventChange(ContentCombo newitemselected)
        {
            try
            {
                ComboEditableItemsSelectionChangeEventArgs arg = new ComboEditableItemsSelectionChangeEventArgs(newitemselected);
                // With no handler attached the event field is null, and the resulting exception is
                // caught below.
                ComboEditableItemsSelectionChange(this, arg);
                arg = null;

            }
            catch(Exception exep) { }
        }

        //Classe per gestire l'evento
        public class ComboEditableItemsSelectionChangeEventArgs : EventArgs
        {
            /// <summary>
            /// New selection; null when the selected content was neither a ThreeTextBoxItem nor a
            /// TextBlock.
            /// </summary>
            public ContentCombo NuovoValore;

            public ComboEditableItemsSelectionChangeEventArgs(ContentCombo newselection)
            {
                NuovoValore = newselection;
            }
        }

        //Delegato per invocare l'evento
        public delegate void ComboEditableItemsSelectionChangeEventHandler(object sender, ComboEditableItemsSelectionChangeEventArgs e);

        public class ContentCombo
        {
            public string StringaToVisualize;
            public Vector3? Vettore;
            public bool Personalizzato;
            public ContentCombo() { }
        }
    }
}
