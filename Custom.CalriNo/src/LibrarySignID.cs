/*
 * Exposes a public static, writable unsigned library signature identifier; instances hold no state
 * of their own.
 */
using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation( Feature ="preserve-identity")]
    internal class LibrarySignID
    {
        public LibrarySignID()
        { }
        public static uint CURRENT_LIBRARY_SIGNATURE_ID = 0x101;
    }
}
