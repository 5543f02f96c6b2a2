/*
 * Loads a text file as a list of lines and pages through it for a WPF TextBlock, writing the
 * title, counts, current line and page text to a Binder. Open detects the encoding and fills data.
 * GetView then runs RendererCheck to measure the viewer and font, NewBlock to pick the lines that
 * fit (LineNum gives each line's wrapped rows), and Render to join them into Binder.RenderingText.
 * The page's top and bottom line indexes in nowView are shared by NewBlock, the SetPos methods and
 * TextUpdate. Binder must be set before Open or NewBlock runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using TextReader.Properties;

namespace TextReader
{
    /// <summary>
    /// Direction for NewBlock: Prev builds the page ending just above the current top, Refresh
    /// redraws from the current top, and Next starts just below the current bottom.
    /// </summary>
    internal enum Progress
    {
        Prev = -1,
        Refresh = 0,
        Next = 1
    }
}

namespace TextReader.TRExceptions
{
    /// <summary>
    /// Thrown and caught only inside RendererCheck, when the TextBlock's LineHeight is NaN, its
    /// unset default.
    /// </summary>
    class LineHeightNaN : Exception
    {

    }
    class TextBlocKIsNull : Exception
    {

    }
}

namespace TextReader
{
    internal class TextProcessor
    {
        public Binder Binder;

        private bool debug;
        private Settings conf = Settings.Default;

        private Stopwatch sw = new Stopwatch();

        private string filepath;

        /// <summary>
        /// Index of the last line, so -1 for an empty file.
        /// </summary>
        private int finalLineNumber;
        /// <summary>
        /// Top line index of the shown page; TextUpdate replaces lines starting here.
        /// </summary>
        private int lineNumber;
        /// <summary>
        /// Whole text rows that fit the viewer height, set by RendererCheck.
        /// </summary>
        private double LineCount;

        private Encoding enc;

        private IList<string> data;
        private Vector viewerSize;
        private Vector2Int nowView;
        private Typeface tf;

        public TextProcessor(bool debug)
        {
            this.debug = debug;
        }
        public TextProcessor(Binder b, bool debug)
        {
            this.Binder = b;
            this.debug = debug;
        }

        internal void Open(string fname)
        {
            if (debug)
                Debug.WriteLine("start Open\n");
            filepath = fname;
            conf.LastFile = filepath;
            conf.Save();
            if (debug)
                sw.Start();
            string text;
            enc = TextEncoding.DetectTextEncoding(filepath, out text, 1000);
            data = File.ReadLines(filepath, enc).ToList();
            if (debug)
                sw.Stop();
            finalLineNumber = data.Count() - 1;
            Binder.totalLines = finalLineNumber + 1;
            nowView.X = 0;
            nowView.Y = 0;
            // The title is the name after the last backslash, with a lowercase ".txt" suffix cut
            // off, e.g. C:\books\novel.txt gives "novel".
            string title = filepath.Substring(filepath.LastIndexOf('\\') + 1);
            if (title.EndsWith(".txt"))
                title = title.Substring(0, title.Length - 4);
            Binder.BookTitle = title;
            if (debug)
                Debug.WriteLine(string.Format("TextProcessor Open()\n\t :-> {0}\n", sw.Elapsed));
            if(debug)
                Debug.WriteLine("Open End\n");
        }
        internal void LastOpen()
        {
            // Does nothing when the saved file no longer exists. Setting top and bottom to the
            // saved line makes Refresh redraw from that line, while Next would start one line
            // later.
            if (File.Exists(conf.LastFile))
            {
                this.Open(conf.LastFile);
                nowView.X = conf.LastLine;
                nowView.Y = conf.LastLine;
            }
        }

        /// <summary>
        /// Returns true when it cannot measure, which leaves the previous sizes in place, and false
        /// after updating viewerSize, tf and LineCount. E.g. ActualHeight 600 with padding 10 top
        /// and bottom and LineHeight 20 gives 580 / 20 = 29 rows.
        /// </summary>
        internal bool RendererCheck(TextBlock textViewer)
        {
            try
            {
                if (double.IsNaN(textViewer.LineHeight))
                {
                    throw new TRExceptions.LineHeightNaN();
                }
                if (debug)
                    Debug.WriteLine("true lineheight >>> {0}\n", textViewer.LineHeight);
                viewerSize.Y = textViewer.ActualHeight - textViewer.Padding.Top - textViewer.Padding.Bottom;
                viewerSize.X = textViewer.ActualWidth - textViewer.Padding.Left - textViewer.Padding.Right;
                tf = new Typeface(textViewer.FontFamily, textViewer.FontStyle, textViewer.FontWeight, textViewer.FontStretch);
                LineCount = Math.Floor(viewerSize.Y / textViewer.LineHeight);
                if (debug)
                    Debug.WriteLine("{0}\n\t :-> {1}\n", Environment.NewLine, viewerSize);
                if (debug)
                    Debug.WriteLine("\t :-> {0} \n ", tf.FontFamily);
                if (debug)
                    Debug.WriteLine("\t :-> line count - {0} \n", LineCount);
                if (debug)
                    Debug.WriteLine("RendererCheck() End\n");
                return false;
            }
            catch(TRExceptions.LineHeightNaN)
            {
                return true;
            }
        }
        internal List<string> NewBlock(Progress progress = Progress.Next)
        {
            // Stays null when no file is open, and Render reports that as true.
            List<string> block = null;
            if (debug)
                Debug.WriteLine("start NewBlock\n");
            if (data != null)
            {
                block = new List<string>();
                int count = 0;
                int n;
                // n is the first line to take: one above the top for Prev, the top itself for
                // Refresh, and one below the bottom for Next.
                if (progress == Progress.Prev)
                    n = nowView.X - 1;
                else if (progress == Progress.Refresh)
                    n = nowView.X;
                else
                    n = nowView.Y + 1;
                // Paging back past line 0 pins the view to the top and redraws from there; paging
                // forward past the last line just redraws the current page. A top line that is
                // itself past the end shows the last page instead, and an empty file no lines.
                if (n < 0)
                {
                    nowView.X = 0;
                    return NewBlock(Progress.Refresh);
                }
                else if (n > finalLineNumber)
                {
                    if (progress != Progress.Refresh)
                        return NewBlock(Progress.Refresh);
                    if (finalLineNumber < 0)
                        return block;
                    nowView.X = finalLineNumber + 1;
                    return NewBlock(Progress.Prev);
                }
                int x = n;
                if (debug)
                    Debug.WriteLine("start :: {0} \n", n);
                bool isEndFile = false;
                // Lines are taken until their rows exceed LineCount, so the last line taken
                // overflows the page and is dropped below, unless the file ended first.
                while (count <= LineCount)
                {
                    int ln = LineNum(data[n]);

                    // A measured height under one row still counts as one, so the loop always
                    // advances.
                    if (ln <= 0)
                    ln = 1;
                    count += ln;
                    block.Add(data[n]);
                    if (progress == Progress.Prev)
                    {
                        n--;
                        if (n < 0)
                        {
                            nowView.X = 0;
                            return NewBlock(Progress.Refresh);
                        }
                    }
                    else
                    {
                        n++;
                        if (n > finalLineNumber)
                        {
                            isEndFile = true;
                            break;
                        }
                    }
                }
                if (progress == Progress.Prev)
                    n = n + 2;
                else if (isEndFile)
                    n = n - 1;
                else
                    n = n - 2;

                // Prev gathers lines bottom-up. After the reverse, index 0 is the overflow line in
                // both directions and is removed.
                if (!isEndFile)
                {
                    block.Reverse();
                    block.RemoveAt(0);
                }
                // Forward pages are reversed back into file order; Prev pages are already top-down
                // at this point.
                if (progress != Progress.Prev && !isEndFile)
                {
                    block.Reverse();
                }
                // Min and max put the edges in order, because Prev's start x is the bottom line.
                nowView.Y = Math.Max(x, n);
                conf.LastLine = lineNumber = nowView.X = Math.Min(x, n);
                conf.Save();
                Binder.lineNumber = lineNumber + 1;
            }
            if (debug)
                Debug.WriteLine("New Block End\n");
            return block;
        }  
        /// <summary>
        /// Puts a newline after every line, including the last, and returns true only when there is
        /// nothing to render.
        /// </summary>
        internal bool Render(List<string> texts)
        {
            if (texts != null)
            {
                StringBuilder sb = new StringBuilder();
                texts.ForEach(t => sb.Append(string.Format("{0}\n", t)));
                if (debug)
                    
                    Debug.WriteLine("text: {0}", sb.ToString());
                Binder.RenderingText = sb.ToString();
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Lays the line out at the viewer's width with the typeface from RendererCheck, plus the
        /// size, line height and colour from Settings. It returns the whole rows the line wraps
        /// into; e.g. a height of 60 at line height 20 gives 3.
        /// </summary>
        internal int LineNum(string teststring)
        {
            FormattedText fmted = new FormattedText(
                    teststring,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    tf,
                    conf.FontSize,
                    new Utility().GetBrush(conf.Foreground)
                );
            fmted.LineHeight = conf.LineHeight;
            fmted.MaxTextWidth = viewerSize.X;

            return (int)(fmted.Height / fmted.LineHeight);
        }
        /// <summary>
        /// The order matters, because LineNum inside NewBlock relies on the sizes that
        /// RendererCheck sets. When LineHeight is unset the page is left unchanged.
        /// </summary>
        internal void GetView(TextBlock textViewer, Progress progress)
        {
            if (debug)
                sw.Restart();
            if (RendererCheck(textViewer))
                return;
            if (debug)
                sw.Stop();
            if (debug)
                Debug.WriteLine("Call RendererCheck Check\n\t :-> {0}\n", sw.Elapsed);
            if (debug)
                sw.Restart();
            List<string> b = NewBlock(progress);
            if (debug)
                sw.Stop();
            if (debug)
                Debug.WriteLine("Call NewBlock()\n\t :-> {0}\n", sw.Elapsed);
            if (debug)
                sw.Restart();
            Render(b);
            if (debug)
                sw.Stop();
            if (debug)
                Debug.WriteLine("Call Render()\n\t :-> {0}\n", sw.Elapsed);
        }

        #region SetPos
        /// <summary>
        /// Setting top and bottom to the same value means Refresh starts at pos and Next at pos +
        /// 1.
        /// </summary>
        internal void SetViewPosition(int pos)
        {
            nowView.X = pos;
            nowView.Y = pos;
        }
        internal void SetViewPosition(int pos1, int pos2)
        {
            nowView.X = pos1;
            nowView.Y = pos2;
        }

        internal void SetPositionHome()
        {
            SetViewPosition(0);
            return;
        }
        internal void SetPositionEnd()
        {
            // One past the last line, so the next page of any kind is the last page of the file.
            SetViewPosition(finalLineNumber + 1);
            return;
        }
        #endregion

        internal void TextUpdate(string result)
        {
            // Skips the update when no file is open or the text equals the page already shown.
            if (filepath != null && Binder.RenderingText != null && !Binder.RenderingText.Equals(result, StringComparison.CurrentCulture))
            {
                List<string> block = new List<string>();
                // The edited page text is split back into one entry per line, without the '\n' that
                // Render puts after the last line and the '\r' that a TextBox's Enter puts before
                // '\n'; those entries replace the page's lines, so the lines after it shift.
                foreach (string str in (result.EndsWith("\n") ? result.Remove(result.Length - 1) : result).Split('\n'))
                {
                    block.Add(str.TrimEnd('\r'));
                }

                List<string> lines = File.ReadAllLines(filepath, enc).ToList();
                lines.RemoveRange(lineNumber, Math.Min(nowView.Y + 1, lines.Count) - lineNumber);
                lines.InsertRange(lineNumber, block);
                data = lines;
                finalLineNumber = data.Count() - 1;
                Binder.totalLines = finalLineNumber + 1;
                File.WriteAllLines(filepath, data, enc);
            }
        }
        internal async Task TextUpdateAsync(string result)
        {
            // Follows the same steps as TextUpdate, with the file read and write run on the thread
            // pool. The list edits and the Binder update continue on the awaiting context.
            if (filepath != null && Binder.RenderingText != null && !Binder.RenderingText.Equals(result, StringComparison.CurrentCulture))
            {
                List<string> block = new List<string>();
                foreach (string str in (result.EndsWith("\n") ? result.Remove(result.Length - 1) : result).Split('\n'))
                {
                    block.Add(str.TrimEnd('\r'));
                }
                List<string> lines = await Task.Run(() => File.ReadAllLines(filepath, enc).ToList());
                lines.RemoveRange(lineNumber, Math.Min(nowView.Y + 1, lines.Count) - lineNumber);
                lines.InsertRange(lineNumber, block);
                data = lines;
                finalLineNumber = data.Count() - 1;
                Binder.totalLines = finalLineNumber + 1;
                await Task.Run(() => File.WriteAllLines(filepath, data, enc));
            }
        }
    }
}
