/*
 * Lets the user change which elements the two connection nodes of an element are attached to. The
 * constructor reads the element's two NodeC entries and the first master element of each, and
 * keeps those as the originals. It then fills one type combo and one name box for each side. A
 * side can be changed in two ways. The user can pick a type and type a name, which is committed on
 * Enter or when the box loses focus. Or the window can be hidden so that SetAttachment receives a
 * clicked element. Both paths end in SetAttachmentNode1/2, which rewrite the node's MasterElements
 * at once. Closing without Ok offers to restore the originals, and the suspendEvents flag stops
 * changes made by code from re-triggering the handlers.
 */
using EventLoggerAndDebug;
using ModelLibrary;
using Objects;
using Objects.ComputationalElements;
using System;
using System.Linq;
using UtilityLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UtilityLibrary.Tipi;
using ResourcesManager;

namespace IDEcontrols.Edit
{
    /// <summary>
    /// Logica di interazione per DefineAttachmentWindow.xaml
    /// </summary>
    public partial class DefineAttachmentWindow : Window
    {
        /// <summary>
        /// Set true only when the element returns NodeC keys; otherwise it stays false and the
        /// constructor shows a message instead.
        /// </summary>
        public Boolean ShowForm;
        /// <summary>
        /// Raised while code changes combos or text, so the selection and key handlers return early
        /// instead of reacting to those changes.
        /// </summary>
        private Boolean suspendEvents;

        ModelLibrary.Collections _collections;
        Element _f;
        NodeC _nc1, _nc2;
        /// <summary>
        /// el1/el2 are the current master elements of each side and become null after a failed
        /// lookup or an empty type; el1_old/el2_old keep the ones found at construction for Abort.
        /// </summary>
        Element el1, el2, el1_old, el2_old;
        ElementTypeEnum _type1, _type2;
        userControlModel _UserControlModel;
        /// <summary>
        /// Side a click selection is for: 1 or 2 after the node buttons, 0 until then, in which
        /// case SetAttachment only shows the window again.
        /// </summary>
        int _nodeKey;
        /// <summary>
        /// Set only by Ok, so that Window_Closing lets the close through without asking and keeps
        /// the changes.
        /// </summary>
        Boolean ok_and_close;

        /// <summary>
        /// Set by every TextChanged event, including text set by code, and cleared when a commit
        /// runs, so Enter or focus loss commits only if the text changed since the last commit.
        /// </summary>
        Boolean _text1modified, _text2modified;

        public DefineAttachmentWindow(Collections Collections, Element F, userControlModel UserControlModel)
        {
            InitializeComponent();
            Icon = ImageHelper.Icon;
            // Keeps the SelectionChanged handlers quiet while InitCombo1/2 set the combo indexes
            // below.
            suspendEvents = true;
            _collections = Collections;
            _f = F;
            _UserControlModel = UserControlModel;

            Title = "Define the attach of the " + _f.TypeElem + " element " + _f.Name;


            Topmost = true;

            // Only the first two keys are used: c[0] is node 1 and c[1] is node 2.
            int[] c = _f.GetNodeCKeysList();
            if (c != null)
            {
                _nc1 = Collections.NodeC.Get(c[0]).GetAs<NodeC>();
                _nc2 = Collections.NodeC.Get(c[1]).GetAs<NodeC>();

                // Only the first master entry of each node is read; its Key and Value give the
                // element key and type.
                el1 = _collections.TryGetElement(_nc1.MasterElements.First().Key, _nc1.MasterElements.First().Value);
                el2 = _collections.TryGetElement(_nc2.MasterElements.First().Key, _nc2.MasterElements.First().Value);
                
                // Snapshot used by Abort to put the attachments back if the user cancels.
                el1_old = el1;
                el2_old = el2;
                _type1 = el1.TypeElem;
                _type2 = el2.TypeElem;

                InitCombo1();
                InitCombo2();
                ShowForm = true;
            }
            suspendEvents = false;

            if (!ShowForm) MessageBoxWindow.Show("Unable to show the form because the element is not attachable", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Initialize Combo1 if new attachments are selected
        /// </summary>
        private void InitCombo1()
        {
            // Combo index follows Node=0, Block=1, Diode=2, IdealDiode=3, the same mapping the
            // SelectionChanged handler reads back; any other type leaves the combo and text
            // unchanged.
            switch (_type1)
            {
                case ElementTypeEnum.Node:
                    ComboBoxTypeElementNode1.SelectedIndex = 0;
                    // For a plain node the name shown is the node's own name, looked up through
                    // NodeKey rather than el1, and it cannot be edited.
                    TextBoxNameElementNode1.Text = _collections.Nodes.Get(_nc1.NodeKey).Name;
                    TextBoxNameElementNode1.IsReadOnly = true;
                    break;

                case ElementTypeEnum.Block:
                    ComboBoxTypeElementNode1.SelectedIndex = 1;
                    TextBoxNameElementNode1.Text = el1.Name;
                    TextBoxNameElementNode1.IsReadOnly = false;
                    break;

                case ElementTypeEnum.Diode:
                    ComboBoxTypeElementNode1.SelectedIndex = 2;
                    TextBoxNameElementNode1.Text = el1.Name;
                    TextBoxNameElementNode1.IsReadOnly = false;
                    break;

                case ElementTypeEnum.IdealDiode:
                    ComboBoxTypeElementNode1.SelectedIndex = 3;
                    TextBoxNameElementNode1.Text = el1.Name;
                    TextBoxNameElementNode1.IsReadOnly = false;
                    break;
            }
        }
        /// <summary>
        /// Initialize Combo2 if new attachments are selected
        /// </summary>
        private void InitCombo2()
        {
            // Same index mapping as InitCombo1, but here the name box is made read-only for every
            // type.
            switch (_type2)
            {
                case ElementTypeEnum.Node:
                    ComboBoxTypeElementNode2.SelectedIndex = 0;
                    TextBoxNameElementNode2.Text = _collections.Nodes.Get(_nc2.NodeKey).Name;
                    TextBoxNameElementNode2.IsReadOnly = true;
                    break;

                case ElementTypeEnum.Block:
                    ComboBoxTypeElementNode2.SelectedIndex = 1;
                    TextBoxNameElementNode2.Text = el2.Name;
                    TextBoxNameElementNode2.IsReadOnly = true;
                    break;

                case ElementTypeEnum.Diode:
                    ComboBoxTypeElementNode2.SelectedIndex = 2;
                    TextBoxNameElementNode2.Text = el2.Name;
                    TextBoxNameElementNode2.IsReadOnly = true;
                    break;

                case ElementTypeEnum.IdealDiode:
                    ComboBoxTypeElementNode2.SelectedIndex = 3;
                    TextBoxNameElementNode2.Text = el2.Name;
                    TextBoxNameElementNode2.IsReadOnly = true;
                    break;
            }
        }

        /// <summary>
        /// Update node1 with the new selected type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTypeElementNode1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (suspendEvents) return;
            suspendEvents = true;
            // Starting from None means an index outside 0..3 falls into the warning branch below.
            _type1 = ElementTypeEnum.None;
            switch (ComboBoxTypeElementNode1.SelectedIndex)
            {
                case 0:
                    _type1 = ElementTypeEnum.Node;
                    break;
                case 1:
                    _type1 = ElementTypeEnum.Block;
                    break;
                case 2:
                    _type1 = ElementTypeEnum.Diode;
                    break;
                case 3:
                    _type1 = ElementTypeEnum.IdealDiode;
                    break;
            }
            // For an element type that has entries, the first element of that collection is
            // proposed. Setting the text marks _text1modified, but MasterElements is only
            // rewritten once Enter or focus loss commits the name.
            if (_type1 != ElementTypeEnum.None && _type1 != ElementTypeEnum.Node && _collections.GetCollection(_type1).Count > 0)
            {
                el1 = _collections.GetCollection(_type1).elements.First();
                TextBoxNameElementNode1.Text = el1.Name;
                TextBoxNameElementNode1.Foreground = System.Windows.Media.Brushes.White;
                TextBoxNameElementNode1.IsReadOnly = false;
            }
            else if (_type1 == ElementTypeEnum.Node)
            {
                TextBoxNameElementNode1.Text = _collections.Nodes.Get(_nc1.NodeKey).Name;
                TextBoxNameElementNode1.Foreground = System.Windows.Media.Brushes.White;
                TextBoxNameElementNode1.IsReadOnly = true;
            }
            else         
            {
                // Reached for None or an empty collection: el1 is cleared and the box shows a red
                // dash, while the node's MasterElements keeps its last committed value.
                MessageBoxWindow.Show("No elements are there of this type. Please select an other one", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                el1 = null;
                TextBoxNameElementNode1.Text = "-";
                TextBoxNameElementNode1.Foreground = System.Windows.Media.Brushes.Red;
                TextBoxNameElementNode1.IsReadOnly = false;
            }
            suspendEvents = false;
        }

        /// <summary>
        /// Update node2 with the new selected type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTypeElementNode2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (suspendEvents) return;
            suspendEvents = true;
            _type2 = ElementTypeEnum.None;
            switch (ComboBoxTypeElementNode2.SelectedIndex)
            {
                case 0:
                    _type2 = ElementTypeEnum.Node;
                    TextBoxNameElementNode2.Text = _collections.Nodes.Get(_nc2.NodeKey).Name;
                    break;
                case 1:
                    _type2 = ElementTypeEnum.Block;
                    break;
                case 2:
                    _type2 = ElementTypeEnum.Diode;
                    break;
                case 3:
                    _type2 = ElementTypeEnum.IdealDiode;
                    break;
            }
            // Mirrors the node 1 handler: it proposes the first element of the chosen type, shows
            // the node's name for Node, or warns and clears el2.
            if (_type2 != ElementTypeEnum.None && _type2 != ElementTypeEnum.Node && _collections.GetCollection(_type2).Count > 0)
            {
                el2 = _collections.GetCollection(_type2).elements.First();
                TextBoxNameElementNode2.Text = el2.Name;
                TextBoxNameElementNode2.Foreground = System.Windows.Media.Brushes.White;
                TextBoxNameElementNode2.IsReadOnly = false;
            }
            else if (_type2 == ElementTypeEnum.Node) 
            {
                TextBoxNameElementNode2.Foreground = System.Windows.Media.Brushes.White;
                TextBoxNameElementNode2.Text = _collections.Nodes.Get(_nc2.NodeKey).Name;
                TextBoxNameElementNode2.IsReadOnly = true;
            }
            else
            {
                MessageBoxWindow.Show("No elements are there of this type. Please select an other one", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                TextBoxNameElementNode2.Text = "-";
                TextBoxNameElementNode2.Foreground = System.Windows.Media.Brushes.Red;
                TextBoxNameElementNode2.IsReadOnly = false;
                el2 = null;
            }
            suspendEvents = false;
        }

        /// <summary>
        /// Close the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close not started by Ok, including the Abort button and the window's own close
            // button, asks for confirmation.
            if (!ok_and_close)
            {
                if (MessageBoxWindow.Show("Do you want to abort this procedure?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // Yes restores the original attachments and drops the model's reference to
                    // this window; No cancels the close and keeps the window open.
                    Abort();
                    _UserControlModel._DefineAttachmentWindow = null;
                }
                else e.Cancel = true;
            }
        }

        /// <summary>
        /// Leaving the box commits the typed name through the parameterless
        /// TextBoxNameElementNode1_TextChanged, which applies the guards.
        /// </summary>
        private void TextBoxNameElementNode1_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxNameElementNode1_TextChanged();
        }

        private void TextBoxNameElementNode1_KeyDown(object sender, KeyEventArgs e)
        {
            if (suspendEvents) return;
            // Enter commits the same way as losing focus.
            if (e.Key == Key.Enter) TextBoxNameElementNode1_TextChanged();
        }

        private void TextBoxNameElementNode2_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxNameElementNode2_TextChanged();
        }

        private void TextBoxNameElementNode2_KeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the node 1 handler there is no suspendEvents check here, but the commit
            // method it calls checks it.
            if (e.Key == Key.Enter) TextBoxNameElementNode2_TextChanged();
        }

        private void ButtonNode1_Click(object sender, RoutedEventArgs e)
        {
            // Records the side so SetAttachment knows which node the clicked element belongs to;
            // the window is collapsed, not closed, while the model is in click-selection mode.
            _nodeKey = 1;
            _UserControlModel.ModeOfUseCurrent = ModeOfUseEnum.DefineAttachSelectingByClick;
            Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ButtonNode2_Click(object sender, RoutedEventArgs e)
        {
            _nodeKey = 2;
            _UserControlModel.ModeOfUseCurrent = ModeOfUseEnum.DefineAttachSelectingByClick;
            Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting the flag first lets Window_Closing close without the abort prompt; the
            // attachments were already written by the commits.
            ok_and_close = true;
            Close();
        }

        /// <summary>
        /// Abort the istruction to assign new elements
        /// </summary>
        private void Abort()
        {
            // Each node is left with exactly one master entry, the one read at construction,
            // whatever entries it held before.
            _nc1.MasterElements.Clear();
            _nc1.MasterElements.Add(new KeyElementTypePair(el1_old.Key, el1_old.TypeElem));
            _nc2.MasterElements.Clear();
            _nc2.MasterElements.Add(new KeyElementTypePair(el2_old.Key, el2_old.TypeElem));
        }

        private void ButtonAbort_Click(object sender, RoutedEventArgs e)
        {
            // Goes through Window_Closing, which asks before restoring.
            Close();
        }


        /// <summary>
        /// Update the attachment of the node 1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxNameElementNode1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only flags the change; the lookup waits for Enter or focus loss, so it does not run
            // on each keystroke.
            _text1modified = true;
        }

        /// <summary>
        /// Update the attachment of the node 2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxNameElementNode2_TextChanged(object sender, TextChangedEventArgs e)
        {
            _text2modified = true;
        }

        /// <summary>
        /// Update the attachment of the node 1
        /// </summary>
        private void TextBoxNameElementNode1_TextChanged()
        {
            // Returns without committing while code is updating the controls, when no valid type
            // is chosen, or when the text is unchanged since the last commit. The flag is cleared
            // before the lookup, so a failed name is not retried until the text changes again.
            if (suspendEvents) return;
            if (_type1 == ElementTypeEnum.None) return;
            if (!_text1modified) return;
            _text1modified = false;
            SetAttachmentNode1();
        }

        private void SetAttachmentNode1()
        {
            String name = TextBoxNameElementNode1.Text;

            // Exact name match within the collection of the currently chosen type only; a name
            // that exists only under another type is not found.
            var neles = _collections.GetCollection(_type1).elements.AsParallel().Cast<Element>().Where(x=>x.Name == name);
            // On a match the node's master list is replaced by a single entry for that element; if
            // several elements share the name, one of them is taken.
            if (neles.Count() > 0)
            {
                el1 = neles.First();
                TextBoxNameElementNode1.Foreground = System.Windows.Media.Brushes.White;
                _nc1.MasterElements.Clear();
                _nc1.MasterElements.Add(new KeyElementTypePair(el1.Key, el1.TypeElem));
            }
            else
            {
                // On a miss the node's MasterElements keeps its previous value; only el1 and the
                // red text show the failure.
                MessageBoxWindow.Show("Element didn't found. Please select an other one", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                TextBoxNameElementNode1.Foreground = System.Windows.Media.Brushes.Red;
                el1 = null;
            }
        }

        /// <summary>
        /// Update the attachment of the node 2
        /// </summary>
        private void TextBoxNameElementNode2_TextChanged()
        {
            if (suspendEvents) return;
            if (_type2 == ElementTypeEnum.None) return;
            if (!_text2modified) return;
            _text2modified = false;
            SetAttachmentNode2();
        }

        private void SetAttachmentNode2()
        {
            String name = TextBoxNameElementNode2.Text;

            // Same lookup as SetAttachmentNode1, on the node 2 side.
            var neles = _collections.GetCollection(_type2).elements.AsParallel().Cast<Element>().Where(x => x.Name == name);
            if (neles.Count() > 0)
            {
                el2 = neles.First();
                TextBoxNameElementNode2.Foreground = System.Windows.Media.Brushes.White;
                _nc2.MasterElements.Clear();
                _nc2.MasterElements.Add(new KeyElementTypePair(el2.Key, el2.TypeElem));
            }
            else
            {
                TextBoxNameElementNode2.Foreground = System.Windows.Media.Brushes.Red;
                MessageBoxWindow.Show("Element didn't found. Please select an other one", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                el2 = null;
            }
        }

        /// <summary>
        /// Set a new attachment
        /// </summary>
        /// <param name="ele"></param>
        internal void SetAttachment(Element ele)
        {
            // _nodeKey, set by ButtonNode1/2_Click, says which side the element is for.
            switch (_nodeKey)
            {
                case 1:
                    // Events are suspended while the type, combo and text are set, so the combo
                    // handler does not replace the element with the first one of its type.
                    suspendEvents = true;
                    _type1 = ele.TypeElem;
                    InitCombo1();
                    TextBoxNameElementNode1.Text = ele.Name;
                    suspendEvents = false;
                    // Called directly, bypassing _text1modified, so the clicked element is
                    // committed at once; it is found again by name in the collection of its type.
                    // Example: clicking a Diode named D3 sets index 2 and text D3, and node 1's
                    // master list becomes that diode's key and type.
                    SetAttachmentNode1();
                    MessageBoxWindow.Show("Modified attachment of " + _f.TypeElem + "(" + _f.Name + ") at node 1: " + ele.TypeElem + " (" + ele.Name + ")", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Shows again the window that the node button collapsed.
                    Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    suspendEvents = true;
                    _type2 = ele.TypeElem;
                    InitCombo2();
                    TextBoxNameElementNode2.Text = ele.Name;
                    suspendEvents = false;
                    SetAttachmentNode2();
                    MessageBoxWindow.Show("Modified attachment of " + _f.TypeElem + " (" + _f.Name + ") at node 2: " + ele.TypeElem + " (" + ele.Name + ")", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    // With no side chosen nothing is attached; the window is only shown again.
                    Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }
    }
}
