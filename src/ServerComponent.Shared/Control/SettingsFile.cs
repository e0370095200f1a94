/*
 * Reads and writes the component's JSON files in the machine's common application data folder. A
 * missing file, or one holding JSON null, reads as a new default instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace ServerComponent.Shared.Control
{
    /// <summary>
    /// The server component's files in the machine's common application data folder (beside OVERRIDDEN_CRMFO_CLOUD_URL.txt).
    /// </summary>
    internal static class SettingsFile
    {
        /// <summary>
        /// Auto writes type names only where a value's runtime type differs from its declared type,
        /// so an object held in an interface or base-typed property reads back as its own type.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented };

        public static string GetPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), fileName);
        }

        public static T Read<T>(string fileName) where T : new()
        {
            var path = GetPath(fileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings) ?? new T() : new T();
        }

        public static void Write<T>(string fileName, T value)
        {
            var path = GetPath(fileName);
            // Creates the folder if it is missing; the file is then replaced as a whole.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Settings));
        }

        /// <summary>The text of an override file, or null when there is none.</summary>
        public static string ReadOverride(string fileName)
        {
            var path = GetPath(fileName);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
    }
}
