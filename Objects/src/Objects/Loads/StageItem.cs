/*
 * A serializable stage record stored in dbo.StageItem, with Key and ParentKey indexed, a float
 * EndOfStages and an int step count, plus a static Clone that copies an instance through a
 * serialization round trip.
 */
using System;

using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Win32;
using Microsoft.Xna.Framework;


namespace Objects.Loads
{
    [Serializable]
    public class StageItem
    {
        [SavedToDbAttribute("dbo.StageItem")]
        [IndexDbAttribute(true)]
        [Serialize("Key")]
        public int Key { get; set; }

        [SavedToDbAttribute("dbo.StageItem")]
        [IndexDbAttribute(true)]
        [Serialize("ParentKey")]
        public int ParentKey { get; set; }

        [SavedToDbAttribute("dbo.StageItem")]
        [Serialize("EndOfStages")]
        public float EndOfStages { get; set; }

        [SavedToDbAttribute("dbo.StageItem")]
        [Serialize("Steps")]
        public int Steps { get; set; }

        public static StageItem Clone(StageItem source)
        {
            return Clone<StageItem>(source);
        }

        /// <summary>
        /// Round trip through DataContractSerializer for the runtime type: write to an in-memory
        /// stream, rewind to the start, read back a new object. Throws ArgumentException when T
        /// lacks the serializable flag; StageItem has it.
        /// </summary>
        private static T Clone<T>(T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (object.ReferenceEquals(source, null))
            {
                // A null source yields null without serializing.
                return default(T);
            }

            DataContractSerializer serializer = new DataContractSerializer(source.GetType());
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
    }

}
