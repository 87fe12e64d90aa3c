/*
 * Checks whitespace normalization, how text is classified as a link, and which web addresses
 * TryGetSafeWebUri refuses.
 */
using Yoink.Core;

namespace Tests;

public class TextProcessingTests
{
    [Fact]
    public void Normalize_JoinsWhitespaceOrKeepsLineBreaks()
    {
        // Mixes CRLF, a lone CR and U+2028; kept breaks all become \n, spaces after a break
        // survive, and outer whitespace is trimmed.
        const string text = "  a \r\n\r\n b \r c\u2028d ";
        Assert.Equal("a b c d", TextProcessing.Normalize(text, keepLineBreaks: false));
        Assert.Equal("a\n\n b\n c\nd", TextProcessing.Normalize(text, keepLineBreaks: true));
    }

    [Fact]
    public void Classify_TellsLinksFromText()
    {
        Assert.Equal(CaptureKind.Link, TextProcessing.Classify(" https://example.com/x?q=1 "));
        Assert.True(TextProcessing.TryGetSafeWebUri("https://example.com/x?q=1", out var uri));
        Assert.Equal("example.com", uri!.Host);
        // An @ inside the query is allowed, unlike user info before the host.
        Assert.Equal(CaptureKind.Link, TextProcessing.Classify("https://example.com/?mail=a@b.c"));
        // A bare domain with no scheme stays plain text.
        Assert.Equal(CaptureKind.Text, TextProcessing.Classify("see example.com"));
    }

    /// <summary>
    /// Rejected: user info, raw or percent-encoded control and invisible characters, backslashes,
    /// malformed escapes, a space in the host, a non-web scheme and an empty host.
    /// </summary>
    [Theory]
    [InlineData("https://user@example.com/")]
    [InlineData("https://example.com/a\u0001b")]
    [InlineData("https://example.com/\t")]
    [InlineData("https://example.com/a\u200Bb")]
    [InlineData("https://example.com\\a")]
    [InlineData("https://example.com/a%zz")]
    [InlineData("https://example.com/a%4")]
    [InlineData("https://example.com/a%0A")]
    [InlineData("https://example.com/a%7f")]
    [InlineData("https://exa mple.com/")]
    [InlineData("ftp://example.com/")]
    [InlineData("https://")]
    public void TryGetSafeWebUri_RejectsUnsafeLinks(string text)
    {
        Assert.False(TextProcessing.TryGetSafeWebUri(text, out var uri));
        Assert.Null(uri);
        // Every refused address must also classify as text, so a link is never reported that
        // TryGetSafeWebUri would reject.
        Assert.Equal(CaptureKind.Text, TextProcessing.Classify(text));
    }
}
