/*
 * Downloads one web page asynchronously and then searches its lines with regular expressions. A
 * WebMiner is built around a page address, and DownloadWebpage starts the fetch. The completion
 * handler splits the body into lines, stores them in a shared array, and then raises
 * PageDownloadCompleted. Every search method reads that array, so they must be called only after a
 * download has succeeded. LookFor returns the first line that matches a pattern. The LookAroundFor
 * overloads find anchor lines and then search a window of neighbouring lines, configured through a
 * LookAroundParams object that must be assigned beforehand.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorvaNix
{
    class WebMiner
    {
        #region Events & Delegates
        /// <summary>
        /// Raised after every download attempt, whether it succeeded or not, with the WebClient's
        /// own event arguments; handlers should check Error before reading PageToMineContent, which
        /// is left unchanged when the download failed.
        /// </summary>
        public event OpenReadCompletedEventHandler PageDownloadCompleted;
        #endregion
        #region Consts
        /// <summary>
        /// These are the flags the parameterless LookAroundFor uses.
        /// CultureInvariant with IgnoreCase keeps case folding the same whatever the machine
        /// culture is.
        /// </summary>
        public static readonly RegexOptions RecommendedOptions
            = RegexOptions.Compiled | RegexOptions.CultureInvariant |
            RegexOptions.IgnoreCase;
        #endregion

        /// <summary>
        /// Address given to the constructor; DownloadWebpage parses it with new Uri, so a malformed
        /// value throws there rather than at construction.
        /// </summary>
        string _originalPageLink = string.Empty;
        /// <summary>
        /// Lines of the downloaded page without their terminators; null until the first successful
        /// download, and the search methods read it without a null check.
        /// </summary>
        string[] _pageToMine = null;

        /// <summary>
        /// Anchor and target settings read by all LookAroundFor overloads; it has no default and
        /// must be set through LookAroundParameters before any of them runs.
        /// </summary>
        LookAroundParams _lookAroundParams;

        #region Constructors
        public WebMiner(string pageToMineLink)
        {
            _originalPageLink = pageToMineLink;
        }
        #endregion
        #region Functions
        /// <summary>
        /// Returns at once; the body is read later, when the WebClient raises OpenReadCompleted.
        /// Each call makes a new WebClient, which the completion handler disposes.
        /// </summary>
        public virtual void DownloadWebpage()
        {
            WebClient newWebClient = new WebClient();

            newWebClient.OpenReadCompleted +=
                new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);

            newWebClient.OpenReadAsync(new Uri(_originalPageLink));
        }
        /// <summary>
        /// Passes the WebClient's arguments through unchanged, so subscribers see the same Error
        /// and Cancelled values; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnPageDownloadCompleted(OpenReadCompletedEventArgs e)
        {
            if (PageDownloadCompleted != null)
                PageDownloadCompleted(this, e);
        }
        protected virtual void webClient_OpenReadCompleted(object sender,
            OpenReadCompletedEventArgs e)
        {
            // Only a successful download replaces the stored lines; on error the previous content,
            // or null, is kept, but the client is still disposed and the event is still raised.
            if (e.Error == null)
            {
                // ReadLine drops the \r\n, \n or \r terminators, so each array entry is one line
                // of text without its ending.
                StreamReader str = new StreamReader(e.Result);
                List<string> Lines = new List<string>();

                string line;
                while ((line = str.ReadLine()) != null)
                {
                    Lines.Add(line);
                }

                // Disposing the reader also closes the response stream it wraps.
                str.Dispose();

                _pageToMine = Lines.ToArray();
            }

            ((WebClient)sender).Dispose();
            // Raised after the lines are stored, so a handler can search the page straight away.
            OnPageDownloadCompleted(e);
        }
        /// <summary>
        /// Scans lines top to bottom and returns the first successful match, with its zero-based
        /// line index in line. Each line is matched on its own, so a pattern cannot span a line
        /// break. With no match, line is -1 and the result is null.
        /// </summary>
        public Match LookFor(string pattern, RegexOptions options, out int line)
        {
            Regex lookagainst = new Regex(pattern, options);

            for (int i = 0; i < _pageToMine.Length; i++)
            {
                Match match = lookagainst.Match(_pageToMine[i]);
                if (match.Success)
                {
                    line = i;
                    return match;
                }
            }

            line = -1;
            return null;
        }

        #region LookAroundParams Class
        /// <summary>
        /// Describes a two-stage search: LookAroundPattern marks anchor lines, and LookForPattern
        /// is then tried on lines within LookAroundRadius of each anchor in DirectionTolook. The
        /// radius of 6 on the field is always overwritten by the constructor.
        /// </summary>
        public class LookAroundParams
        {
            /// <summary>
            /// Down walks toward higher indexes, Up toward lower ones, and Both walks down first
            /// and then up.
            /// </summary>
            public enum LookDirection { Down, Up, Both };

            LookDirection _lookDirection;
            string _lookAroundPattern = string.Empty;
            string _lookForPattern = string.Empty;
            int _lookAroundRadius = 6;

            public LookAroundParams(string lookAroundPattern,
                string lookForPattern, int lookAroundRadius,
                LookDirection lookDirection)
            {
                _lookAroundPattern = lookAroundPattern;
                _lookForPattern = lookForPattern;
                _lookAroundRadius = lookAroundRadius;
                _lookDirection = lookDirection;
            }

            /// <summary>
            /// The anchor pattern has no setter, so changing it means building a new
            /// LookAroundParams.
            /// </summary>
            public string LookAroundPattern
            {
                get
                {
                    return _lookAroundPattern;
                }
            }
            public string LookForPattern
            {
                get
                {
                    return _lookForPattern;
                }
                set
                {
                    _lookForPattern = value;
                }
            }
            /// <summary>
            /// The window spans radius + 1 lines per direction because the anchor line itself is
            /// included; a radius of 0 tests only the anchor line.
            /// </summary>
            public int LookAroundRadius
            {
                get
                {
                    return _lookAroundRadius;
                }
                set
                {
                    _lookAroundRadius = value;
                }
            }
            public LookDirection DirectionTolook
            {
                get
                {
                    return _lookDirection;
                }
            }
        }
        #endregion
        /// <summary>
        /// Carries the index of the line a LookAroundFor overload is about to test.
        /// </summary>
        public class LookAroundInteratedEventArgs : EventArgs
        {
            int _currentLine = 0;

            public LookAroundInteratedEventArgs(int currentLine)
            {
                _currentLine = currentLine;
            }

            public int CurrentLine
            {
                get
                {
                    return _currentLine;
                }
            }
        }
        public delegate void LookAroundInteratedEventHandler(object sender,
            LookAroundInteratedEventArgs e);
        /// <summary>
        /// Raised by the two LookAroundFor overloads that take options, once per outer line and
        /// again for each window line, so a handler can see the same index several times; the
        /// parameterless overload never raises it.
        /// </summary>
        public event LookAroundInteratedEventHandler LookAroundInterated;
        protected virtual void OnLookAroundIterated(LookAroundInteratedEventArgs e)
        {
            if (LookAroundInterated != null)
            {
                LookAroundInterated(this, e);
            }
        }
        public Match LookAroundFor(RegexOptions options)
        {
            Regex lookAroundAgainst = new Regex(_lookAroundParams.LookAroundPattern,
                options);
            Regex lookForAgainst = new Regex(_lookAroundParams.LookForPattern,
                options);

            for (int i = 0; i < _pageToMine.Length; i++)
            {
                // Reported before the anchor test, so listeners see each scanned line index in
                // order, including lines that are not anchors.
                LookAroundInteratedEventArgs args
                    = new LookAroundInteratedEventArgs(i);
                OnLookAroundIterated(args);

                if (lookAroundAgainst.IsMatch(_pageToMine[i]))
                {
                    switch (_lookAroundParams.DirectionTolook)
                    {
                        case LookAroundParams.LookDirection.Down:
                            // j starts at 0, so the anchor line is tested against LookForPattern
                            // first and a target on the same line is found.
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                // Stops at the last line instead of wrapping; an anchor on the
                                // final line tests only itself.
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);
                                args = new LookAroundInteratedEventArgs(i + j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    return match;
                                }
                            }
                            break;
                        case LookAroundParams.LookDirection.Up:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i - j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i - j]);
                                args = new LookAroundInteratedEventArgs(i - j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    return match;
                                }
                            }
                            break;
                        // The upward walk runs only when the downward one finds nothing, so a
                        // match below the anchor wins over one above it, and the anchor line is
                        // tested twice.
                        case LookAroundParams.LookDirection.Both:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);
                                args = new LookAroundInteratedEventArgs(i + j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    return match;
                                }
                            }
                            for (int j = i; j >= i - _lookAroundParams.LookAroundRadius; j--)
                            {
                                // Ends the upward walk after index 0, so an anchor near the top
                                // never produces a negative index.
                                if (j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[j]);
                                args = new LookAroundInteratedEventArgs(j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    return match;
                                }
                            }
                            break;
                    }
                }
            }

            // Reached only when no anchor's window held a match, including when the page has no
            // lines.
            return null;
        }
        public Match LookAroundFor(RegexOptions options, out int line)
        {
            Regex lookAroundAgainst = new Regex(_lookAroundParams.LookAroundPattern,
                options);
            Regex lookForAgainst = new Regex(_lookAroundParams.LookForPattern,
                options);

            for (int i = 0; i < _pageToMine.Length; i++)
            {
                LookAroundInteratedEventArgs args
                    = new LookAroundInteratedEventArgs(i);
                OnLookAroundIterated(args);

                if (lookAroundAgainst.IsMatch(_pageToMine[i]))
                {
                    switch (_lookAroundParams.DirectionTolook)
                    {
                        case LookAroundParams.LookDirection.Down:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);
                                args = new LookAroundInteratedEventArgs(i + j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    line = i + j;
                                    return match;
                                }
                            }
                            break;
                        case LookAroundParams.LookDirection.Up:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i - j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i - j]);
                                args = new LookAroundInteratedEventArgs(i - j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    line = i - j;
                                    return match;
                                }
                            }
                            break;
                        case LookAroundParams.LookDirection.Both:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);
                                args = new LookAroundInteratedEventArgs(i + j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    line = i + j;
                                    return match;
                                }
                            }
                            for (int j = i; j >= i - _lookAroundParams.LookAroundRadius; j--)
                            {
                                if (j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[j]);
                                args = new LookAroundInteratedEventArgs(j);
                                OnLookAroundIterated(args);

                                if (match.Success)
                                {
                                    line = j;
                                    return match;
                                }
                            }
                            break;
                    }
                }
            }

            line = -1;
            return null;
        }
        /// <summary>
        /// Uses RecommendedOptions and raises no LookAroundInterated events. It returns text rather
        /// than a Match: the first capture group when the pattern defines one, otherwise the whole
        /// match. An empty string means nothing was found, which cannot be told apart from an empty
        /// capture.
        /// </summary>
        public string LookAroundFor()
        {
            RegexOptions options = RecommendedOptions;
            Regex lookAroundAgainst = new Regex(_lookAroundParams.LookAroundPattern,
                options);
            Regex lookForAgainst = new Regex(_lookAroundParams.LookForPattern,
                options);

            for (int i = 0; i < _pageToMine.Length; i++)
            {
                if (lookAroundAgainst.IsMatch(_pageToMine[i]))
                {
                    switch (_lookAroundParams.DirectionTolook)
                    {
                        case LookAroundParams.LookDirection.Down:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);

                                if (match.Success)
                                {
                                    // Groups.Count counts group 0, the whole match, plus each
                                    // group the pattern defines, so it exceeds 1 whenever a
                                    // capture group exists, even one that did not take part; for
                                    // the pattern id=(\d+) on the text id=42 this returns 42.
                                    if (match.Groups.Count > 1)
                                    {
                                        return match.Groups[1].Value;
                                    }
                                    return match.Value;
                                }
                            }
                            break;
                        case LookAroundParams.LookDirection.Up:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i - j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i - j]);
                                if (match.Success)
                                {
                                    if (match.Groups.Count > 1)
                                    {
                                        return match.Groups[1].Value;
                                    }
                                    return match.Value;
                                }
                            }
                            break;
                        case LookAroundParams.LookDirection.Both:
                            for (int j = 0; j <= _lookAroundParams.LookAroundRadius; j++)
                            {
                                if (i + j >= _pageToMine.Length)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[i + j]);

                                if (match.Success)
                                {
                                    if (match.Groups.Count > 1)
                                    {
                                        return match.Groups[1].Value;
                                    }
                                    return match.Value;
                                }
                            }
                            for (int j = i; j >= i - _lookAroundParams.LookAroundRadius; j--)
                            {
                                if (j < 0)
                                    break;

                                Match match = lookForAgainst.Match(_pageToMine[j]);

                                if (match.Success)
                                {
                                    if (match.Groups.Count > 1)
                                    {
                                        return match.Groups[1].Value;
                                    }
                                    return match.Value;
                                }
                            }
                            break;
                    }
                }
            }

            return string.Empty;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Returns the address exactly as passed to the constructor; it cannot be changed
        /// afterwards, so a different page needs a new WebMiner.
        /// </summary>
        public string OriginalPageLink
        {
            get
            {
                return _originalPageLink;
            }
        }
        /// <summary>
        /// Must be assigned before any LookAroundFor call, since every overload reads it before
        /// scanning; it can be replaced between searches to reuse the same downloaded page.
        /// </summary>
        public LookAroundParams LookAroundParameters
        {
            get
            {
                return _lookAroundParams;
            }
            set
            {
                _lookAroundParams = value;
            }
        }
        /// <summary>
        /// Exposes the stored array itself, not a copy, so changes made through it are seen by
        /// later searches; null until a download succeeds.
        /// </summary>
        public string[] PageToMineContent
        {
            get
            {
                return _pageToMine;
            }
        }
        #endregion
    }
}
