/*
 * Contract for obtaining one printer status snapshot through a single blocking call.
 */
using QManagement.Services.PrinterStatusService;

namespace QManagement.Contracts;
public interface IPrinterStatusScanner
{
    PrinterStatusProperties GetPrinterStatus();
}
