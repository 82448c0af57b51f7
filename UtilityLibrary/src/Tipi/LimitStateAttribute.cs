/*
 * Declares two attributes that attach metadata to members: a validation kind with numeric bounds,
 * and a dimensional figure.
 */
using System;

namespace UtilityLibrary.Tipi
{
    public class ValidationAttribute : System.Attribute
    {   
        /// <summary>
        /// MinValue defaults to 0 and MaxValue to 1, so an attribute that sets neither describes
        /// the range 0 to 1. The constructor requires only the validation type.
        /// </summary>
        public float MinValue;
        public ValidationTypeEnum ValidationType = ValidationTypeEnum.OpenInterval;
        public float MaxValue = 1;

        public ValidationAttribute(ValidationTypeEnum ValidationType)
        {
            this.ValidationType = ValidationType;
        }
 
    }

    public class DimensionAttribute : Attribute
    {
        public DimensionalFigureEnum DimensionFigure;

        public DimensionAttribute(DimensionalFigureEnum DimensionFigure)
        {
            this.DimensionFigure = DimensionFigure;
        }
    }
}
