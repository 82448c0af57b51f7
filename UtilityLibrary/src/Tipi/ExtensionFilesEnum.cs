namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// File extensions, written exactly as the member names with no Serialize labels. Renaming a
    /// member changes the extension text.
    /// </summary>
    public enum ExtensionFilesEnum
    {
        accdb,
        xls,
        xlsx,

        /// <summary>
        /// No extension given.
        /// </summary>
        Undefined = 3
    }
}
