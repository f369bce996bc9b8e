/*
 * Checks WebMiner against a loopback server. Download turns the event-based download into a task,
 * and Mine builds a miner whose page is the given lines joined with newlines. LookAround fixes the
 * anchor and look-for patterns before it searches. The tests cover line splitting, the lines kept
 * after a failed download, LookFor's first hit, LookAroundFor in each direction, the line reports
 * of LookAroundInterated, and the string-returning overload.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using LookDirection = TorvaNix.WebMiner.LookAroundParams.LookDirection;

namespace TorvaNix.Tests
{
    public class WebMinerTests
    {
        /// <summary>
        /// Starts the miner's download and completes with the arguments of PageDownloadCompleted.
        /// </summary>
        static Task<OpenReadCompletedEventArgs> Download(WebMiner miner)
        {
            // Each call adds another handler to the same miner, so earlier handlers fire again on
            // later downloads. TrySetResult ignores those repeats on completed tasks, where
            // SetResult would throw.
            TaskCompletionSource<OpenReadCompletedEventArgs> completed
                = new TaskCompletionSource<OpenReadCompletedEventArgs>();
            // Attached before the download starts, so a fast completion is not missed.
            miner.PageDownloadCompleted += (sender, e) => completed.TrySetResult(e);
            miner.DownloadWebpage();
            return completed.Task;
        }

        /// <summary>
        /// A miner holding the given lines, downloaded from a loopback server.
        /// </summary>
        static async Task<WebMiner> Mine(params string[] lines)
        {
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "/page.html", Encoding.UTF8.GetBytes(string.Join("\n", lines)) }
            };
            // The server stops on return. The miner still holds the lines already downloaded.
            using (LoopbackServer server = new LoopbackServer(files))
            {
                WebMiner miner = new WebMiner(server.Root + "page.html");
                Assert.Null((await Download(miner)).Error);
                return miner;
            }
        }

        static Match LookAround(WebMiner miner, int radius, LookDirection direction, out int line)
        {
            miner.LookAroundParameters = new WebMiner.LookAroundParams("anchor",
                @"price: (\d+)", radius, direction);
            return miner.LookAroundFor(WebMiner.RecommendedOptions, out line);
        }

        [Fact]
        public async Task DownloadWebpage_StoresLinesBeforeTheEvent_AndKeepsThemOnError()
        {
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "/page.html", Encoding.UTF8.GetBytes("one\r\ntwo\n\nthree") }
            };
            // No using block here, so the server can be stopped halfway to make the second
            // download fail.
            LoopbackServer server = new LoopbackServer(files);
            WebMiner miner = new WebMiner(server.Root + "page.html");
            string[] atEvent = null;
            // Reading the content inside the handler shows the lines are stored before the event
            // fires.
            miner.PageDownloadCompleted += (sender, e) => atEvent = miner.PageToMineContent;

            Assert.Null((await Download(miner)).Error);
            // Both "\r\n" and "\n" end a line, and the empty line between them is kept.
            Assert.Equal(new[] { "one", "two", "", "three" }, atEvent);

            server.Dispose();
            Assert.NotNull((await Download(miner)).Error);
            Assert.Equal(new[] { "one", "two", "", "three" }, miner.PageToMineContent);
        }

        [Fact]
        public async Task LookFor_GivesTheFirstMatchingLine()
        {
            WebMiner miner = await Mine("title", "Price: 42", "price: 43");
            int line;

            // RecommendedOptions let "price" match "Price".
            Assert.Equal("Price: 42",
                miner.LookFor(@"price: \d+", WebMiner.RecommendedOptions, out line).Value);
            Assert.Equal(1, line);
            Assert.Null(miner.LookFor("cost", WebMiner.RecommendedOptions, out line));
            Assert.Equal(-1, line);
        }

        [Fact]
        public async Task LookAroundFor_FindsTheHitAroundTheFirstAnchorThatHasOne()
        {
            // The first anchor has no hit within radius 1; the second one has a hit on each side.
            WebMiner twoAnchors = await Mine("anchor", "x", "price: 1", "anchor", "price: 2");
            // The hit is on the top line, above the anchor.
            WebMiner topHit = await Mine("price: 42", "anchor");
            int line;

            Assert.Equal("price: 2", LookAround(twoAnchors, 1, LookDirection.Down, out line).Value);
            Assert.Equal(4, line);
            Assert.Equal("price: 1", LookAround(twoAnchors, 1, LookDirection.Up, out line).Value);
            Assert.Equal(2, line);
            Assert.Equal("price: 2", LookAround(twoAnchors, 1, LookDirection.Both, out line).Value);
            Assert.Equal(4, line);
            Assert.Equal("price: 42", LookAround(topHit, 6, LookDirection.Both, out line).Value);
            Assert.Equal(0, line);
            // The anchor is the last line, so nothing lies below it.
            Assert.Null(LookAround(topHit, 6, LookDirection.Down, out line));
            Assert.Equal(-1, line);
        }

        [Fact]
        public async Task LookAroundInterated_ReportsTheInspectedLinesInTheDownCase()
        {
            WebMiner miner = await Mine("x", "anchor", "y", "z");
            List<int> reported = new List<int>();
            miner.LookAroundInterated += (sender, e) => reported.Add(e.CurrentLine);
            int line;

            // Each page line once, and the anchor's window of radius 1, lines 1 and 2.
            Assert.Null(LookAround(miner, 1, LookDirection.Down, out line));
            Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, reported);
            reported.Clear();
            // This overload reuses the parameters left by the previous call and reports the same
            // lines.
            Assert.Null(miner.LookAroundFor(WebMiner.RecommendedOptions));
            Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, reported);
        }

        [Fact]
        public async Task LookAroundFor_GivesTheFirstGroupOrTheWholeMatchOrEmpty()
        {
            WebMiner miner = await Mine("price: 42", "anchor");
            miner.LookAroundParameters = new WebMiner.LookAroundParams("anchor",
                @"price: (\d+)", 6, LookDirection.Both);

            // Gives the first group, "42", rather than the whole match.
            Assert.Equal("42", miner.LookAroundFor());
            // Changing the pattern on the existing parameters affects the next call, with no need
            // to reassign LookAroundParameters.
            miner.LookAroundParameters.LookForPattern = @"price: \d+";
            Assert.Equal("price: 42", miner.LookAroundFor());
            miner.LookAroundParameters.LookForPattern = "cost";
            // No hit gives an empty string, not null.
            Assert.Equal("", miner.LookAroundFor());
        }
    }
}
