using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace XNALibrary
{
    /// <summary>
    /// Custom event arguments for the GraphicsDeviceControl.Initialize event.
    /// </summary>
    public class GraphicsDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// The device handed to Initialize handlers; only the constructor sets it.
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; private set; }


        public GraphicsDeviceEventArgs(GraphicsDevice device)
        {
            GraphicsDevice = device;
        }
    }
}
