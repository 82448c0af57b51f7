/*
 * Lists analysis selections numbered 0 to 10 with no gaps, with None = 0 as the type's default.
 */
namespace UtilityLibrary.Tipi
{
    public enum AnalysisQuickSelectorEnum{
        None = 0,
        All = 1,
        Seismic = 2,
        SeismicX = 3,
        SeismicY = 4,
        SluStr = 5,
        SluGeo = 6, 
        Sle = 7,
        Schema = 8,
        SchemaLimit = 9,
        Modal = 10
    }
}
