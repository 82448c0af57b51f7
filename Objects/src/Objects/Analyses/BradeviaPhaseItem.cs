/*
 * Holds the settings of one solver phase as a serializable record. Each property is marked for the
 * dbo.BradeviaPhases table and for named serialization, and Key and ParentKey are also flagged for
 * indexing. The constructor gives every property a default, GetPath reduces Path to a one-letter
 * code, and Clone returns a shallow copy or null.
 */
using System;
using System.IO;
using System.Windows.Forms;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using TeltaZo;

namespace Objects.Analyses
{
    /// <summary>
    /// One load-path phase for the nonlinear solver, saved as a row of dbo.BradeviaPhases and keyed
    /// under ParentKey.
    /// </summary>
    [Serializable()]
    public class BradeviaPhaseItem
    {
        [IndexDb(true)]
        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Key")]
        public int Key { get; set; }

        [IndexDb(true)]
        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "ParentKey")]
        public int ParentKey { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Phase")]
        public BradeviaPhaseTypeEnum Phase { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "PhaseName")]
        public string PhaseName { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "ModelPointKey")]
        public int ModelPointKey { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "ModelPointName")]
        public string ModelPointName { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Direction")]
        public BradeviaDirectionEnum Direction { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "DirectionName")]
        public string DirectionName { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Increment")]
        public float Increment { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Path")]
        public BradeviaPathEnum Path { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "PathName")]
        public string PathName { get; set; }

        [SavedToDb("dbo.BradeviaPhases")]
        [Serialize(Name = "Steps")]
        public float Steps { get; set; }

        /// <summary>
        /// Each name string is set once here from its enum, except DirectionName, which is set to
        /// "-". Assigning Phase, Direction or Path later does not update the matching name string.
        /// </summary>
        public BradeviaPhaseItem()
        {
            Phase = BradeviaPhaseTypeEnum.Plastification;
            PhaseName = Phase.ToString();
            Direction = BradeviaDirectionEnum.Collapse;
            DirectionName = "-";
            Path = BradeviaPathEnum.PlasticStrengthen;
            PathName = Path.ToString();
            // Steps is a float, so it is stored as 10.0 rather than as an integer count.
            Increment = 0.1f;
            Steps = 10;
        }

        /// <summary>
        /// Elastic and PlasticWeaken each get their own letter. Every other value, including the
        /// default PlasticStrengthen, falls through to the default branch.
        /// </summary>
        public string GetPath()
        {
            switch (Path)
            {
                case BradeviaPathEnum.Elastic:
                    return "c";
                case BradeviaPathEnum.PlasticWeaken:
                    return "r";
                default:
                    return "k";
            }

        }

        public static BradeviaPhaseItem Clone(BradeviaPhaseItem source)
        {
            return Clone<BradeviaPhaseItem>(source);
        }

        /// <summary>
        /// The IsSerializable check still matters under this constraint: the Serializable attribute
        /// is not inherited, so a subclass without its own attribute throws ArgumentException here.
        /// </summary>
        private static T Clone<T>(T source) where T : BradeviaPhaseItem
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // A null object simply returns the default for that object
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            BradeviaPhaseItem item = source;
            // MemberwiseClone copies every field of the runtime object, so the cast back to T
            // succeeds. Strings end up shared between source and copy.
            return (T)item.MemberwiseClone();
        }
    }
}
