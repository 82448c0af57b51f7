namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Boundary indices of a bridge elevation, as passed to Elevations.GetZ / Elevation.GetZ.
    /// Impalcato (the deck) is boundary 3, the top level that Elevations.GetZ(X1) reads.
    /// </summary>
    public enum ElevationsEnum
    {
        Impalcato = 3
    }
}
