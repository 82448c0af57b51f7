/*
 * Holds one settable Vector3 point and nothing else, with no checks on the value.
 */
using Microsoft.Xna.Framework;             // Vector3


namespace ModelManagement
{
        public class CursorPointer
        {
                #region --- properties ---
                /// <summary>
                /// Starts as the zero vector because the empty constructor never assigns it.
                /// </summary>
                public Vector3 Point { get; set; }

                #endregion

                // costruttore
                public CursorPointer() { }

        }

}
