/*
 * Reports whether printing may proceed and, when it may not, the message key for the failure.
 */
namespace QManagement.Ticket
{
    public class CallbackEventArgs : EventArgs
    {
        public bool IsSuccesfull { get; set; }
        public string FailMessageKey { get; set; } = string.Empty;
    }
}
