/*
 * Serializable row saved to dbo.AfferenceMatrixItem with key as its indexed field. It links a
 * parent element, given by key and type, to two integers, dof and gdl, and a double alfa.
 */
using System;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class AfferenceMatrixItem
    {
        [SavedToDb("dbo.AfferenceMatrixItem")]
        [IndexDb(true)]
        public int key { get; set; }
        [SavedToDb("dbo.AfferenceMatrixItem")]
        public int parentkey { get; set; }
        [SavedToDb("dbo.AfferenceMatrixItem")]
        public ElementTypeEnum parentType { get; set; }
        [SavedToDb("dbo.AfferenceMatrixItem")]
        public int dof { get; set; }
        [SavedToDb("dbo.AfferenceMatrixItem")]
        public int gdl { get; set; }
        [SavedToDb("dbo.AfferenceMatrixItem")]
        public double alfa { get; set; }
    }
}
