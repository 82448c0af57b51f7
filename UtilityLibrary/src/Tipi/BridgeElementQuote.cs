/*
 * Dimensions of a bridge element are numbered 0 to 17 in order, with none = 18 after the last. The
 * default value is therefore H, not none.
 */
namespace UtilityLibrary.Tipi
{
    public enum BridgeElementQuote
    {
                H = 0, w1 = 1, w2 = 2, w3 = 3, b1 = 4, b2 = 5, b3 = 6, Hf = 7, b1f = 8, b3f = 9, w1f = 10, w3f = 11,
                Hsp1 = 12, Hsp2 = 13, TreinfTopLeft = 14, TreinfTopRight = 15, TreinfBotLeft = 16, TreinfBotRight = 17,
                none = 18
    }
}
