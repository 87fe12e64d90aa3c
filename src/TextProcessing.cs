/*
 * Normalizes captured text and decides whether it is a link. Normalize first unifies line-break
 * characters, then either trims each line or folds all whitespace into single spaces. Classify
 * returns Link only when TryGetSafeWebUri accepts the text.
 */
using System.Text;

namespace Yoink.Core;

public static class TextProcessing
{
    public static string Normalize(string text, bool keepLineBreaks)
    {
        ArgumentNullException.ThrowIfNull(text);
        // CRLF is replaced first so it becomes one '\n' rather than two.
        var unifiedText = text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Replace('\u0085', '\n').Replace('\u2028', '\n').Replace('\u2029', '\n');
        // Trailing whitespace is removed from every line, then outer whitespace from the whole
        // text: ' a \n b ' becomes 'a\n b'.
        if (keepLineBreaks) return string.Join('\n', unifiedText.Split('\n').Select(l => l.TrimEnd())).Trim();

        var result = new StringBuilder(unifiedText.Length);
        var pendingSpace = false;
        foreach (var ch in unifiedText)
        {
            // A space is owed only once output exists, and is written only before the next visible
            // character, so '  a \n\t b  ' becomes 'a b'.
            if (char.IsWhiteSpace(ch)) { pendingSpace = result.Length > 0; continue; }
            if (pendingSpace) result.Append(' ');
            result.Append(ch);
            pendingSpace = false;
        }
        return result.ToString();
    }

    public static CaptureKind Classify(string text) => TryGetSafeWebUri(text, out _) ? CaptureKind.Link : CaptureKind.Text;

    /// <summary>Returns a safe http/https URI with a DNS or IP host, without credentials or control characters.</summary>
    public static bool TryGetSafeWebUri(string text, out Uri? uri)
    {
        uri = null;
        if (string.IsNullOrWhiteSpace(text)) return false;
        foreach (var ch in text)
        {
            // Control characters, backslashes and Unicode format characters such as zero-width
            // marks reject the text before any parsing.
            if (char.IsControl(ch) || ch == '\\') return false;
            if (char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.Format) return false;
        }

        var candidate = text.Trim();
        if ((!candidate.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            && !candidate.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            || candidate.Any(char.IsWhiteSpace))
        {
            return false;
        }

        var authorityStart = candidate.IndexOf("://", StringComparison.Ordinal) + 3;
        var authorityEnd = candidate.IndexOfAny(['/', '?', '#'], authorityStart);
        if (candidate.AsSpan(authorityStart, (authorityEnd < 0 ? candidate.Length : authorityEnd) - authorityStart).Contains('@'))
            return false;

        // Each '%' needs two hex digits that do not decode to a control code: '%41' passes, while
        // '%0A' and a trailing '%4' fail.
        for (var i = 0; i < candidate.Length; i++)
        {
            if (candidate[i] != '%') continue;
            if (i + 2 >= candidate.Length || !byte.TryParse(candidate.AsSpan(i + 1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var encoded) || encoded < 0x20 || encoded == 0x7f)
                return false;
            i += 2;
        }

        if (!Uri.TryCreate(candidate, UriKind.Absolute, out var parsed)
            || (parsed.Scheme != Uri.UriSchemeHttps && parsed.Scheme != Uri.UriSchemeHttp)
            || string.IsNullOrEmpty(parsed.Host)
            || parsed.UserInfo.Length > 0
            || parsed.HostNameType is UriHostNameType.Unknown or UriHostNameType.Basic)
        {
            return false;
        }

        uri = parsed;
        return true;
    }
}
