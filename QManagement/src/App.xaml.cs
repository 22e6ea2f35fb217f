using System.Windows;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QManagement.Extensions;

namespace QManagement;

/// <summary>
/// Builds the configuration and the services, then shows the main window.
/// </summary>
public partial class App : Application
{
    private ServiceProvider? serviceProvider;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        IConfiguration configuration = new ConfigurationBuilder().AddFileConfiguration().Build();
        var services = new ServiceCollection();
        services.AddSingleton(configuration);
        services.AddLogging(builder => builder.AddDebug());
        services.AddWpfWindows()
            .AddTerminalServices()
            .AddBackgroundServices();

        this.serviceProvider = services.BuildServiceProvider();
        this.serviceProvider.GetRequiredService<MainWindow>().Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        this.serviceProvider?.Dispose();
        base.OnExit(e);
    }
}
