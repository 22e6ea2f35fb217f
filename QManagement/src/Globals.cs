namespace QManagement;

/// <summary>
/// The program's folder and the terminal configuration file in it.
/// </summary>
internal static class Globals
{
    public static string AppDirPath { get; } = AppContext.BaseDirectory;

    public static string ConfigFilePath { get; } = Path.Combine(AppDirPath, "terminalConfiguration.json");
}
