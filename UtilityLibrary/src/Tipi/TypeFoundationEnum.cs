namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Nessuno is 0, so an unset field means no foundation. Deformabile is 2.
    /// </summary>
    public enum TypeFoundationEnum
    {
        /// <summary>
        /// Fondazione Nessuna
        /// </summary>
        Nessuno,
        /// <summary>
        /// Fondazione Rigida
        /// </summary>
        Rigido,
        /// <summary>
        /// Fondazione Deformabile
        /// </summary>
        Deformabile
    }
}
