/*
 * Scan progress for PrinterStatusScanner; StandBy is the zero default, so new scanners start
 * there.
 */
namespace QManagement.Services.PrinterStatusService;

internal enum PrinterScanningState
{
    StandBy,
    Scanning,
    Done
}
