/*
 * Reads the library's settings from the appSettings section of the program's config file; a key
 * that is missing or empty gives the default.
 */
using System.Configuration;

namespace DNQUtilities
{
    internal static class Settings
    {
        public static string Get(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
