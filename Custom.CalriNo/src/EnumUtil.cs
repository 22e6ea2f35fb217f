using System.Reflection;

namespace Custom.CalriNo
{
    [Obfuscation(Feature = "preserve-identity")]
    internal static class EnumUtil<T> where T : struct, IConvertible
    {
        /// <summary>True when <paramref name="value"/> is a named member of the enum T.</summary>
        public static bool IsDefined(T value)
        {
            return Enum.IsDefined(typeof(T), value);
        }
    }
}
