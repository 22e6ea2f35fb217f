/*
 * Checks how the terminal services built by TerminalHost read and write the configuration file and
 * the token file. Each test first resets both files, then builds a new provider, so the services
 * see exactly those files on start.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using QManagement.Contracts;
using QManagement.Utillities;
using static QManagement.Tests.QManagement.TerminalHost;

namespace QManagement.Tests.QManagement;

/// <summary>The configuration files, the terminal configuration and its token.</summary>
public class TerminalServiceTests
{
    [Fact]
    public void First_start_writes_the_server_url_from_the_settings_and_the_token_from_the_MAC_address()
    {
        // With neither file present, the services must create the server URL and the token
        // themselves.
        ResetTerminalFiles();

        using ServiceProvider services = Build();
        var configuration = services.GetRequiredService<ITerminalService>().GetConfiguration();

        Assert.Equal("http://127.0.0.1:5080", configuration.ServerRootUrl);
        Assert.Equal("http://127.0.0.1:5080", (string?)JObject.Parse(File.ReadAllText(Globals.ConfigFilePath))["serverUrl"]);
        Assert.Equal(Utils.GetMacAddress(), services.GetRequiredService<ITokenService>().TerminalToken);
    }

    [Fact]
    public void An_existing_token_and_printer_name_are_kept()
    {
        ResetTerminalFiles(new { printerName = "TG2480" });
        // The surrounding blank lines and spaces must be trimmed, giving "kiosk-7".
        File.WriteAllText(TokenFilePath, "\n  kiosk-7  \n");

        using ServiceProvider services = Build();
        var configuration = services.GetRequiredService<ITerminalService>().GetConfiguration();

        Assert.Equal("TG2480", configuration.PrinterName);
        Assert.Equal("http://127.0.0.1:5080", configuration.ServerRootUrl);
        Assert.Equal("kiosk-7", services.GetRequiredService<ITokenService>().TerminalToken);
    }

    [Fact]
    public void The_token_file_keeps_the_token_and_a_blank_one_reads_as_null()
    {
        ResetTerminalFiles();
        using ServiceProvider services = Build();
        var tokenService = services.GetRequiredService<ITokenService>();

        tokenService.TerminalToken = "AB12CD34EF56";
        Assert.Equal("AB12CD34EF56", tokenService.TerminalToken);

        tokenService.TerminalToken = null!;
        // A null token is written as just a line break, and that blank file then reads back as
        // null.
        Assert.Equal(Environment.NewLine, File.ReadAllText(TokenFilePath));
        Assert.Null(tokenService.TerminalToken);
    }
}
