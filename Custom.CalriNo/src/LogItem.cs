/*
 * Base log record holding a verbosity byte and a timestamp kept as a string, extended by text and
 * binary items.
 */
using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal class LogItem
    {
        public byte Verbosity { get; set; }
        public string CurrentDateTime { get; set; }
    }
}
