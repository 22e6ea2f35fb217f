using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Custom.CalriNo
{
    /// <summary>
    /// The library's log: one file a day in LogFolder. A line is written when logging is on and
    /// its verbosity is not above BLogVerbosity. Safe from several threads.
    /// </summary>
    [Obfuscation(Feature = "preserve-identity")]
    internal static class Log
    {
        // The same numbers as CalriNoWrap.CcwLogVerbosity.
        public const byte VERBOSITY_OFF = 0;
        public const byte VERBOSITY_INFO = 4;
        public const byte VERBOSITY_FUNCTIONS = 5;
        public const byte VERBOSITY_DATA = 6;
        public const byte VERBOSITY_MAX = 7;

        private static readonly object logLock = new object();

        public static byte BLogVerbosity { get; set; }

        /// <summary>Folder of the log files; the program's folder unless set.</summary>
        public static string LogFolder { get; set; } = AppContext.BaseDirectory;

        /// <summary>"Class.Method" of the caller; empty while logging is off, which spares the stack walk.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MFNAMECLASS()
        {
            if (BLogVerbosity == VERBOSITY_OFF)
            {
                return string.Empty;
            }
            MethodBase method = new StackFrame(1).GetMethod();
            return method?.DeclaringType?.Name + "." + method?.Name;
        }

        public static void Write(string nameClass, byte verbosity, string message)
        {
            if (!IsWritten(verbosity))
            {
                return;
            }
            LogItemText item = new LogItemText() { Verbosity = verbosity, CurrentDateTime = Now(), LogMessage = message };
            Append(item, nameClass, item.LogMessage);
        }

        /// <summary>Writes <paramref name="message"/> followed by <paramref name="length"/> bytes of
        /// <paramref name="buffer"/> from <paramref name="offset"/>, as hex.</summary>
        public static void WriteBuffer(string nameClass, byte verbosity, string message, byte[] buffer, int offset, int length)
        {
            if (!IsWritten(verbosity))
            {
                return;
            }
            byte[] slice = new byte[length];
            Array.Copy(buffer, offset, slice, 0, length);
            LogItemBinary item = new LogItemBinary() { Verbosity = verbosity, CurrentDateTime = Now(), Buffer = slice };
            Append(item, nameClass, message + GenericFunctions.ByteBufferToHexString(item.Buffer));
        }

        private static bool IsWritten(byte verbosity)
        {
            return BLogVerbosity != VERBOSITY_OFF && verbosity <= BLogVerbosity;
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        private static void Append(LogItem item, string nameClass, string text)
        {
            lock (logLock)
            {
                Directory.CreateDirectory(LogFolder);
                string filePath = Path.Combine(LogFolder, String.Format("CalriNo_{0:yyyyMMdd}.log", DateTime.Now));
                File.AppendAllText(filePath, String.Format("{0} [{1}] {2} {3}{4}", item.CurrentDateTime, item.Verbosity, nameClass, text, Environment.NewLine));
            }
        }
    }
}
