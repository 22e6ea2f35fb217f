/*
 * Contract for a printer device lifecycle: load, request a status read that arrives through the
 * subscribed event, then unload.
 */
using QManagement.Services.PrinterStatusService;

namespace QManagement.Contracts
{
    public interface IPrinterStatusHandler
    {
        void LoadDevice();
        void GetDeviceStatus();
        void SubscribeToEvent(EventHandler<PrinterStatusEventArgs> PropertiesRefreshed);
        void UnloadDevice();
    }
}
