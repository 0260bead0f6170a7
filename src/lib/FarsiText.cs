using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using FriBidiSharp;


namespace FarsiSupport.lib
{
    public static class FarsiText
    {

        #region ARstringfix
        /// <summary>
        /// Fdir and Edir wrap the line before reordering, and '\0' for Fdir means no wrapping. dir
        /// is the paragraph direction handed to FriBidi.
        /// </summary>
        public static string ARstringFix(string text, char Fdir, char Edir, uint dir)
        {
            
            // Empty and single-character strings are returned unchanged.
            if (text.Length <= 1) { return text; } //one character

			// Text containing a line break is returned as is; ARtextformat splits on '\n' before
			// calling here.
			if (text.Contains('\n')) { return text; } // wrap lines

            // Arabic check
            if (text.Any(c => (c >= 0xFB50 && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFC)))
            {
                // Text that already holds presentation forms goes through NormalizeShapedRuns first,
                // so those runs are reordered and turned back into base letters before the whole
                // line is reordered.
                if (Fdir != default)
                {
                    text = PLog2vis(Fdir + NormalizeShapedRuns(text,dir) + Edir, dir); 
                    
                }
                else
                { 
                    text = PLog2vis(NormalizeShapedRuns(text, dir), dir);
                }
            }
            else 
            {
                if (Fdir != default) 
                { 
                    text = PLog2vis(Fdir + text + Edir, dir); 
                }
                else 
                { 
                    text = PLog2vis(text, dir);
                }

            }

            //ch to is
            if (text.Any(c => c >= 0x0620 && c <= 0x064A)) { text = ChToIsolated(text); }


            // By now, any line with a letter in U+0620–U+064A has had every mapped letter, Persian
            // ones included, replaced by its isolated form.
            return text;
        }
        #endregion

        #region PLog2vis
        /// <summary>
        /// Runs FriBidi log-to-visual on one paragraph and returns it in visual order. Null or
        /// empty input gives an empty string.
        /// </summary>
        public static string PLog2vis(string text, uint pba_dir)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            // Arrays are sized in code points, not UTF-16 units, so a surrogate pair takes one
            // slot.
            uint[] logicalText = text.ToUtf32Array();
            int length = logicalText.Length;

            uint[] baseDirection = new uint[length];
			uint[] visualText = new uint[length];
			int[] logicalToVisual = new int[length]; int[] visualToLogical = new int[length];
			sbyte[] embeddingLevels = new sbyte[length];

            // The paragraph direction goes in the first slot of baseDirection.
            baseDirection[0] = pba_dir;

            FriBidiSharpMain.Log2vis(logicalText, logicalText.Length, baseDirection, visualText, logicalToVisual, visualToLogical, embeddingLevels); //log2vis

            // Drops direction and isolate marks from the visual result, including those added by
            // ARstringFix, Isolate and EncodeDirectionMarks.
            visualText = RemoveBidiMarks(visualText);

            return visualText.Utf16string();

        }
        #endregion

        #region RemoveBidiMarks
        public static uint[] RemoveBidiMarks(uint[] a)
        {
            // Decimal code points: 8206–8207 are U+200E–U+200F, 1564 is U+061C, 8234–8238 are
            // U+202A–U+202E, 8294–8297 are U+2066–U+2069, and 65279 is U+FEFF.
            var bidiChars = new HashSet<uint> {8206, 8207, 1564, 8234, 8235, 8237, 8238, 8236, 8294, 8295, 8296, 8297, 65279 };

            return a.Where(codePoint => !bidiChars.Contains(codePoint)).ToArray();
        }
        #endregion

        #region NormalizeShapedRuns
        /// <summary>
        /// Matches a run that starts and ends with a presentation-form character and has no base
        /// Arabic or Persian letter in between. For example, two shaped words separated by a space
        /// form one match.
        /// </summary>
        private static readonly Regex ArabicSolidRegex = new Regex(@"([\uFB50-\uFDFF\uFE70-\uFEFC](?:[^\u0621-\u064A\u067E\u0686\u0698\u06A9\u06AF\u06CC]*[\uFB50-\uFDFF\uFE70-\uFEFC])?)", RegexOptions.Compiled);

        /// <summary>
        /// Each matched run is reordered on its own with the same direction and then converted back
        /// to base letters. Text outside the matches is untouched.
        /// </summary>
        public static string NormalizeShapedRuns(string input, uint dir)
        {
            if (string.IsNullOrEmpty(input)) { return input; }

            return ArabicSolidRegex.Replace(input, match =>
            {
                return IsolatedToCh(PLog2vis(match.Value, dir));
            });
        }

        #endregion

        #region ChToIsolated

        private static string ChToIsolated(string input)
        {
            StringBuilder sb = new StringBuilder(input.Length);
            
            foreach (char c in input) {
                // If the character is in the map, replace with its isolated form. Otherwise, append as-is.
                if (FarsiTextBase.IsolatedArabicMap.TryGetValue(c, out char isolated)) {
                    sb.Append(isolated);
                } else {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        #endregion

        #region IsolatedToCh

        private static string IsolatedToCh(string input)
        {
            // Capacity is doubled because ﷲ expands to three letters and lam-alef ligatures to
            // two, so the output can be longer than the input.
            StringBuilder sb = new StringBuilder(input.Length*2);
            
            foreach (char c in input) {
                // If the character is in the map, replace with its normalized form. Otherwise, append as-is.
                if (FarsiTextBase.NormalizedArabicMap.TryGetValue(c, out string normalized)) {
                    sb.Append(normalized);
                } else {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        #endregion

    }
}
