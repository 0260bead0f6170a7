// Stand-in for the FriBidiSharp binding, which no registry serves: it hands Log2vis on to GNU
// FriBidi's fribidi_log2vis (Debian's libfribidi0), which reorders and shapes for real.
using System.Runtime.InteropServices;

namespace FriBidiSharp
{
    public static class FriBidiSharpMain
    {
        /// <summary>
        /// Same arguments, in the same order, as fribidi_log2vis; returns the highest embedding
        /// level plus one, or 0 on failure.
        /// </summary>
        [DllImport("libfribidi.so.0", EntryPoint = "fribidi_log2vis")]
        public static extern sbyte Log2vis(uint[] str, int len, uint[] pbase_dir, uint[] visual_str,
            int[] positions_L_to_V, int[] positions_V_to_L, sbyte[] embedding_levels);
    }
}
