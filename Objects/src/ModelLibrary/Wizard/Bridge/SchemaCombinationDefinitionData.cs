/*
 * Links a limit-state combination type to a schema, storing the schema's Key and name with it in
 * dbo.SchemaCombinationDefinitionData and through TeltaZo serialization.
 */
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
namespace ModelLibrary.Wizard.Bridge
{
    [Serializable()]
    public class SchemaCombinationDefinitionData
    {
        /// <summary>
        /// Indice
        /// </summary>
        [SavedToDb("dbo.SchemaCombinationDefinitionData")]
        [IndexDb(true)]
        [TeltaZo.Serialize("Key")]
        public int Key { get; set; }

        /// <summary>
        /// Tipo della combinazioni
        /// </summary>
        [SavedToDb("dbo.SchemaCombinationDefinitionData")]
        [TeltaZo.Serialize("TypeCombination")]
        public UtilityLibrary.Tipi.LimitStateEnum TypeCombination { get; set; }

        /// <summary>
        /// Riferimento allo schema
        /// </summary>
        [SavedToDb("dbo.SchemaCombinationDefinitionData")]
        [TeltaZo.Serialize("Schema")]
        public int Schema { get; set; }

        /// <summary>
        /// Nome dello schema 
        /// </summary>
        [SavedToDb("dbo.SchemaCombinationDefinitionData")]
        [TeltaZo.Serialize("SchemaName")]
        public string SchemaName { get; set; }

        /// <summary>
        /// Text of TypeCombination from Enum.ToString, the member name or the number for an
        /// undefined value; it is read-only and carries no persistence attributes.
        /// </summary>
        public string TypeCombinationName
        {
            get
            {
                return TypeCombination.ToString();
            }
        }
    }
}
