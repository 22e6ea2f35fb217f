/*
 * Contract for checking connectivity, fetching a location's LED schedule, and sending a message
 * and brightness to a display's IP.
 */
using QManagement.Models;

namespace QManagement.Contracts;

public interface IDisplayClient
{
    Task<bool> CheckInternetAsync();
    Task<LocationSchedule> GetLocationScheduleAsync(TerminalConfiguration configuration);
    Task SendGetMessageToIp(string locationIp, LedDisplay display, string initialMessage = " ", int? bright = 1);
}
