/*
 * Holds an integer and two 3D points as public, mutable fields, which the constructor sets to zero
 * and the origin.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


using UtilityLibrary;

using System.Data.Common;
using ResourcesManager;


namespace ModelManagement
{
    public class tratto
    {
        public tratto()
        {
            N = 0;
            p1 = new Vector3();
            p2 = new Vector3();
        }
        public int N;
        public Vector3 p1;
        public Vector3 p2;
    }
}
