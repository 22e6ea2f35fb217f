/*
 * Checks an open FendaTecWndDevice: info and capabilities, status flags and counters, text, image
 * and barcode printing, paper handling, raw port reads and writes, and device control. Each test
 * builds a TestDevices, whose arguments set the paper length, a jam or an open cover. It then
 * opens a USB printer on a freshly initialized library. The outcome is read back from
 * devices.Printed, one string per printed line or bracketed action marker. Two tests reach private
 * members by reflection, so renaming usingResourceDevice, deviceID or the finalizer breaks them.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Custom.CalriNo;
using static Custom.CalriNo.CalriNoWrapException;
using static Custom.CalriNo.FendaTecWndDevice;
using static QManagement.Tests.TestDevices;

namespace QManagement.Tests.CustomCalriNo;

/// <summary>Info, status, printing, paper handling, raw communication and device control on an open
/// printer, and the error paths they rest on.</summary>
public class PrinterDeviceTests
{
    [Fact]
    public void Info_and_capabilities_come_from_the_printer()
    {
        new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());

        printer.SetCapPrintWidth(512);

        Assert.Equal(167, printer.GetInfoPrinterId());
        Assert.Equal("8.00", printer.GetInfoFirmwareVersion());
        Assert.True(printer.GetCapPrintAvailable());
        Assert.Equal(203u, printer.GetCapPrinterResolution());
        Assert.Equal(512u, printer.GetCapPrintWidth());
        Assert.Equal(new[] { "437", "850" }, printer.GetCapCodepagesList());
    }

    [Fact]
    public void Status_and_counters_follow_the_paper_used()
    {
        new TestDevices(paperCm: 10);
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());
        // With 10 cm loaded and a near-end limit of 9, the near-end flag starts clear.
        printer.SetVirtualPaperEndLimit(9);
        Assert.False(printer.GetPrinterFullStatus().StsNEARENDPAP);

        printer.PrintText("1\n2\n3", true);

        PrinterStatus status = printer.GetPrinterFullStatus();
        Assert.True(status.StsNEARENDPAP);
        Assert.False(status.StsNOPAPER);
        Assert.True(printer.PrinterIsReady());
        // After three lines the counters read 1 printed and 8 remaining, under the limit of 9. So
        // near-end is set, while the printer still has paper and counts as ready.
        Assert.Equal(1, printer.GetCounter(DevCounterType.PAPER_PRINTED));
        Assert.Equal(8, printer.GetCounter(DevCounterType.TOTAL_PAPER_REM));
        Assert.Equal(35, printer.GetCounter(DevCounterType.HEAD_TEMPERATURE));
    }

    [Fact]
    public void Status_waits_while_another_call_holds_the_device()
    {
        new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());
        // Setting the private usingResourceDevice field to 1 makes the status call wait: it must
        // still be pending after 300 ms and finish within 5 s once the field is back to 0.
        FieldInfo deviceLock = typeof(FendaTecWndDevice).GetField("usingResourceDevice", BindingFlags.NonPublic | BindingFlags.Instance)!;

        deviceLock.SetValue(printer, 1);
        Task<PrinterStatus> status = Task.Run(() => printer.GetPrinterFullStatus());

        Assert.False(status.Wait(300));
        deviceLock.SetValue(printer, 0);
        Assert.True(status.Wait(5000));
    }

    [Fact]
    public void Printing_stops_when_the_roll_is_out_or_the_paper_jams()
    {
        new TestDevices(paperCm: 1);
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());

        // Three feeds run out the 1 cm roll, so the next print fails with ERR_PRINTER_NOPAPER and
        // the status shows no paper.
        printer.Feed(3);

        Fails(CalriNoWrapError.ERR_PRINTER_NOPAPER, () => printer.PrintText("late", true));
        Assert.True(printer.GetPrinterFullStatus().StsNOPAPER);
        Assert.False(printer.PrinterIsReady());

        new TestDevices(paperJam: true);
        FendaTecWndDevice jammed = OpenUsbPrinter(InitializedLibrary());
        Fails(CalriNoWrapError.ERR_PRINTER_PAPER_JAM, () => jammed.Present(20));
        Assert.True(jammed.GetPrinterFullStatus().StsPAPERJAM);
    }

    [Fact]
    public void Text_is_printed_by_line_with_the_fonts_justification_size_and_styles()
    {
        TestDevices devices = new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());
        PrintFontSettings font = new PrintFontSettings()
        {
            Justification = PrintFontSettings.FontJustification.FONT_JUSTIFICATION_CENTER,
            CharWidth = PrintFontSettings.FontSize.FONT_SIZE_X2,
            CharHeight = PrintFontSettings.FontSize.FONT_SIZE_X2,
            Emphasized = true
        };

        // Text without a line feed stays pending and is joined with the next call's text, giving
        // the line Ticket A12.
        printer.PrintText("Ticket ");
        printer.PrintText("A12", true);
        // HELLO takes 5 of 35 double-width columns, so centering pads it with (35 − 5) / 2 = 15
        // spaces; the record ends with the size and style tag.
        printer.PrintText("HELLO", font, true);
        // This pending text is printed with the font of the call that ends its line, so it carries
        // the W2 H2 tag.
        printer.PrintText("waits for its line feed");
        // The font object is changed in place and reused, so only the later call sees the new
        // values.
        font.Justification = PrintFontSettings.FontJustification.FONT_JUSTIFICATION_RIGHT;
        font.Emphasized = false;
        // The 23 pending characters leave 12 of the 35 columns, filled by 12 x's. The other 28
        // wrap to a new line that right justification pads with 35 − 28 = 7 spaces.
        printer.PrintText(new string('x', 40), font, true);

        // 640 dots: 71 columns of 9 dots; 35 at double width.
        Assert.Equal(new[]
        {
            "Ticket A12",
            new string(' ', 15) + "HELLO  [W2 H2 bold]",
            "waits for its line feed" + new string('x', 12) + "  [W2 H2]",
            new string(' ', 7) + new string('x', 28) + "  [W2 H2]"
        }, devices.Printed());
    }

    [Fact]
    public void Images_are_converted_sized_and_placed_by_their_settings()
    {
        TestDevices devices = new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());
        string imagePath = Path.Combine(devices.Folder, "logo.png");
        // A 100×50 logo whose left 50×50 square is black, so 2500 of its 5000 pixels are black.
        using (Bitmap logo = new Bitmap(100, 50))
        {
            using (Graphics graphics = Graphics.FromImage(logo))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 0, 0, 50, 50);
            }
            logo.Save(imagePath, ImageFormat.Png);
        }
        // Scaling to 200 dots wide keeps the 2:1 shape, giving 200×100 dots, centered at (640 −
        // 200) / 2 = 220.
        PrintImageSettings toWidth = new PrintImageSettings()
        {
            PrintScaleMode = PrintImageSettings.ImageScale.IMAGE_SCALE_TO_WIDTH,
            PrintScaleWidthValue = 200,
            ImageAlignMode = PrintImageSettings.ImageAlign.IMAGE_ALIGN_TO_CENTER
        };
        PrintImageSettings right = new PrintImageSettings() { ImageAlignMode = PrintImageSettings.ImageAlign.IMAGE_ALIGN_TO_RIGHT };

        printer.SetGrModeToBlackWhite(PrintImageSettings.ImageGRMode.IMAGE_GRMODE_THRESHOLD, 100);
        // The margin applies to the next image; setting it back to 0 is why the raw image record
        // and the getter below show 0.
        printer.SetGraphicsTopMargin(8);
        printer.SetPageModeToRoll(false);
        printer.PrintImageFromPath(imagePath, toWidth);
        printer.SetGraphicsTopMargin(0);
        // A 12×2 one-bit raw image aligned right starts at 640 − 12 = 628.
        printer.PrintRawImage(PrintImageSettings.RAWBitDepth.MONOCHROMATIC_1BIT, new byte[] { 0xF0, 0x00, 0x0F, 0x00 }, 12, 2, right);
        // With white images ignored, the all-white bitmap prints nothing, leaving only two image
        // records.
        printer.SetIgnoreWhiteImages(true);
        using (Bitmap white = new Bitmap(8, 8))
        {
            using (Graphics graphics = Graphics.FromImage(white))
            {
                graphics.Clear(Color.White);
            }
            printer.PrintBitmapImage(white, right);
        }

        Assert.Equal(0u, printer.GetGraphicsTopMargin());
        // The black counts match the source size: 2500 of 5000 fits the 100×50 logo, not the
        // 200×100 printed image.
        Assert.Equal(new[]
        {
            "[IMAGE 200x100 dots at x 220, top margin 8, 2500 of 5000 dots black (IMAGE_GRMODE_THRESHOLD 100), label mode]",
            "[IMAGE 12x2 dots at x 628, top margin 0, 8 of 24 dots black (IMAGE_GRMODE_THRESHOLD 100), label mode]"
        }, devices.Printed());
        // An 8-bit greyscale 12×2 image needs 24 bytes, so 23 is refused before printing.
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER,
            () => printer.PrintRawImage(PrintImageSettings.RAWBitDepth.GREYSCALE_8BIT, new byte[23], 12, 2, right));
        File.WriteAllText(Path.Combine(devices.Folder, "broken.png"), "not an image");
        // A file that exists but is not an image fails with ERR_IMAGE_FILE, unlike a missing path,
        // which the last test shows is an invalid parameter.
        Fails(CalriNoWrapError.ERR_IMAGE_FILE, () => printer.PrintImageFromPath(Path.Combine(devices.Folder, "broken.png"), right));
    }

    [Fact]
    public void Barcodes_are_printed_with_their_type_and_readable_text()
    {
        TestDevices devices = new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());
        PrintBarcodeSettings code128 = new PrintBarcodeSettings()
        {
            BType = PrintBarcodeSettings.BarcodeType.BARCODE_TYPE_CODE128,
            HRIPosition = PrintBarcodeSettings.BarcodeHRIPosition.BARCODE_HRI_BOTTOM
        };

        printer.PrintBarcode("A-0042", code128);
        // The byte overload renders each byte in the record as two hex digits in brackets.
        printer.PrintBarcode(new byte[] { 0x01, 0xFF }, code128);

        Assert.Equal(new[]
        {
            "[BARCODE BARCODE_TYPE_CODE128 BARCODE_ALIGN_TO_LEFT BARCODE_HRI_BOTTOM: A-0042]",
            "[BARCODE BARCODE_TYPE_CODE128 BARCODE_ALIGN_TO_LEFT BARCODE_HRI_BOTTOM: [01][FF]]"
        }, devices.Printed());
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => printer.PrintBarcode("1", new PrintBarcodeSettings()));
    }

    [Fact]
    public void Paper_handling_is_printed_as_marked_lines_and_counted()
    {
        TestDevices devices = new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());

        printer.PrintText("last line");
        // Feed ends the pending last line and adds two empty lines.
        printer.Feed(2);
        printer.Cut(CutType.CUT_PARTIAL);
        printer.Eject(EjectType.EJ_RETRACT);
        printer.EjectWithTimeout(EjectType.EJ_EJECT, 2000);
        printer.Present(20);
        printer.Align(PaperAlignType.PALIGN_CUT);
        printer.TransactionPrint(TrPrintMode.TP_TRANSACTION_PRINT);

        Assert.Equal(new[]
        {
            "last line", "", "", "[CUT CUT_PARTIAL]", "[EJECT EJ_RETRACT]", "[EJECT EJ_EJECT within 2000 ms]",
            "[PRESENT 20 mm]", "[ALIGN PALIGN_CUT]", "[TRANSACTION TP_TRANSACTION_PRINT]"
        }, devices.Printed());
        // Only the retract eject counts toward NUM_RETRACT; the EJ_EJECT call leaves it at 1.
        Assert.Equal(1, printer.GetCounter(DevCounterType.NUM_CUTS));
        Assert.Equal(1, printer.GetCounter(DevCounterType.NUM_RETRACT));
        Assert.Equal(3, printer.GetCounter(DevCounterType.PAPER_PRINTED));
    }

    [Fact]
    public void Raw_writes_print_text_and_the_status_request_is_answered()
    {
        TestDevices devices = new TestDevices(coverOpen: true);
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());

        printer.CommSetReadTimeout(250);
        printer.CommSetWriteTimeout(750);
        // CommWrite returns the number of bytes written, here all 4; the text ok ends at the line
        // feed and is the only thing in the record.
        Assert.Equal(4, printer.CommWrite(new byte[] { (byte)'o', (byte)'k', 0x0A, 0x07 }));
        // This three-byte request is answered rather than printed, and its six-byte answer is what
        // CommRead returns.
        printer.CommWrite(new byte[] { 0x10, 0x04, 0x14 });
        byte[] answer = printer.CommRead();
        printer.CommWrite(new byte[] { 0x10, 0x04, 0x14 });
        // The answer to the second request is dropped here, so the CommRead below returns nothing.
        printer.CommClearReadBuffer();
        printer.CommClearWriteBuffer();

        Assert.Equal(new byte[] { 0x10, 0x0F, 0x00, 0x01, 0x00, 0x00 }, answer);
        Assert.Empty(printer.CommRead());
        Assert.Equal(new[] { "ok" }, devices.Printed());
        Assert.Equal(250u, printer.CommGetReadTimeout());
        Assert.Equal(750u, printer.CommGetWriteTimeout());
    }

    [Fact]
    public void Device_control_resets_drops_the_queue_and_terminates()
    {
        TestDevices devices = new TestDevices();
        FendaTecWndDevice printer = OpenUsbPrinter(InitializedLibrary());

        printer.OpenCashDrawer(CashDrawerType.CASH_DRAWER_2, 100, 200);
        // This unfinished line never reaches the record: DeletePrinterInternalQueue drops it, and
        // only a queue marker appears.
        printer.PrintText("never printed");
        printer.DeletePrinterInternalQueue();
        printer.ResetDevice(true);
        printer.Terminate();
        // A second Terminate on a closed device must not throw, while other calls after it fail
        // with ERR_DEVICE_NOT_OPEN.
        printer.Terminate();

        Assert.Equal(new[] { "[CASH DRAWER CASH_DRAWER_2 on 100 ms off 200 ms]", "[QUEUE DELETED]", "[RESET]" }, devices.Printed());
        Fails(CalriNoWrapError.ERR_DEVICE_NOT_OPEN, () => printer.PrinterIsReady());
        FendaTecWndDevice again = OpenUsbPrinter(InitializedLibrary());
        Assert.Equal(0, again.GetCounter(DevCounterType.NUM_POWERON));

        // A device gone before the finalizer closes it: the failed close must not escape the finalizer.
        FendaTecWndDevice gone = OpenUsbPrinter(InitializedLibrary());
        // Keeps the GC from running this finalizer again after the explicit call below.
        GC.SuppressFinalize(gone);
        typeof(FendaTecWndDevice).GetField("deviceID", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(gone, 0xDEADu);
        // Invoke wraps any exception from Finalize, so the test passes only if the call returns
        // normally.
        typeof(FendaTecWndDevice).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(gone, null);
    }

    [Fact]
    public void The_wrapper_refuses_bad_arguments_before_the_library()
    {
        TestDevices devices = new TestDevices();
        CalriNoWrap library = InitializedLibrary();
        FendaTecWndDevice printer = OpenUsbPrinter(library);

        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => printer.PrintText(""));
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => printer.PrintText("text", null!));
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => library.OpenPrinterUSB(new USBDevice()));
        // 0x10000 is one more than 0xFFFF and is refused as a paper-end limit.
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => printer.SetVirtualPaperEndLimit(0x10000));
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => printer.SetCapPrintWidth(0));
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER,
            () => printer.PrintImageFromPath(Path.Combine(devices.Folder, "missing.png"), new PrintImageSettings()));
        Assert.Empty(devices.Printed());
    }
}
