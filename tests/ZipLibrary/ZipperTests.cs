using System;
using System.IO;
using System.Linq;
using ZipLibrary;
using Xunit;

namespace Histra.Tests.ZipLibrary
{
    public class ZipperTests
    {
        static string NewDir()
        {
            var d = Path.Combine(Path.GetTempPath(), "histra_zip_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void ZipFolder_UnzipsBackUnchanged_WithoutAtFiles()
        {
            string src = NewDir(), dst = NewDir(), zip = Path.Combine(NewDir(), "session.zip");
            File.WriteAllText(Path.Combine(src, "model.txt"), "nodes 12\nframes 3");
            File.WriteAllBytes(Path.Combine(src, "data.bin"), Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray());
            File.WriteAllText(Path.Combine(src, "res@1@2.csv"), "skip");

            new Zipper().CreateZip(src, zip);
            new Zipper().OpenZip(zip, dst);

            Assert.Equal(new[] { "data.bin", "model.txt" }, Directory.GetFiles(dst).Select(Path.GetFileName).OrderBy(x => x));
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "data.bin")), File.ReadAllBytes(Path.Combine(dst, "data.bin")));
            Assert.Equal("nodes 12\nframes 3", File.ReadAllText(Path.Combine(dst, "model.txt")));
        }

        [Fact]
        public void OpenZip_SkipsEntriesOutsideTarget()
        {
            string dir = NewDir(), dst = Path.Combine(dir, "Session"), zip = Path.Combine(dir, "evil.zip");
            Directory.CreateDirectory(dst);
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.AddEntry("ok.txt", "fine");
                z.AddEntry("../Session2/evil.txt", "bad");
                z.Save(zip);
            }
            var logs = new System.Collections.Generic.List<string>();
            var zipper = new Zipper();
            zipper.LogEvent += logs.Add;
            zipper.OpenZip(zip, dst);

            Assert.True(File.Exists(Path.Combine(dst, "ok.txt")));
            Assert.False(Directory.Exists(Path.Combine(dir, "Session2")));
            Assert.Contains(logs, l => l.StartsWith("Skip file"));
        }
    }
}
