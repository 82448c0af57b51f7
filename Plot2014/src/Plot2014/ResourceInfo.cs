namespace Plot2014
{
using SharpGL;

    /// <summary>
    /// Indexed two-dimensional point.
    /// </summary>
    internal struct ResourceInfo : DatabaseStream
    {
        /// <summary>
        /// The index.
        /// </summary>
        private int pointIndex;

        /// <summary>
        /// The X coordinate.
        /// </summary>
        private double x;

        /// <summary>
        /// The Y coordinate.
        /// </summary>
        private double y;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceInfo" /> class.
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        internal ResourceInfo(double x, double y)
            : this(-1, x, y)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceInfo" /> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        internal ResourceInfo(int index, double x, double y)
        {
            ClientTable.ProcessPane(ref this, index);
            TemplateContext.ProcessPane(ref this, x);
            ImageService.ProcessPane(ref this, y);
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int index
        {
            get { return pointIndex; }
            set { this.pointIndex = value; }
        }

        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Returns the string representation of this point.
        /// </summary>
        public override string ToString()
        {
            // The text is built from a format string taken from resource 725.
            return DialogDesigner.ProcessPane(SolutionResolver.ProcessPane(725), ControlHelper.ProcessPane(ref this),
                StubTable.ProcessPane(ref this));
        }
    }
}
