/*
 * Reads a USB printer's status through a native wrapper library. LoadDevice initialises the
 * library and starts a polling thread; GetDeviceStatus reopens the configured USB printer and
 * flags a refresh, which the thread consumes by reading the full status and raising
 * PropertiesRefreshed. With no matching device, GetDeviceStatus raises the event itself with
 * parameterless arguments. statusLock guards the flag and handle shared by caller and thread.
 */
using Microsoft.Extensions.Logging;
using QManagement.Contracts;
using QManagement.Utillities;
using static Custom.CalriNo.CalriNoWrap;
using Custom.CalriNo;
using QManagement.Models;
using System;
using System.Linq;
using System.Threading;

namespace QManagement.Services.PrinterStatusService;

internal class PrinterStatusHandler : IPrinterStatusHandler
{
    /// <summary>
    /// Static, like both wait handles, so all instances share one thread slot and one signal pair.
    /// </summary>
    private static Thread threadManageStatus = null;

    /// <summary>
    /// Manual-reset, so it stays set until ResetSignals clears it.
    /// </summary>
    private static readonly EventWaitHandle waitHandleThreadManageStatusExit = new EventWaitHandle(false, EventResetMode.ManualReset);
    private static readonly EventWaitHandle waitHandleThreadManageStatusStopped = new EventWaitHandle(false, EventResetMode.ManualReset);

    /// <summary>
    /// One-shot request: set after the device opens, cleared by the thread before it reads, so each
    /// request gives at most one read.
    /// </summary>
    private bool statusRefreshing;

    /// <summary>
    /// Guards statusRefreshing and the device handle between GetDeviceStatus and the polling
    /// thread, which holds it while it reads the status.
    /// </summary>
    private readonly object statusLock = new();

    private readonly ILogger<PrinterStatusHandler> logger;
    private readonly ITerminalService terminalService;

    /// <summary>
    /// Null until InitLibrary succeeds; without it every status request ends in the no-device
    /// event.
    /// </summary>
    private Custom.CalriNo.CalriNoWrap? customWndAPIWrap;
    private Custom.CalriNo.FendaTecWndDevice? fendaTecWndDevice;

    /// <summary>
    /// Raised while statusLock is held, on the caller's thread for the no-device case and on the
    /// polling thread after a read.
    /// </summary>
    public event EventHandler<PrinterStatusEventArgs>? PropertiesRefreshed;

    public PrinterStatusHandler(ILogger<PrinterStatusHandler> logger, ITerminalService terminalService)
    {
        this.logger = logger;
        this.terminalService = terminalService;
    }

    public void GetDeviceStatus()
    {
        try
        {
            lock (statusLock)
            {
                // Closes the previous request's handle so each request reopens the printer.
                if (fendaTecWndDevice != null)
                {
                    TerminateDevice();
                }
            }

            var usbDevice = GetUsbDevice();

            if (usbDevice == null)
            {
                lock (statusLock)
                {
                    // Raising the event here lets a waiting scanner finish; an unset printer name,
                    // for example, lands here at once.
                    statusRefreshing = false;

                    var printerStatusEventArgs = new PrinterStatusEventArgs();
                    PropertiesRefreshed?.Invoke(this, printerStatusEventArgs);

                    return;
                }
            }

            lock (statusLock)
            {
                fendaTecWndDevice = customWndAPIWrap?.OpenPrinterUSB(usbDevice);

                // Set together with the handle in one locked step, so the thread sees the flag
                // only once this request's handle is stored.
                statusRefreshing = true;
            }
        }
        catch (Exception ex)
        {
            LogError(ex);
        }
    }

    public void LoadDevice()
    {
        // With a missing or uninstalled printer, no thread starts and later requests take the
        // no-device path.
        if (!InitLibrary())
        {
            return;
        }

        // Clears signals a previous StopThread left set, so the new thread does not inherit an old
        // exit.
        ResetSignals();
        RunThread();
    }

    /// <summary>
    /// The thread is signalled and given up to 2 s before the handle is closed and the library
    /// deinitialised.
    /// </summary>
    public void UnloadDevice()
    {
        StopThread();
        TerminateDevice();
        DeinitDevice();
    }

    public void SubscribeToEvent(EventHandler<PrinterStatusEventArgs> e)
    {
        // Each call adds a handler; the same handler subscribed twice runs twice per raise.
        PropertiesRefreshed += e;
    }

    private bool InitLibrary()
    {
        var printerName = terminalService.GetConfiguration()?.PrinterName ?? string.Empty;

        if (!string.IsNullOrEmpty(printerName) && printerName.IsPrinterInstalled())
        {
            try
            {
                customWndAPIWrap = new Custom.CalriNo.CalriNoWrap(
                    CcwLogVerbosity.CCW_LOG_WARNING, null);
                customWndAPIWrap.InitLibrary();
            }
            catch (Exception ex)
            {
                LogError(ex);
                return false;
            }
        }
        else
        {
            // Separate log messages for a missing name and an uninstalled printer; both return
            // false.
            if (string.IsNullOrEmpty(printerName))
            {
                logger.LogError("Eroare de terminal: Numele imprimantei nu a fost adaugat corect in fisierul de configurare");
            }
            else
            {
                logger.LogError("Eroare de terminal: Imprimanta {printerName} nu a fost instalata", printerName);
            }
            return false;
        }

        return true;
    }

    private void ResetSignals()
    {
        waitHandleThreadManageStatusExit.Reset();
        waitHandleThreadManageStatusStopped.Reset();
    }

    private void RunThread()
    {
        threadManageStatus = new Thread(ThreadManageStatus)
        {
            IsBackground = true,
            Priority = ThreadPriority.Highest
        };
        threadManageStatus.Start();
    }

    private Custom.CalriNo.USBDevice? GetUsbDevice()
    {
        Custom.CalriNo.USBDevice? usbDevice = null;

        if (customWndAPIWrap != null)
        {
            var deviceArray = customWndAPIWrap.EnumUSBDevices();
            var terminalConfiguration = terminalService.GetConfiguration();
            var printerName = terminalConfiguration?.PrinterName;

            if (!string.IsNullOrEmpty(printerName))
            {
                // Case-insensitive substring match, first device wins: a configured abc matches a
                // device named XABCY.
                usbDevice = deviceArray.FirstOrDefault(u => u.PrinterName.ToUpper().Contains(printerName.ToUpper()));
            }
        }

        return usbDevice;
    }

    private void ThreadManageStatus()
    {
        // Wakes every 25 ms; work happens only when a refresh is pending, with statusLock held
        // across the read and the wait after it.
        while (true)
        {
            lock (statusLock)
            {
                if (statusRefreshing)
                {
                    statusRefreshing = false;

                    if (waitHandleThreadManageStatusExit.WaitOne(1))
                    {
                        break;
                    }

                    ExtractPrinterStatus();
                    // Keeps statusLock up to 500 ms after a read, so a GetDeviceStatus call
                    // arriving then blocks that long.
                    CloseThreadIfExit();

                    if (waitHandleThreadManageStatusExit.WaitOne(1))
                    {
                        break;
                    }
                }
            }

            Thread.Sleep(25);
        }

        waitHandleThreadManageStatusStopped.Set();
    }

    private void ExtractPrinterStatus()
    {
        if (fendaTecWndDevice != null)
        {
            try
            {
                var status = fendaTecWndDevice.GetPrinterFullStatus();

                // A read that throws is logged and raises no event.
                if (PropertiesRefreshed != null)
                {
                    var e = new PrinterStatusEventArgs(true, status.StsNEARENDPAP, status.StsNOPAPER, status.StsOVERTEMP, status.StsPAPERJAM, status.StsNOCOVER);
                    PropertiesRefreshed(this, e);
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
    }

    /// <summary>
    /// Waits up to 500 ms in roughly 26 ms steps (1 ms signal check plus 25 ms sleep), about twenty
    /// steps, ending early once exit is set.
    /// </summary>
    private void CloseThreadIfExit()
    {
        const int millis = 500;

        var timeStart = DateTime.Now;

        TimeSpan ts;
        do
        {
            if (waitHandleThreadManageStatusExit.WaitOne(1))
            {
                break;
            }

            try
            {
                Thread.Sleep(25);
            }
            catch (Exception)
            {
            }

            ts = DateTime.Now.Subtract(timeStart);
        }
        while (ts.TotalMilliseconds < millis);
    }

    private void StopThread()
    {
        waitHandleThreadManageStatusExit.Set();
        // The reference is dropped whether or not the thread signalled it stopped within 2
        // seconds.
        waitHandleThreadManageStatusStopped.WaitOne(2000);

        try
        {
            threadManageStatus = null;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// If Terminate throws, the handle is kept so a later call tries again.
    /// </summary>
    private void TerminateDevice()
    {
        if (fendaTecWndDevice != null)
        {
            try
            {
                fendaTecWndDevice.Terminate();
            }
            catch (Exception ex)
            {
                LogError(ex);
                return;
            }

            fendaTecWndDevice = null;
        }
    }

    private void DeinitDevice()
    {
        if (customWndAPIWrap != null)
        {
            try
            {
                customWndAPIWrap.DeInitLibrary();
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
    }

    private void LogError(Exception ex)
    {
        string strErrorDescription;

        // Exact type match: subclasses of CalriNoWrapException log ToString, not ErrorDescription.
        if (ex.GetType() == typeof(CalriNoWrapException))
        {
            strErrorDescription = ((CalriNoWrapException)ex).ErrorDescription;
        }
        else
        {
            strErrorDescription = ex.ToString();
        }

        logger.LogError("Exception {ex} with description {strErrorDescription}", ex, strErrorDescription);
    }
}
