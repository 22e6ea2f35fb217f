using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using QManagement.Contracts;
using QManagement.Extensions;
using QManagement.Services;

namespace QManagement.Tests.QManagement;

/// <summary>
/// The services as App joins them (without the WPF window), on a fresh terminal configuration and
/// token file; an HTTP handler stands in for the server and the LED controllers when one is given.
/// </summary>
internal static class TerminalHost
{
    public static string TokenFilePath { get; } = Path.Combine(Globals.AppDirPath, "TerminalToken.txt");

    public static void ResetTerminalFiles(object? configuration = null)
    {
        File.Delete(TokenFilePath);
        File.Delete(Globals.ConfigFilePath);
        if (configuration != null)
        {
            File.WriteAllText(Globals.ConfigFilePath, JsonConvert.SerializeObject(configuration));
        }
    }

    public static ServiceProvider Build(RecordingHandler? http = null)
    {
        IConfiguration configuration = new ConfigurationBuilder().AddFileConfiguration().Build();
        var services = new ServiceCollection();
        services.AddSingleton(configuration);
        services.AddLogging();
        services.AddTerminalServices().AddBackgroundServices();
        if (http != null)
        {
            services.AddHttpClient<IDisplayClient, DisplayClient>().ConfigurePrimaryHttpMessageHandler(() => http);
        }
        return services.BuildServiceProvider();
    }
}

/// <summary>Records every request and answers it with what the test gives.</summary>
internal sealed class RecordingHandler : HttpMessageHandler
{
    private readonly Func<Uri, HttpResponseMessage> respond;

    public RecordingHandler(Func<Uri, HttpResponseMessage> respond)
    {
        this.respond = respond;
    }

    public List<Uri> Requests { get; } = new();

    public static HttpResponseMessage Answer(HttpStatusCode status, object? json = null)
    {
        return new HttpResponseMessage(status) { Content = new StringContent(json == null ? "" : JsonConvert.SerializeObject(json)) };
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        lock (this.Requests)
        {
            this.Requests.Add(request.RequestUri!);
        }
        return Task.FromResult(this.respond(request.RequestUri!));
    }
}
