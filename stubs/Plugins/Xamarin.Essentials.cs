// Stands in for Xamarin.Essentials, whose served package throws off a phone: the app's data
// folder is a folder on this machine (BELLEVEX_APPDATA, else ~/.local/share/BelleVex), and the
// geocoder finds no position.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    public static class Geocoding
    {
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Enumerable.Empty<Location>());
    }
}
