using System;

using TeltaZo;
using UtilityLibrary.Tipi;
using UtilityLibrary;

using ModelLibrary;

namespace Objects.Analyses
{
    /// <summary>
    /// One stage step: at a given time, adds, removes or changes the material of one or two element
    /// groups.
    /// </summary>
    [Serializable()]
    public class StageDefinition
    {
        public enum OperationEnum
        {
            [Serialize(Name = "AddElements")]
            AddElements,
            [Serialize(Name = "RemoveElements")]
            RemoveElements,
            [Serialize(Name = "ChangeMaterial")]
            ChangeMaterial
        }

		
        /// <summary>
        /// Tells whether GroupKey1 and GroupKey2 name macroelement sets or interface sets.
        /// </summary>
        public enum TypeObjectEnum
        {
            [Serialize(Name = "MacroElement")]
            MacroElement,

            [Serialize(Name = "Interface")]
            Interface,

            /// <summary>
            /// Quad stage objects.
            /// </summary>
            [Serialize(Name = "Quad")]
            Quad = 2
        }

        /// <summary>
        /// Key of the Macroelement sets or interfaces sets:
        /// negative: referred to interfaces
        /// positive: referred to macroelements
        /// </summary>
        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "GroupKey1")]
        public int GroupKey1 { get; set; }

        /// <summary>
        /// Key of the Macroelement sets or interfaces sets:
        /// negative: referred to interfaces
        /// positive: referred to macroelements
        /// </summary>
        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "GroupKey2")]
        public int GroupKey2 { get; set; } = -1;

        /// <summary>
        /// Display name looked up in the model templates on every read; "-" when the key is not a
        /// template key.
        /// </summary>
        public string GroupName1
        {
            get
            {
                if (!Model.GetIstance().Collections.Templates.ContainsKey(GroupKey1))
                    return "-";
                return Model.GetIstance().Collections.Templates[GroupKey1].Name;
            }
        }

        /// <summary>
        /// Same lookup as GroupName1; with the default GroupKey2 of -1 it shows "-" unless a
        /// template is keyed -1.
        /// </summary>
        public string GroupName2
        {
            get
            {
                if (!Model.GetIstance().Collections.Templates.ContainsKey(GroupKey2))
                    return "-";
                return Model.GetIstance().Collections.Templates[GroupKey2].Name;
            }
        }

        /// <summary>
        /// Name of the template keyed by MaterialKey, or "-" when no such template exists.
        /// </summary>
        public string Material
        {
            get
            {
                if (!Model.GetIstance().Collections.Templates.ContainsKey(MaterialKey))
                    return "-";
                return Model.GetIstance().Collections.Templates[MaterialKey].Name;
            }
        }

        /// <summary>
        /// Time instant
        /// </summary>
        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "Time")]
        public float Time { get; set; }


        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "TypeObject")]
        public StageDefinition.TypeObjectEnum TypeObject { get; set; }

        /// <summary>
        /// Can be:
        /// 0: the materials of the element specified by the parameter GroupKey are added to the
        /// initial parameter's configuration. The initial configuration has no material associated
        /// 1: the materials of the element specified by the parameter GroupKey are removed to the
        /// initial parameter's configuration
        /// 2: the material of the element specified by the parameter GroupKey is set. No initial material is needed.
        /// </summary>
        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "Operation")]
        public StageDefinition.OperationEnum Operation { get; set; } = OperationEnum.ChangeMaterial;

   
        /// <summary>
        /// Template key of the material used by the operation; it is shown through Material.
        /// </summary>
        [SavedToDb("dbo.StageDefinitions")]
        [Serialize(Name = "MaterialKey")]
        public int MaterialKey { get; set; }

        public StageDefinition()
        {

        }

        public static StageDefinition Clone(StageDefinition source)
        {
            return Clone<StageDefinition>(source);
        }

        /// <summary>
        /// Returns a shallow copy: value fields are copied, but reference fields are shared with
        /// the source.
        /// </summary>
        private static T Clone<T>(T source) where T : StageDefinition
        {
            // Always passes for StageDefinition, which is marked serializable; the check only
            // matters for subclasses without the attribute.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // A null object simply returns the default for that object
            if (object.ReferenceEquals(source, null))
            {
                // A null source returns null rather than throwing.
                return default(T);
            }

            StageDefinition item = source;
            return (T)item.MemberwiseClone();
        }
    }
}
