namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Describes one toolbar entry. CanIUse and IsDefault default to false, because a struct is
    /// zero-initialised.
    /// </summary>
    public struct ToolBarVoice
    {
        /// <summary>
        /// Nome della voce nella toolbar
        /// </summary>
        public string Nome { get; set; }

        /// <summary>
        /// Path del file di icona
        /// </summary>
        public string PathIco { get; set; }

        /// <summary>
        /// Define the toolTip to visualize
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Define if I could use the tool bar Voice
        /// </summary>
        public bool CanIUse { get; set; }

        /// <summary>
        /// Define the proper mode Of Use
        /// </summary>
        public ModeOfUseEnum ModeOfUse { get; set; }

        /// <summary>
        /// Define if the Voice is de Default one
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
