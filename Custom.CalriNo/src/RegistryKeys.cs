using System.Reflection;
using Microsoft.Win32;

namespace Custom.CalriNo
{
    /// <summary>
    /// The library's settings in HKLM\SOFTWARE\CalriNo, which override the CalriNoWrap constructor's
    /// arguments. A value that is absent stays null. Where there is no registry, nothing is read.
    /// </summary>
    [Obfuscation(Feature = "preserve-identity")]
    internal class RegistryKeys
    {
        private const string KEY_PATH = @"SOFTWARE\CalriNo";

        public int? RegKeySettings { get; private set; }
        public int? RegKeyVerbosity { get; private set; }
        public string RegKeyLogPath { get; private set; }

        public bool ReadSomething
        {
            get { return RegKeySettings != null || RegKeyVerbosity != null || RegKeyLogPath != null; }
        }

        public void RegistryKeysRead()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KEY_PATH))
            {
                if (key == null)
                {
                    return;
                }
                RegKeySettings = key.GetValue("Settings") as int?;
                RegKeyVerbosity = key.GetValue("Verbosity") as int?;
                RegKeyLogPath = key.GetValue("LogPath") as string;
            }
        }
    }
}
