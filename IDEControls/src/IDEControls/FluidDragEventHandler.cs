/*
 * Declares the handler signature shared by all three fluid-drag events.
 */
namespace IDEcontrols
{
    public delegate void FluidDragEventHandler(object sender, FluidDragEventArgs e);
}
