/*
 * Enumerations naming app commands and the kinds of captured content.
 */
namespace Yoink.Core;

public enum AppCommand
{
    History,
    Capture,
    Clipboard,
    Settings,
    Onboarding,
    Quit
}

public enum CaptureKind
{
    Text,
    Link,
    Code
}
