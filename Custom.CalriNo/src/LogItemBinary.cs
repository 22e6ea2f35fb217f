/*
 * Log record variant that adds a file path and a raw byte buffer to the base verbosity and
 * timestamp.
 */
using System;
using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal class LogItemBinary : LogItem
    {
        public string FilePath { get; set; }
        public byte[] Buffer { get; set; }
    }
}
