/*
 * Terminal settings mapped from JSON keys serverUrl, startMessage and printerName; PrinterName is
 * matched against USB device names by PrinterStatusHandler.
 */
using Newtonsoft.Json;

namespace QManagement.Models;

public class TerminalConfiguration
{
    [JsonProperty("serverUrl")]
    public string ServerRootUrl { get; set; }

    [JsonProperty("startMessage")]
    public string StartMessage { get; set; }

    [JsonProperty("printerName")]
    public string? PrinterName { get; set; }
}
