/*
 * Groups dependency-injection registrations for the main window, terminal and printer services,
 * and display background services; every non-HTTP registration is a singleton.
 */
using Microsoft.Extensions.DependencyInjection;
using QManagement.Contracts;
using QManagement.Services;
using QManagement.Services.PrinterStatusService;

namespace QManagement.Extensions;

internal static class ServiceCollectionExtensions
{
    internal static IServiceCollection AddWpfWindows(this IServiceCollection services)
    {
        services.AddSingleton<MainWindow>();
        return services;
    }

    internal static IServiceCollection AddTerminalServices(this IServiceCollection services)
    {
        services.AddSingleton<ITokenService, TokenService>();
        services.AddSingleton<ITerminalService, TerminalService>();
        services.AddSingleton<IPrinterStatusHandler, PrinterStatusHandler>();
        // Resolving the scanner loads the printer device and starts its polling thread, because
        // its constructor calls LoadDevice on the handler singleton.
        services.AddSingleton<IPrinterStatusScanner, PrinterStatusScanner>();
        services.AddSingleton<IWebView2CallbackHandler, WebView2CallbackHandler>();
        return services;
    }
    internal static IServiceCollection AddBackgroundServices(this IServiceCollection services)
    {
        // Registers DisplayClient as a typed HttpClient client, resolved transiently with a
        // factory-managed HttpClient.
        services.AddHttpClient<IDisplayClient, DisplayClient>();
        services.AddSingleton<IDisplaysBackgroundService, DisplaysBackgroundService>();
        return services;
    }
}
