/*
 * Checks how many messages Validate returns for defaults and for broken settings, and which
 * shortcut, tint and language-tag strings pass.
 */
using Yoink.Core;

namespace Tests;

public class SettingsValidationTests
{
    [Fact]
    public void Validate_GivesNoMessageForDefaultsAndOnePerBrokenRule()
    {
        Assert.Empty(SettingsValidation.Validate(new AppSettings()));

        // Each property breaks a different rule: out-of-range enum values, a tint that is not hex,
        // an empty tag, a model name starting with a hyphen, a limit one past the maximum, and a
        // shortcut with no modifier.
        var broken = new AppSettings
        {
            Theme = (AppTheme)9,
            CustomTint = "blue",
            LanguageTag = "",
            RecognitionMode = (RecognitionMode)9,
            RecognitionProvider = (RecognitionProvider)9,
            OpenAiModel = "-model",
            HistoryLimit = SettingsValidation.MaximumHistoryLimit + 1,
            CaptureShortcut = "A",
        };
        // Eight broken properties must give eight messages, one per failing rule.
        Assert.Equal(8, SettingsValidation.Validate(broken).Count);
    }

    /// <summary>
    /// Cases show that Shift alone is not enough, a repeated modifier is refused, the plus key must
    /// be spelled Plus, Ctrl+F12 is refused while Alt+F24 passes, and F25 is out of range.
    /// </summary>
    [Theory]
    [InlineData("Shift+A", false)]
    [InlineData("Ctrl+Control+A", false)]
    [InlineData("Ctrl+F12", false)]
    [InlineData("Ctrl++", false)]
    [InlineData("Ctrl+Plus", true)]
    [InlineData("Alt+F24", true)]
    [InlineData("Alt+F25", false)]
    [InlineData("Win+NumPad5", true)]
    [InlineData("Ctrl+Shift+PageUp", true)]
    public void Validate_AppliesShortcutRules(string shortcut, bool valid)
    {
        // All other settings stay at their defaults, so an empty result means the shortcut alone
        // passed.
        Assert.Equal(valid, SettingsValidation.Validate(new AppSettings { CaptureShortcut = shortcut }).Count == 0);
    }

    [Theory]
    [InlineData("#a1B2c3", true)]
    [InlineData("#12345", false)]
    [InlineData("#12345G", false)]
    [InlineData("1234567", false)]
    [InlineData(null, false)]
    public void IsTint_AcceptsOnlyHashAndSixHexDigits(string? tint, bool valid)
    {
        Assert.Equal(valid, SettingsValidation.IsTint(tint));
    }

    /// <summary>
    /// "auto" is accepted alongside real tags, while a single letter or an underscore separator is
    /// not.
    /// </summary>
    [Theory]
    [InlineData("auto", true)]
    [InlineData("en-GB", true)]
    [InlineData("e", false)]
    [InlineData("en_GB", false)]
    public void Validate_AppliesLanguageTagRules(string tag, bool valid)
    {
        Assert.Equal(valid, SettingsValidation.Validate(new AppSettings { LanguageTag = tag }).Count == 0);
    }

    [Fact]
    public void Validate_RejectsLanguageTagOverEightyFiveCharacters()
    {
        // 2 + 10 × 9 gives 92 characters, past the 85 the test name gives as the limit.
        var tag = "en" + string.Concat(Enumerable.Repeat("-abcdefgh", 10));
        Assert.Equal(92, tag.Length);
        Assert.NotEmpty(SettingsValidation.Validate(new AppSettings { LanguageTag = tag }));
    }
}
