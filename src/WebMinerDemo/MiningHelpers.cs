using System;
using System.Net;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;

namespace WebMinerDemo
{
    /// <summary>
    /// The calls behind the Helper Testing window. Both block until their download ends, and both
    /// give an empty answer instead of throwing, because an exception from a click handler closes
    /// the whole window under Mono.
    /// </summary>
    public static class MiningHelpers
    {
        #region Consts
        /// <summary>
        /// A robots rule line: a User-agent, Allow or Disallow field in any case, after any blanks.
        /// </summary>
        static readonly Regex RobotRuleLine = new Regex(@"^[ \t]*(User-agent|Allow|Disallow):",
            RegexOptions.Multiline | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        #endregion
        #region Functions
        /// <summary>
        /// Returns the image decoded from the bytes at imageAddress, or null when the address is
        /// empty or cannot be fetched or the bytes are no image. The stream is left open, because
        /// Image.FromStream needs it for the image's life.
        /// </summary>
        public static Image DownloadImage(string imageAddress)
        {
            try
            {
                using (WebClient newWebClient = new WebClient())
                {
                    return Image.FromStream(
                        new MemoryStream(newWebClient.DownloadData(imageAddress)));
                }
            }
            catch (WebException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                // An empty address, or bytes that are no image.
                return null;
            }
        }
        /// <summary>
        /// Fetches /robots.txt from the host of siteRoot and tells whether it holds at least one
        /// rule line. False when siteRoot is no absolute address or robots.txt cannot be fetched.
        /// </summary>
        public static bool HasRobotRules(string siteRoot)
        {
            Uri root;
            if (!Uri.TryCreate(siteRoot, UriKind.Absolute, out root))
                return false;

            try
            {
                using (WebClient newWebClient = new WebClient())
                {
                    return RobotRuleLine.IsMatch(
                        newWebClient.DownloadString(new Uri(root, "/robots.txt")));
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
        #endregion
    }
}
