/*
 * One LED display: line count, start and end TimeSpans, and IP address.
 */
namespace QManagement.Models;

public class LedDisplay
{
    public int Lines { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public string Ip { get; set; } = string.Empty;
}
