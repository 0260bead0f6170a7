/*
 * Holds the mod's saved options and turns them into values the text code reads. ASettings is a
 * global MCM settings object saved as json. OnLoadsetting fills its two font dropdowns from
 * FontManager and restores earlier picks. The font getters report a changed pick to
 * FontManager.Updatescale, and the Upfont button writes both fonts with their sizes.
 * FarsiSettingsVar copies the chosen text mode and the game's active language into static
 * properties through UpdateFromSettings, which also refreshes the pair of direction marks that
 * matches the mode.
 */
using MCM.Abstractions.Attributes;
using MCM.Abstractions.Attributes.v2;
using MCM.Abstractions.Base.Global;
using System;
using FarsiSupport.lib;
using FarsiSupport.Bannerlord;
using MCM.Common;


namespace FarsiSupport
{
    public class ASettings : AttributeGlobalSettings<ASettings>
    {
        public override string Id => "FarsiSupportSettings_v2";

        /// <summary>
        /// The title goes through ARtext with "rtl", so it is reordered and shaped like the mod's
        /// other Persian text.
        /// </summary>
        public override string DisplayName => FarsiTextUtil.ARtext("FarsiSupport v8.8.0", "rtl");

        public override string FolderName => "FarsiSupportMod";

        public override string FormatType => "json";

        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyText("{=ARS_10070}Apply changes to the language", HintText = "", RequireRestart = false, Order = 1)]
        public string Lang { get; set; }
        
        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyDropdown("{=ARS_10064}Text font", HintText = "{=ARS_10067}Default Font and Text Font", RequireRestart = false, Order = 2)]
        public Dropdown<string> Font1
        {
            // The getter doubles as a change hook. The first read after the selection differs from
            // the last one seen calls Updatescale once for the text font (slot 1), and later reads
            // with the same selection do nothing. Until fonts are found, _font1 is null and so is
            // the getter's result.
            get
            {
                if (_lastFont1SelectedValue != _font1?.SelectedValue)
                {
                    _lastFont1SelectedValue = _font1.SelectedValue;
                    FontManager.Updatescale(_font1.SelectedValue, 1, "1");
                }
                return _font1;
            }
            set
            {
                _font1 = value;
            }
        }
        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyFloatingInteger("{=ARS_10066}Text Font Size", 0.5f, 1.5f, "x0.00", Order = 3)]
        public float Fontsize1 { get; set; }
        
        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyDropdown("{=ARS_10065}Font for menus", HintText = "{=ARS_10068}Font for menus (e.g. Lobby, Inventory, Group, Personal, Mission, etc.)", RequireRestart = false, Order = 4)]
        public Dropdown<string> Font2
        {
            get
            {
                // Same change hook as Font1, here for the menu font in slot 2.
                if (_lastFont2SelectedValue != _font2?.SelectedValue)
                {
                    _lastFont2SelectedValue = _font2.SelectedValue;
                    FontManager.Updatescale(_font2.SelectedValue, 2, "1");
                }
                return _font2;
            }
            set
            {
                _font2 = value;
            }
        }
        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyFloatingInteger("{=ARS_10069}Font size of menus", 0.5f, 1.5f, "x0.00", Order = 5)]
        public float Fontsize2 { get; set; }

        [SettingPropertyGroup("{=ARS_10063}Font settings")]
        [SettingPropertyButton("{=ARS_10062}Font update", Content = "{=ARS_10061}Apply", HintText = "{=ARS_10060}Restart the game after applying the changes", RequireRestart = true, Order = 6)]
        public Action Upfont { get; set; } = () =>
        {
            // Sizes go to FontManager as invariant two-decimal strings, e.g. 0.8 becomes "0.80"
            // under any system locale, so Updatescale can read them back.
            string size1 = Instance.Fontsize1.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            string size2 = Instance.Fontsize2.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            bool textFontUpdated = false;
            // The menu font is written only when the text font write reports success through
            // textFontUpdated. Otherwise neither the second write nor the confirmation message
            // happens.
            FontManager.UpdateFontSettings(Instance.Font1.SelectedValue, size1, 1, out textFontUpdated);
            bool menuFontUpdated = false;
            if (textFontUpdated)
            {
                FontManager.UpdateFontSettings(Instance.Font2.SelectedValue, size2, 2, out menuFontUpdated);
                // The message is shown after the menu font write whatever menuFontUpdated ends up
                // as.
                ArMBUtil.ShowLocalizedMessage("{=ARS_10071}تغییرات اعمال شدند. بازی را دوباره راه اندازی کنید", ArMBUtil.Green);
            }
        };

        [SettingPropertyGroup("{=ARS_10051}Farsi Text Settings")]
        [SettingPropertyDropdown("{=ARS_10058}How to format text", HintText ="{=ARS_10059}Better choose ‘FSI’,Change to ‘ALM or LTR’ if texts are showing incorrectly. ", RequireRestart = false, Order = 3)]
        public Dropdown<string> TextMode { get; set; } = new Dropdown<string>(new[] { "FSI", "ALM", "LRE", "RLE", "LTR", "RTL" }, 0);

        /// <summary>
        /// Called from SubModule before the first screen is shown. It does nothing while MCM has no
        /// Instance.
        /// </summary>
        public static void OnLoadsetting()
        {
            var settingInst = ASettings.Instance;
            if (settingInst != null)
            {
                string[] availableFonts = FontManager.GetAvailableFonts();
                // With no fonts found, the dropdowns keep their earlier values, which are null
                // before the first successful load.
                if (availableFonts.Length > 0) //Load available fonts
                {
                    settingInst.Font1 = new Dropdown<string>(availableFonts, 0);
                    settingInst.Font2 = new Dropdown<string>(availableFonts, 0);

                    // Setting SelectedValue here bypasses the getter's hook. The next getter read
                    // compares the restored font with the last value seen and, when they differ,
                    // calls Updatescale for it.
                    settingInst.Font1.SelectedValue = FontManager.GetpreviousFonts(1); //Load previous fonts
                    settingInst.Font2.SelectedValue = FontManager.GetpreviousFonts(2);
                }
            }
        }

        private Dropdown<string> _font1;
        /// <summary>
        /// Last selection seen by the Font1 getter. It is null until the first read with fonts
        /// loaded.
        /// </summary>
        private string _lastFont1SelectedValue;
        private Dropdown<string> _font2;
        private string _lastFont2SelectedValue;

    }

    #region Settingsvar
    /// <summary>
    /// Static snapshot of the settings for the text code. Its values stay null until
    /// UpdateFromSettings runs while an Instance exists.
    /// </summary>
    public static class FarsiSettingsVar
    {
        public static string TextMode
        {
            get; private set;
        }

        public static string Activelang
        {
            get; private set;
        }
        
        public static void UpdateFromSettings()
        {
            if (ASettings.Instance != null)
            {
                TextMode = ASettings.Instance.TextMode.SelectedValue;
                Activelang = TaleWorlds.Localization.MBTextManager.ActiveTextLanguage;
                // "English" is shown as "nothing". Any other language name is shown unchanged.
                ASettings.Instance.Lang = Notallowedlang(Activelang);
                // The same array is passed in and returned, so DirectionMarks keeps its identity
                // and is filled in place.
                DirectionMarks = EncodeDirectionMarks(DirectionMarks);
            }
        }

        /// <summary>
        /// Two-element pair: the opening mark is at index 0 and the closing mark at index 1.
        /// EncodeDirectionMarks writes into this same array.
        /// </summary>
        public static char[] DirectionMarks { get; private set; } = new char[2];

        public static char[] EncodeDirectionMarks(char[] ch)
        {
            string code = TextMode;
            
            // A null or empty mode leaves both slots of ch as they were.
            if (string.IsNullOrEmpty(code)) { return ch; }
            switch (code)
            {
                case "ALM":
                    ch[0] = '\u061C'; // ALM  
                    ch[1] = '\u202C'; // PDF  
                    break;

                case "LRE":
                    ch[0] = '\u202A'; // LRE  
                    ch[1] = '\u202C'; // PDF  
                    break;

                case "RLE":
                    ch[0] = '\u202B'; // RLE  
                    ch[1] = '\u202C'; // PDF  
                    break;

                case "FSI":
                    ch[0] = '\u2068'; // FSI  
                    ch[1] = '\u2069'; // PDI  
                    break;

                // "LTR", "RTL" and any unlisted mode give two U+0000 chars. These equal
                // default(char), which ARstringFix treats as no marks to wrap.
                default:
                    ch[0] = '\u0000';
                    ch[1] = '\u0000';
                    break;

            }
            return ch;
        }

        public static string Notallowedlang(string language)
        {
            string preLang;
            if(language == "English"){ preLang = "nothing";} else {preLang = language; }
            return preLang;
        }
    }
    #endregion
}
