// Stands in for Xamarin.Essentials, whose served package throws off a phone: the app's data
// folder is a folder on this machine (BELLEVEX_APPDATA, else ~/.local/share/BelleVex), the
// preferences a file in it, the geocoder finds the towns of a small table, permissions are
// granted, and a mail is written to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BELLEVEX_APPDATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelleVex");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>
    /// Finds the towns of a small table in an address; an address in no listed town has no location.
    /// </summary>
    public static class Geocoding
    {
        /// <summary>
        /// Only these towns resolve; the library asks the platform's geocoder for any address.
        /// </summary>
        private static readonly Dictionary<string, Location> Places = new Dictionary<string, Location>(StringComparer.OrdinalIgnoreCase)
        {
            ["Innsbruck"] = new Location { Latitude = 47.2692, Longitude = 11.4041 },
            ["London"] = new Location { Latitude = 51.5072, Longitude = -0.1276 },
        };

        /// <summary>
        /// An address matches a town only when the town is a whole word between commas or spaces,
        /// ignoring case: "Main St, innsbruck" finds Innsbruck, "Innsbrucker Str" finds nothing,
        /// and a null address finds nothing.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) =>
            Task.FromResult(Places.Where(x => address?.Split(',', ' ').Contains(x.Key, StringComparer.OrdinalIgnoreCase) == true).Select(x => x.Value));
    }
}

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values kept as invariant text in preferences.json in the app's data folder.
    /// </summary>
    public static class Preferences
    {
        private static readonly object Lock = new object();
        private static Dictionary<string, string> values;

        private static string File => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, x => x);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, x => int.Parse(x, CultureInfo.InvariantCulture));

        public static long Get(string key, long defaultValue) => Read(key, defaultValue, x => long.Parse(x, CultureInfo.InvariantCulture));

        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, x => DateTime.FromBinary(long.Parse(x, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (Lock)
            {
                Load();
                return values.TryGetValue(key, out string text) && text != null ? parse(text) : defaultValue;
            }
        }

        private static void Write(string key, string value)
        {
            lock (Lock)
            {
                Load();
                values[key] = value;
                System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
            }
        }

        private static void Load()
        {
            if (values == null)
            {
                values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
            }
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// With no entry assembly this gives "1.0", and BuildString gives "-1" because Version(1,
        /// 0) has no build part; the library reads both from the installed app package.
        /// </summary>
        public static string VersionString => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0)).ToString(2);

        public static string BuildString => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0)).Build.ToString(CultureInfo.InvariantCulture);
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted,
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        /// <summary>
        /// Every permission is granted here without asking; the library checks the platform's real
        /// status.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath)
        {
            this.FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[phone] mail to {string.Join(", ", message.To)}: {message.Subject}; attached: {string.Join(", ", message.Attachments.Select(a => $"{a.FullPath} ({new FileInfo(a.FullPath).Length} bytes)"))}");
            return Task.CompletedTask;
        }
    }
}
