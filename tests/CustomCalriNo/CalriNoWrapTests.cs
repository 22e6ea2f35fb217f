/*
 * Exercises the CalriNo wrapper at library level. It covers what fails before InitLibrary and
 * after DeInitLibrary, the log written at each verbosity, library-wide and per-device variables,
 * and the open mode. It also covers the four ways to list and open a printer: installed queue,
 * USB, Ethernet and serial. Most tests first construct a TestDevices, whose arguments set printer
 * conditions such as an open cover, then take an initialized library and an open printer from its
 * static helpers. Expected failures are checked by their CalriNoWrapError code through Fails. The
 * last test needs no device.
 */
using Custom.CalriNo;
using static Custom.CalriNo.CalriNoWrapException;
using static QManagement.Tests.TestDevices;

namespace QManagement.Tests.CustomCalriNo;

/// <summary>The library's life, variables, open mode and the four ways to a printer.</summary>
public class CalriNoWrapTests
{
    [Fact]
    public void Calls_before_InitLibrary_fail_as_not_initialized()
    {
        new TestDevices();
        CalriNoWrap library = new CalriNoWrap();

        // Without InitLibrary, even a version query and an enumeration must end in
        // ERR_LIBRARY_NOTINIZIALIZED rather than return data.
        Fails(CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED, () => library.GetAPIVersionHwLibrary());
        Fails(CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED, () => library.EnumUSBDevices());
    }

    [Fact]
    public void InitLibrary_without_a_readable_device_file_fails()
    {
        // A fresh GUID file name in the temp folder points CALRINO_DEVICES at a file that does not
        // exist, so InitLibrary has no device file to read.
        Environment.SetEnvironmentVariable("CALRINO_DEVICES", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));

        Fails(CalriNoWrapError.ERR_DEVICE_FILE, () => new CalriNoWrap().InitLibrary());
    }

    [Fact]
    public void Library_life_logs_to_the_log_folder_up_to_its_verbosity()
    {
        TestDevices devices = new TestDevices();
        string functionsFolder = Path.Combine(devices.Folder, "functions");
        string infoFolder = Path.Combine(devices.Folder, "info");

        // Each library gets its own log folder, so each folder ends up with exactly the one file
        // that the Single calls below read.
        CalriNoWrap library = new CalriNoWrap(CalriNoWrap.CcwLogVerbosity.CCW_LOG_FUNCTIONS, functionsFolder);
        library.InitLibrary();
        Assert.Contains("stand-in", library.GetAPIVersionHwLibrary());
        Assert.Equal(typeof(CalriNoWrap).Assembly.GetName().Version!.ToString(), library.GetAPIVersion());
        library.DeInitLibrary();
        // After DeInitLibrary the library is back in the uninitialized state, so the same call
        // fails again.
        Fails(CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED, () => library.GetAPIVersionHwLibrary());

        CalriNoWrap quieter = new CalriNoWrap(CalriNoWrap.CcwLogVerbosity.CCW_LOG_INFO, infoFolder);
        quieter.InitLibrary();
        quieter.DeInitLibrary();
        // A disabled log with no folder must be accepted at construction; it writes to neither
        // folder checked below.
        new CalriNoWrap(CalriNoWrap.CcwLogVerbosity.CCW_LOG_DISABLED, null);

        string functionsLog = File.ReadAllText(Directory.GetFiles(functionsFolder).Single());
        Assert.Contains("CalriNoWrap.InitLibrary Begin", functionsLog);
        Assert.Contains("CalriNoWrap.DeInitLibrary End", functionsLog);
        Assert.Contains("Library SignID:00000101", functionsLog);
        string infoLog = File.ReadAllText(Directory.GetFiles(infoFolder).Single());
        Assert.Contains("CalriNoWrap.InitLibrary Library SignID:00000101", infoLog);
        // At CCW_LOG_INFO the Begin and End entries are left out, while the signature line,
        // prefixed with its method name, is kept.
        Assert.DoesNotContain("Begin", infoLog);
        Assert.DoesNotContain("End", infoLog);
    }

    [Fact]
    public void Variables_read_back_per_device_and_an_unknown_one_fails()
    {
        new TestDevices();
        CalriNoWrap library = InitializedLibrary();
        FendaTecWndDevice printer = OpenUsbPrinter(library);

        // A null device means the library-wide scope; the signature variable is there without
        // being set.
        Assert.Equal(0x101u, library.GetVariable(null!, "library_signature_id"));
        library.SetVariable(null, "site", "kiosk 1");
        library.SetVariable(printer, "site", 7);

        Assert.Equal("kiosk 1", library.GetVariable(null!, "site"));
        // The same name holds separate values library-wide and per device, and each keeps its own
        // type: a string and an int.
        Assert.Equal(7, library.GetVariable(printer, "site"));
        Fails(CalriNoWrapError.ERR_VARIABLE_NOT_FOUND, () => library.GetVariable(null!, "no_such_variable"));
        // The signature variable is read-only: writing it is refused as an invalid parameter.
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => library.SetVariable(null, "library_signature_id", 1u));
    }

    [Fact]
    public void A_device_opened_for_status_only_can_report_but_not_print()
    {
        new TestDevices();
        CalriNoWrap library = InitializedLibrary();
        Assert.Equal(CalriNoWrap.OpenDeviceMode.TXRX_STS, library.GetOpenDeviceMode());

        library.SetOpenDeviceMode(CalriNoWrap.OpenDeviceMode.STS);
        // The printer is opened after SetOpenDeviceMode so that it is opened in STS mode.
        FendaTecWndDevice printer = OpenUsbPrinter(library);

        Assert.Equal(CalriNoWrap.OpenDeviceMode.STS, library.GetOpenDeviceMode());
        Assert.False(printer.GetCapPrintAvailable());
        Assert.True(printer.PrinterIsReady());
        // In STS mode status queries still work, but printing is refused with
        // ERR_DEVICE_STATUS_ONLY and the print capability reads false.
        Fails(CalriNoWrapError.ERR_DEVICE_STATUS_ONLY, () => printer.PrintText("ticket", true));
        Fails(CalriNoWrapError.RESULT_INVALIDPARAMETER, () => library.SetOpenDeviceMode((CalriNoWrap.OpenDeviceMode)9));
    }

    [Fact]
    public void Installed_printers_are_listed_opened_read_and_spooled_to()
    {
        TestDevices devices = new TestDevices(coverOpen: true);
        CalriNoWrap library = InitializedLibrary();
        string binFile = Path.Combine(devices.Folder, "job.bin");
        // The spooled file holds control bytes plus the text No 7 and a line feed; only the text
        // line shows up in the printed record.
        File.WriteAllBytes(binFile, new byte[] { 0x00, 0x07, (byte)'N', (byte)'o', (byte)' ', (byte)'7', 0x0A });

        PrinterInfo installed = library.EnumInstalledPrinters().Single();
        PrinterStatus status = library.GetInstalledPrinterFullStatus("TG2480-H");
        library.BinFileToPrintSpooler("TG2480-H", binFile, "ticket 7");
        // A lower-case name still opens the queue named TG2480-H.
        FendaTecWndDevice printer = library.OpenInstalledPrinter("tg2480-h");

        Assert.Equal("<PrinterName>:TG2480-H<PrinterOnline>:True<DefaultPrinter>:True", installed.ToString());
        Assert.True(status.StsNOCOVER);
        Assert.False(status.StsNOPAPER);
        Assert.StartsWith("<FullStatus>:00000100<StsNOPAPER>:False", status.ToString());
        // Spooling records a marker with the job title, then the file's printed line.
        Assert.Equal(new[] { "[SPOOL ticket 7]", "No 7" }, devices.Printed());
        Assert.Equal(FendaTecWndDevice.CommunicationPortType.COMMTYPE_OTHER, printer.GetCapCommPortType());
    }

    [Fact]
    public void Usb_printers_are_listed_and_opened_by_VID_PID_and_serial_number()
    {
        new TestDevices();
        CalriNoWrap library = InitializedLibrary();

        USBDevice usb = library.EnumUSBDevices().Single();
        FendaTecWndDevice printer = library.OpenPrinterUSB(usb);

        Assert.Equal("<VID>:0DD4<PID>:01A5<SerialNumber>:SN1<PrinterName>:TG2480-H<IntType>:USB_INT_PRINTER", usb.ToString());
        Assert.Equal(FendaTecWndDevice.CommunicationPortType.COMMTYPE_USB, printer.GetCapCommPortType());
        Assert.Equal("TG2480-H", printer.GetInfoDeviceModel());
        // With the same VID and PID but another serial number no device matches, so the serial
        // number is part of the match.
        usb.SerialNumber = "SN2";
        Fails(CalriNoWrapError.ERR_DEVICE_NOT_FOUND, () => library.OpenPrinterUSB(usb));
    }

    [Fact]
    public void Network_printers_are_listed_and_opened_by_address_or_enumerated_device()
    {
        new TestDevices();
        CalriNoWrap library = InitializedLibrary();

        ETHDevice eth = library.EnumETHDevices(500).Single();
        FendaTecWndDevice byDevice = library.OpenPrinterETH(eth);
        // Without a port the address alone opens the device listed at port 9100, while asking for
        // port 9101 below finds nothing.
        FendaTecWndDevice byAddress = library.OpenPrinterETH("127.0.0.1");

        Assert.Equal("<IPAddress>:127.0.0.1<IPPort>:9100<MACAddress>:02:00:00:00:91:00<DeviceName>:NET-80", eth.ToString());
        Assert.Equal("NET-80", byDevice.GetInfoDeviceModel());
        Assert.Equal(FendaTecWndDevice.CommunicationPortType.COMMTYPE_NET, byAddress.GetCapCommPortType());
        Fails(CalriNoWrapError.ERR_DEVICE_NOT_FOUND, () => library.OpenPrinterETH("127.0.0.1", 9101));
    }

    [Fact]
    public void Serial_printers_are_listed_and_opened_by_port_or_connection_string()
    {
        new TestDevices();
        CalriNoWrap library = InitializedLibrary();

        COMPort port = library.EnumCOMPorts().Single();
        FendaTecWndDevice byPort = library.OpenPrinterCOM(port);
        // The connection string gives port, baud rate, parity, data bits and stop bits; a port
        // name matching no listed device fails.
        FendaTecWndDevice byString = library.OpenPrinterCOM("COM3,9600,N,8,1");

        Assert.Equal(COMPort.Com_Settings_Baudrate.COM_SETT_BAUDRATE_9600, port.Baudrate);
        Assert.Equal("SER-58", byPort.GetInfoDeviceModel());
        Assert.Equal(FendaTecWndDevice.CommunicationPortType.COMMTYPE_COM, byString.GetCapCommPortType());
        Fails(CalriNoWrapError.ERR_DEVICE_NOT_FOUND, () => library.OpenPrinterCOM("COM4"));
    }

    [Fact]
    public void Error_codes_say_whether_they_succeed_and_describe_themselves()
    {
        Assert.True(CalriNoWrapException.IsSuccess(0));
        // A warning code such as WARN_WHITE_IMAGE_IGNORED counts as success, while a plain nonzero
        // code such as 0x42 does not.
        Assert.True(CalriNoWrapException.IsSuccess((uint)CalriNoWrapError.WARN_WHITE_IMAGE_IGNORED));
        Assert.False(CalriNoWrapException.IsSuccess((uint)CalriNoWrapError.ERR_DEVICE_NOT_FOUND));
        Assert.False(CalriNoWrapException.IsSuccess(0x00000042));

        Assert.Equal("Device not found", new CalriNoWrapException((uint)CalriNoWrapError.ERR_DEVICE_NOT_FOUND).ErrorDescription);
        Assert.Equal("Invalid parameter: <PID> not set",
            new CalriNoWrapException(CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PID> not set").ErrorDescription);
        // A code with no known description is reported as unknown with its value in eight hex
        // digits.
        Assert.Equal("Unknown error code 0x80001234", new CalriNoWrapException(0x80001234u).ErrorDescription);
    }
}
