/*
 * Represents one entry of a load function: a multiplier at a pseudoTime. It is tied to its
 * function by loadFunctionKey and stored with attributes naming dbo.LoadFunctionItem. There are
 * two copy paths that give the same shallow copy.
 */
using System;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.Analyses
{
    [Serializable()]
    public class LoadFunctionItem : System.ICloneable
    {
        [SavedToDb("dbo.LoadFunctionItem"), Serialize("key"), IndexDb(true)]
        public Int32 key { get; set; }
        [SavedToDb("dbo.LoadFunctionItem"), Serialize("loadFunctionKey"), IndexDb(true)]
        public Int32 loadFunctionKey { get; set; }
        [SavedToDb("dbo.LoadFunctionItem"), Serialize("pseudoTime")]
        public Double pseudoTime { get; set; }
        [SavedToDb("dbo.LoadFunctionItem"), Serialize("multiplier")]
        public Double multiplier { get; set; }

        /// <summary>
        /// This is the ICloneable version, so callers must cast the returned object back to
        /// LoadFunctionItem.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The typed version returns null for a null source instead of throwing.
        /// </summary>
        public static LoadFunctionItem Clone(LoadFunctionItem source)
        {
            // Don't copy a null object, simply return null
            if (object.ReferenceEquals(source, null))
            {
                return null;
            }

            return (LoadFunctionItem)source.MemberwiseClone();
        }
    }
}
