/*
 * Hides a property control, refreshes it from a stored model and shows it again. TryRefresh does
 * this at once; StartThread waits one second and raises ElapsedThread, whose handler queues the
 * same Refresh on the control's dispatcher. Both paths use the fields TryRefresh sets, so it must
 * run first.
 */
using System;
using System.Threading;
using System.Windows;
using ModelLibrary;
using System.Windows.Threading;

namespace IDEcontrols.PropertyControl
{
    public class PropertyControlManager
    {
        public delegate void ElapsedThreadEventHandler(object sender, EventArgs e);

        public event ElapsedThreadEventHandler ElapsedThread;

        private Thread _thread;

        private Model _model;

        private ContainPropertyControl _propertyControl;

        public PropertyControlManager()
        {
            // Subscribing here keeps ElapsedThread non-null, so raising it in StartThread does not
            // throw.
            ElapsedThread += PropertyControlManager_ElapsedThread;
        }

        public void TryRefresh(ref Model model,ContainPropertyControl propertyControl)
        {
            _model = model;
            _propertyControl = propertyControl;
            _propertyControl.Visibility = Visibility.Hidden;
            Refresh();
        }

        private void StartThread()
        {
            Thread.Sleep(1*1000);
            ElapsedThread(this, EventArgs.Empty);
        }

        private void PropertyControlManager_ElapsedThread(object sender, EventArgs e)
        {
            try
            {
                // BeginInvoke is needed because the control belongs to its dispatcher thread, not
                // the thread that slept.
                _propertyControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal,new NoArgDelegate(Refresh));
            }
            catch { }
            
        }

        private void Refresh()
        {
           _propertyControl.Refresh(ref _model);
            _propertyControl.Visibility = Visibility.Visible;
        }

        private delegate void NoArgDelegate();
    }
}
