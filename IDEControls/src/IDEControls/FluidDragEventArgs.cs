/*
 * Event data holding two read-only points given at construction, exposed as Position and
 * PositionInParent.
 */
using System;
using System.Windows;

namespace IDEcontrols
{
    public class FluidDragEventArgs : EventArgs
    {
        Point position;
        Point positionInParent;

        public Point Position
        {
            get { return position; }
        }

        public Point PositionInParent
        {
            get { return positionInParent; }
        }

        public FluidDragEventArgs(Point posSelf, Point posParent)
        {
            position = posSelf;
            positionInParent = posParent;
        }
    }
}
