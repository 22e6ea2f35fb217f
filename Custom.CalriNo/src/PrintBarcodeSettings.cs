/*
 * Public, mutable description of how to print a barcode: symbology, width, height, alignment, HRI
 * position and left margin. It converts both ways with LibraryCStruct.PrintBarcodeStruct: the
 * internal constructor copies each struct field into a property, and ToPrintBarcodeStruct copies
 * them back, so the two stay field-for-field mirrors. The default constructor yields zero sizes,
 * left alignment, no HRI and no barcode type.
 */
namespace Custom.CalriNo
{
    public class PrintBarcodeSettings
    {
        /// <summary>
        /// The underlying types (byte here, short for BarcodeType) fix how many bytes each value
        /// takes.
        /// </summary>
        public enum BarcodeAlign : byte
        {
            BARCODE_ALIGN_TO_LEFT = 0,
            BARCODE_ALIGN_TO_CENTER = 1,
            BARCODE_ALIGN_TO_RIGHT = 2,
        }
        public enum BarcodeHRIPosition : byte
        {
            BARCODE_HRI_NONE = 0,
            BARCODE_HRI_TOP = 1,
            BARCODE_HRI_BOTTOM = 2,
            BARCODE_HRI_TOPBOTTOM = 3,
        }
        public enum BarcodeType : short
        {
            BARCODE_TYPE_NONE = 0,
            BARCODE_TYPE_CODABAR = 1,
            BARCODE_TYPE_UPCA = 2,
            BARCODE_TYPE_UPCE = 3,
            BARCODE_TYPE_EAN13 = 4,
            BARCODE_TYPE_EAN8 = 5,
            BARCODE_TYPE_CODE39 = 6,
            BARCODE_TYPE_ITF = 7,
            BARCODE_TYPE_CODE93 = 8,
            BARCODE_TYPE_CODE128 = 9,
            BARCODE_TYPE_CODE32 = 10,
            BARCODE_TYPE_EAN128 = 11,
            /// <summary>
            /// The codes from 1001 up (QR, PDF417, Data Matrix, Aztec) form a block separate from
            /// the linear symbologies numbered 1 to 11.
            /// </summary>
            BARCODE_TYPE_QRCODE = 1001,
            BARCODE_TYPE_PDF417 = 1002,
            BARCODE_TYPE_DATAMATRIX = 1003,
            BARCODE_TYPE_AZTEC = 1004,
        }
        public PrintBarcodeSettings()
        {
            LeftMarginValue = 0;
            BarcodeWidth = 0;
            BarcodeHeight = 0;
            AlignMode = BarcodeAlign.BARCODE_ALIGN_TO_LEFT;
            HRIPosition = BarcodeHRIPosition.BARCODE_HRI_NONE;
            BType = BarcodeType.BARCODE_TYPE_NONE;
        }
        /// <summary>
        /// Copies each field without validation, so any value the struct holds, including enum
        /// values outside the named members, passes through unchanged.
        /// </summary>
        internal PrintBarcodeSettings(LibraryCStruct.PrintBarcodeStruct printBarcodeStruct)
        {
            LeftMarginValue = printBarcodeStruct.leftMarginValue;
            BarcodeWidth = printBarcodeStruct.dwBarcodeWidth;
            BarcodeHeight = printBarcodeStruct.dwBarcodeHeight;
            AlignMode = printBarcodeStruct.brcAlignMode;
            HRIPosition = printBarcodeStruct.brcHRIPosition;
            BType = printBarcodeStruct.brcType;
        }
        /// <summary>
        /// Builds a new instance from the current property values on each call; adding a property
        /// means adding it here and in the constructor above.
        /// </summary>
        internal LibraryCStruct.PrintBarcodeStruct ToPrintBarcodeStruct()
        {
            return new LibraryCStruct.PrintBarcodeStruct() { leftMarginValue = LeftMarginValue, dwBarcodeWidth = BarcodeWidth, dwBarcodeHeight = BarcodeHeight, brcAlignMode = AlignMode, brcHRIPosition = HRIPosition, brcType = BType };
        }
        /// <summary>
        /// Concatenates tag:value pairs with no separators, e.g. defaults give
        /// "&lt;BType&gt;:BARCODE_TYPE_NONE&lt;BarcodeWidth&gt;:0..."; an undefined enum value
        /// prints as its number.
        /// </summary>
        public override string ToString()
        {
            string rets = "";
            rets += "<BType>:" + BType.ToString();
            rets += "<BarcodeWidth>:" + BarcodeWidth.ToString();
            rets += "<BarcodeHeight>:" + BarcodeHeight.ToString();
            rets += "<AlignMode>:" + AlignMode.ToString();
            rets += "<HRIPosition>:" + HRIPosition.ToString();
            rets += "<LeftMarginValue>:" + LeftMarginValue.ToString();
            return rets;
        }
        /// <summary>
        /// Margin, width and height are not checked or scaled here; they go to the struct as they
        /// are.
        /// </summary>
        public uint LeftMarginValue { get; set; }
        public uint BarcodeWidth { get; set; }
        public uint BarcodeHeight { get; set; }
        public BarcodeAlign AlignMode { get; set; }
        public BarcodeHRIPosition HRIPosition { get; set; }

        public BarcodeType BType { get; set; }
    }
}
