using System.Configuration;
using GalriNo.Extensions;

namespace GalriNo.Configuration
{
    /// <summary>Reads appSettings.</summary>
    public static class GalriNoConfigHelper
    {
        /// <summary>The setting's value; throws when the setting is missing.</summary>
        public static string GetAppSettingValue(string key)
        {
            return ConfigurationManager.AppSettings[key]
                   ?? throw new ConfigurationErrorsException($"The appSetting '{key}' is missing.");
        }

        /// <summary>The setting's value, or null when it is missing or the configuration can't be read.</summary>
        public static string GetAppSettingValueSafely(string key)
        {
            try
            {
                return ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }

        /// <summary>The setting converted to <typeparamref name="T"/>, or its default when missing or not convertible.</summary>
        public static T GetAppSettingValueSafely<T>(string key)
        {
            return GetAppSettingValueSafely(key).ToOrDefault<T>();
        }
    }
}
