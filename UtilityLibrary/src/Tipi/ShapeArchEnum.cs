using TeltaZo;

namespace UtilityLibrary.Tipi
{
    // sincronizzato con LorvemexShape
    public enum ShapeArchEnum
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named shape. An unset field must
        /// be checked before use.
        /// </summary>
        [Serialize("Ellipse", null)]
        Ellipse = 1,
        [Serialize("Parabolic", null)]
        Parabolic = 2,
        [Serialize("Gothic", null)]
        Gothic = 3,

        /// <summary>
        /// 4 on: circular, basket-handle, shaped and broken arches.
        /// </summary>
        [Serialize("CircularArc", null)] CircularArc = 4,
        [Serialize("basketball", null)] basketball = 5,
        [Serialize("Sagomata", null)] Sagomata = 6,
        [Serialize("Spezzata", null)] Spezzata = 7
    }
}
