/*
 * Turns the handler's event-driven status read into one blocking call: GetPrinterStatus marks a
 * scan, asks the handler for a read, then polls every second until the event handler has copied
 * the flags and marked the scan done. scanLock guards the state so only one scan runs at a time.
 */
using QManagement.Contracts;

namespace QManagement.Services.PrinterStatusService;

public class PrinterStatusScanner : IPrinterStatusScanner
{
    private PrinterScanningState scanningState;
    private readonly object scanLock = new();
    private PrinterStatusProperties properties = new();

    private readonly IPrinterStatusHandler printerStatusHandler;
    /// <summary>
    /// Constructing the scanner loads the device and starts the handler's polling thread before
    /// subscribing.
    /// </summary>
    public PrinterStatusScanner(IPrinterStatusHandler printerStatusHandler)
    {
        this.printerStatusHandler = printerStatusHandler;
        this.printerStatusHandler.LoadDevice();
        this.printerStatusHandler.SubscribeToEvent(PrinterPropertiesRefreshed);
    }

    /// <summary>
    /// Unloads the handler's device when the scanner is finalized.
    /// </summary>
    ~PrinterStatusScanner()
    {
        printerStatusHandler?.UnloadDevice();
    }

    public PrinterStatusProperties GetPrinterStatus()
    {
        lock (scanLock)
        {
            if (scanningState == PrinterScanningState.Scanning)
            {
                // A concurrent caller gets null rather than waiting for the scan already running.
                return null!;
            }
            else
            {
                scanningState = PrinterScanningState.Scanning;
            }

            lock (properties)
            {
                // A fresh object per scan, so a snapshot returned earlier is not overwritten.
                properties = new PrinterStatusProperties();
            }

            // May raise the event synchronously on this thread; the re-entrant scanLock lets the
            // handler mark the scan done before polling starts.
            printerStatusHandler?.GetDeviceStatus();
        }

        while (true)
        {
            // Sleeps before checking, so every successful call takes at least one second.
            Thread.Sleep(1000);

            lock (scanLock)
            {
                if (scanningState == PrinterScanningState.Done)
                {
                    lock (properties)
                    {
                        return properties;
                    }
                }
            }
        }
    }

    private void PrinterPropertiesRefreshed(object? sender, PrinterStatusEventArgs e)
    {
        lock (scanLock)
        {
            // Events arriving outside a scan are ignored.
            if (scanningState != PrinterScanningState.Scanning)
            {
                return;
            }

            // Done is set before the flags are copied, but the poller reads Done only under the
            // same scanLock, so it sees the copied flags.
            scanningState = PrinterScanningState.Done;

            // With null arguments all flags stay false, so ToMessageKey reports printerNotFound.
            if (e != null)
            {
                CheckPrinterWasFound(e);
                CheckPrinterIsLowOnPaper(e);
                CheckPrinterIsOutOfPaper(e);
                CheckPrinterIsPaperJamed(e);
                CheckPrinterIsUncovered(e);
                CheckPrinterIsOverheatead(e);
            }
        }
    }

    private void CheckPrinterWasFound(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsFound = e.IsFound;
            }
        }
    }

    private void CheckPrinterIsLowOnPaper(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsLowOnPaper = e.IsLowOnPaper;
            }
        }
    }

    private void CheckPrinterIsOutOfPaper(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsOutOfPaper = e.IsOutOfPaper;
            }
        }
    }

    private void CheckPrinterIsPaperJamed(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsPaperJamed = e.IsPaperJamed;
            }
        }
    }

    private void CheckPrinterIsUncovered(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsUncovered = e.IsUncovered;
            }
        }
    }

    private void CheckPrinterIsOverheatead(PrinterStatusEventArgs e)
    {
        if (e != null)
        {
            lock (properties)
            {
                properties.IsOverheat = e.IsOverheat;
            }
        }
    }
}
