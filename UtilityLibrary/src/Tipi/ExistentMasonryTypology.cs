/*
 * Masonry typologies numbered only with negative values, -1 to -19 without gaps. Members ending in
 * NTC08 take -1 to -11 and those ending in NTC18 take -12 to -19. No member is 0, so
 * default(ExistentMasonryTypology) names no typology, fails Enum.IsDefined and prints as "0".
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Enum.GetValues orders by unsigned value, and -19 is the smallest as unsigned, so it returns
    /// these members in reverse declaration order, with the NTC18 members first and
    /// MuraturaPietrameDisordinataNTC08 last.
    /// </summary>
    public enum ExistentMasonryTypology
    {
        /// <summary>
        /// Moving to the next member in declaration order means subtracting 1, e.g. from -1 to -2,
        /// so stepping through the members by adding 1 runs backwards.
        /// </summary>
        [Serialize("MuraturaPietrameDisordinataNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaPietrameDisordinataNTC08 = -1,
        [Serialize("MuraturaConciSbozzatiNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaConciSbozzatiNTC08 = -2,
        [Serialize("MuraturaPietraSpaccoNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaPietraSpaccoNTC08 = -3,
        [Serialize("MuraturaConciPietraTeneraNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaConciPietraTeneraNTC08 = -4,
        [Serialize("MuraturaBlocchiLapideiNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlocchiLapideiNTC08 = -5,
        [Serialize("MuraturaMattoniPieniNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaMattoniPieniNTC08 = -6,
        [Serialize("MuraturaMattoniSemipieniNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaMattoniSemipieniNTC08 = -7,
        [Serialize("MuraturaBlocchiLateriziSemipieniNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlocchiLateriziSemipieniNTC08 = -8,
        [Serialize("MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08 = -9,
        [Serialize("MuraturaBlocchiCalcestruzzoNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlocchiCalcestruzzoNTC08 = -10,
        [Serialize("MuraturaBlcocchiCalcestruzzoSemipieniNTC08", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlcocchiCalcestruzzoSemipieniNTC08 = -11,
        /// <summary>
        /// The NTC18 run is not a fixed shift of the NTC08 run. PietrameDisordinata goes from -1 to
        /// -12, 11 apart, but MattoniPieni goes from -6 to -18, 12 apart, so the two sets can only
        /// be paired by name.
        /// </summary>
        [Serialize("MuraturaPietrameDisordinataNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaPietrameDisordinataNTC18 = -12,
        [Serialize("MuraturaConciSbozzatiNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaConciSbozzatiNTC18 = -13,
        [Serialize("MuraturaPietraSpaccoNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaPietraSpaccoNTC18 = -14,
        [Serialize("MuraturaIrregolarePietraTeneraNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaIrregolarePietraTeneraNTC18 = -15,
        [Serialize("MuraturaConciRegolariPietraTeneraNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaConciRegolariPietraTeneraNTC18 = -16,
        [Serialize("MuraturaBlocchiLapideiNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaBlocchiLapideiNTC18 = -17,
        [Serialize("MuraturaMattoniPieniNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaMattoniPieniNTC18 = -18,
        [Serialize("MuraturaMattoniSemipieniNTC18", null, true, int.MaxValue, false, 0, false, false, false)] MuraturaMattoniSemipieniNTC18 = -19,
        
    }
}
