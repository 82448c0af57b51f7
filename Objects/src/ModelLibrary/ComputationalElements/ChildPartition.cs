namespace ModelLibrary.ComputationalElements
{
    /// <summary>
    /// A partition nested in another one: its parent builds it from a child group in SetPartition,
    /// and condenses it onto its parent-boundary degrees of freedom.
    /// </summary>
    public class ChildPartition : Partition
    {
    }
}
