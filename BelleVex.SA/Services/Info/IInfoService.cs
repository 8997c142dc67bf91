/*
 * Reports location permission, version and build numbers, and a download path.
 */
namespace BelleVex.SA.Services.Info
{
    public interface IInfoService
    {
        bool IsLocationGranted();

        string GetVersionNumber();

        string GetBuildNumber();

        string GetDownloadPath();
    }
}
