// Stand-in for the Bannerlord game's localization types. It has no translations.
using System.Collections.Generic;

namespace TaleWorlds.Localization
{
    public static class MBTextManager
    {
        /// <summary>The language the game shows its texts in; the host sets it.</summary>
        public static string ActiveTextLanguage { get; set; } = "English";
    }

    public class TextObject
    {
        private readonly string _value;

        public TextObject(string value, Dictionary<string, object> attributes)
        {
            _value = value ?? "";
        }

        /// <summary>The text without its leading "{=ID}".</summary>
        public override string ToString()
        {
            int end = _value.StartsWith("{=") ? _value.IndexOf('}') : -1;
            return end < 0 ? _value : _value.Substring(end + 1);
        }
    }
}
