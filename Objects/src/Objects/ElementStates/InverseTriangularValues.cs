/*
 * Serializable state record that holds a parent analysis key and the Gamma and Massa values as
 * public serialized fields.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.ElementStates
{
    [Serializable]
    public class InverseTriangularValues : BaseObjectStateDBclass
    {

        [Serialize()]
        public int ParentAnalysisKey;
        [Serialize()]
        public double Gamma;
        [Serialize()]
        public double Massa;

        public InverseTriangularValues()
        {

        }
    }
}
