/*
 * Internal class with only an empty constructor; it holds no state.
 */
namespace IDEcontrolsLibrary
{
    class InputDefaultValues
    {
        public InputDefaultValues()
        {

        }
    }
}
