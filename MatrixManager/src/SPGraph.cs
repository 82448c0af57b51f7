/*
 * Keeps a list of distinct integers in ascending order. AddElem rejects a value already present,
 * found by Check through a linear IndexOf, and inserts any other value just after the last smaller
 * element. For example, adding 6 to [2, 5, 9] inserts it at index 2, and adding 1 inserts it at
 * index 0.
 */
using System;
using System.Collections.Generic;

namespace MatrixManager
{
    public class SPGraph
    {
        private List<int> _elements;
        public List<int> Elements
        {
            get
            {
                return this._elements;
            }
            set
            {
                this._elements = value;
            }
        }

        public SPGraph()
        {
            this._elements = new List<int>();
        }

        public bool AddElem(int g)
        {
            if (Check(g))
            {
                int index = this._elements.FindLastIndex(e => e < g);
                this._elements.Insert(index + 1, g);
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool Check(int g)
        {
            return this._elements.IndexOf(g) == -1;
        }
    }
}
