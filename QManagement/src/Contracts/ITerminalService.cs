/*
 * Contract supplying the terminal's configuration, such as server URL and printer name.
 */
using QManagement.Models;

namespace QManagement.Contracts;

public interface ITerminalService
{
    TerminalConfiguration GetConfiguration();
}
