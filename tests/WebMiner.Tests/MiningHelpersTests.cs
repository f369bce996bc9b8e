/*
 * Checks MiningHelpers against LoopbackServer instances that serve in-memory files from 127.0.0.1.
 * A served PNG decodes to its size, while HTML bytes and a 404 give null. A robots.txt with a rule
 * line gives true, and one without rules or a missing file gives false. Empty inputs give null or
 * false.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using WebMinerDemo;
using Xunit;

namespace TorvaNix.Tests
{
    public class MiningHelpersTests
    {
        [Fact]
        public void DownloadImage_ReturnsTheServedPng()
        {
            // A 3 by 2 PNG encoded in memory, so the test needs no image file.
            MemoryStream png = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(3, 2))
            {
                bitmap.Save(png, ImageFormat.Png);
            }
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "/pic.png", png.ToArray() },
                { "/page.html", Encoding.ASCII.GetBytes("<html></html>") }
            };

            // The inner using ends first, so the image is disposed before the server stops.
            using (LoopbackServer server = new LoopbackServer(files))
            using (Image image = MiningHelpers.DownloadImage(server.Root + "pic.png"))
            {
                Assert.Equal(new Size(3, 2), image.Size);
                // HTML bytes make Image.FromStream throw ArgumentException, which DownloadImage
                // turns into null.
                Assert.Null(MiningHelpers.DownloadImage(server.Root + "page.html"));
                // The 404 raises a WebException, which also gives null.
                Assert.Null(MiningHelpers.DownloadImage(server.Root + "missing.png"));
            }
        }

        [Fact]
        public void DownloadImage_EmptyAddress_ReturnsNull()
        {
            Assert.Null(MiningHelpers.DownloadImage(""));
        }

        [Fact]
        public void HasRobotRules_ReadsRobotsTxtAtTheHostRoot()
        {
            Dictionary<string, byte[]> withRules = new Dictionary<string, byte[]>
            {
                { "/robots.txt", Encoding.ASCII.GetBytes("# rules\n  disallow: /private\n") }
            };
            Dictionary<string, byte[]> noRules = new Dictionary<string, byte[]>
            {
                { "/robots.txt", Encoding.ASCII.GetBytes("# no rules yet\nSitemap: /map.xml\n") }
            };

            using (LoopbackServer site = new LoopbackServer(withRules))
            using (LoopbackServer bare = new LoopbackServer(noRules))
            using (LoopbackServer none = new LoopbackServer(new Dictionary<string, byte[]>()))
            {
                // The page path is dropped: robots.txt is resolved against the host root.
                Assert.True(MiningHelpers.HasRobotRules(site.Root + "some/page"));
                Assert.False(MiningHelpers.HasRobotRules(bare.Root));
                Assert.False(MiningHelpers.HasRobotRules(none.Root));
            }
        }

        [Fact]
        public void HasRobotRules_EmptyRoot_IsFalse()
        {
            // An empty string is no absolute address, so this returns false before any request.
            Assert.False(MiningHelpers.HasRobotRules(""));
        }
    }
}
