using System;
using System.Globalization;

namespace TeltaZo
{
    /// <summary>String helpers.</summary>
    public static class StringUti
    {
        /// <summary>True when s is null, empty or only white space.</summary>
        public static bool IsNull(string s) => string.IsNullOrWhiteSpace(s);

        /// <summary>s as an integer (invariant culture, surrounding blanks allowed), or def when it is not one.</summary>
        public static int ToInt(string s, int def) =>
            int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;

        /// <summary>s with every character that a file name cannot hold replaced by '_'.</summary>
        public static string ToFilename(this string s)
        {
            if (s == null) return null;
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            var sb = new System.Text.StringBuilder(s.Length);
            foreach (char c in s) sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            return sb.ToString();
        }

        /// <summary>s with the length characters starting at index replaced by replacement.</summary>
        public static string ReplaceAt(string s, int index, int length, string replacement) =>
            s.Remove(index, length).Insert(index, replacement ?? "");
    }
}
