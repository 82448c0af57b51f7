/*
 * An empty class whose only constructor takes no arguments and does nothing.
 */
namespace Objects
{
    public class BridgeBaseElement
    {
        public BridgeBaseElement()
        {

        }
    }
}
