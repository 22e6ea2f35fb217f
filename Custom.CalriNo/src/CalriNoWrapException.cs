using System.ComponentModel;

namespace Custom.CalriNo
{
    /// <summary>
    /// A non-success result code of LibraryC, or an error found by the wrapper itself. The code is
    /// kept in HResult; ErrorDescription (also the Message) is the code's description plus the
    /// detail text.
    /// </summary>
    public class CalriNoWrapException : Exception
    {
        /// <summary>
        /// Result codes. Zero is success; the other codes under 0x80000000 are warnings, which
        /// count as success; codes from 0x80000000 on are errors.
        /// </summary>
        public enum CalriNoWrapError : uint
        {
            [Description("Success")]
            RESULT_SUCCESS = 0,
            [Description("Warning: image not printed because it is all white and white images are ignored")]
            WARN_WHITE_IMAGE_IGNORED = 0x00000101,
            [Description("Invalid parameter")]
            RESULT_INVALIDPARAMETER = 0x80000001,
            [Description("Library not initialized")]
            ERR_LIBRARY_NOTINIZIALIZED = 0x80000002,
            [Description("Library release incompatible with this wrapper")]
            ERR_LIBRARY_INCOMPATIBLE_DLL = 0x80000003,
            [Description("Device file missing or unreadable")]
            ERR_DEVICE_FILE = 0x80000004,
            [Description("Unknown variable")]
            ERR_VARIABLE_NOT_FOUND = 0x80000005,
            [Description("Device not found")]
            ERR_DEVICE_NOT_FOUND = 0x80000010,
            [Description("Device not open")]
            ERR_DEVICE_NOT_OPEN = 0x80000011,
            [Description("Device opened for status only")]
            ERR_DEVICE_STATUS_ONLY = 0x80000012,
            [Description("Printer out of paper")]
            ERR_PRINTER_NOPAPER = 0x80000020,
            [Description("Printer cover open")]
            ERR_PRINTER_COVER_OPEN = 0x80000021,
            [Description("Printer paper jammed")]
            ERR_PRINTER_PAPER_JAM = 0x80000022,
            [Description("Image file unreadable")]
            ERR_IMAGE_FILE = 0x80000030,
        }

        private const uint FIRST_ERROR_CODE = 0x80000000;

        public CalriNoWrapException(uint result) : this(result, null)
        {
        }

        public CalriNoWrapException(CalriNoWrapError error) : this((uint)error, null)
        {
        }

        public CalriNoWrapException(CalriNoWrapError error, string detail) : this((uint)error, detail)
        {
        }

        private CalriNoWrapException(uint result, string detail) : base(Describe(result, detail))
        {
            this.HResult = unchecked((int)result);
        }

        /// <summary>True for success and for the warnings that CalriNoWrapError names.</summary>
        public static bool IsSuccess(uint result)
        {
            return result == (uint)CalriNoWrapError.RESULT_SUCCESS ||
                   (result < FIRST_ERROR_CODE && ((CalriNoWrapError)result).IsDefined());
        }

        public string ErrorDescription
        {
            get { return this.Message; }
        }

        private static string Describe(uint result, string detail)
        {
            CalriNoWrapError error = (CalriNoWrapError)result;
            // ToDescription throws for a number the enum doesn't name, so those get a text of their own.
            string description = error.IsDefined()
                ? error.ToDescription()
                : String.Format("Unknown error code 0x{0:X8}", result);
            return string.IsNullOrEmpty(detail) ? description : description + ": " + detail;
        }
    }
}
