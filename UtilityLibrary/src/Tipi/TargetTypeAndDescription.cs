namespace UtilityLibrary.Tipi
{
    public struct TargetTypeAndDescription
    {
        /// <summary>
        /// The target this description refers to.
        /// </summary>
        public TargetType Target { get; set; }

        // Contains description or parameter name
        public string Descrizione { get; set; }
    }
}
