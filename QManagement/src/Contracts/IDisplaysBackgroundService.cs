/*
 * Contract for a background display service started synchronously and stopped asynchronously.
 */
namespace QManagement.Contracts;

internal interface IDisplaysBackgroundService
{
    void Start();
    Task StopAsync();
}
