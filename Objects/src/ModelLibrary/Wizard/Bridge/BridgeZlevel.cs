/*
 * Pairs an abscissa X with a level Z, each tied to a dbo.BridgeZlevel column and a serialized
 * name; the parameterless constructor leaves both at 0.
 */
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    public class BridgeZlevel
    {
        [IndexDb(true)]
        [SavedToDb("dbo.BridgeZlevel")]
        [Serialize("Key", null, true)]
        public int Key { get; set; }

        [SavedToDb("dbo.BridgeZlevel")]
        [Serialize("X", null, true)]
        public float X { get; set; }

        [SavedToDb("dbo.BridgeZlevel")]
        [Serialize("Z", null, true)]
        public float Z { get; set; }

        public BridgeZlevel()
        {
        }

        public BridgeZlevel(float x, float z)
        {
            X = x;
            Z = z;
        }
    }
}
