/*
 * Adds an IsDefined extension for struct, IConvertible values that forwards to
 * EnumUtil<T>.IsDefined.
 */
using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal static class EnumExtensions
    {
        public static bool IsDefined<T>(this T enumValue) where T : struct, IConvertible
        {
            return EnumUtil<T>.IsDefined(enumValue);
        }
    }
}
