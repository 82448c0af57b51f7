namespace UtilityLibrary.Combinatorics
{
    /// <summary>
    /// Picks whether the generated subsets may repeat elements. For 5 items taken 2 at a time, that
    /// gives 10 subsets without repetition and 15 with repetition.
    /// </summary>
    public enum GenerateOption
    {
        // Only subsets that don't contain repetition e.g. { { 1, 2 }, { 1, 3 }, { 1, 4 }, { 1, 5 }, { 2, 3 }, { 2, 4 }, { 2, 5 }, { 3, 4 }, { 3, 5 }, { 4, 5 } }.
        WithoutRepetition,

        // Include all subsets, also the ones with repetition e.g. { { 1, 2 }, { 1, 3 }, { 1, 4 }, { 1, 5 }, { 2, 2 }, { 2, 3 }, { 2, 4 }, { 2, 5 }, { 3, 3 }, { 3, 4 }, { 3, 5 }, { 4, 4 }, { 4, 5 }, { 5, 5 } }.
        WithRepetition,
    }
}
