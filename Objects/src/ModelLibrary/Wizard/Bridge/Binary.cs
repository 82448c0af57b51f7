/*
 * Holds one segment with a persisted key, name and position, plus a one-based text Id worked out
 * from the key.
 */
using System;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Conci dello scatolare.
    /// </summary>
    [Serializable]
    public class Binary
    {
        public const float Width = 150f;

        [IndexDb(true)]
        [SavedToDb("dbo.Binary")]
        [Serialize]
        public int Key { get; set; }

        /// <summary>
        /// Counts from one, so Key 0 gives "1" and Key 4 gives "5".
        /// </summary>
        public string Id
        {
            get { return (Key + 1).ToString(); }
        }

        [SavedToDb("dbo.Binary")]
        [Serialize]
        public string Name { get; set; }

        [SavedToDb("dbo.Binary")]
        [Serialize]
        public float Position { get; set; }

        #region Public Constructors

        public Binary() { }

        /// <summary>
        /// The integer pos is widened to the float Position.
        /// </summary>
        public Binary(int key, string name, int pos)
        {
            Key = key;
            Name = name;
            Position = pos;
        }

        #endregion
    }
}
