/*
 * A location's display IP, brightness and LED displays; LedDisplays has no initializer and may be
 * null.
 */
namespace QManagement.Models;

public class LocationSchedule
{
    public string? LocationIp { get; set; }
    public int? DisplayBright { get; set; }
    public List<LedDisplay> LedDisplays { get; set; }
}
