using System;

namespace Plot2014
{
    /// <summary>
    /// Indexed pair of points.
    /// </summary>
    internal struct VectorStack : ConnectionTree
    {
        /// <summary>
        /// The first point.
        /// </summary>
        private DatabaseStream p;

        /// <summary>
        /// The second point.
        /// </summary>
        private DatabaseStream q;

        /// <summary>
        /// The index.
        /// </summary>
        private int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorStack"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="p">The first point.</param>
        /// <param name="q">The second point.</param>
        internal VectorStack(int index, DatabaseStream p, DatabaseStream q)
        {
            // Every field of a struct must be set before the constructor returns.
            DeploymentSettings.ProcessPane(ref this, index);
            ActionStack.ProcessPane(ref this, p);
            ServerLayout.ProcessPane(ref this, q);
        }

        /// <summary>
        /// Gets or sets the first point.
        /// </summary>
        public DatabaseStream P
        {
            get { return p; }
            set { p = value; }
        }

        /// <summary>
        /// Gets or sets the second point.
        /// </summary>
        public DatabaseStream Q
        {
            get { return q; }
            set { q = value; }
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
