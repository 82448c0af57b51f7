namespace Plot2014
{
    /// <summary>Two-dimensional point.</summary>
    internal interface DatabaseStream
    {
        double X { get; set; }
        double Y { get; set; }
    }

    /// <summary>Pair of points.</summary>
    internal interface ConnectionTree
    {
        DatabaseStream P { get; set; }
        DatabaseStream Q { get; set; }
        int Index { get; set; }
    }
}
