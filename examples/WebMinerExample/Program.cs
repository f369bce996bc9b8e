/*
 * Downloads the page named by the first argument, waits until PageDownloadCompleted fires, and
 * exits with 1 when the download reported an error. Otherwise it builds LookAroundParameters from
 * the remaining arguments, then prints the page's line count, the anchor found by LookFor, the
 * LookAroundFor hit with every line it reported, and the text that LookAroundFor() returns.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorvaNix;

namespace WebMinerExample
{
    /// <summary>
    /// Downloads one page and runs WebMiner's searches on it. Arguments: page address, anchor
    /// pattern, look-for pattern, radius (default 6), Down, Up or Both (default Down).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            WebMiner miner = new WebMiner(args[0]);
            ManualResetEvent downloaded = new ManualResetEvent(false);
            // Written by the event handler on another thread and read only after WaitOne returns.
            Exception error = null;

            // A console program has no synchronization context, so the event comes on another
            // thread.
            miner.PageDownloadCompleted += delegate(object sender, OpenReadCompletedEventArgs e)
            {
                error = e.Error;
                downloaded.Set();
            };
            miner.DownloadWebpage();
            downloaded.WaitOne();

            if (error != null)
            {
                Console.WriteLine(error.Message);
                return 1;
            }

            // int.Parse throws on a radius that is not a whole number.
            int radius = args.Length > 3 ? int.Parse(args[3]) : 6;
            // Enum.Parse is case-sensitive here, so the argument must be spelled exactly Down, Up
            // or Both.
            WebMiner.LookAroundParams.LookDirection direction = args.Length > 4
                ? (WebMiner.LookAroundParams.LookDirection)Enum.Parse(
                    typeof(WebMiner.LookAroundParams.LookDirection), args[4])
                : WebMiner.LookAroundParams.LookDirection.Down;
            miner.LookAroundParameters = new WebMiner.LookAroundParams(args[1], args[2], radius,
                direction);

            Console.WriteLine("Lines: " + miner.PageToMineContent.Length);

            int line;
            // LookFor gets the anchor pattern, so this prints the first anchor line. With no
            // match, it prints an empty match and line -1.
            Match match = miner.LookFor(args[1], WebMiner.RecommendedOptions, out line);
            Console.WriteLine("LookFor: " + match + " at line " + line);

            List<int> reported = new List<int>();
            // Attached after LookFor, so the list holds only the lines reported by the
            // LookAroundFor call below.
            miner.LookAroundInterated += delegate(object sender,
                WebMiner.LookAroundInteratedEventArgs e)
            {
                reported.Add(e.CurrentLine);
            };
            match = miner.LookAroundFor(WebMiner.RecommendedOptions, out line);
            Console.WriteLine("LookAroundFor: " + match + " at line " + line + ", reported lines "
                + string.Join(" ", reported));

            Console.WriteLine("LookAroundFor(): " + miner.LookAroundFor());
            return 0;
        }
    }
}
