/*
 * Acts as the host object that web content in WebView2 calls to check the printer and to print
 * tickets. Both calls ask IPrinterStatusScanner for the current status and decide from it whether
 * printing is possible. Results reach the host only through events: CheckEvent carries success and
 * a message key taken from the status, and PrintEvent carries the parsed ticket.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using QManagement.Contracts;
using QManagement.Extensions;
using QManagement.Models;
using QManagement.Ticket;

namespace QManagement.Services
{
    // WebView2 hands host objects to the page through COM.
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class WebView2CallbackHandler : IWebView2CallbackHandler
    {
        private readonly ILogger<WebView2CallbackHandler> logger;
        private readonly ITerminalService terminalService;
        private readonly IPrinterStatusScanner printerStatusScanner;

        public event EventHandler<TicketEventArgs>? PrintEvent;
        public event EventHandler<CallbackEventArgs>? CheckEvent;
        public WebView2CallbackHandler(ILogger<WebView2CallbackHandler> logger, ITerminalService terminalService, IPrinterStatusScanner printerStatusScanner)
        {
            this.logger = logger;
            this.terminalService = terminalService;
            this.printerStatusScanner = printerStatusScanner;
        }

        public void CheckPrinter()
        {
            var status = this.printerStatusScanner.GetPrinterStatus();
            // A null status gives failure with an empty message key.
            var args = new CallbackEventArgs { IsSuccesfull = CanPrintTicket(status), FailMessageKey = status?.ToMessageKey() ?? string.Empty };
            this.CheckEvent?.Invoke(this, args);
        }

        private static bool CanPrintTicket(PrinterStatusService.PrinterStatusProperties? properties)
        {
            if (properties == null)
            {
                return false;
            }

            // Low paper and overheating do not block printing; only a missing printer, no paper, a
            // jam or an open cover does.
            return properties.IsFound && !properties.IsOutOfPaper && !properties.IsPaperJamed && !properties.IsUncovered;
        }

        public void PrintTicket(string jsonData)
        {
            // The status is checked again here rather than relying on an earlier CheckPrinter
            // call.
            var status = this.printerStatusScanner.GetPrinterStatus();
            var args = new CallbackEventArgs { IsSuccesfull = CanPrintTicket(status), FailMessageKey = status?.ToMessageKey() ?? string.Empty };
            if (args.IsSuccesfull)
            {
                // Property names in the JSON match TicketModel regardless of case, so
                // 'ticket_number' fills Ticket_number.
                var option = new JsonSerializerOptions()
                {
                    PropertyNameCaseInsensitive = true
                };
                // A JSON literal null throws InvalidOperationException, and malformed JSON throws
                // JsonException; both go to the caller and no event is raised.
                TicketModel ticketModel = JsonSerializer.Deserialize<TicketModel>(jsonData, option) ??
                                          throw new InvalidOperationException();
                this.PrintEvent?.Invoke(this, new TicketEventArgs(ticketModel));
            }
            else
            {
                this.CheckEvent?.Invoke(this, args);
            }
        }
    }
}
