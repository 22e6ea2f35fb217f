/*
 * Log record variant that adds a text message to the base verbosity and timestamp.
 */
using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal class LogItemText : LogItem
    {
        public string LogMessage { get; set; }
    }
}
