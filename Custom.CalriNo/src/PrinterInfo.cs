/*
 * Snapshot of one printer: its name, whether it is online and whether it is the default. Callers
 * outside the assembly can only read it, and instances are created only inside the assembly,
 * either empty or from a LibraryCStruct.PrinterStruct whose unsigned flag fields are turned into
 * booleans through GenericFunctions.UInt32ToBool.
 */
namespace Custom.CalriNo
{
    public class PrinterInfo
    {
        /// <summary>
        /// Empty defaults: the name starts as an empty string rather than null, and both flags are
        /// false.
        /// </summary>
        internal PrinterInfo()
        {
            PrinterName = "";
            PrinterOnline= false;
            DefaultPrinter = false;
        }
        internal PrinterInfo(LibraryCStruct.PrinterStruct printerStruct)
        {
            PrinterName = printerStruct.cPrinterName;
            PrinterOnline = GenericFunctions.UInt32ToBool(printerStruct.bPrinterOnline);
            DefaultPrinter = GenericFunctions.UInt32ToBool(printerStruct.bDefaultPrinter);
        }


        /// <summary>
        /// Same tag:value concatenation as the barcode settings, e.g.
        /// "&lt;PrinterName&gt;:P1&lt;PrinterOnline&gt;:True&lt;DefaultPrinter&gt;:False".
        /// </summary>
        public override string ToString()
        {
            string rets = "";
            rets += "<PrinterName>:" + PrinterName ;
            rets += "<PrinterOnline>:" + PrinterOnline.ToString();
            rets += "<DefaultPrinter>:" + DefaultPrinter.ToString();
            return rets;
        }
        public string PrinterName { get; internal set; }
        public bool PrinterOnline { get; internal set; }
        public bool DefaultPrinter { get; internal set; }
    }
}
