using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TypeBeamEnum
    {
        /// <summary>
        /// DB is 0 and is the default. The others count on: SDB 1 up to SDBH3 4.
        /// </summary>
        [Serialize("DB", null)]
        DB = 0,
        [Serialize("SDB", null)]
        SDB,
        [Serialize("SDBH", null)]
        SDBH,
        [Serialize("SDBH2", null)]
        SDBH2,
        [Serialize("SDBH3", null)]
        SDBH3
    }
}
