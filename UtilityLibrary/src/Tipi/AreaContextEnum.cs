using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 and 1 are stored, so keep the order.
    /// </summary>
    public enum AreaContextEnum
    {
        [Serialize]
        IsolatedBuilding,
        [Serialize]
        AggregateBuilding,

        /// <summary>
        /// 2: the hatched (tratteggio) context, Soil's default.
        /// </summary>
        [Serialize] tratteggio = 2
    }
}
