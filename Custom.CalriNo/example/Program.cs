// Example caller of Custom.CalriNo: lists the printers, prints a ticket on one and reads its status.
// Usage: Example <image file> [printer name]   (without a name, the first USB printer)
using Custom.CalriNo;

if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: Example <image file> [printer name]");
    return 2;
}

CalriNoWrap library = new CalriNoWrap();
try
{
    library.InitLibrary();
    Console.WriteLine("Library: " + library.GetAPIVersionHwLibrary());

    USBDevice[] usbDevices = library.EnumUSBDevices();
    ETHDevice[] ethDevices = library.EnumETHDevices(1000);
    COMPort[] comPorts = library.EnumCOMPorts();
    PrinterInfo[] installedPrinters = library.EnumInstalledPrinters();
    Array.ForEach(usbDevices, device => Console.WriteLine("USB:       " + device));
    Array.ForEach(ethDevices, device => Console.WriteLine("Network:   " + device));
    Array.ForEach(comPorts, port => Console.WriteLine("Serial:    " + port));
    Array.ForEach(installedPrinters, printerInfo => Console.WriteLine("Installed: " + printerInfo));

    string name = args.Length > 1 ? args[1] : null;
    USBDevice usb = usbDevices.FirstOrDefault(device => name == null || device.PrinterName == name);
    ETHDevice eth = ethDevices.FirstOrDefault(device => device.DeviceName == name);
    COMPort com = comPorts.FirstOrDefault(port => port.Port == name);
    FendaTecWndDevice printer = usb != null ? library.OpenPrinterUSB(usb)
                              : eth != null ? library.OpenPrinterETH(eth)
                              : com != null ? library.OpenPrinterCOM(com)
                              : library.OpenInstalledPrinter(name);
    Console.WriteLine("Opened " + printer.GetInfoDeviceModel() + " over " + printer.GetCapCommPortType());

    PrintFontSettings title = new PrintFontSettings()
    {
        Justification = PrintFontSettings.FontJustification.FONT_JUSTIFICATION_CENTER,
        CharWidth = PrintFontSettings.FontSize.FONT_SIZE_X2,
        CharHeight = PrintFontSettings.FontSize.FONT_SIZE_X2,
        Emphasized = true
    };
    printer.PrintText("TICKET A042", title, true);
    printer.PrintBarcode("A042", new PrintBarcodeSettings()
    {
        BType = PrintBarcodeSettings.BarcodeType.BARCODE_TYPE_CODE128,
        HRIPosition = PrintBarcodeSettings.BarcodeHRIPosition.BARCODE_HRI_BOTTOM,
        AlignMode = PrintBarcodeSettings.BarcodeAlign.BARCODE_ALIGN_TO_CENTER
    });
    printer.PrintImageFromPath(args[0], new PrintImageSettings()
    {
        ImageAlignMode = PrintImageSettings.ImageAlign.IMAGE_ALIGN_TO_CENTER
    });
    printer.Cut(FendaTecWndDevice.CutType.CUT_TOTAL);

    Console.WriteLine("Status: " + printer.GetPrinterFullStatus());
    Console.WriteLine("Cuts: " + printer.GetCounter(FendaTecWndDevice.DevCounterType.NUM_CUTS));
    Console.WriteLine("Paper printed (cm): " + printer.GetCounter(FendaTecWndDevice.DevCounterType.PAPER_PRINTED));

    printer.Terminate();
    library.DeInitLibrary();
    return 0;
}
catch (CalriNoWrapException exception)
{
    Console.Error.WriteLine("Printer error: " + exception.ErrorDescription);
    return 1;
}
