using System;
using System.IO;
using ResourcesManager;
using Xunit;

namespace Histra.Tests.ResourcesManager
{
    public class IconLoaderTests
    {
        private static string IconList()
        {
            string ico = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons", "blank.ico");
            string xml = Path.Combine(Path.GetTempPath(), "histra_icons_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(xml, "<Icone><Altro/><Icona><id>7</id><nome>blank</nome><path>" + ico +
                "</path><width>16</width><height>16</height></Icona></Icone>");
            return xml;
        }

        [Fact]
        public void LoadsIconByName()
        {
            string xml = IconList();
            using (System.Drawing.Icon icon = IconLoader.GetIconaByName("blank", xml))
            {
                Assert.NotNull(icon);
                Assert.Equal(1, icon.Width);
            }
            using (System.Drawing.Icon icon = IconLoader.GetIconaById(7, xml))
                Assert.NotNull(icon);
        }

        [Fact]
        public void NameMatchIsCaseSensitiveAndMissGivesNull()
        {
            string xml = IconList();
            Assert.Null(IconLoader.GetIconaByName("Blank", xml));
            Assert.Null(IconLoader.GetIconaById(8, xml));
        }
    }
}
