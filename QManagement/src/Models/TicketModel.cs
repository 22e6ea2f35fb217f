/*
 * Ticket details; every field is optional, all being nullable strings except Tickets_before, a
 * nullable integer, so absent values stay null.
 */
namespace QManagement.Models
{
    public class TicketModel
    {
        public string? County { get; set; }

        public string? Operation { get; set; }

        public string? Operation_count { get; set; }

        public string? Id_text { get; set; }

        public string? Id { get; set; }

        public string? Ticket_number { get; set; }

        public string? Counters { get; set; }

        public int? Tickets_before { get; set; }

        public string? Date { get; set; }

        public string? LocationName { get; set; }
    }
}
