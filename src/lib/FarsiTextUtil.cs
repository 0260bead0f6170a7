/*
 * Entry points and helpers for showing Farsi and Arabic text in the game. ARtextformat picks a
 * paragraph direction from its argument or from FarsiSettingsVar.TextMode and stores it in the
 * shared static dir. It then passes each line to FarsiText.ARstringFix for reordering and shaping,
 * and ARtext is the form with no wrapping marks. Isolate puts LRI and PDI marks around markup tags
 * so the tags keep left-to-right order, and PLog2vis later strips those marks. The extension
 * methods convert between .NET strings and code point arrays for FriBidi, and the last two methods
 * test text for Arabic script.
 */
using System.Linq;
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FarsiSupport.lib
{
    public static class FarsiTextUtil
    {

        #region Variables

        /// <summary>
        /// Shared by every call of ARtextformat. A call with an unrecognised tdir keeps the value
        /// from the previous call, or 0 before any call.
        /// </summary>
        private static uint dir;
        #endregion

        #region Isolate

        public static string Isolate(string input, char firstChar, char lastChar)
        {
            if (string.IsNullOrEmpty(input)) return input;

            // Only the '<' and '>' pair is handled. Any other pair, or input missing either
            // bracket, comes back unchanged.
            if (firstChar == '<' && lastChar == '>')
            {
                if (input.Contains('<') && input.Contains('>'))
                {

                    string normalized = input;

                    normalized = Fspan.Replace(normalized, "\u2066<span");
                    normalized = Espan.Replace(normalized, "/span>\u2069");
                    normalized = LessThanPattern.Replace(normalized, "\u2066<a");
                    normalized = GreaterThanPattern.Replace(normalized, "/a>\u2069");

                    // Inside each img tag every '>' gets a PDI after it and every '<' gets an LRI
                    // before it, so a single "<img src=p>" ends up between one LRI and one PDI.
                    normalized = ImgTagPattern.Replace(normalized, match =>
                    {
                        string processed = match.Value;

                        processed = processed.Replace(">", ">\u2069");
                        processed = processed.Replace("<", "\u2066<");

                        return processed;

                    });

                    return normalized;
                }
            }

            return input;

        }

        private static readonly Regex GreaterThanPattern = new Regex(@"/a>", RegexOptions.Compiled);

        private static readonly Regex LessThanPattern = new Regex(@"<a", RegexOptions.Compiled);

        private static readonly Regex ImgTagPattern = new Regex(@"<img\s[^>]*>", RegexOptions.Compiled);

        private static readonly Regex Fspan = new Regex(@"<span", RegexOptions.Compiled);
		
		private static readonly Regex Espan = new Regex(@"/span>", RegexOptions.Compiled);
		
        #endregion


        #region ARtextformat
        public static string ARtextformat(string text, char Fdir, char Edir, string tdir = "")
        {
            //check dir
            if (string.IsNullOrEmpty(tdir)) {
                // With no tdir, only mode "RTL" gives 273, the value the switch uses for "RTL".
                // Every other mode, including the default FSI, uses 272.
                if (FarsiSettingsVar.TextMode == "RTL") {
                    dir = 273;
                } else {
                    dir = 272;
                }
            } else {
                // Upper-casing makes "rtl" and "RTL" choose the same case.
                tdir = tdir.ToUpper();  
                switch(tdir)
                {
                    case "RTL":
                        dir = 273;
                        break;

                    case "LTR":
                        dir = 272;
                        break;
                        
                    case "WRTL":
                        dir = 33;
                        break;
                        
                    case "WLTR":
                        dir = 32;
                        break;
                }
            }

            // Lines are fixed one at a time and rejoined with \n, so empty lines keep their place.
            // ARstringFix never sees a newline, which would make it return the text unchanged.
            string[] lines = text.Split(new[] { "\n" }, StringSplitOptions.None);

            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    lines[i] = FarsiText.ARstringFix(lines[i], Fdir, Edir, dir);
                }
            }

            return string.Join("\n", lines);
        }
        #endregion

        #region ARtext
        public static string ARtext(string text, string tdir = "rtl")
        {
            // With both marks at default, ARstringFix wraps nothing around the text.
            return ARtextformat(text, default, default, tdir);
        }

        #endregion

        #region Utf16string

        ///<summary>Converts a UTF-32 Unicode code point array to a native .NET UTF-16 string.</summary>
        public static string Utf16string(this uint[] utf32Array)
        {
            if (utf32Array == null)
                throw new ArgumentNullException(nameof(utf32Array));

            // Capacity is doubled because a code point above 0xFFFF, such as 0x1F600, becomes a
            // two-char surrogate pair. Values above 0x10FFFF and surrogate code points each become
            // one U+FFFD.
            var result = new StringBuilder(utf32Array.Length * 2);

            for (int i = 0; i < utf32Array.Length; i++)
            {
                uint codePoint = utf32Array[i];

                // Handle conversion safely
                if (codePoint > 0x10FFFF || (codePoint >= 0xD800 && codePoint <= 0xDFFF))
                {
                    // Insert a replacement character for invalid values
                    result.Append('\uFFFD'); 
                }
                else
                {
                    // Convert the valid code point to UTF-16 and append
                    result.Append(char.ConvertFromUtf32((int)codePoint));
                }
            }

            return result.ToString();
        }

        #endregion

        #region ToUtf32Array

        ///<summary>Converts a native .NET UTF-16 string to a UTF-32 Unicode code point array.</summary>
        public static uint[] ToUtf32Array(this string text)
        {
            // One slot per code point: a surrogate pair becomes one code point, and a lone
            // surrogate becomes U+FFFD.
            return text.EnumerateRunes().Select(rune => (uint)rune.Value).ToArray();
        }

        #endregion

        #region ContainsArabic

        // Check if the string contains Arabic characters
        // ex. "آ" (U+0622) to "ي" (U+064A) and other forms (pe,che,zhe,gaf,kaf)
        public static bool ContainsArabic(string text)
        {
            // Besides U+0622 to U+064A without the tatweel, these six letters count. U+0621 and
            // the presentation forms do not, so a lone "ء" gives false.
            HashSet<char> specialChars = new() { 'پ', 'چ', 'ژ', 'ک', 'گ', 'ی' };

            foreach (var ch in text)
            {
                bool isInArabicRange = ch >= 0x0622 && ch <= 0x064A && ch != 0x0640; // Ignore "ـ"
                bool isInSpecialSet = specialChars.Contains(ch);

                if (isInArabicRange || isInSpecialSet)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region AnyArabic 

        // Check if any character in the string is Arabic

        public static bool AnyArabic(string text)
        {
            int len = text.Length;

            for (int i = 0; i < len; i++)
            {
                char c = text[i];

                // Wider than ContainsArabic: it covers the Arabic, Arabic Supplement and Arabic
                // Extended-A blocks and both presentation-form blocks. The last range reaches
                // U+FEFF, so a lone byte order mark counts as Arabic.
                if ((c >= 0x0600 && c <= 0x06FF) ||
                    (c >= 0x0750 && c <= 0x077F) ||
                    (c >= 0x08A0 && c <= 0x08FF) ||
                    (c >= 0xFB50 && c <= 0xFDFF) ||
                    (c >= 0xFE70 && c <= 0xFEFF))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion


    }

}
