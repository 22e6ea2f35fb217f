using System.Drawing.Printing;
using System.Net.NetworkInformation;
using QManagement.Constants;

namespace QManagement.Utillities;

internal static class Utils
{
    /// <summary>
    /// Hex digits of the first operational network interface that is not the loopback.
    /// </summary>
    public static string? GetMacAddress()
    {
        return NetworkInterface.GetAllNetworkInterfaces()
            .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            ?.GetPhysicalAddress().ToString();
    }

    /// <summary>
    /// True when <paramref name="time"/> falls in the tick that ends at <paramref name="now"/>, so
    /// each time falls in exactly one tick.
    /// </summary>
    public static bool InSameTimeInterval(TimeSpan time, TimeSpan now, int intervalSeconds)
    {
        return now - TimeSpan.FromSeconds(intervalSeconds) < time && time <= now;
    }

    /// <summary>
    /// Spreads the words in order over the display's lines, joined by '|'; a line with no word is a
    /// space. "Bine ati venit" on 2 lines gives "Bine ati|venit".
    /// </summary>
    public static string ComposeDisplayMessageBasedOnLines(string message, int lines)
    {
        if (lines <= 1)
        {
            return message;
        }

        var words = message.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var wordsPerLine = (words.Length + lines - 1) / lines;
        return string.Join("|", Enumerable.Range(0, lines).Select(line =>
        {
            var text = string.Join(" ", words.Skip(line * wordsPerLine).Take(wordsPerLine));
            return text.Length == 0 ? GlobalConstants.SPACE_MESSAGE : text;
        }));
    }

    public static double CmToPx(double cm)
    {
        return cm * PixelUnitFactor.Cm;
    }

    /// <summary>
    /// True when an installed printer's name contains <paramref name="printerName"/>, ignoring case.
    /// </summary>
    public static bool IsPrinterInstalled(this string printerName)
    {
        return PrinterSettings.InstalledPrinters.Cast<string>()
            .Any(name => name.Contains(printerName, StringComparison.OrdinalIgnoreCase));
    }
}
