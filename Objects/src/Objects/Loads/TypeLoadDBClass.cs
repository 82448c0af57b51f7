/*
 * A serializable id and name pair whose Clone copies it through a DataContractSerializer round
 * trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Microsoft.Win32;


namespace Objects.Loads
{
    [Serializable]
    public class TypeLoadDBClass : ICloneable
    {
       public int Id { get; set; }

       public string Name { get; set; }

        public object Clone()
        {
            MemoryStream ms = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            // Rewinds the stream, which WriteObject left at its end, so ReadObject starts from the
            // first byte; the result comes back typed as object.
            ms.Position = 0;
            object obj = serializer.ReadObject(ms);
            ms.Close();
            return obj;
        }
    }
}
