using System;
using UtilityLibrary.Tipi;

namespace ExcelLibrary.Excel
{
    /// <summary>
    /// Definisce un'intestazione ed il relativo tipo da esportare in un file Excel
    /// </summary>
    public class ExcelHeader
    {
        /// <summary>
        /// Nome dell'intestazione
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// Tipo di cella da riportare sul file Excel
        /// </summary>
        public ExcelHeaderTypeEnum Type { get; set; }
        /// <summary>
        /// Nuova intestazione
        /// </summary>
        /// <param name="Header">Nome dell'intestazione</param>
        /// <param name="Type">Tipo di cella da riportare sul file Excel</param>
        public ExcelHeader(string Header, ExcelHeaderTypeEnum Type = ExcelHeaderTypeEnum.String)
        {
            // Type defaults to String when omitted.
            this.Header = Header;
            this.Type = Type;
        }
    }
}
