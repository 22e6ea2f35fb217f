/*
 * Carries the ticket parsed from the page to PrintEvent subscribers.
 */
using QManagement.Models;

namespace QManagement.Ticket
{
    public class TicketEventArgs : EventArgs
    {
        public TicketEventArgs(TicketModel data)
        {
            Data = data;
        }
        public TicketModel Data { get; private set; }
    }
}
