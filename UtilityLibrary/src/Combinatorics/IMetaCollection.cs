namespace UtilityLibrary.Combinatorics
{
    using System.Collections;
    using System.Collections.Generic;

    // Collections created by the CollectionBuilder implement this IMetaCollection interface.
    // IMetaCollection is a supercharged IEnumerable.
    internal interface IMetaCollection<T> : IEnumerable<IList<T>>
    {
        // Count of subsets. (Will return negative value if the result extends beyond the limits a long datatype can express.)
        long Count { get; }

        // Specifies whether the subsets contain repetition or not.
        GenerateOption Type { get; }

        // Specifies the upper k-tuple, the maximum number of elements in each subset.
        int UpperIndex { get; }

        // Specifies the lower k-tuple, the minimum number of elements in each subset.
        int LowerIndex { get; }
    }
}
