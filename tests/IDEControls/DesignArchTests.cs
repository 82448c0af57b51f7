using System.ComponentModel;
using IDEControls.PropertyControl.ModelDesignerElement;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The arch property sheet, read as the property control reads it.</summary>
    public class DesignArchTests
    {
        static DimensionalFigureEnum DimensionOf(System.Type sheet, string property)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(sheet)[property];
            return ((DimensionAttribute)pd.Attributes[typeof(DimensionAttribute)]).DimensionFigure;
        }

        [Fact]
        public void TrussArea_IsShownAndConvertedAsAnArea_LikeOnTheTrussSheet()
        {
            // both sheets edit the same TrussArea setting, a cross-section area
            Assert.Equal(DimensionalFigureEnum.Len2, DimensionOf(typeof(DesignTruss), "TrussArea"));
            Assert.Equal(DimensionalFigureEnum.Len2, DimensionOf(typeof(DesignArch), "TrussArea"));
        }
    }
}
