/*
 * Lets a control publish the begin, move and end phases of a fluid drag.
 */
namespace IDEcontrols
{
    public interface IFluidDrag
    {
        event FluidDragEventHandler BeginFluidDrag;
        event FluidDragEventHandler OnFluidDrag;
        event FluidDragEventHandler EndFluidDrag;
    }
}
