/*
 * Joins a folder and file name into one absolute path.
 */
namespace Yoink.Core;

public static class StoreFiles
{
    public static string ResolvePath(string directory, string fileName) => Path.GetFullPath(Path.Combine(directory, fileName));
}
