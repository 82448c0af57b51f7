/*
 * Span dimensions take 0 to 7 with none = 8, and the default value is L.
 */
namespace UtilityLibrary.Tipi
{
    public enum BridgeSpanQuote
    {
                L = 0, f = 1, Tb = 2, Tt = 3, angle = 4, S1 = 5, S2 = 6, Treinf = 7, none = 8
    }
}
