/*
 * Adds the terminal's JSON settings files to a configuration builder.
 */
using Microsoft.Extensions.Configuration;

namespace QManagement.Extensions
{
    internal static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddFileConfiguration(this IConfigurationBuilder configurationBuilder)
        {
            // Both files are required and resolved from the working directory;
            // appSettings.Release.json keys override matching appSettings.json keys.
            configurationBuilder
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile("appSettings.json")
            .AddJsonFile("appSettings.Release.json");

            return configurationBuilder;
        }
    }
}
