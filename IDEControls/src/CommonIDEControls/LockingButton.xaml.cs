/*
 * Toggle button that switches between a locked and an unlocked look and reports each change
 * through RaiseStatusHandler. Two flags, open and closed, are always set as opposites, and the
 * control starts closed. A click flips the state. SetCustomStatus forces a given state and raises
 * the event even when the state does not change. In every event, Azione.Stato is true for unlocked
 * and false for locked, matching CurrentState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilityLibrary;

namespace CommonIDEControls
{
    public partial class LockingButton : UserControl
    {
        /// <summary>
        /// True means unlocked. Always the inverse of closed.
        /// </summary>
        private bool open;
        private bool closed;
        private ModalitaBottone _modalita;

        public event RaiseStatus RaiseStatusHandler;
        public delegate void RaiseStatus(object sender, RaiseStatusEventArgs e);

        public class RaiseStatusEventArgs : EventArgs
        {
            public ActionToDo Azione { get; set; }
        }
        public class ActionToDo
        {
            public bool Stato { get; set; }
        }
        public LockingButton()
        {
            InitializeComponent();
            open = false;
            closed = true;
        }
        public int Modalita
        {
            // Casts any int to the enum without a range check: 0 is Lock, 1 is
            // CoefficientiCorrettivo, and other values are stored as they are.
            set { _modalita = (ModalitaBottone)value; }
        }
        public bool CurrentState
        {
            // Reports the unlocked flag, so false means locked.
            get { return open; }
        }
        /// <summary>
        /// Both branches update the icon's brush and geometry before notifying subscribers, so
        /// handlers see the new look.
        /// </summary>
        public void SetCustomStatus(bool state)
        {
            ActionToDo action = new ActionToDo();
            if (state == true)
            {
                open = true;
                closed = false;
                Path_Lock_Unlock.Fill = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString("#ffff0000");
                Path_Lock_Unlock.Data = (PathGeometry)this.FindResource("botton_Unlock");
                action.Stato = state;
                RaiseStatusEventArgs ev = new RaiseStatusEventArgs();
                ev.Azione = action;
                RaiseStatusHandler?.Invoke(this, ev);
            }
            else
            {
                open = false;
                closed = true;
                RaiseStatusEventArgs ev = new RaiseStatusEventArgs();
                // The args hold a reference to action, so setting Stato on the next line still
                // reaches the handler.
                ev.Azione = action;
                action.Stato = state;
                Path_Lock_Unlock.Fill = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString("#ffd9d9d9");
                Path_Lock_Unlock.Data = (PathGeometry)this.FindResource("botton_Lock");
                RaiseStatusHandler?.Invoke(this, ev);
            }
        }
        public void SetWidth(int w)
        {
            button1.Width = w;
        }
        public void SetHeight(int h)
        {
            button1.Height = h;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Takes a monitor on button1 around the whole toggle and notification.
            lock (button1)
            {
                ActionToDo action = new ActionToDo();
                if (open == true && closed == false)
                {
                    open = false;
                    closed = true;
                    Path_Lock_Unlock.Fill = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString("#FFd9d9d9");
                    Path_Lock_Unlock.Data = (PathGeometry)this.FindResource("botton_Lock");
                    action.Stato = false;
                    RaiseStatusEventArgs ev = new RaiseStatusEventArgs();
                    ev.Azione = action;
                    RaiseStatusHandler?.Invoke(this, ev);

                }
                else
                {
                    // Because of this nested check, a click changes nothing if the two flags ever
                    // agree.
                    if (open == false && closed == true)
                    {
                        open = true;
                        closed = false;
                        Path_Lock_Unlock.Fill = CustomConverter.GetSystemWindowsMediaBrushFromHtmlString("#FFFF0000");
                        Path_Lock_Unlock.Data = (PathGeometry)this.FindResource("botton_Unlock");
                        action.Stato = true;
                        RaiseStatusEventArgs ev = new RaiseStatusEventArgs();
                        ev.Azione = action;
                        RaiseStatusHandler?.Invoke(this, ev);
                    }
                }
            }
        }
        private enum ModalitaBottone
        {
            Lock,
            CoefficientiCorrettivo
        }
    }
}
