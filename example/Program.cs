/*
 * Loads settings from the folder given as the first argument, prints every property and any
 * validation messages, saves the settings back, then runs each remaining argument through both
 * normalizations and classification.
 */
using Yoink.Core;

if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- <settings-folder> [text ...]");
    return 1;
}

var store = new SettingsStore(args[0]);
// Subscribing before LoadAsync is what lets a replaced or repaired file show up in the output,
// along with where its backup went.
store.Diagnostic += (_, diagnostic) => Console.WriteLine($"Diagnostic: {diagnostic.Message} (backup: {diagnostic.BackupPath})");
var settings = await store.LoadAsync();
Console.WriteLine($"Settings in {store.FilePath}:");
foreach (var property in typeof(AppSettings).GetProperties()) Console.WriteLine($"  {property.Name}: {property.GetValue(settings)}");
var issues = SettingsValidation.Validate(settings);
Console.WriteLine(issues.Count == 0 ? "Validation: no messages" : string.Join(Environment.NewLine, issues.Select(issue => $"Validation: {issue}")));
await store.SaveAsync(settings);

foreach (var text in args[1..])
{
    Console.WriteLine($"Normalize: \"{TextProcessing.Normalize(text, keepLineBreaks: false)}\"");
    Console.WriteLine($"Normalize, keeping line breaks: \"{TextProcessing.Normalize(text, keepLineBreaks: true)}\"");
    var kind = TextProcessing.Classify(text);
    // The && means TryGetSafeWebUri runs only for text already classified as a link, and its URI
    // is printed only when it succeeds.
    Console.WriteLine(kind == CaptureKind.Link && TextProcessing.TryGetSafeWebUri(text, out var uri) ? $"Classify: {kind} {uri}" : $"Classify: {kind}");
}
return 0;
