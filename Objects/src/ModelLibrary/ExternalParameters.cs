/*
 * Holds parameters given from outside the model: a response file name and control points, each an
 * id with an axis.
 */
using System;
using System.Collections.Generic;

namespace ModelLibrary
{
    public class ControlPointData
    {
        public int id;
        public UtilityLibrary.Tipi.DirectionEnum dir;
        /// <summary>
        /// Takes an integer id and lowercase x, y or z (anything else gives UNDEFINED); other array
        /// lengths leave both fields at defaults.
        /// </summary>
        public ControlPointData(string[] val)
        {
            if (val.Length != 2)
            {
                return;
            }
            id = Convert.ToInt32(val[0]);
            dir = val[1] == "x" ? UtilityLibrary.Tipi.DirectionEnum.X : val[1] == "y" ? UtilityLibrary.Tipi.DirectionEnum.Y : val[1] == "z" ? UtilityLibrary.Tipi.DirectionEnum.Z : UtilityLibrary.Tipi.DirectionEnum.UNDEFINED;
        }
    }
    public class ExternalParameters
    {
        public string fileResponseDisplTime;
        public List<ControlPointData> controlPoints = new List<ControlPointData>();
    }
}
