/*
 * Harmony prefixes on the Value setters of Text and RichText rewrite an incoming string that
 * contains Arabic script into shaped form before the setter stores it, passing the two configured
 * direction marks. RichText values first go through Isolate, with angle brackets as delimiters.
 */
using HarmonyLib;
using TaleWorlds.TwoDimension;

namespace FarsiSupport.Bannerlord
{

    [HarmonyPatch(typeof(Text), "set_Value")]
    public static class PatchTDtext
    {
        /// <summary>
        /// Holds only the last shaped result; when that same string is assigned again, it passes
        /// through as is instead of being shaped a second time.
        /// </summary>
        static string lastShapedText = "";

        [HarmonyPrefix]
        public static void PrefixText(ref string value)
        {

            if (string.IsNullOrEmpty(value) || value == " " || value == "NULL" || value == ".")
            {
                return;
            }

            if (lastShapedText == value)
            {
                return;
            }

            FarsiSettingsVar.UpdateFromSettings();

            if (FarsiSupport.lib.FarsiTextUtil.ContainsArabic(value))
            {
                value = FarsiSupport.lib.FarsiTextUtil.ARtextformat(value, FarsiSettingsVar.DirectionMarks[0], FarsiSettingsVar.DirectionMarks[1], "");
                lastShapedText = value;
            }
        }
    }

    [HarmonyPatch(typeof(RichText), "set_Value")]
    public static class PatchTDRichText
    {
        /// <summary>
        /// Kept apart from the Text cache, so each setter tracks its own last result.
        /// </summary>
        static string lastShapedText = "";

        [HarmonyPrefix]
        public static void PrefixRichText(ref string value)
        {

            if (string.IsNullOrEmpty(value) || value == " " || value == "NULL" || value == ".")
            {
                return;
            }

            if (lastShapedText == value)
            {
                return;
            }

            FarsiSettingsVar.UpdateFromSettings();

            if (FarsiSupport.lib.FarsiTextUtil.ContainsArabic(value))
            {
                value = FarsiSupport.lib.FarsiTextUtil.Isolate(value, '<', '>');
                value = FarsiSupport.lib.FarsiTextUtil.ARtextformat(value, FarsiSettingsVar.DirectionMarks[0], FarsiSettingsVar.DirectionMarks[1], "");
                lastShapedText = value;
            }
        }
    }
}
