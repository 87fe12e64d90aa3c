/*
 * Tests the settings store against real files: a save and load round trip, replacing unreadable or
 * null content with defaults after a backup, and repairing only the fields that fail validation.
 */
using Yoink.Core;

namespace Tests;

public sealed class SettingsStoreTests : IDisposable
{
    /// <summary>
    /// A fresh GUID folder per test instance keeps tests from sharing files, and Dispose removes it
    /// afterwards.
    /// </summary>
    private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(directory)) Directory.Delete(directory, recursive: true);
    }

    /// <summary>
    /// The raw JSON goes in before the store is built, so LoadAsync sees exactly this text.
    /// </summary>
    private SettingsStore StoreWithFile(string json)
    {
        Directory.CreateDirectory(directory);
        File.WriteAllText(Path.Combine(directory, "settings.json"), json);
        return new SettingsStore(directory);
    }

    [Fact]
    public async Task SaveAsync_WritesWhatANewStoreLoadsBack()
    {
        var saved = new AppSettings { Theme = AppTheme.Dark, LanguageTag = "en-GB", HistoryLimit = 42, UseCustomTint = true };
        await new SettingsStore(directory).SaveAsync(saved);

        var store = new SettingsStore(directory);
        var loaded = await store.LoadAsync();
        Assert.Equivalent(saved, loaded, strict: true);
        Assert.Null(store.LastDiagnostic);
        // The theme must be written as its name, not as a number.
        Assert.Contains("\"Dark\"", File.ReadAllText(store.FilePath));
    }

    [Theory]
    [InlineData("{ not json", true)]
    [InlineData("null", false)]
    public async Task LoadAsync_ReplacesUnreadableFileWithDefaultsAndBacksItUp(string json, bool hasException)
    {
        var store = StoreWithFile(json);
        var raised = new List<(object? Sender, StoreDiagnostic Diagnostic)>();
        store.Diagnostic += (sender, diagnostic) => raised.Add((sender, diagnostic));

        Assert.Equivalent(new AppSettings(), await store.LoadAsync(), strict: true);
        // Exactly one diagnostic is expected, raised with the store itself as sender and kept as
        // LastDiagnostic.
        var (sender, diagnostic) = Assert.Single(raised);
        Assert.Same(store, sender);
        Assert.Same(diagnostic, store.LastDiagnostic);
        Assert.Equal(hasException, diagnostic.Exception is not null);
        // The backup must hold the original text, so the copy has to happen before the defaults
        // overwrite the file.
        Assert.Equal(json, File.ReadAllText(diagnostic.BackupPath));

        // The second load finds the defaults the first load wrote, so no further diagnostic is
        // raised.
        await store.LoadAsync();
        Assert.Single(raised);
    }

    [Fact]
    public async Task LoadAsync_RepairsOnlyFailingFields()
    {
        // Only HistoryLimit 0 breaks a rule here; the lowercase tint is valid but is still
        // expected back uppercased.
        var store = StoreWithFile("""{ "HistoryLimit": 0, "CustomTint": "#a1b2c3", "Theme": "Dark", "LanguageTag": "en-GB" }""");

        var loaded = await store.LoadAsync();
        Assert.Equal(new AppSettings().HistoryLimit, loaded.HistoryLimit);
        Assert.Equal("#A1B2C3", loaded.CustomTint);
        Assert.Equal(AppTheme.Dark, loaded.Theme);
        Assert.Equal("en-GB", loaded.LanguageTag);
        Assert.Contains("HistoryLimit", store.LastDiagnostic!.Message);
        Assert.Null(store.LastDiagnostic.Exception);

        // A fresh store reading the repaired file must find nothing left to repair.
        var reloaded = new SettingsStore(directory);
        Assert.Equivalent(loaded, await reloaded.LoadAsync(), strict: true);
        Assert.Null(reloaded.LastDiagnostic);
    }

    [Fact]
    public async Task LoadAsync_BadTintTurnsCustomTintOff()
    {
        // Five hex digits fail the tint rule, so the tint reverts to its default and UseCustomTint
        // is switched off with it.
        var loaded = await StoreWithFile("""{ "CustomTint": "#12345", "UseCustomTint": true }""").LoadAsync();
        Assert.Equal(new AppSettings().CustomTint, loaded.CustomTint);
        Assert.False(loaded.UseCustomTint);
    }
}
