/*
 * Holds a serializable record that links a load condition to a load function, each referenced by
 * both key and name. It also stores a scale factor and a ParentKey. Its attributes name the table
 * dbo.DynamicLoads. The static Clone returns null for a null source and otherwise a shallow
 * MemberwiseClone.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.Analyses
{
    [Serializable()]
    public class DynamicLoad
    {
        /// <summary>
        /// Key and ParentKey are the only two properties marked IndexDb(true).
        /// </summary>
        [SavedToDb("dbo.DynamicLoads"), Serialize("Key"), IndexDb(true)]
        public int Key { get;  set; }

        [SavedToDb("dbo.DynamicLoads"), IndexDb(true), Serialize("ParentKey")]
        public int ParentKey { get;  set; }

        [SavedToDb("dbo.DynamicLoads"), Serialize("LoadConditionName")]
        public string LoadConditionName { get; set; }

        [SavedToDb("dbo.DynamicLoads"), Serialize("LoadConditionKey")]
        public int LoadConditionKey { get; set; }

        [SavedToDb("dbo.DynamicLoads"), Serialize("ScaleFactor")]
        public float ScaleFactor { get; set; }

        [SavedToDb("dbo.DynamicLoads"), Serialize("LoadFunctionName")]
        public string LoadFunctionName { get; set; }

        [SavedToDb("dbo.DynamicLoads"), Serialize("LoadFunctionKey")]
        public int LoadFunctionKey { get; set; }

        public DynamicLoad()
        {
        }
        public static DynamicLoad Clone(DynamicLoad source)
        {
            // Don't copy a null object, simply return null
            if (object.ReferenceEquals(source, null))
            {
                return null;
            }

            return (DynamicLoad)source.MemberwiseClone();
        }

    }
}
