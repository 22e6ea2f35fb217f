/*
 * Event payload carrying whether an internet connection is available.
 */
using System;

namespace QManagement.EventArguments;

internal class InternetConnectionEventArgs : EventArgs
{
    public bool IsConnected { get; set; }
}
