/*
 * Tests the display client and the display background service against a recording HTTP handler in
 * place of a network. It covers the server reachability check, the schedule request, and the LED
 * writes for displays whose start or end falls in the current tick. Two Utils helpers, the tick
 * test and the line splitting, are checked with fixed values.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using QManagement.Contracts;
using QManagement.Models;
using QManagement.Utillities;
using static QManagement.Tests.QManagement.TerminalHost;

namespace QManagement.Tests.QManagement;

/// <summary>The connection check and the LED displays switched by schedule.</summary>
public class DisplayClientTests
{
    [Fact]
    public async Task The_connection_check_asks_the_server_url()
    {
        ResetTerminalFiles();
        // The handler's lambda reads status at each request, so changing it between calls changes
        // the answer.
        var status = HttpStatusCode.OK;
        var http = new RecordingHandler(_ => RecordingHandler.Answer(status));
        using ServiceProvider services = Build(http);
        var client = services.GetRequiredService<IDisplayClient>();

        Assert.True(await client.CheckInternetAsync());
        status = HttpStatusCode.BadGateway;
        Assert.False(await client.CheckInternetAsync());
        // With serverUrl null the check returns false without sending a request, which is why only
        // two requests are recorded.
        File.WriteAllText(Globals.ConfigFilePath, "{\"serverUrl\":null}");
        Assert.False(await client.CheckInternetAsync());

        Assert.Equal(new[] { new Uri("http://127.0.0.1:5080"), new Uri("http://127.0.0.1:5080") }, http.Requests);
    }

    [Fact]
    public async Task Displays_whose_start_or_end_falls_in_the_tick_get_their_message()
    {
        ResetTerminalFiles(new { startMessage = "Bine ati venit" });
        var now = DateTime.Now.TimeOfDay;
        // Times are set relative to now: display-1 starts and display-2 ends 10 s ahead, so both
        // land in a coming tick, while display-3 is an hour away and gets nothing.
        var schedule = new LocationSchedule
        {
            LocationIp = "127.0.0.1",
            DisplayBright = 5,
            LedDisplays = new List<LedDisplay>
            {
                new() { Lines = 2, Start = now.Add(TimeSpan.FromSeconds(10)), End = now.Add(TimeSpan.FromHours(1)), Ip = "display-1" },
                new() { Lines = 2, Start = now.Subtract(TimeSpan.FromHours(1)), End = now.Add(TimeSpan.FromSeconds(10)), Ip = "display-2" },
                new() { Lines = 1, Start = now.Add(TimeSpan.FromHours(1)), End = now.Add(TimeSpan.FromHours(2)), Ip = "display-3" }
            }
        };
        var http = new RecordingHandler(uri => RecordingHandler.Answer(HttpStatusCode.OK, uri.Port == 5080 ? schedule : null));
        using ServiceProvider services = Build(http);
        // The token has a space and a slash; the expected schedule URI holds it percent-encoded,
        // with its percent signs encoded again.
        services.GetRequiredService<ITokenService>().TerminalToken = "kiosk 7/a";
        var displays = services.GetRequiredService<IDisplaysBackgroundService>();

        displays.Start();
        // Polls for up to 45 s until the schedule request and both LED writes have been recorded.
        for (var waited = 0; waited < 45 && http.Requests.Count < 3; waited++)
        {
            await Task.Delay(1000);
        }
        await displays.StopAsync();

        // The starting display gets startMessage over its 2 lines at the schedule's brightness 5,
        // and the ending one gets a blank two-line message at brightness 1.
        Assert.Equal(new[]
        {
            new Uri("http://127.0.0.1:5080/api/location/schedule/kiosk%25207%252Fa"),
            new Uri("http://127.0.0.1:8085/writeonled?ip=display-1&text=Bine ati|venit&bright=5"),
            new Uri("http://127.0.0.1:8085/writeonled?ip=display-2&text= | &bright=1")
        }, http.Requests);
    }

    [Fact]
    public async Task A_failed_schedule_request_gives_an_empty_schedule()
    {
        ResetTerminalFiles();
        using ServiceProvider services = Build(new RecordingHandler(_ => RecordingHandler.Answer(HttpStatusCode.InternalServerError)));

        var schedule = await services.GetRequiredService<IDisplayClient>()
            .GetLocationScheduleAsync(services.GetRequiredService<ITerminalService>().GetConfiguration());

        Assert.NotNull(schedule);
        Assert.Null(schedule.LedDisplays);
    }

    [Fact]
    public void A_time_falls_in_the_tick_that_ends_at_or_after_it()
    {
        var now = new TimeSpan(12, 0, 30);

        // With a 30 s tick ending at 12:00:30, times from 12:00:01 through 12:00:30 fall in it,
        // while 12:00:00 and anything after 12:00:30 do not.
        Assert.True(Utils.InSameTimeInterval(now, now, 30));
        Assert.True(Utils.InSameTimeInterval(new TimeSpan(12, 0, 1), now, 30));
        Assert.False(Utils.InSameTimeInterval(new TimeSpan(12, 0, 0), now, 30));
        Assert.False(Utils.InSameTimeInterval(new TimeSpan(12, 0, 31), now, 30));
    }

    [Fact]
    public void Messages_are_spread_in_order_over_the_display_lines()
    {
        Assert.Equal("Bine ati|venit", Utils.ComposeDisplayMessageBasedOnLines("Bine ati venit", 2));
        // Three words on four lines fill one line each, and the last line is a single space.
        Assert.Equal("Bine|ati|venit| ", Utils.ComposeDisplayMessageBasedOnLines("Bine ati venit", 4));
        Assert.Equal(" | ", Utils.ComposeDisplayMessageBasedOnLines(" ", 2));
        Assert.Equal("Bine ati venit", Utils.ComposeDisplayMessageBasedOnLines("Bine ati venit", 1));
    }
}
