/*
 * Unit-tests the FarsiTextUtil and FarsiText helpers directly, without the game harness. It covers
 * shaping into presentation forms in visual order and Arabic-script detection at its boundaries.
 * It also covers UTF-32 conversion, the inputs ARstringFix returns unchanged, and the wrapping of
 * tags in isolate marks.
 */
using FarsiSupport.lib;
using Xunit;

public class ShapingTests
{
    [Fact]
    public void ARtextShapesAPersianPhraseInVisualOrder()
    {
        // "سلام دنیا": FriBidi's final, initial, medial and lam-alef forms, words and letters reversed.
        string shaped = FarsiTextUtil.ARtext("سلام دنیا");
        Assert.Equal("\uFE8E\uFBFF\uFEE7\uFEA9 \uFEE1\uFEFC\uFEB3", shaped);
        // Text that already holds presentation forms is turned back first, so it is not reversed twice.
        Assert.Equal(shaped, FarsiTextUtil.ARtext(shaped));
    }

    [Fact]
    public void ArabicChecksAtTheirEdges()
    {
        Assert.True(FarsiTextUtil.ContainsArabic("abc گ"));
        Assert.False(FarsiTextUtil.ContainsArabic("abc"));
        // ContainsArabic rejects each of these characters while AnyArabic accepts them, so
        // AnyArabic is the broader check. A Hebrew letter counts for neither.
        foreach (string edge in new[] { "\u0640", "\u0621", "\uFEFB" }) // tatweel, lone hamza, lam-alef form
        {
            Assert.False(FarsiTextUtil.ContainsArabic(edge));
            Assert.True(FarsiTextUtil.AnyArabic(edge));
        }
        Assert.False(FarsiTextUtil.AnyArabic("abc \u05D0"));
    }

    [Fact]
    public void Utf32ConversionsKeepCodePoints()
    {
        Assert.Equal(new uint[] { 0x61, 0x1F600, 0x627 }, "a\U0001F600ا".ToUtf32Array());
        // A lone surrogate and a value above 0x10FFFF each become U+FFFD, while the emoji survives
        // as a surrogate pair.
        Assert.Equal("\U0001F600\uFFFD\uFFFD", new uint[] { 0x1F600, 0xD800, 0x110000 }.Utf16string());
    }

    [Fact]
    public void ARstringFixLeavesShortAndMultiLineTextAlone()
    {
        // A single letter and text containing a newline both come back unchanged.
        Assert.Equal("س", FarsiText.ARstringFix("س", '\u2068', '\u2069', 273));
        Assert.Equal("سلام\nدنیا", FarsiText.ARstringFix("سلام\nدنیا", '\u2068', '\u2069', 273));
    }

    [Fact]
    public void IsolateWrapsLinksSpansAndImages()
    {
        Assert.Equal("\u2066<a href=\"x\">سلام</a>\u2069 \u2066<span>ب</span>\u2069 \u2066<img src=\"i\">\u2069",
            FarsiTextUtil.Isolate("<a href=\"x\">سلام</a> <span>ب</span> <img src=\"i\">", '<', '>'));
        // When the tags do not use the given delimiters, the text is returned untouched.
        Assert.Equal("<a>", FarsiTextUtil.Isolate("<a>", '[', ']'));
    }
}
