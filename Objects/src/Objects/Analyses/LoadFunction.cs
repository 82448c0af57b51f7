/*
 * Holds a serializable load-function header with a key, the boolean typeDiscr and the double
 * DiscrVal, and its attributes name the table dbo.LoadFunction. Clone returns null for a null
 * source and otherwise a shallow MemberwiseClone.
 */
using System;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.Analyses
{
    [Serializable()]
    public class LoadFunction
    {

        [SavedToDb("dbo.LoadFunction"), Serialize("key"), IndexDb(true)]
        public Int32 key { get; set; }
        [SavedToDb("dbo.LoadFunction"), Serialize("typeDiscr")]
        public Boolean typeDiscr { get; set; }
        [SavedToDb("dbo.LoadFunction"), Serialize("DiscrVal")]
        public Double DiscrVal { get; set; }

        public static LoadFunction Clone(LoadFunction source)
        {
            // Don't copy a null object, simply return null
            if (object.ReferenceEquals(source, null))
            {
                return null;
            }

            return (LoadFunction)source.MemberwiseClone();
        }

    }
}
