/*
 * Checks that the colour control's custom and standard tab header strings come from the resources
 * with their expected texts.
 */
using Velvivel.Renteria.UI.Controls.Properties;
using Xunit;

namespace Velvivel.Renteria.UI.Controls.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void ColorControlTabHeadersAreShipped()
        {
            Assert.Equal("Custom", Resources.ColorControl_CustomTab_Header);
            Assert.Equal("Standard", Resources.ColorControl_StandardTab_Header);
        }
    }
}
