using System;
using System.Globalization;
using Plot2014;

namespace TeltaZo
{
    /// <summary>
    /// Represents a matrix. A matrix is an array of numbers organized into rows and columns.
    /// </summary>
    public class Matrix : IDisposable
    {
        /// <summary>
        /// Matrix values.
        /// </summary>
        private double[] data;

        /// <summary>
        /// The no. of rows.
        /// </summary>
        private int rows;

        /// <summary>
        /// The no. of cols;
        /// </summary>
        private int columns;

        /// <summary>
        /// Creates a new 0x0 matrix.
        /// </summary>
        public Matrix()
        {
            // A 0x0 matrix has zero rows, zero columns and no cells.
            Initialize(0, 0);
        }

        /// <summary>
        /// Creates a new matrix which has valued all 0.
        /// </summary>
        /// <param name="_nRow">the rows count.</param>
        /// <param name="_nCol">the columns count.</param>
        public Matrix(int _nRow, int _nCol)
        {
            Initialize(_nRow, _nCol);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="obj">The matrix to copy.</param>
        public Matrix(Matrix obj)
        {
            // Copies the size first, then each cell, so the new matrix does not share storage with
            // obj.
            Initialize(obj.RowCount, obj.ColumnCount);
            int n = obj.RowCount * obj.ColumnCount;
            for (int i = 0; i < n; ++i)
            {
                data[i] = obj.data[i];
            }
        }

        /// <summary>
        /// Resets all matrix cells to 0.
        /// </summary>
        public virtual void Clear()
        {
            int n = RowCount * ColumnCount;
            for (int i = 0; i < n; ++i)
            {
                data[i] = 0;
            }
        }

        /// <summary>
        /// Assigns the specified matrices.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void Assign(Matrix obj)
        {
            // Replaces both the size and the contents. Any previous storage is dropped.
            Initialize(obj.RowCount, obj.ColumnCount);
            int n = obj.RowCount * obj.ColumnCount;
            for (int i = 0; i < n; ++i)
            {
                data[i] = obj.data[i];
            }
        }

        /// <summary>
        /// Check if obj is a matrix having same values.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if the values are equal.</returns>
        public override bool Equals(object obj)
        {
            // The exact runtime types must match, so a subclass instance never equals a base
            // Matrix.
            if (obj == null || !obj.GetType().Equals(GetType()))
            {
                return false;
            }

            Matrix m1 = this;
            Matrix m2 = (Matrix)obj;
            if (m1.RowCount != m2.RowCount || m1.ColumnCount != m2.ColumnCount || m1.data.Length != m2.data.Length)
            {
                return false;
            }

            for (int i = 0; i < data.Length; ++i)
            {
                // Cells are compared through a tolerance helper applied to their difference, not
                // with ==.
                if (!ToolboxOptions.ProcessPane(m1.data[i] - m2.data[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Equals uses a tolerance, so two matrices that compare equal may still differ
            // slightly in their cells.
            return DriveStream.ProcessPane(this);
        }

        /// <summary>
        /// Gets the matrix values as <see cref="System.Double[]"/>.
        /// </summary>
        public double[] values
        {
            // Returns the internal array, so writes through it change this matrix.
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with
        /// freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the human readable string representation of this instance.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            string sRes = string.Format(CultureInfo.InvariantCulture, SolutionResolver.ProcessPane(740), RowCount, ColumnCount);
            for (int i = 0; i < RowCount; ++i)
            {
                sRes += SolutionResolver.ProcessPane(763);
                for (int j = 0; j < ColumnCount; ++j)
                {
                    if (j > 0)
                    {
                        sRes += SolutionResolver.ProcessPane(772);
                    }

                    sRes += DatabaseConverter.ProcessPane(AssistantConverter.ProcessPane(this, i, j), false);
                }

                sRes += SolutionResolver.ProcessPane(775);
            }

            return sRes;
        }

        /// <summary>
        /// Initializes the specified n row.
        /// </summary>
        /// <param name="_nRow">The n row.</param>
        /// <param name="_nCol">The n col.</param>
        private void Initialize(int _nRow, int _nCol)
        {
            // If either dimension is zero or negative, both become 0 and the matrix is 0x0.
            if (_nRow > 0 && _nCol > 0)
            {
                rows = _nRow;
                columns = _nCol;
                this.data = PaneContext.ProcessPane(rows * columns);
            }
            else
            {
                rows = 0;
                columns = 0;
                this.data = LineScope.generatorDisposed;
            }
        }

        /// <summary>
        /// Gets or sets the value at the specified indeces.
        /// </summary>
        /// <param name="iRow">Row index.</param>
        /// <param name="iCol">Colummn index.</param>
        public double this[int iRow, int iCol]
        {
            // Cells are stored row by row. With 3 columns, cell [1,2] is at index 1*3+2 = 5.
            // Indices are not range-checked against rows.
            get { return data[iRow * columns + iCol]; }
            set { data[iRow * columns + iCol] = value; }
        }

        /// <summary>
        /// Gets the no. of rows.
        /// </summary>
        private int RowCount
        {
            get { return rows; }
        }

        /// <summary>
        /// Gets the no. of cols.
        /// </summary>
        private int ColumnCount
        {
            get { return columns; }
        }
    }
}
