/*
 * Exercises ASettings against the font files under Game.Folder's FarsiFonts module. Picking a font
 * reads its customScale, Upfont writes sizes into the .fnt files and remaps FarsiLanguages.xml,
 * and TextMode selects the direction marks. The constructor runs Game.Reset and then
 * ASettings.OnLoadsetting for every test, since xUnit makes a fresh instance each time. Scale and
 * Language reload the files after each action, so assertions check what reached disk rather than
 * what the settings object holds.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FarsiSupport;
using TaleWorlds.Localization;
using Xunit;

public class SettingsTests
{
    static readonly string Fonts = Path.Combine(Game.Folder, "Modules", "FarsiFonts", "GUI", "Fonts");
    readonly ASettings settings = ASettings.Instance;

    public SettingsTests()
    {
        Game.Reset();
        ASettings.OnLoadsetting();
    }

    static string Scale(string font) => (string)XDocument.Load(Path.Combine(Fonts, font, font + ".fnt")).Root.Element("info").Attribute("customScale");

    static XElement Language() => XDocument.Load(Path.Combine(Fonts, "FarsiLanguages.xml")).Root.Element("Language");

    /// <summary>Picks the fonts and reads them back, as the menu does when it redraws.</summary>
    void Pick(string textFont, string menuFont)
    {
        settings.Font1.SelectedValue = textFont;
        settings.Font2.SelectedValue = menuFont;
        // The discarded reads run the Font1 and Font2 getters, as a menu redraw would; the size
        // assertions depend on those getters having run.
        _ = settings.Font1;
        _ = settings.Font2;
    }

    [Fact]
    public void PickingAFontReadsItsScale()
    {
        Pick("Kufi", "Naskh");
        // Kufi's file gives a scale of 1.10 and Naskh's gives 0.90.
        Assert.Equal(1.10f, settings.Fontsize1);
        Assert.Equal(0.90f, settings.Fontsize2);
    }

    [Fact]
    public void ApplyWritesSizesAndMapsWhateverTheLocale()
    {
        Pick("Kufi", "Naskh");
        settings.Fontsize1 = 0.8f;
        settings.Fontsize2 = 1.25f;
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The current culture is switched for the call. The expected "0.80" and "1.25" then show
        // the files are written with a dot whatever the culture. The finally block restores the
        // culture so later tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("fa-IR");
        string log;
        try
        {
            log = Game.Log(() => settings.Upfont());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal("0.80", Scale("Kufi"));
        Assert.Equal("1.25", Scale("Naskh"));
        XElement language = Language();
        Assert.Equal("Kufi", (string)language.Attribute("DefaultFont"));
        // Five Map elements: the first three point at the text font, the last two at the menu
        // font.
        Assert.Equal(new[] { "Kufi", "Kufi", "Kufi", "Naskh", "Naskh" }, language.Elements("Map").Select(map => (string)map.Attribute("To")));
        Assert.StartsWith("[#42D472] ", log);
    }

    [Fact]
    public void ApplyWithoutTheActiveLanguageWarnsAndLeavesTheMenuFont()
    {
        Pick("Kufi", "Naskh");
        settings.Fontsize2 = 1.25f;
        MBTextManager.ActiveTextLanguage = "Kurdish";
        // UpdateFromSettings is called so the new active language is taken into account before
        // Upfont.
        FarsiSettingsVar.UpdateFromSettings();

        string log = Game.Log(() => settings.Upfont());

        // The log must be exactly one line carrying the [#E6B812] tag. Naskh keeps 0.90 and
        // DefaultFont stays Naskh, even though Fontsize2 was set to 1.25.
        Assert.Matches(@"^\[#E6B812\] [^\n]*\n$", log);
        Assert.Equal("0.90", Scale("Naskh"));
        Assert.Equal("Naskh", (string)Language().Attribute("DefaultFont"));
    }

    [Fact]
    public void TextModeSetsMarksAndDirection()
    {
        // Each mode with its expected opening and closing mark; LTR and RTL expect '\0' for both.
        var marks = new[] { ("FSI", '\u2068', '\u2069'), ("ALM", '\u061C', '\u202C'), ("LRE", '\u202A', '\u202C'),
            ("RLE", '\u202B', '\u202C'), ("LTR", '\0', '\0'), ("RTL", '\0', '\0') };
        foreach (var (mode, open, close) in marks)
        {
            settings.TextMode.SelectedValue = mode;
            FarsiSettingsVar.UpdateFromSettings();
            Assert.Equal(new[] { open, close }, FarsiSettingsVar.DirectionMarks);
        }
        // The loop ends on RTL, so the mixed line shows the Persian word first; LTR keeps the
        // source order.
        Assert.Equal("\uFEE1\uFEFC\uFEB3 abc", Program.Show("abc سلام").Item1.Value);
        settings.TextMode.SelectedValue = "LTR";
        Assert.Equal("abc \uFEE1\uFEFC\uFEB3", Program.Show("abc سلام").Item1.Value);

        // Lang reports "Persian" under the default language and "nothing" once English is active.
        Assert.Equal("Persian", settings.Lang);
        MBTextManager.ActiveTextLanguage = "English";
        FarsiSettingsVar.UpdateFromSettings();
        Assert.Equal("nothing", settings.Lang);
    }
}
