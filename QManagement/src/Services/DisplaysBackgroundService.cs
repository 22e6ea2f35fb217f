/*
 * Every 30 seconds, fetches the location schedule and sends LED displays their start text, or a
 * single space at end time, when a display's time matches the current tick. Start launches the
 * loop on a PeriodicTimer. Each tick calls StartStopDisplays, which reads the configuration from
 * ITerminalService, gets the schedule through IDisplayClient, and sends start messages and then
 * end messages. StopAsync cancels the shared token, waits for the loop to finish, and only then
 * disposes the token source and the timer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QManagement.Contracts;
using QManagement.Enums;
using QManagement.Models;
using QManagement.Utillities;

namespace QManagement.Services
{
    /// <summary>
    /// Service ce porneste periodic metode de a trimite mesaje catre displayuri
    /// </summary>
    internal class DisplaysBackgroundService : IDisplaysBackgroundService
    {

        /// <summary>
        /// The timer period and the window given to Utils.InSameTimeInterval share this value, so
        /// changing it changes both.
        /// </summary>
        private static readonly int IntervalSeconds = 30;
        private readonly CancellationTokenSource cancellationTokenSource = new();
        private readonly PeriodicTimer periodicTimer;
        private readonly TimeSpan Interval = TimeSpan.FromSeconds(IntervalSeconds);
        private Task? timerTask;

        private readonly IDisplayClient displayClient;
        private readonly ITerminalService terminalService;

        public DisplaysBackgroundService(IDisplayClient displayClient, ITerminalService terminalService)
        {
            this.periodicTimer = new PeriodicTimer(this.Interval);
            this.displayClient = displayClient;
            this.terminalService = terminalService;
        }

        public void Start()
        {
            this.timerTask = this.ExecuteAsync();
        }

        private async Task ExecuteAsync()
        {
            try
            {
                // The first tick comes one full interval after Start, not at once. Cancellation
                // makes WaitForNextTickAsync throw OperationCanceledException, which the empty
                // catch takes; an exception from a tick ends the loop in the same way.
                while (await this.periodicTimer.WaitForNextTickAsync(this.cancellationTokenSource.Token))
                {
                    await this.StartStopDisplays();
                }
            }
            catch
            {
            }
        }

        private async Task StartStopDisplays()
        {
            var configuration = this.terminalService.GetConfiguration();
            if (configuration != null)
            {
                var schedule = await this.displayClient.GetLocationScheduleAsync(configuration);
                if (schedule != null)
                {
                    // These are awaited one after the other, so all start messages of a tick
                    // finish before any end message is sent.
                    await this.SendDisplayMessages(configuration, schedule, DisplayMessageType.Start);
                    await this.SendDisplayMessages(configuration, schedule, DisplayMessageType.End);
                }
            }
        }

        private async Task SendDisplayMessages(TerminalConfiguration configuration, LocationSchedule schedule, DisplayMessageType type)
        {
            if (schedule.LedDisplays != null)
            {
                var tasks = new List<Task>();
                foreach (var display in schedule.LedDisplays)
                {
                    // A null entry in LedDisplays gives a null time and is then skipped by the
                    // check below.
                    var time = type == DisplayMessageType.Start ? display?.Start : display?.End;
                    var initialMessage = type == DisplayMessageType.Start
                        ? configuration.StartMessage ?? " "
                        : " ";
                    // At start time a display gets configuration.StartMessage, or a single space,
                    // at schedule.DisplayBright; at end time it gets a single space at brightness
                    // 1.
                    var bright = type == DisplayMessageType.Start
                        ? schedule.DisplayBright
                        : 1;
                    if (time.HasValue &&
                        Utils.InSameTimeInterval(time.Value, DateTime.Now.TimeOfDay, IntervalSeconds) &&
                        display != null && !string.IsNullOrEmpty(display.Ip) && schedule.LocationIp != null)
                    {
                        // Requests of one type are started together and awaited as a group with
                        // Task.WhenAll.
                        tasks.Add(this.displayClient.SendGetMessageToIp(schedule.LocationIp, display,
                            initialMessage, bright));
                    }
                }

                if (tasks.Any())
                {
                    await Task.WhenAll(tasks);
                }
            }
        }

        public async Task StopAsync()
        {
            if (this.timerTask == null)
            {
                return;
            }

            // Cancel comes first so the loop leaves WaitForNextTickAsync, and disposal waits for
            // the loop so the timer and token source are not disposed while still in use.
            this.cancellationTokenSource.Cancel();
            await this.timerTask;
            this.cancellationTokenSource.Dispose();
            this.periodicTimer.Dispose();
        }
    }
}
