/*
 * Enumerates selectable math operations: None, arithmetic, powers, Sqrt and PiGreco.
 */
namespace CommonIDEControls.CustomStandard
{
    public enum MathOperation
    {
        None,
        Add,
        Subtract,
        Multiply,
        Divide,
        Pow,
        Pow2,
        Sqrt,
        PiGreco,
    }
}
