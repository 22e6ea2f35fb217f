using System.Text.Json;
using Custom.CalriNo;

// The device file, the log settings and the printer polling thread are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QManagement.Tests;

/// <summary>
/// Writes a device file for the library's stand-in into a new folder and points CALRINO_DEVICES at it:
/// a USB printer that is also the installed "TG2480-H", a network printer on 127.0.0.1:9100 and a
/// serial printer on COM3, 640/576/384 dots wide at 203 dpi.
/// </summary>
internal sealed class TestDevices
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("calrino-").FullName;

    public TestDevices(double paperCm = 100, bool coverOpen = false, bool paperJam = false)
    {
        var file = new
        {
            printers = new object[]
            {
                new
                {
                    model = "TG2480-H", firmware = "8.00", printerId = 167, resolution = 203, printWidth = 640,
                    codepages = new[] { "437", "850" },
                    usb = new { vid = 0x0DD4, pid = 0x01A5, serialNumber = "SN1", printerName = "TG2480-H" },
                    installed = new { name = "TG2480-H", online = true, @default = true },
                    paperCm, coverOpen, paperJam, headTemperature = 35, voltage = 24, output = "usb.txt"
                },
                new
                {
                    model = "NET-80", firmware = "2.10", printerId = 201, resolution = 203, printWidth = 576,
                    network = new { ip = "127.0.0.1", port = 9100, mac = "02:00:00:00:91:00", name = "NET-80" },
                    paperCm = 100, output = "net.txt"
                },
                new
                {
                    model = "SER-58", firmware = "1.04", printerId = 58, resolution = 203, printWidth = 384,
                    serial = new { port = "COM3", baudrate = 9600, parity = 0, nBits = 8, stopBits = 0, flowControl = 0 },
                    paperCm = 100, output = "com.txt"
                }
            }
        };
        string path = Path.Combine(Folder, "devices.json");
        File.WriteAllText(path, JsonSerializer.Serialize(file));
        Environment.SetEnvironmentVariable("CALRINO_DEVICES", path);
    }

    /// <summary>What the printer with this output file printed so far.</summary>
    public string[] Printed(string output = "usb.txt")
    {
        string path = Path.Combine(Folder, output);
        return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
    }

    public static CalriNoWrap InitializedLibrary()
    {
        CalriNoWrap library = new CalriNoWrap();
        library.InitLibrary();
        return library;
    }

    public static FendaTecWndDevice OpenUsbPrinter(CalriNoWrap library)
    {
        return library.OpenPrinterUSB(library.EnumUSBDevices().Single());
    }

    public static void Fails(CalriNoWrapException.CalriNoWrapError error, Action action)
    {
        CalriNoWrapException exception = Assert.Throws<CalriNoWrapException>(action);
        Assert.Equal(error, (CalriNoWrapException.CalriNoWrapError)(uint)exception.HResult);
    }
}
