/*
 * Event kinds with explicit values 0 to 5, then 7 and 8; the value 6 has no member.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum EventTypeEnum
    {
        [Serialize("Yield", null, true, int.MaxValue, false, 0, false, false, false)] Yield = 0,
        /// <summary>
        /// Several member names differ in case from their Serialize strings: download versus
        /// "Download", ROT versus "Rot", and likewise reload, RUPTURE and ERR. ToString and a
        /// case-sensitive Enum.Parse therefore use the member spelling, not the attribute's.
        /// </summary>
        [Serialize("Download", null, true, int.MaxValue, false, 0, false, false, false)] download = 1,
        [Serialize("Reload", null, true, int.MaxValue, false, 0, false, false, false)] reload = 2,
        [Serialize("Rot", null, true, int.MaxValue, false, 0, false, false, false)] ROT = 3,
        [Serialize("Rupture", null, true, int.MaxValue, false, 0, false, false, false)] RUPTURE = 4,
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 5,
        [Serialize("Err", null, true, int.MaxValue, false, 0, false, false, false)] ERR = 7,

        /// <summary>
        /// Saturation event.
        /// </summary>
        [Serialize("Satur", null, true, int.MaxValue, false, 0, false, false, false)] Satur = 8
    }
}
