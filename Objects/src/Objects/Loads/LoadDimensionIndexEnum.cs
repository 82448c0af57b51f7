namespace Objects.Loads
{
    /// <summary>
    /// Index into LoadTemplate.D, the four extents of the vehicle a template describes, in the
    /// order of D1 to D4: forward X, left Y, back X, right Y.
    /// </summary>
    public enum LoadDimensionIndexEnum
    {
        Avanti = 0,
        Sinistra = 1,
        Indietro = 2,
        Destra = 3
    }
}
