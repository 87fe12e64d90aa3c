/*
 * Defines the persisted user settings and their enum option types, plus a store that binds them to
 * settings.json in a given directory. SettingsStore hands the generic JSON file store a defaults
 * factory along with SettingsValidation's Validate and Repair delegates, then forwards that
 * store's diagnostics as its own event.
 */
using System.Text.Json.Serialization;

namespace Yoink.Core;

public enum AppTheme
{
    System,
    Light,
    Dark
}

public enum RecognitionMode
{
    Accurate,
    Fast
}

public enum RecognitionProvider
{
    Local,
    OpenAI
}

/// <summary>
/// The user's settings. The defaults pass SettingsValidation, and enums are stored by name.
/// </summary>
public sealed class AppSettings
{
    /// <summary>
    /// The enum is written and read by member name rather than by number, so the file holds
    /// 'System', 'Light' or 'Dark'.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter<AppTheme>))]
    public AppTheme Theme { get; set; } = AppTheme.System;
    public string CustomTint { get; set; } = "#0078D4";
    public bool UseCustomTint { get; set; }
    public string LanguageTag { get; set; } = "auto";
    [JsonConverter(typeof(JsonStringEnumConverter<RecognitionMode>))]
    public RecognitionMode RecognitionMode { get; set; } = RecognitionMode.Accurate;
    [JsonConverter(typeof(JsonStringEnumConverter<RecognitionProvider>))]
    public RecognitionProvider RecognitionProvider { get; set; } = RecognitionProvider.Local;
    public string OpenAiModel { get; set; } = "gpt-4o-mini";
    public int HistoryLimit { get; set; } = 500;
    public string CaptureShortcut { get; set; } = "Ctrl+Shift+2";
}

public sealed class SettingsStore
{
    private readonly JsonFileStore<AppSettings> store;

    public SettingsStore(string directory)
    {
        store = new JsonFileStore<AppSettings>(StoreFiles.ResolvePath(directory, "settings.json"), () => new AppSettings(), SettingsValidation.Validate, SettingsValidation.Repair);
        // Re-raises each inner store diagnostic with this SettingsStore as the sender, so
        // subscribers attach here rather than to the private store.
        store.Diagnostic += (_, diagnostic) => Diagnostic?.Invoke(this, diagnostic);
    }

    public string FilePath => store.FilePath;
    public StoreDiagnostic? LastDiagnostic => store.LastDiagnostic;
    public event EventHandler<StoreDiagnostic>? Diagnostic;

    /// <summary>
    /// Loading and saving pass straight through to the file store, which holds the delegates given
    /// in the constructor.
    /// </summary>
    public Task<AppSettings> LoadAsync() => store.LoadAsync();
    public Task SaveAsync(AppSettings settings) => store.SaveAsync(settings);
}
