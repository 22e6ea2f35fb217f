/*
 * WebView2-facing contract to check the printer or print a ticket from JSON, with matching print
 * and check events.
 */
using QManagement.Ticket;

namespace QManagement.Contracts;

public interface IWebView2CallbackHandler
{
    event EventHandler<TicketEventArgs>? PrintEvent;
    event EventHandler<CallbackEventArgs>? CheckEvent;

    void CheckPrinter();
    void PrintTicket(string jsonData);
}
