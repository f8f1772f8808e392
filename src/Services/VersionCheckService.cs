/*
 * Looks up the newest app version published in the Play Store or the App Store and decides whether
 * the installed version is older. GetLatestVersionAvailableOnStores picks the store by the running
 * platform, builds the URL from configuration and the bundle id read at construction, and pulls a
 * version string out of the response. CompareVersions then compares the installed and store
 * versions part by part as integers. A failed lookup returns an empty string, which
 * CompareVersions reads as all zeros.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using RENVIREL.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System;

namespace RENVIREL.Services
{
    public class VersionCheckService : IVersionCheckService
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Read once from configuration; a missing key leaves it null, and the URL then ends with
        /// an empty id.
        /// </summary>
        private readonly string bundleId;
        
        public VersionCheckService(IConfiguration configuration)
        {
            _configuration = configuration;
            bundleId = _configuration["AppConfig:BundleId"];
        }

        #region Version Check
        public async Task<string> GetLatestVersionAvailableOnStores()
        {
            // Stays empty when the request fails or, on Android, when the pattern below finds
            // nothing.
            string remoteVersion = "";
            bool isAndroid = DeviceInfo.Current.Platform == DevicePlatform.Android;
            // Android uses the configured Play Store URL with an id query, and every other
            // platform uses the configured App Store URL with a bundleId query, both carrying the
            // same bundle id.
            string storeUrl = isAndroid ? $"{_configuration["AppConfig:PlayStoreUrl"]}?id={bundleId}" : $"{_configuration["AppConfig:AppleStoreUrl"]}?bundleId={bundleId}";

            // A new client is made for each call and disposed when the lookup ends.
            using (var httpClient = new HttpClient())
            {
                try
                {
                    string response = await httpClient.GetStringAsync(new Uri(storeUrl));

                    if (isAndroid)
                    {
                        // Looks for three digit runs inside double brackets and quotes; the
                        // unescaped dots in the pattern match any single character.
                        var match = Regex.Match(response, @"\[\[""\d+.\d+.\d+""\]\]");
                        if (match.Success)
                        {
                            // Example: a match of [["2.4.1"]] loses its brackets and quotes and
                            // becomes 2.4.1.
                            remoteVersion = match.Value.Replace("[", "").Replace("]", "").Replace("\"", "");
                        }
                    }
                    else
                    {
                        // The response is read as JSON and results[0].version is taken, and a
                        // missing step along that path gives 0.0.0.
                        var result = JObject.Parse(response);
                        remoteVersion = result["results"]?[0]?["version"]?.ToString() ?? "0.0.0";
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only written to the console, so the caller gets the version as
                    // far as it was set and no exception.
                    Console.WriteLine($"Error fetching version: {ex.Message}");
                }
            }

            return remoteVersion;
        }

        /// <summary>
        /// Returns true only when the remote version is higher. Missing parts and parts that are
        /// not integers count as 0, so 1.2 equals 1.2.0 and an empty remote string reads as 0. Both
        /// arguments must be non-null, since Split is called on them.
        /// </summary>
        public bool CompareVersions(string currentVersion, string remoteVersion)
        {
            var localParts = currentVersion.Split('.');
            var remoteParts = remoteVersion.Split('.');

            int maxLength = Math.Max(localParts.Length, remoteParts.Length);

            // Example: 1.2.9 against 1.3 ties on the first part, then 2 is less than 3 and returns
            // true before the third part is read; the numeric comparison also ranks 10 above 9.
            for (int i = 0; i < maxLength; i++)
            {
                int local = (i < localParts.Length && int.TryParse(localParts[i], out var lPart)) ? lPart : 0;
                int remote = (i < remoteParts.Length && int.TryParse(remoteParts[i], out var rPart)) ? rPart : 0;

                if (local < remote)
                {
                    return true; // An update is required
                }
                else if (local > remote)
                {
                    return false; // Current version is newer
                }
            }
            return false; // Versions are equal
        }
        #endregion

    }
}
