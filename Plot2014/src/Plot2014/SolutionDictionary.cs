using System;

namespace Plot2014
{
    /// <summary>
    /// Indexed array of points.
    /// </summary>
    internal struct SolutionDictionary : IPointArray
    {
        /// <summary>
        /// The points.
        /// </summary>
        private DatabaseStream[] points;

        /// <summary>
        /// The index.
        /// </summary>
        private int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionDictionary"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="points">The points.</param>
        internal SolutionDictionary(int index, DatabaseStream[] points)
        {
            ComponentProvider.ProcessPane(ref this, points);
            ViewSettings.ProcessPane(ref this, index);
        }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        public DatabaseStream[] Points
        {
            get { return points; }
            set { points = value; }
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
    }
}
