/*
 * Checks that loading the module patches the Text and RichText widgets. It also checks that those
 * patches shape Persian text, keep rich-text links whole, and lay wrapped lines out according to
 * the active language. Finally it checks that the initial-screen hook fills the font options.
 * Every test goes through the shared Game and Program helpers. xUnit builds a new ModuleTests per
 * test, so the constructor's Game.Reset runs before each one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FarsiSupport;
using HarmonyLib;
using TaleWorlds.Localization;
using TaleWorlds.TwoDimension;
using Xunit;

public class ModuleTests
{
    const string Shaped = "\uFE8E\uFBFF\uFEE7\uFEA9 \uFEE1\uFEFC\uFEB3"; // "سلام دنیا"
    const string Long = "یک دو سه چهار پنج شش هفت هشت نه ده";

    public ModuleTests()
    {
        Game.Reset();
    }

    /// <summary>The lines that value wraps into, top to bottom, as the widgets lay it out.</summary>
    static IEnumerable<string> Wrapped(string value)
    {
        // Wraps the value in a separate TextOutput at scale 1 and Program.Width, giving the
        // unpatched top-to-bottom order to compare against. More than one line is required,
        // because a single line reversed equals itself and would prove nothing.
        var output = new TextOutput(1f);
        output.Wrap(value, Program.Width);
        Assert.True(output.LineCount > 1);
        return output.Lines;
    }

    [Fact]
    public void LoadingPatchesTheWidgets()
    {
        var patched = Harmony.GetAllPatchedMethods().ToList();
        Assert.Contains(AccessTools.PropertySetter(typeof(Text), "Value"), patched);
        Assert.Contains(AccessTools.PropertySetter(typeof(RichText), "Value"), patched);
        Assert.Contains(AccessTools.Method(typeof(RichText), "CalculateTextOutput"), patched);
        Assert.Contains(AccessTools.Method(typeof(Text), "RecalculateTextMesh", new[] { typeof(float) }), patched);
    }

    [Fact]
    public void TextShapesPersianAndLeavesLatinAlone()
    {
        Assert.Equal(Shaped, Program.Show("سلام دنیا").Item1.Value);
        Assert.Equal("Hello world", Program.Show("Hello world").Item1.Value);
    }

    [Fact]
    public void RichTextKeepsALinkWhole()
    {
        Assert.Equal("\uFE8E\uFBFF\uFEE7\uFEA9 <a href=\"x\">\uFEE1\uFEFC\uFEB3</a>", Program.Show("<a href=\"x\">سلام</a> دنیا").Item2.Value);
    }

    [Fact]
    public void WrappedPersianLinesAreReversed()
    {
        var (text, richText) = Program.Show(Long);
        // With Persian text under the default language, both widgets hold the wrapped lines bottom
        // to top.
        Assert.Equal(Wrapped(text.Value).Reverse(), text.MeshGenerator.Lines);
        Assert.Equal(Wrapped(richText.Value).Reverse(), richText.TextOutput.Lines);

        // Latin text is never reversed, even while the language is unchanged.
        richText = Program.Show("one two three four five six seven").Item2;
        Assert.Equal(Wrapped(richText.Value), richText.TextOutput.Lines);

        // Once the active language is English, Persian text keeps the plain wrapped order too.
        MBTextManager.ActiveTextLanguage = "English";
        (text, richText) = Program.Show(Long);
        Assert.Equal(Wrapped(text.Value), text.MeshGenerator.Lines);
        Assert.Equal(Wrapped(richText.Value), richText.TextOutput.Lines);
    }

    [Fact]
    public void InitialScreenFillsTheFontsAndShowsActivationOnce()
    {
        string log = Game.Log(() =>
        {
            // The hook runs twice. The [#42D472] line must appear once, but the [#FF7F00] line
            // ending in Farsisupport appears on both calls.
            Program.Call(Game.Module, "OnBeforeInitialModuleScreenSetAsRoot");
            Program.Call(Game.Module, "OnBeforeInitialModuleScreenSetAsRoot");
        });
        Assert.Single(Regex.Matches(log, @"^\[#42D472\] ", RegexOptions.Multiline));
        Assert.Equal(2, Regex.Matches(log, @"^\[#FF7F00\] .*Farsisupport$", RegexOptions.Multiline).Count);

        // Native's font is not among them; the text font comes from the first Map, the menu font from the last.
        ASettings settings = ASettings.Instance;
        // Order() sorts the options, so only the set of fonts is compared, not the order they were
        // added in.
        Assert.Equal(new[] { "Kufi", "Naskh" }, settings.Font1.Order());
        Assert.Equal(new[] { "Kufi", "Naskh" }, settings.Font2.Order());
        Assert.Equal("Naskh", settings.Font1.SelectedValue);
        Assert.Equal("Kufi", settings.Font2.SelectedValue);
    }
}
