/*
 * Persists the terminal token as a single line in TerminalToken.txt under Globals.AppDirPath. The
 * TerminalToken property goes to the file on every get and set, creating the file first when it is
 * missing, so no copy is held in memory. Failures to build the path or to create, read or write
 * the file are logged, and turn into a null read or an ignored write.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using QManagement.Contracts;

namespace QManagement.Services;

internal class TokenService : ITokenService
{
    private const string TokenFileName = "TerminalToken.txt";

    protected readonly ILogger<TokenService> logger;

    public TokenService(ILogger<TokenService> logger)
    {
        this.logger = logger;
    }

    public string? TerminalToken
    {
        get
        {
            return GetToken();
        }
        set
        {
            SetToken(value);
        }
    }

    private string? GetToken()
    {
        // GetFilePath returns an empty string when AppDirPath is not set, and then no file is
        // touched.
        string? filePath = GetFilePath();
        if (string.IsNullOrEmpty(filePath))
        {
            return null;
        }

        if (!CreateFileIfNotExists(filePath))
        {
            return null;
        }

        // A freshly created file is empty, so the first read gives null.
        return ReadTokenFromFile(filePath);
    }

    private void SetToken(string? token)
    {
        string? filePath = GetFilePath();
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        if (!CreateFileIfNotExists(filePath))
        {
            return;
        }

        WriteTokenToFile(filePath, token);
    }

    private string? GetFilePath()
    {
        var filePath = string.Empty;
        string? folder = Globals.AppDirPath;
        if (!string.IsNullOrEmpty(folder))
        {
            filePath = Path.Combine(folder, TokenFileName);
        }

        return filePath;
    }

    private bool CreateFileIfNotExists(string? filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            var errorMessage = $"File path not specified for the token file";
            logger.LogError(errorMessage);

            return false;
        }

        if (!File.Exists(filePath))
        {
            try
            {
                // Dispose closes the new handle so that the following read or write can open the
                // file.
                File.Create(filePath).Dispose();
            }
            catch (System.Exception exc)
            {
                var errorMessage = $"Could not create the token file {exc.Message}";
                logger.LogError(errorMessage);

                return false;
            }
        }

        return true;
    }

    private string? ReadTokenFromFile(string filePath)
    {
        string? line;
        string? token = null;
        try
        {
            StreamReader sr = new StreamReader(filePath);
            // Returns the first non-empty line, trimmed; a line of only spaces yields an empty
            // string rather than null.
            while ((line = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    token = line.Trim();
                    sr.Close();
                    break;
                }
            }

            sr.Close();
        }
        catch (System.Exception exc)
        {
            var errorMessage = $"Could not read terminal token from file {exc.Message}";
            logger.LogError(errorMessage);
        }

        return token;
    }

    private void WriteTokenToFile(string filePath, string? token)
    {
        try
        {
            StreamWriter sw = new StreamWriter(filePath);
            // The file is overwritten. A null token writes just a line break, which reads back as
            // null.
            sw.WriteLine(token);
            sw.Close();
        }
        catch (System.Exception exc)
        {
            var errorMessage = $"Could not write terminal token to file {exc.Message}";
            logger.LogError(errorMessage);
        }
    }
}
