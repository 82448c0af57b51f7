using XNALibrary.WinFormsGraphicsDevice;
using Xunit;

namespace Histra.Tests.XNALibrary
{
    public class InputDataTests
    {
        /// <summary>
        /// Typed coordinates keep the relative marker they come with, in both modes.
        /// </summary>
        [Fact]
        public void SetText_KeepsTheRelativeMarkerOfTheText()
        {
            var input = new InputData();
            input.SetText("@1;2;3");
            Assert.Equal("@1;2;3", input.Text);
            input.SetText("1;2;3");
            Assert.Equal("1;2;3", input.Text);
            input.SetText("@5<30");
            Assert.Equal("@5<30", input.Text);
        }
    }
}
