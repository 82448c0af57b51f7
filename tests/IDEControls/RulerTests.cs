using System.Linq;
using CommonIDEControls.CustomStandard;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The rulers of InteractiveGraphicControl, set up as its Init and UpdateRulerProperties do.</summary>
    public class RulerTests
    {
        [Fact]
        public void XRuler_WidenedToTheData_PutsItsTicksOnTheGridOfTheSteps()
        {
            var ruler = new Ruler(20f) { Direction = DirectionEnum.XDirPosOfViewXY, ValMin = 0, ValMax = 2, MainTick = 1, MinorTick = 0.5m };
            ruler.ValMin = -2.3m; // data reaching below the initial range widens it
            ruler.SetProperties(100f);

            // main ticks at the multiples of 1 within -2.3..2, 20 * 0.7 = 14 high
            Assert.Equal(new[] { -2f, -1f, 0f, 1f, 2f }, ruler.MainTicks.Values.Select(t => t.Point1.X));
            Assert.All(ruler.MainTicks.Values, t => { Assert.Equal(0f, t.Point1.Y); Assert.Equal(14f, t.Point2.Y, 4); Assert.Equal(t.Point1.X, t.Point2.X); });
            // minor ticks at the multiples of 0.5 that are not main ticks, 20 * 0.3 = 6 high
            Assert.Equal(new[] { -1.5f, -0.5f, 0.5f, 1.5f }, ruler.MinorTicks.Values.Select(t => t.Point1.X));
            Assert.All(ruler.MinorTicks.Values, t => Assert.Equal(6f, t.Point2.Y, 4));
            Assert.Equal(new[] { 1, 2, 3, 4 }, ruler.MinorTicks.Keys);
        }

        [Fact]
        public void YRuler_DrawsItsTicksTowardsNegativeX_AndNoneWhenSwitchedOff()
        {
            var ruler = new Ruler(10f) { Direction = DirectionEnum.YDirPosOfViewXY, ValMin = 0.2m, ValMax = 1, MainTick = 0.5m, MinorTick = 0.1m };
            ruler.SetProperties(100f);

            Assert.Equal(new[] { 0.5f, 1f }, ruler.MainTicks.Values.Select(t => t.Point1.Y));
            Assert.All(ruler.MainTicks.Values, t => { Assert.Equal(0f, t.Point1.X); Assert.Equal(-7f, t.Point2.X, 4); });
            // 0.2 .. 1 by 0.1 is 9 positions, less the main ones at 0.5 and 1
            Assert.Equal(7, ruler.MinorTicks.Count);
            Assert.Equal(-3f, ruler.MinorTicks.Values.First().Point2.X, 4);

            ruler.MainTickOn = false;
            ruler.MinorTickOn = false;
            ruler.SetProperties(100f);
            Assert.Empty(ruler.MainTicks);
            Assert.Empty(ruler.MinorTicks);
        }
    }
}
