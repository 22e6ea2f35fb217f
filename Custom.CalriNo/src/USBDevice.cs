/*
 * Holds the identity of a USB printer device and converts it field by field to and from
 * USBDeviceStruct. The public constructor fills defaults for a new device. The internal
 * constructor and ToUSBDeviceStruct copy all five fields unchanged, and ToString builds a tagged
 * one-line summary.
 */
using static Custom.CalriNo.LibraryCStruct;

namespace Custom.CalriNo
{
    public class USBDevice
    {
        /* ------------------------------------------------------------------- */

        #region Enum values

        public enum UsbInterfaceType : byte
        {
		    USB_INT_PRINTER = 0,        /* USB Printer */
        }

        #endregion

        /* ------------------------------------------------------------------- */

        #region public members

        /// <summary>
        /// VID of USB device
        /// </summary>
        public short VID { get; internal set; }

        /// <summary>
        /// PID of USB device
        /// </summary>
        public short PID { get; set; }
        /// <summary>
        /// this member is set when more than one device with same model are found
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// only for printer preset by system
        /// </summary>
        public string PrinterName { get; internal set; }
        /// <summary>
        /// Interface type of USB device
        /// </summary>
        public UsbInterfaceType IntType { get; set; }

        #endregion

        /* ------------------------------------------------------------------- */

        #region Constructors 

        public USBDevice() 
        {
            // Starts with vendor ID 0x0DD4 and PID 0, while the serial number and printer name
            // stay null.
            VID = 0x0DD4;
            PID = 0;
            SerialNumber = null;
            PrinterName = null;
            IntType = UsbInterfaceType.USB_INT_PRINTER;
        }

        /// <summary>
        /// Copies each field from a struct filled elsewhere. Outside the assembly, VID and
        /// PrinterName can only be set this way, since their setters are internal.
        /// </summary>
        internal USBDevice(USBDeviceStruct usbDevStruct)
        {
            VID = usbDevStruct.wVID;
            PID = usbDevStruct.wPID;
            SerialNumber = usbDevStruct.cSerialNumber;
            PrinterName = usbDevStruct.cPrinterName;
            IntType = usbDevStruct.uIntType;
        }

        #endregion

        /* ------------------------------------------------------------------- */

        #region Set new USB device Settings

        internal USBDeviceStruct ToUSBDeviceStruct() 
        { 
            var structToset = new USBDeviceStruct()
            {
                wVID = VID,
                wPID = PID,
                cSerialNumber = SerialNumber,
                cPrinterName = PrinterName,
                uIntType = IntType
            };

            return structToset;
        }

        #endregion

        public override string ToString()
        {
            string Msg;

            // X4 formats the short as four hex digits, so 0x0DD4 prints as 0DD4, and a PID stored
            // as a negative short, such as -32768, prints as 8000.
            Msg = "<VID>:" + string.Format("{0:X4}", VID);

            Msg = Msg + "<PID>:" + string.Format("{0:X4}", PID);

            // A null SerialNumber or PrinterName adds nothing after its tag, because string
            // concatenation treats null as empty.
            Msg = Msg + "<SerialNumber>:" + SerialNumber;

            Msg = Msg + "<PrinterName>:" + PrinterName;

            Msg = Msg + "<IntType>:" + IntType;

            return Msg;
        }
    }
}
