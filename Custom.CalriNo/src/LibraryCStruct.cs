using System.Reflection;
using static Custom.CalriNo.COMPort;
using static Custom.CalriNo.PrintBarcodeSettings;
using static Custom.CalriNo.PrintFontSettings;
using static Custom.CalriNo.PrintImageSettings;
using static Custom.CalriNo.USBDevice;

namespace Custom.CalriNo
{
    /// <summary>
    /// The structures exchanged with LibraryC. Each managed class (COMPort, ETHDevice, USBDevice,
    /// PrinterInfo, PrinterStatus and the Print*Settings) converts to or from one of them.
    /// </summary>
    [Obfuscation(Feature = "preserve-identity")]
    internal static class LibraryCStruct
    {
        internal struct COMPortStruct
        {
            public string cCOMPort;
            public Com_Settings_Baudrate cBaudrate;
            public Com_Settings_Parity cParity;
            public Com_Settings_NBits cNBits;
            public Com_Settings_StopBits cStopBits;
            public Com_Settings_FlowControl cFlowControl;
        }

        internal struct ETHDeviceStruct
        {
            public string cIPAddress;
            public uint dwIPPort;
            public string cMACAddress;
            public string cDeviceName;
        }

        internal struct USBDeviceStruct
        {
            public short wVID;
            public short wPID;
            public string cSerialNumber;
            public string cPrinterName;
            public UsbInterfaceType uIntType;
        }

        internal struct PrinterStruct
        {
            public string cPrinterName;
            public uint bPrinterOnline;
            public uint bDefaultPrinter;
        }

        /// <summary>
        /// Status flags as 32-bit integers, like the flags of PrinterStruct: any nonzero value is set.
        /// </summary>
        internal struct PrinterStatusStruct
        {
            public uint bNOPAPER;
            public uint bNEARENDPAP;
            public uint bNOCOVER;
            public uint bPAPERJAM;
            public uint bOVERTEMP;
        }

        internal struct PrintFontStruct
        {
            public FontSize charWidth;
            public FontSize charHeight;
            public FontJustification justification;
            public FontType charFontType;
            public FontInternationalCharset interCharSet;
            public byte bLineSpacing;
            public uint italic;
            public uint emphasized;
            public uint underline;
            public short printWidth;
            public short leftMarginValue;
            public uint codepage;
        }

        internal struct PrintImageStruct
        {
            public ImageAlign imageAlignMode;
            public uint leftMarginValue;
            public uint printScaleWidthValue;
            public ImageScale printScaleMode;
        }

        internal struct PrintBarcodeStruct
        {
            public uint leftMarginValue;
            public uint dwBarcodeWidth;
            public uint dwBarcodeHeight;
            public BarcodeAlign brcAlignMode;
            public BarcodeHRIPosition brcHRIPosition;
            public BarcodeType brcType;
        }
    }
}
