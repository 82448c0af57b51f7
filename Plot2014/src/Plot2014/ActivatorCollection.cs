using System;
using System.Collections.Generic;

namespace Plot2014
{
    /// <summary>
    /// Indexed sequence of points.
    /// </summary>
    internal struct ActivatorCollection : IPointSequence
    {
        /// <summary>
        /// The index.
        /// </summary>
        private int index;

        /// <summary>
        /// The points.
        /// </summary>
        private IEnumerable<DatabaseStream> points;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivatorCollection"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="points">The points.</param>
        internal ActivatorCollection(int index, IEnumerable<DatabaseStream> points)
        {
            StreamDesigner.ProcessPane(ref this, points);
            RegistrySet.ProcessPane(ref this, index);
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        public IEnumerable<DatabaseStream> Points
        {
            get { return points; }
            set { points = value; }
        }
    }
}
