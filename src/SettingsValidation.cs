/*
 * Checks AppSettings field by field using shared predicates. Validate returns one readable message
 * per invalid field and changes nothing. Repair resets only the invalid fields to the AppSettings
 * defaults in place, so a field that Validate accepts is left as it is, except that a valid tint
 * is uppercased. A shortcut is read as modifiers joined by '+' followed by one final key.
 */
using System.Text.RegularExpressions;

namespace Yoink.Core;

public static partial class SettingsValidation
{
    public const int MaximumHistoryLimit = 10_000;
    /// <summary>
    /// Key names accepted as the last part of a shortcut, matched case-insensitively, in addition
    /// to single letters or digits and the F, D and NumPad patterns below.
    /// </summary>
    private static readonly HashSet<string> NamedKeys = new(StringComparer.OrdinalIgnoreCase)
    {
        "Space", "Tab", "Escape", "Esc", "Enter", "Return", "Back", "Insert", "Delete", "Home", "End",
        "PageUp", "PageDown", "Left", "Right", "Up", "Down", "PgUp", "PgDn", "Del", "Ins", "Plus", "Minus",
        "Decimal", "Add", "Subtract", "Multiply", "Divide", "Separator", "PrintScreen", "Pause", "ScrollLock", "NumLock", "CapsLock",
        "OemPlus", "OemMinus", "OemComma", "OemPeriod", "OemQuestion", "OemSemicolon", "OemQuotes",
        "OemOpenBrackets", "OemCloseBrackets", "OemPipe", "OemTilde"
    };

    public static IReadOnlyList<string> Validate(AppSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        var issues = new List<string>();
        if (!Enum.IsDefined(settings.Theme)) issues.Add("Theme must be System, Light or Dark.");
        if (!IsTint(settings.CustomTint)) issues.Add("CustomTint must be a colour in #RRGGBB form.");
        if (!IsLanguageTag(settings.LanguageTag)) issues.Add("LanguageTag must be 'auto' or a language tag such as 'en-GB'.");
        if (!Enum.IsDefined(settings.RecognitionMode)) issues.Add("RecognitionMode must be Accurate or Fast.");
        if (!Enum.IsDefined(settings.RecognitionProvider)) issues.Add("RecognitionProvider must be Local or OpenAI.");
        if (!IsModelName(settings.OpenAiModel)) issues.Add("OpenAiModel must be a model name of 1 to 128 letters, digits, dots, underscores or hyphens.");
        // Zero, negative values and anything above 10,000 fail; the default of 500 passes.
        if (settings.HistoryLimit is < 1 or > MaximumHistoryLimit) issues.Add($"HistoryLimit must be between 1 and {MaximumHistoryLimit}; pinned entries are retained separately.");
        if (!IsShortcut(settings.CaptureShortcut)) issues.Add("CaptureShortcut must include Ctrl, Alt or Win and one supported key (for example Ctrl+Shift+2). F12 is reserved by Windows.");
        return issues;
    }

    /// <summary>
    /// Mutates and returns the same instance; an unusable tint also clears UseCustomTint so the
    /// replacement colour is not switched on.
    /// </summary>
    internal static AppSettings Repair(AppSettings settings)
    {
        var defaults = new AppSettings();
        if (!Enum.IsDefined(settings.Theme)) settings.Theme = defaults.Theme;
        if (!IsTint(settings.CustomTint)) { settings.CustomTint = defaults.CustomTint; settings.UseCustomTint = false; }
        else settings.CustomTint = settings.CustomTint.ToUpperInvariant();
        if (!IsLanguageTag(settings.LanguageTag)) settings.LanguageTag = defaults.LanguageTag;
        if (!Enum.IsDefined(settings.RecognitionMode)) settings.RecognitionMode = defaults.RecognitionMode;
        if (!Enum.IsDefined(settings.RecognitionProvider)) settings.RecognitionProvider = defaults.RecognitionProvider;
        if (!IsModelName(settings.OpenAiModel)) settings.OpenAiModel = defaults.OpenAiModel;
        if (settings.HistoryLimit is < 1 or > MaximumHistoryLimit) settings.HistoryLimit = defaults.HistoryLimit;
        if (!IsShortcut(settings.CaptureShortcut)) settings.CaptureShortcut = defaults.CaptureShortcut;
        return settings;
    }

    /// <summary>
    /// Exactly '#' followed by six hex digits in either case: '#0078d4' passes, and '#0078D' fails
    /// on length.
    /// </summary>
    public static bool IsTint(string? value) => value is { Length: 7 } && value[0] == '#' && value.AsSpan(1).IndexOfAnyExcept("0123456789abcdefABCDEF") < 0;
    /// <summary>
    /// Accepts 'auto' or 2–8 letters followed by hyphenated subtags of 1–8 letters or digits, up to
    /// 85 characters in total.
    /// </summary>
    private static bool IsLanguageTag(string? tag) => tag is { Length: <= 85 } && (tag == "auto" || LanguageTagPattern().IsMatch(tag));
    private static bool IsModelName(string? model) => model is { Length: >= 1 and <= 128 } && ModelNamePattern().IsMatch(model);

    private static bool IsShortcut(string? shortcut)
    {
        if (string.IsNullOrWhiteSpace(shortcut) || shortcut.Length > 100) return false;
        // Entries are trimmed, so 'Ctrl + Shift + 2' splits the same way as 'Ctrl+Shift+2'. A '+'
        // key must be written as 'Plus', because 'Ctrl++' produces empty parts that then fail as
        // modifiers.
        var parts = shortcut.Split('+', StringSplitOptions.TrimEntries);
        if (parts.Length < 2) return false;
        var modifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Every part except the last must be a distinct known modifier: 'Ctrl+Ctrl+A' fails on the
        // repeated Ctrl, and 'Ctrl+Q+A' fails on 'Q'.
        foreach (var part in parts[..^1])
        {
            var canonical = part.ToLowerInvariant() switch { "ctrl" or "control" => "Ctrl", "alt" => "Alt", "shift" => "Shift", "win" or "windows" => "Win", _ => string.Empty };
            if (canonical.Length == 0 || !modifiers.Add(canonical)) return false;
        }
        // Shift alone is not enough, so 'Shift+A' fails here. 'Ctrl+Shift+2' passes, with Ctrl
        // present and '2' as a single-digit key.
        if (!modifiers.Contains("Ctrl") && !modifiers.Contains("Alt") && !modifiers.Contains("Win")) return false;

        var key = parts[^1];
        if (key.Equals("F12", StringComparison.OrdinalIgnoreCase)) return false;
        return (key.Length == 1 && char.IsAsciiLetterOrDigit(key[0]))
            || FunctionKeyPattern().IsMatch(key)
            || NumberKeyPattern().IsMatch(key)
            || NamedKeys.Contains(key);
    }

    [GeneratedRegex("\\A[A-Za-z]{2,8}(?:-[A-Za-z0-9]{1,8})*\\z", RegexOptions.CultureInvariant)]
    private static partial Regex LanguageTagPattern();
    [GeneratedRegex("\\A[A-Za-z0-9][A-Za-z0-9._-]*\\z", RegexOptions.CultureInvariant)]
    private static partial Regex ModelNamePattern();
    /// <summary>
    /// Matches F1 to F24; F12 has already been rejected before this test runs.
    /// </summary>
    [GeneratedRegex("\\AF(?:[1-9]|1[0-9]|2[0-4])\\z", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex FunctionKeyPattern();
    /// <summary>
    /// Matches D0–D9 and NumPad0–NumPad9 in any letter case.
    /// </summary>
    [GeneratedRegex("\\A(?:D|NumPad)[0-9]\\z", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex NumberKeyPattern();
}
