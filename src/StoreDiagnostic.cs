/*
 * Event data carrying a store's file path, a message, a backup path and an optional exception.
 */
namespace Yoink.Core;

public sealed class StoreDiagnostic(string filePath, string message, string backupPath, Exception? exception = null) : EventArgs
{
    public string FilePath { get; } = filePath;
    public string Message { get; } = message;
    public string BackupPath { get; } = backupPath;
    public Exception? Exception { get; } = exception;
}
