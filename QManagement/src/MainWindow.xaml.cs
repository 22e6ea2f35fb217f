using System.Text.Json;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using QManagement.Constants;
using QManagement.Contracts;
using QManagement.EventArguments;
using QManagement.Ticket;

namespace QManagement;

/// <summary>
/// Shows the server's kiosk page, or a text when it can't; hands the page the callback handler
/// and answers its printer checks and ticket prints.
/// </summary>
internal partial class MainWindow : Window
{
    private readonly IDisplayClient displayClient;
    private readonly IDisplaysBackgroundService displaysBackgroundService;
    private readonly IWebView2CallbackHandler callbackHandler;
    private readonly ITerminalService terminalService;

    public MainWindow(IDisplayClient displayClient, IDisplaysBackgroundService displaysBackgroundService,
        IWebView2CallbackHandler callbackHandler, ITerminalService terminalService)
    {
        this.displayClient = displayClient;
        this.displaysBackgroundService = displaysBackgroundService;
        this.callbackHandler = callbackHandler;
        this.terminalService = terminalService;
        InitializeComponent();

        this.callbackHandler.CheckEvent += this.CallbackHandler_CheckEvent;
        this.callbackHandler.PrintEvent += this.CallbackHandler_PrintEvent;
    }

    private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        this.ShowMessage(GlobalConstants.LOADING);
        var isConnected = await this.displayClient.CheckInternetAsync();
        this.SwitchView(this, new InternetConnectionEventArgs { IsConnected = isConnected });
        this.displaysBackgroundService.Start();
    }

    /// <summary>
    /// Connected: the page, with the callback handler as the host object "callbackHandler";
    /// otherwise the no-connection text.
    /// </summary>
    private async void SwitchView(object? sender, InternetConnectionEventArgs e)
    {
        if (!e.IsConnected)
        {
            this.ShowMessage(GlobalConstants.NO_CONNECTION_RO);
            return;
        }

        await this.WebView.EnsureCoreWebView2Async();
        this.WebView.CoreWebView2.AddHostObjectToScript("callbackHandler", this.callbackHandler);
        this.WebView.CoreWebView2.NavigationCompleted += this.CoreWebView2_NavigationCompleted;
        this.WebView.CoreWebView2.Navigate(this.terminalService.GetConfiguration().ServerRootUrl);
    }

    private void CoreWebView2_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        if (!e.IsSuccess)
        {
            this.ShowMessage(GlobalConstants.GENERIC_ERROR);
            return;
        }

        this.MessageText.Text = GlobalConstants.SPACE_MESSAGE;
        this.MessageText.Visibility = Visibility.Collapsed;
        this.WebView.Visibility = Visibility.Visible;
    }

    private void ShowMessage(string message)
    {
        this.WebView.Visibility = Visibility.Hidden;
        this.MessageText.Text = message;
        this.MessageText.Visibility = Visibility.Visible;
    }

    private void CallbackHandler_CheckEvent(object? sender, CallbackEventArgs e)
    {
        this.PostToPage(new { isSuccesfull = e.IsSuccesfull, failMessageKey = e.FailMessageKey });
    }

    private async void CallbackHandler_PrintEvent(object? sender, TicketEventArgs e)
    {
        var printerName = this.terminalService.GetConfiguration()?.PrinterName ?? string.Empty;
        var isPrinted = await this.TicketControl.PrintTicket(printerName, e.Data);
        this.PostToPage(new { isSuccesfull = isPrinted });
    }

    private void PostToPage(object message)
    {
        this.Dispatcher.Invoke(() => this.WebView.CoreWebView2.PostWebMessageAsJson(JsonSerializer.Serialize(message)));
    }

    protected override async void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        await this.displaysBackgroundService.StopAsync();
    }
}
