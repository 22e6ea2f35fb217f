/*
 * Drives the page's printer check and ticket print through IWebView2CallbackHandler and records
 * the CheckEvent and PrintEvent it raises. FromPage writes the printer name into the terminal
 * files, builds the services, runs one handler call and always unloads the printer device
 * afterwards. The last test checks the order in which PrinterStatusProperties picks its one
 * message key.
 */
using Microsoft.Extensions.DependencyInjection;
using QManagement.Contracts;
using QManagement.Extensions;
using QManagement.Services.PrinterStatusService;
using QManagement.Ticket;
using static QManagement.Tests.QManagement.TerminalHost;

namespace QManagement.Tests.QManagement;

/// <summary>
/// The page's printer check and ticket print, through the printer library's stand-in
/// and the CUPS queue "TG2480-H" that .ci/run adds.
/// </summary>
public class PrinterCheckTests : IDisposable
{
    private readonly List<TicketEventArgs> printed = new();
    /// <summary>
    /// Holds the last CheckEvent arguments and stays null when a call raises no check event.
    /// </summary>
    private CallbackEventArgs? checkedPrinter;

    /// <summary>Calls the page's handler with <paramref name="printerName"/> configured, then unloads the printer.</summary>
    private void FromPage(string printerName, Action<IWebView2CallbackHandler> call)
    {
        // Writes the configured printer name before Build, so the services built next read it.
        ResetTerminalFiles(new { printerName });
        using ServiceProvider services = Build();
        var handler = services.GetRequiredService<IWebView2CallbackHandler>();
        handler.CheckEvent += (_, e) => this.checkedPrinter = e;
        handler.PrintEvent += (_, e) => this.printed.Add(e);
        try
        {
            call(handler);
        }
        finally
        {
            // Runs in finally so the device is unloaded even when the call throws.
            services.GetRequiredService<IPrinterStatusHandler>().UnloadDevice();
        }
    }

    /// <summary>The scanner's finalizer unloads the shared polling thread: let it run between tests.</summary>
    public void Dispose()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    [Fact]
    public void A_ready_printer_passes_the_check()
    {
        new TestDevices();

        // The configured name TG2480 is enough to find the queue named TG2480-H.
        this.FromPage("TG2480", handler => handler.CheckPrinter());

        Assert.True(this.checkedPrinter!.IsSuccesfull);
        Assert.Equal(string.Empty, this.checkedPrinter.FailMessageKey);
    }

    [Fact]
    public void A_printer_out_of_paper_fails_the_check()
    {
        new TestDevices(paperCm: 0);

        this.FromPage("TG2480", handler => handler.CheckPrinter());

        Assert.False(this.checkedPrinter!.IsSuccesfull);
        Assert.Equal("printerOutOfPaper", this.checkedPrinter.FailMessageKey);
    }

    [Fact]
    public void A_printer_that_is_not_installed_is_not_found()
    {
        new TestDevices();

        // A name matching no installed queue gives printerNotFound.
        this.FromPage("TM-T88", handler => handler.CheckPrinter());

        Assert.False(this.checkedPrinter!.IsSuccesfull);
        Assert.Equal("printerNotFound", this.checkedPrinter.FailMessageKey);
    }

    [Fact]
    public void A_ticket_goes_to_print_when_the_printer_can_print()
    {
        new TestDevices();

        // The keys differ in case from the model's properties, yet TICKETS_BEFORE still fills
        // Tickets_before.
        this.FromPage("TG2480", handler => handler.PrintTicket("{\"ticket_number\":\"A042\",\"TICKETS_BEFORE\":3,\"locationName\":\"Cluj\"}"));

        var ticket = this.printed.Single().Data;
        Assert.Equal("A042", ticket.Ticket_number);
        Assert.Equal(3, ticket.Tickets_before);
        Assert.Equal("Cluj", ticket.LocationName);
        // A successful print raises no CheckEvent.
        Assert.Null(this.checkedPrinter);
    }

    [Fact]
    public void A_ticket_is_not_printed_when_the_printer_is_out_of_paper()
    {
        new TestDevices(paperCm: 0);

        this.FromPage("TG2480", handler => handler.PrintTicket("{\"ticket_number\":\"A043\"}"));

        Assert.Empty(this.printed);
        // When out of paper, the ticket is not printed and the failure comes back as a CheckEvent
        // instead.
        Assert.Equal("printerOutOfPaper", this.checkedPrinter!.FailMessageKey);
    }

    [Fact]
    public void Only_the_first_failure_in_order_is_reported()
    {
        // IsFound false wins over every other flag. After it the order is uncovered, out of paper,
        // jammed, low on paper, then overheat, with an empty key when nothing fails.
        Assert.Equal("printerNotFound", new PrinterStatusProperties { IsUncovered = true }.ToMessageKey());
        Assert.Equal("printerUncovered", new PrinterStatusProperties { IsFound = true, IsUncovered = true, IsOutOfPaper = true }.ToMessageKey());
        Assert.Equal("printerOutOfPaper", new PrinterStatusProperties { IsFound = true, IsOutOfPaper = true, IsPaperJamed = true }.ToMessageKey());
        Assert.Equal("printerPaperJammed", new PrinterStatusProperties { IsFound = true, IsPaperJamed = true, IsLowOnPaper = true }.ToMessageKey());
        Assert.Equal("printerLowOnPaper", new PrinterStatusProperties { IsFound = true, IsLowOnPaper = true, IsOverheat = true }.ToMessageKey());
        Assert.Equal("printerOverheat", new PrinterStatusProperties { IsFound = true, IsOverheat = true }.ToMessageKey());
        Assert.Equal(string.Empty, new PrinterStatusProperties { IsFound = true }.ToMessageKey());
    }
}
