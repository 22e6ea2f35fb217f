/*
 * Renders a ticket in a WPF control and sends it to a named printer. PrintTicket runs on the
 * control's dispatcher: it fills the text blocks from the TicketModel, lays the ticket grid out on
 * a square page of Utils.CmToPx(8) per side, and prints it through PrintDialog.PrintVisual without
 * showing a dialog. The outcome comes back as a bool, with any exception turned into false.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using QManagement.Models;
using QManagement.Utillities;


namespace QManagement.UserControls
{
    /// <summary>
    /// Interaction logic for TicketUserControl.xaml
    /// </summary>   

    public partial class TicketUserControl : UserControl
    {
        private const string INSTITUTION_NAME = "RALNORIX";
        private const string MULTIPLIER = " x ";
        private const string ONE = "1";
        private const string DOTS = ": ";
        private const string FOLLOW_COUNTERS = "Urmăriți ghiseele nr: ";
        private const string TICKETS_BEFORE = "Număr bonuri precedente: ";
        public TicketUserControl()
        {
            InitializeComponent();
        }
        public async Task<bool> PrintTicket(string printerName, TicketModel ticketModel)
        {
            // Awaiting Dispatcher.InvokeAsync with an async lambda waits only until the lambda
            // reaches its first await, so this source reports when filling and printing have
            // really finished or failed.
            var tcs = new TaskCompletionSource<bool>();
            await Dispatcher.InvokeAsync(async () =>
            {
                bool hasError = false;
                try
                {
                    await InsertModelDataToControl(ticketModel);
                    Print(printerName);

                }
                catch (Exception ex)
                {
                    hasError = true;
                    tcs.SetException(ex);
                }
                finally
                {
                    if (!hasError)
                    {
                        tcs.SetResult(true);
                    }
                }
            });
            try
            {
                // Any exception from filling the control, looking up the queue or printing ends
                // here as false; the exception itself is not passed on.
                await tcs.Task;
                return true;
            }
            catch
            {
                return false;
            }

        }

        private void Print(string printerName)
        {
            var rotatedHeight = Utils.CmToPx(8);
            var rotatedWidth = Utils.CmToPx(8);

            using var printServer = new PrintServer();
            using var printQueue = new PrintQueue(printServer, printerName);
            PrintDialog printDialog = new PrintDialog();
            printDialog.PrintQueue = printQueue;
            var printTicket = printDialog.PrintTicket;

            printTicket.PageOrientation = PageOrientation.Portrait;
            // Width and height are equal, so the page is square whatever the orientation.
            printTicket.PageMediaSize = new PageMediaSize(rotatedHeight, rotatedWidth);

            TicketGridContainer.Visibility = Visibility.Visible;
            // Measure, Arrange and UpdateLayout size the grid to the page before PrintVisual,
            // which prints the visual at its laid-out size.
            TicketGridContainer.Measure(new Size(rotatedHeight, rotatedWidth));
            TicketGridContainer.Arrange(new Rect(0, 0, rotatedHeight, rotatedWidth));
            TicketGridContainer.UpdateLayout();

            // Print the control
            printDialog.PrintVisual(TicketGridContainer, "Test Print");
        }

        private async Task InsertModelDataToControl(TicketModel ticketModel)
        {
            await Task.Delay(1);
            NameWithCounty.Text = AdjustnameText(ticketModel);
            OperationName.Text = ticketModel.Operation;
            // For example, Id_text 'A' and Id 7 give 'A: 7'.
            IdTypeWithValue.Text = ticketModel.Id_text + DOTS + ticketModel.Id;
            // For example, Operation_count '3' gives '3 x ', and a null or empty count gives '1 x
            // '.
            OperationCount.Text = string.IsNullOrEmpty(ticketModel.Operation_count) ? ONE + MULTIPLIER : ticketModel.Operation_count + MULTIPLIER;
            TicketNumber.Text = ticketModel.Ticket_number;
            Counters.Text = FOLLOW_COUNTERS + ticketModel.Counters;
            TicketsBefore.Text = TICKETS_BEFORE + ticketModel.Tickets_before;
            DateAndTime.Text = ticketModel.Date;
        }

        /// <summary>
        /// For example, LocationName 'Abcdefg' and County 'Xy' give 'Abcd Xy'; a name shorter than
        /// four characters is kept whole.
        /// </summary>
        private static string AdjustnameText(TicketModel ticketModel)
        {
            // Without a location name the fixed institution name is used; otherwise at most the
            // first four characters are taken.
            string institutionName = string.IsNullOrEmpty(ticketModel.LocationName) ? INSTITUTION_NAME : ticketModel.LocationName[..Math.Min(4, ticketModel.LocationName.Length)];
            if (institutionName == "IXRIDEX")
            {
                return institutionName;
            }
            return $"{institutionName} {ticketModel.County}";
        }
    }
}
