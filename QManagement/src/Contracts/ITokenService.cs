/*
 * Contract holding the terminal's token as a readable and writable string.
 */
namespace QManagement.Contracts;

public interface ITokenService
{
    string TerminalToken { get; set; }
}
