/*
 * Declares a matrix type that adds only a parameterless constructor to MatrixBase.
 */
namespace MatrixManager
{
    public class DenseMatrix : MatrixBase
    {
        public DenseMatrix()
        { }
    }
}
