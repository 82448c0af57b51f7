/*
 * Enumerates None plus the four basic arithmetic operations as choices.
 */
namespace IDEcontrols.CustomStandard
{
    public enum MathOperation
    {
        None,
        Add,
        Subtract,
        Multiply,
        Divide,
    }
}
