/*
 * Keeps the terminal configuration in a JSON file at Globals.ConfigFilePath. On construction it
 * makes sure the file exists and fills an empty ServerRootUrl from the 'serverUrl' setting of
 * IConfiguration. It also stores the MAC address as the terminal token when none is saved yet,
 * then writes the result back. GetConfiguration rereads the file on every call.
 */
using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QManagement.Contracts;
using QManagement.Models;
using QManagement.Utillities;


namespace QManagement.Services
{
    internal class TerminalService : ITerminalService
    {
        private readonly IConfiguration configuration;
        private readonly ILogger<TerminalService> logger;
        private readonly ITokenService tokenService;

        public TerminalService(IConfiguration configuration, ILogger<TerminalService> logger, ITokenService tokenService)
        {
            this.configuration = configuration;
            this.logger = logger;
            this.tokenService = tokenService;
            // This runs at construction, so the file and token are in place before this instance
            // serves GetConfiguration.
            Initialize();
        }

        /// <summary>
        /// Metoda scrie datele in file ConfigFilePath in cazul in care nu e introdusa nici o valoare in file
        /// </summary>
        void Initialize()
        {
            this.logger?.LogInformation("Initialize configuration");
            TerminalConfiguration? result = null;
            CreateConfigFileIfNotExist();
            string configJson = File.ReadAllText(Globals.ConfigFilePath);
            if (configJson != null)
            {
                this.logger?.LogInformation("Reading configuration from file");
                result = JsonConvert.DeserializeObject<TerminalConfiguration>(configJson);
                // A newly created empty file deserializes to null, so a default configuration is
                // used and then filled in.
                if (result == null)
                {
                    result = new TerminalConfiguration();
                }

                // pentru fisierul json cu proprietatea ServerRootUrl null.
                if (result != null && string.IsNullOrEmpty(result.ServerRootUrl))
                {
                    this.logger?.LogInformation("Set configuration: Server url");
                    // A null or empty URL in the file is replaced on each start, while a URL
                    // already in the file takes precedence over the setting.
                    result.ServerRootUrl = this.configuration.GetValue<string>("serverUrl");
                }

                // A token is generated only when none is stored, so an existing token file keeps
                // its value.
                if (result != null && this.tokenService.TerminalToken == null)
                {
                    this.logger?.LogInformation("Set configuration: TerminalToken");
                    this.tokenService.TerminalToken = Utils.GetMacAddress();
                }

                //write to file   
                this.logger?.LogInformation("Set configuration: write to file");
                // The whole file is rewritten with the merged result on every start.
                File.WriteAllText(Globals.ConfigFilePath, JsonConvert.SerializeObject(result));
            }
            else
            {
                this.logger?.LogInformation("Set configuration: writing to new file");
                result = new TerminalConfiguration() { ServerRootUrl = this.configuration.GetValue<string>("serverUrl") };
                CreateConfigFileIfNotExist();
                this.tokenService.TerminalToken = Utils.GetMacAddress();
                File.WriteAllText(Globals.ConfigFilePath, JsonConvert.SerializeObject(result));
            }
        }

        static void CreateConfigFileIfNotExist()
        {
            if (!File.Exists(Globals.ConfigFilePath))
            {
                // Dispose closes the handle that File.Create returns, so the file can be read
                // right after.
                File.Create(Globals.ConfigFilePath).Dispose();
            }
        }

        public TerminalConfiguration? GetConfiguration()
        {
            TerminalConfiguration? result = null;
            // There is no caching: each call reads and parses the file again, so
            // DisplaysBackgroundService sees the current contents on every tick, and malformed
            // JSON throws to the caller.
            string json = File.ReadAllText(Globals.ConfigFilePath);
            if (json != null)
            {
                this.logger?.LogInformation("Get configuration: reading from file");
                result = JsonConvert.DeserializeObject<TerminalConfiguration>(json);
            }

            return result;
        }
    }
}
