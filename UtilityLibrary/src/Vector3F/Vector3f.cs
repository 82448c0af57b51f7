/*
 * Provides a labelled 3D point that wraps an XNA Vector3, and a list-backed collection that gives
 * each inserted point a Key and Id equal to its position at insertion. Get and RemoveByKey address
 * entries by list position. Removing an entry therefore shifts later entries down while their
 * stored Key and Id keep the old numbers, and a later Insert can reuse a number still held by
 * another entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace UtilityLibrary.Vector3F
{

    public class Vector3F
    {
        private string _id;
        private int _key;
        /// <summary>
        /// X, Y and Z read and write this struct field in place; this works because it is a field
        /// and not a property returning a copy. Assigning Point replaces all three components at
        /// once.
        /// </summary>
        private Vector3 _point;

        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }



        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Vector3F()
        {

        }

        public Vector3F(string Id, float x, float y, float z)
        {
            _id = Id;
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3F(string Id, Vector3 V)
        {
            _id = Id;
            X = V.X;
            Y = V.Y;
            Z = V.Z;
        }


        public Vector3 Point
        {
            get { return _point; }
            set { _point = value; }
        }


        public float X
        {
            get { return _point.X; }
            set { _point.X = value; }
        }

        public float Y
        {
            get { return _point.Y; }
            set { _point.Y = value; }
        }

        public float Z
        {
            get { return _point.Z; }
            set { _point.Z = value; }
        }

        public override string ToString()
        {
            return "ID=" + Id + ", X=" + X.ToString() + ", Y=" + Y.ToString() + ", Z=" + Z.ToString();
        }

    }

    public class Vector3FCollection
    {
        public List<Vector3F> Collection
        {
            get { return _collection; }
            set { _collection = value; }
        }

        private List<Vector3F> _collection = new List<Vector3F>();

        public void Clear()
        {
            _collection.Clear();
        }

        public Int32 Count
        {
            get { return _collection.Count; }
        }

        public void Insert(Vector3F Vector3F)
        {
            // The new key equals the current count: with three points GetLastKey is 2, so the
            // inserted point gets Key 3 and Id 3.
            int newchiave = GetLastKey() + 1;

            Vector3F.Id = newchiave.ToString();
            _collection.Add(Vector3F);
            Vector3F.Key = newchiave;
        }

        public Vector3F Get(int chiave)
        {
            // A key at or past the end returns a fresh Vector3F with null Id and zero coordinates
            // instead of throwing.
            if (_collection.Count > chiave)
                return _collection[chiave];
            else
                return new Vector3F();

        }



        public int GetLastKey()
        {
            // Gives -1 for an empty collection, so the first inserted point gets key 0.
            return (_collection.Count - 1);
        }


        public bool RemoveByKey(int key)
        {
            try
            {
                bool res = false;
                if (key >= 0 && key < _collection.Count)
                {
                    _collection.RemoveAt(key);
                    res = true;
                }
                return res;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Genera la chiave successiva, pari al numero di elementi della collezione
        /// </summary>
        /// <returns></returns>
        public virtual string GenerateNextId()
        {
            return Convert.ToString(GetLastKey() + 1);
        }

    }


}
