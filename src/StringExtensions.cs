using System;
using System.Drawing;
using System.IO;
using System.Net;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// String and colour helpers for display, filter files and the HTML copy of lines.
    /// </summary>
    static class StringExtensions
    {
        /// <summary>
        /// Keeps the root and first folder and the end of a path longer than maxLength, joined by
        /// an ellipsis: C:\Windows\...\TextFiles\Friday\File.log.
        /// </summary>
        public static string ShortenPath(this string path, int maxLength)
        {
            if (path.Length <= maxLength)
            {
                return path;
            }

            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, '\\' };
            int firstFolderEnd = path.IndexOfAny(separators, path.IndexOfAny(separators) + 1);
            string root = (firstFolderEnd < 0) ? string.Empty : path.Substring(0, firstFolderEnd + 1);
            int tailLength = maxLength - root.Length - 3;
            if (tailLength <= 0)
            {
                // The root alone is too long: keep only the end.
                root = string.Empty;
                tailLength = Math.Max(maxLength - 3, 0);
            }

            string tail = path.Substring(path.Length - tailLength);
            // Start the tail at a folder boundary where it holds one.
            int boundary = tail.IndexOfAny(separators);
            if (0 <= boundary)
            {
                tail = tail.Substring(boundary);
            }
            return root + "..." + tail;
        }

        /// <summary>
        /// Reads the "y"/"n" booleans of filter files.
        /// </summary>
        public static bool FromYNToBool(this string value)
        {
            switch (value)
            {
                case "y":
                    return true;
                case "n":
                    return false;
                default:
                    throw new FormatException(value);
            }
        }

        /// <summary>
        /// The colour as six hex digits, RRGGBB, without alpha; Filter.FromXml reads it back.
        /// </summary>
        public static string ToRgbString(this Color color)
        {
            return (color.ToArgb() & 0xFFFFFF).ToString("x6");
        }

        /// <summary>
        /// The colour as six hex digits for CSS, to follow a '#'.
        /// </summary>
        public static string ToCssString(this Color color)
        {
            return color.ToRgbString();
        }

        public static string Escape(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        public static int Count(this string text, char c)
        {
            int count = 0;
            foreach (char ch in text)
            {
                if (ch == c)
                {
                    ++count;
                }
            }
            return count;
        }
    }
}
