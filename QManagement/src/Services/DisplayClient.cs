/*
 * Makes the program's outgoing HTTP calls for LED displays. It fetches the location schedule as
 * JSON from the server named in the terminal configuration, sends text for one display to a
 * service at the location's IP on port 8085, and probes whether the server root answers. The
 * terminal token from ITokenService goes into the schedule URL, and ITerminalService supplies the
 * configuration for the probe. Request failures are caught and logged, giving an empty schedule,
 * nothing, or false instead of an exception.
 */
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QManagement.Constants;
using QManagement.Contracts;
using QManagement.Models;
using QManagement.Utillities;

namespace QManagement.Services
{
    public class DisplayClient : IDisplayClient
    {
        private readonly HttpClient httpClient;
        private readonly ILogger<DisplayClient> logger;
        private readonly ITokenService tokenService;
        private readonly ITerminalService terminalService;

        public DisplayClient(HttpClient httpClient, ILogger<DisplayClient> logger, ITokenService tokenService, ITerminalService terminalService)
        {
            this.httpClient = httpClient;
            this.logger = logger;
            this.tokenService = tokenService;
            this.terminalService = terminalService;
        }

        public async Task<LocationSchedule?> GetLocationScheduleAsync(TerminalConfiguration configuration)
        {
            try
            {
                this.logger.LogInformation("Get data for location schedule");
                // The token is percent-encoded twice, so a '/' in it reaches the server as %252F;
                // a missing token leaves the URL ending in a bare '/'.
                var url = configuration.ServerRootUrl + UrlConstant.LOCATION_SCHEDULE_ENDPOINT + "/" +
                          UrlEncoder.Default.Encode(
                              UrlEncoder.Default.Encode(this.tokenService.TerminalToken ?? string.Empty));
                var jsonResult = await this.httpClient.GetStringAsync(url);
                var data = JsonConvert.DeserializeObject<LocationSchedule>(jsonResult);
                return data;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error getting data for location schedule");
                // On any failure the caller gets an empty LocationSchedule rather than null, so
                // DisplaysBackgroundService still goes on to SendDisplayMessages with it.
                return new LocationSchedule();
            }
        }

        public async Task SendGetMessageToIp(string locationIp, LedDisplay display, string initialMessage = " ", int? bright = 1)
        {
            // This is built before the try, so an exception while composing the text reaches the
            // caller instead of being logged here.
            var message = Utils.ComposeDisplayMessageBasedOnLines(initialMessage, display.Lines);
            try
            {

                this.logger.LogInformation("Send message: {initialMessage} to {locationIp}", initialMessage, locationIp);
                // The message is escaped, so characters such as & or # stay part of the text.
                string url = "http://" + locationIp + ":8085" + "/writeonled?ip=" + display.Ip + "&text=" + Uri.EscapeDataString(message) + "&bright=" + bright;
                // Only success of the request matters; the response body is discarded. A null
                // bright leaves the query ending in 'bright=' with no value.
                await this.httpClient.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                // When the composed text is empty or a single space, as for end-time messages, a
                // fixed label is logged instead of the blank initialMessage.
                var msg = string.IsNullOrEmpty(message) || message == " " ? "mesaj gol de inchidere" : initialMessage;
                var logMessage = $"Send message: {msg} to {locationIp} failed.";
                this.logger.LogError("Exception:{ex}, Message {logMessage}", ex, logMessage);
            }

        }

        public async Task<bool> CheckInternetAsync()
        {
            try
            {
                var configuration = terminalService.GetConfiguration();

                // A missing configuration or an empty root URL counts as offline without sending
                // any request.
                if (configuration != null && !string.IsNullOrEmpty(configuration.ServerRootUrl))
                {
                    // Any status outside 2xx gives false, and so does any exception, such as a
                    // timeout or a DNS failure, through the catch below.
                    var response = await httpClient.GetAsync(configuration.ServerRootUrl);
                    return response.IsSuccessStatusCode;
                }

                logger.LogError("Configuratia pentru server root url e gresita");
                return false;

            }
            catch
            {
                return false;
            }
        }
    }
}
