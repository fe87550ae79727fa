// Stand-in for the integration host's API: the Realisable.Utils, Realisable.Utils.DTO and
// Realisable.Log helpers that the connector calls, with plain behaviour.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Realisable.Utils
{
    /// <summary>Settings are environment variables.</summary>
    public static class ConfigurationUtil
    {
        public static bool HasConfigSetting(string name)
        {
            return Environment.GetEnvironmentVariable(name) != null;
        }

        public static string ConfigurationSetting(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }

    public static class Converter
    {
        public static T ConvertTo<T>(object value)
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture), true);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>This stand-in stores connection strings as plain text.</summary>
    public static class Encryption
    {
        public static string DecryptString(string text)
        {
            return text;
        }
    }

    public static class ResourceHelper
    {
        public static Stream GetEmbeddedResource(string name, Assembly assembly)
        {
            return assembly.GetManifestResourceStream(name)
                ?? throw new FileNotFoundException($"Embedded resource '{name}' not found.", name);
        }
    }
}

namespace Realisable.Utils.DTO
{
    public class SystemConnectorDTO
    {
        public string SystemId { get; set; }
        public string ConnectionString { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
    }
}

namespace Realisable.Log
{
    public static class TraceUtility
    {
        private static readonly object Sync = new object();

        /// <summary>Appends a line to the named file in the temp folder.</summary>
        public static void WriteToTrace(string file, string message)
        {
            lock (Sync)
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), file), message + Environment.NewLine);
            }
        }
    }
}

namespace Realisable.Resources
{
    public static class GlobalResources
    {
        /// <summary>The transform option that names the import type.</summary>
        public const string SYS_CONNECT_TRAN_TYPE_OPT = "TransactionType";
    }
}
