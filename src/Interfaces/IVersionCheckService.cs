/*
 * Asynchronously gets the latest store version string, and synchronously compares two version
 * strings to a bool.
 */
namespace RENVIREL.Interfaces
{
    public interface IVersionCheckService
    {
        Task<string> GetLatestVersionAvailableOnStores();
        bool CompareVersions(string currentVersion, string remoteVersion);
    }
}
