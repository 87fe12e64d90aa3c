using System.Text.Json;

namespace Yoink.Core;

/// <summary>
/// Keeps one value in a JSON file. A file that does not read is replaced by the defaults, and one
/// that fails validation is repaired; either way the old file is backed up beside it first.
/// </summary>
public sealed class JsonFileStore<T>(string filePath, Func<T> createDefault, Func<T, IReadOnlyList<string>> validate, Func<T, T> repair)
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    public string FilePath { get; } = filePath;
    public StoreDiagnostic? LastDiagnostic { get; private set; }
    public event EventHandler<StoreDiagnostic>? Diagnostic;

    public async Task<T> LoadAsync()
    {
        if (!File.Exists(FilePath)) return createDefault();
        T? value;
        try
        {
            value = JsonSerializer.Deserialize<T>(await File.ReadAllTextAsync(FilePath), Options);
        }
        catch (JsonException exception)
        {
            return await RecoverAsync(createDefault(), $"{FilePath} could not be read, so the defaults are used.", exception);
        }
        if (value is null) return await RecoverAsync(createDefault(), $"{FilePath} holds null, so the defaults are used.");

        var issues = validate(value);
        if (issues.Count == 0) return value;
        return await RecoverAsync(repair(value), $"{FilePath} was repaired: {string.Join(" ", issues)}");
    }

    public async Task SaveAsync(T value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        await File.WriteAllTextAsync(FilePath, JsonSerializer.Serialize(value, Options));
    }

    /// <summary>
    /// Backs up the file, raises the diagnostic and writes the given value in the file's place.
    /// </summary>
    private async Task<T> RecoverAsync(T value, string message, Exception? exception = null)
    {
        var backupPath = $"{FilePath}.{DateTime.UtcNow:yyyyMMddHHmmssfff}.bak";
        File.Copy(FilePath, backupPath, overwrite: true);
        LastDiagnostic = new StoreDiagnostic(FilePath, message, backupPath, exception);
        Diagnostic?.Invoke(this, LastDiagnostic);
        await SaveAsync(value);
        return value;
    }
}
