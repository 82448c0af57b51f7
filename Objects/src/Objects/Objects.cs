/*
 * Two plain data holders, each keeping three integers (ParentKey, Key, Value) in backing fields,
 * with no checks or logic in the accessors. The only extra metadata comes from attributes in the
 * imported libraries. These tag each property with a table name and a serialized name. The two
 * classes differ only in the table named.
 */
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Setters store any integer given, including zero or negatives, with no range check.
    /// </summary>
    public class SlabNodeCKeys
    {
        private int _ParentKey;
        [SavedToDb("dbo.SlabNodeCKeys"), IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get
            {
                return _ParentKey;
            }
            set
            {
                _ParentKey = value;
            }
        }
        private int _Key;
        [SavedToDb("dbo.SlabNodeCKeys"), IndexDb(true), Serialize("Key")]
        public int Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
        private int _Value;
        /// <summary>
        /// Value carries no IndexDb attribute, unlike ParentKey and Key.
        /// </summary>
        [SavedToDb("dbo.SlabNodeCKeys"), Serialize("Value")]
        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
    } //End Class

    /// <summary>
    /// Same shape as SlabNodeCKeys, but every attribute names dbo.SlabNodeKeys, so edits to one
    /// class must be repeated by hand in the other.
    /// </summary>
    public class SlabNodeKeys
    {
        private int _ParentKey;
        [SavedToDb("dbo.SlabNodeKeys"), IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get
            {
                return _ParentKey;
            }
            set
            {
                _ParentKey = value;
            }
        }
        private int _Key;
        [SavedToDb("dbo.SlabNodeKeys"), IndexDb(true), Serialize("Key")]
        public int Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
        private int _Value;
        /// <summary>
        /// As above, Value alone lacks IndexDb here.
        /// </summary>
        [SavedToDb("dbo.SlabNodeKeys"), Serialize("Value")]
        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
    } //End Class
}
