/*
 * Holds constitutive laws in a plain list. Insert gives each new law a key equal to the count
 * before it is added. As long as laws enter only through Insert and none are removed, Get(key),
 * which indexes the list by position, returns the law with that key.
 */
using System.Collections.Generic;

namespace Objects
{
    public class ConstitutiveLawCollection : List<ConstitutiveLaw.ConstitutiveLawBase>
    {
        public void Insert(ConstitutiveLaw.ConstitutiveLawBase Object)
        {
            lock (this)
            {
                // On an empty list GetLastKey is -1, so the first law gets key 0 and the second
                // gets key 1.
                Object.Key = this.GetLastKey() + 1;
                this.Add(Object);
            }
        }

        public ConstitutiveLaw.ConstitutiveLawBase Get(int chiave)
        {
            return this[chiave];
        }

        public int GetLastKey()
        {
            return this.Count - 1;
        }

        /// <summary>
        /// Returns first key of collection. Returns 0 if the collection is empty
        /// </summary>
        public int GetFirstKey()
        {
            int returnValue = 0;
            if (this.Count > 0)
            {
                returnValue = this[0].Key;
            }

            return returnValue;
        }
    }
}
