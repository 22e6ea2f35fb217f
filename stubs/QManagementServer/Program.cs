// STAND-IN: the QManagement server and the LED display controllers can't be had, so this small app
// stands in for both, on loopback only.
//   http://127.0.0.1:5080 — the server (the serverUrl of appSettings*.json):
//     GET /                                 the kiosk page, which calls the program's callbackHandler
//     GET /api/location/schedule/{token}    the location's display schedule, from schedule.json
//   http://127.0.0.1:8085 — the LED controller that DisplayClient calls at the location's IP:
//     GET /writeonled?ip=&text=&bright=     shows a text on a display
//     GET /                                 the last text of each display
using System.Collections.Concurrent;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:5080", "http://127.0.0.1:8085");
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
var app = builder.Build();

// Read at each request, so the times can be changed while it runs.
var schedulePath = Path.Combine(app.Environment.ContentRootPath, "schedule.json");
var displayTexts = new ConcurrentDictionary<string, string>();

app.MapGet("/", () => Results.Content(KioskPage.Html, "text/html")).RequireHost("*:5080");

app.MapGet("/api/location/schedule/{token}", (string token) =>
{
    app.Logger.LogInformation("Schedule asked for terminal token {Token}", token);
    return Results.Content(File.ReadAllText(schedulePath), "application/json");
}).RequireHost("*:5080");

app.MapGet("/writeonled", (string? ip, string? text, string? bright) =>
{
    Console.WriteLine($"LED {ip} bright {bright}: {text}");
    displayTexts[ip ?? string.Empty] = text ?? string.Empty;
    return Results.Ok();
}).RequireHost("*:8085");

app.MapGet("/", () => string.Join("\n", displayTexts.OrderBy(d => d.Key).Select(d => $"{d.Key}: {d.Value}")))
    .RequireHost("*:8085");

app.Run();

static class KioskPage
{
    // A ticket's JSON (TicketModel's fields), the two calls the page makes, and the program's answers.
    public const string Html = """
        <!DOCTYPE html>
        <html lang="ro">
        <head><meta charset="utf-8"><title>QManagement kiosk (stand-in)</title></head>
        <body>
          <h1>QManagement kiosk (stand-in)</h1>
          <textarea id="ticket" rows="14" cols="60">{
          "county": "CJ",
          "operation": "Depunere acte",
          "operation_count": "1",
          "id_text": "Nr. dosar",
          "id": "12345",
          "ticket_number": "A042",
          "counters": "1, 2",
          "tickets_before": 3,
          "date": "14.12.2026 10:30",
          "locationName": "Cluj-Napoca"
        }</textarea>
          <p>
            <button onclick="checkPrinter()">Check printer</button>
            <button onclick="printTicket()">Print ticket</button>
          </p>
          <p>Message from the program: <span id="message">none yet</span></p>
          <script>
            const webview = window.chrome && window.chrome.webview;
            function show(text) { document.getElementById('message').textContent = text; }
            async function checkPrinter() {
              if (!webview) { show('not inside the kiosk program'); return; }
              await webview.hostObjects.callbackHandler.CheckPrinter();
            }
            async function printTicket() {
              if (!webview) { show('not inside the kiosk program'); return; }
              await webview.hostObjects.callbackHandler.PrintTicket(document.getElementById('ticket').value);
            }
            if (webview) { webview.addEventListener('message', e => show(JSON.stringify(e.data))); }
          </script>
        </body>
        </html>
        """;
}
