using System;

namespace Objects.ModelProperty
{
    /// <summary>
    /// Names the group of database-stored classes a class belongs to, by the marker type given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SqlClassTypeAttribute : Attribute
    {
        public Type SqlClassType;

        public SqlClassTypeAttribute(Type SqlClassType)
        {
            this.SqlClassType = SqlClassType;
        }
    }

    /// <summary>
    /// Marker of the classes saved as parts of the model properties (GeneralInfo, BuildingInfo,
    /// Soil, SeismicCriteria), each in its own DbTable table.
    /// </summary>
    public sealed class SqlClassiAttribute_ModelProperty
    {
        private SqlClassiAttribute_ModelProperty() { }
    }
}
