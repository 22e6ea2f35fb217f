/*
 * Printer failure kinds; each Description attribute holds the camel-case message key that
 * GetDescription returns, so editing a description changes the key ToMessageKey produces.
 */
using System.ComponentModel;

namespace QManagement.Enums
{
    public enum PrinterFailedStatus
    {

        [Description("printerNotFound")]
        PrinterNotFound,

        [Description("printerLowOnPaper")]
        PrinterLowOnPaper,

        [Description("printerOutOfPaper")]
        PrinterOutOfPaper,

        [Description("printerOverheat")]
        PrinterOverheat,

        [Description("printerPaperJammed")]
        PrinterPaperJammed,

        [Description("printerUncovered")]
        PrinterUncovered
    }
}
