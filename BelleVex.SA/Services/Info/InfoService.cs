/*
 * Answers questions about the installed app and the device, and is registered with the
 * Xamarin.Forms DependencyService by the attribute below.
 */
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(BelleVex.SA.Services.Info.InfoService))]

namespace BelleVex.SA.Services.Info
{
    /// <summary>
    /// Facts about the installed app and the device.
    /// </summary>
    public class InfoService : IInfoService
    {
        public bool IsLocationGranted()
        {
            // Only Granted gives true; any other status, such as Denied, gives false.
            return Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result == PermissionStatus.Granted;
        }

        public string GetVersionNumber()
        {
            return AppInfo.VersionString;
        }

        public string GetBuildNumber()
        {
            return AppInfo.BuildString;
        }

        public string GetDownloadPath()
        {
            // CreateDirectory makes the Download folder under app data if it is missing and
            // returns the existing one otherwise, so the path exists when returned.
            return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.AppDataDirectory, "Download")).FullName;
        }
    }
}
