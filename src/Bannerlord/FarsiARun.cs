/*
 * Applies the mod's Harmony patches and shows colored, localized in-game messages shaped for
 * right-to-left display. Init runs from SubModule when the module loads. ShowLocalizedMessage
 * resolves a localized string, shapes it with FarsiTextUtil.ARtext and hands it to the game's
 * message log.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using FarsiSupport.lib;

namespace FarsiSupport.Bannerlord
{
    public static class FarsiSupportRun
    {
             
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            var modInstance = new Harmony("com.jalderix.arabicsupport");
            modInstance.PatchAll();
        }


    }

    public static class ArMBUtil
    {
        #region Colors
        public const uint Orange = 16744192;
        public const uint Orangered = 14906114;
        public const uint Green = 4282569842;
        public const uint Red = 12517376;
        public const uint Grey = 14606046;
        public const uint Yellow = 15120402;
        public const uint White = 16777215;
        #endregion

        public static void ShowLocalizedMessage(string msg, uint color = White)
        {
            var messageColor = TaleWorlds.Library.Color.FromUint(color);
            // TextObject turns a "{=ID}fallback" string into the text for the current language
            // before shaping.
            var content = new TaleWorlds.Localization.TextObject(msg, null).ToString();
            var message = new TaleWorlds.Library.InformationMessage(FarsiTextUtil.ARtext(content, "rtl"), messageColor);
            TaleWorlds.Library.InformationManager.DisplayMessage(message);
        }

    }
}
