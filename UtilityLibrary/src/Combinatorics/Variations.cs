namespace UtilityLibrary.Combinatorics
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Ordered selections of lowerIndex elements taken from values. With repetition each position
    /// takes any value ({1,2,3} taken 2 gives 3^2 = 9: {1,1},{1,2},{1,3},{2,1},...,{3,3}); without
    /// repetition each element is used once ({1,2,3} taken 2 gives 3*2 = 6). They come in
    /// lexicographic order of the elements' positions, the last position changing fastest.
    /// </summary>
    public class Variations<T> : IMetaCollection<T>
    {
        private readonly List<T> _values;
        private readonly int _lowerIndex;
        private readonly GenerateOption _type;

        public Variations(IList<T> values, int lowerIndex)
            : this(values, lowerIndex, GenerateOption.WithoutRepetition)
        {
        }

        public Variations(IList<T> values, int lowerIndex, GenerateOption type)
        {
            _values = new List<T>(values);
            _lowerIndex = lowerIndex;
            _type = type;
        }

        public GenerateOption Type { get { return _type; } }

        public int UpperIndex { get { return _values.Count; } }

        public int LowerIndex { get { return _lowerIndex; } }

        public long Count
        {
            get
            {
                if (_lowerIndex < 0 || (_type == GenerateOption.WithoutRepetition && _lowerIndex > _values.Count)) return 0;
                long count = 1;
                for (int i = 0; i < _lowerIndex; i++)
                    count *= _type == GenerateOption.WithRepetition ? _values.Count : _values.Count - i;
                return count;
            }
        }

        public IEnumerator<IList<T>> GetEnumerator()
        {
            int n = _values.Count;
            int k = _lowerIndex;
            if (k < 0 || (k > 0 && n == 0) || (_type == GenerateOption.WithoutRepetition && k > n)) yield break;
            int[] index = new int[k];
            bool[] used = new bool[n];
            // position p tries element positions in increasing order; without repetition the
            // positions already taken by earlier places are skipped
            int p = 0;
            for (int i = 0; i < k; i++) index[i] = -1;
            while (p >= 0)
            {
                if (p == k)
                {
                    var variation = new List<T>(k);
                    for (int i = 0; i < k; i++) variation.Add(_values[index[i]]);
                    yield return variation;
                    p--;
                    continue;
                }
                if (index[p] >= 0) used[index[p]] = false;
                int next = index[p] + 1;
                if (_type == GenerateOption.WithoutRepetition)
                    while (next < n && used[next]) next++;
                if (next < n)
                {
                    index[p] = next;
                    if (_type == GenerateOption.WithoutRepetition) used[next] = true;
                    p++;
                    if (p < k) index[p] = -1;
                }
                else
                {
                    index[p] = -1;
                    p--;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
