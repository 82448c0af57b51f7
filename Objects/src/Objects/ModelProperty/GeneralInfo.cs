/*
 * Holds the author's and company's contact details: name, company, postal address, email and
 * telephone. Each is a string property marked with SavedToDb for the GeneralInfo table.
 */
using System;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable, SqlClassTypeAttribute(typeof(SqlClassiAttribute_ModelProperty))]
    public class GeneralInfo
    {
        /// <summary>
        /// Author and Society read and write explicit backing fields. The address and contact
        /// properties below are auto-properties with no DefaultVal, so they start as null.
        /// </summary>
        [SavedToDb(DbTable.GeneralInfo)]
        public string Author { get => _autore; set => _autore = value; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string Society { get => _societa; set => _societa = value; }

        //indirizzo
        [SavedToDb(DbTable.GeneralInfo)]
        public string Country { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string Region { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string Province { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string City { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string Address { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string CAP { get; set; }

        [SavedToDb(DbTable.GeneralInfo)]
        public string Email { get; set; }
        [SavedToDb(DbTable.GeneralInfo)]
        public string Tel { get; set; }
        private string _nome;
        private string _autore;
        private string _societa;
        private string _commento;
    }
}
