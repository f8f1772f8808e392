/*
 * Calls the app's back end, whose base address comes from the AppConfig:BaseUrl setting, and turns
 * the JSON replies into model objects with Newtonsoft.Json. Every public method first builds a
 * fresh HttpClient through CreateHttpClientWithDefaultHeaders. That client carries site, session,
 * platform and installation headers taken from configuration, SecureStorage and Preferences. Plain
 * GETs go through GetApiResponseAsync, and the other calls send their request and check the status
 * themselves. Failures become a default-constructed model instead of an exception: most are logged
 * through ILogService, DocumentApisAsync writes them to the console and PopularApisAsync drops
 * them.
 */
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Net.Http.Json;
using System.Text;
using System.Web;

namespace RENVIREL.Services
{
    public class ApiService : IApiService
    {
        #region Initializing Objects
        private readonly IConfiguration _configuration;
        private readonly ILogService _errorLog;
        /// <summary>
        /// Set once in the constructor. Every endpoint is built by plain string concatenation, for
        /// example this value followed by /v1/content.
        /// </summary>
        private readonly string _baseUrl = string.Empty;
        public ApiService(IConfiguration configuration, ILogService errorLog)
        {
            _configuration = configuration;
            _errorLog = errorLog;
            _baseUrl = _configuration["AppConfig:BaseUrl"];
        }
        /// <summary>
        /// Each call gets its own client with a four-minute timeout and these headers. The session
        /// GUID read from the LoginSessionGuid key is sent twice, as authentication_token and as
        /// SessionEGUID. The loginflag preference, when set, is sent as Username.
        /// </summary>
        private HttpClient CreateHttpClientWithDefaultHeaders()
        {
            var loginFlag = Preferences.Get("loginflag", string.Empty);
            // Both session headers below take this single read's value, waited on through Result
            // when the headers are added.
            var sessionGuidTask = SecureStorage.Default.GetAsync("LoginSessionGuid");
            var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(4) // Set timeout to 4 minutes
            };

            // The client is new, so clearing here leaves exactly the headers added below.
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Add("SiteName", _configuration["AppConfig:Name"]);
            httpClient.DefaultRequestHeaders.Add("authentication_token", sessionGuidTask.Result);
            httpClient.DefaultRequestHeaders.Add("SessionEGUID", sessionGuidTask.Result);
            httpClient.DefaultRequestHeaders.Add("platform_id", _configuration["AppConfig:PlatformId"]);
            httpClient.DefaultRequestHeaders.Add("installation_id", _configuration["AppConfig:InstallationId"]);

            // Only add the header if loginFlag is not null or empty
            if (!string.IsNullOrEmpty(loginFlag))
            {
                httpClient.DefaultRequestHeaders.Add("Username", loginFlag);
            }

            return httpClient;
        }

        /// <summary>
        /// Reads the body as a string and deserializes it into T. GetStringAsync throws on a
        /// non-success status, so an HTTP error, a network failure and bad JSON all end in the
        /// catch, are logged, and yield new T(). A body of literally null also yields new T()
        /// through the null check.
        /// </summary>
        private async Task<T> GetApiResponseAsync<T>(HttpClient httpClient, string url) where T : new()
        {
            try
            {
                string result = await httpClient.GetStringAsync(url);
                var data = JsonConvert.DeserializeObject<T>(result);
                return data ?? new T(); // Ensures non-null return
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "GetApiResponseAsync");
                return new T();
            }
        }
        /// <summary>
        /// Any failure is handled inside GetApiResponseAsync, so this method adds no try/catch of
        /// its own.
        /// </summary>
        public async Task<ContentRoot> ContentApisAsync()
        {
            var httpClient = CreateHttpClientWithDefaultHeaders();
            var data = await GetApiResponseAsync<ContentRoot>(httpClient, _baseUrl + "/v1/content");
            return data ?? new ContentRoot(); // Guarantees non-null return
        }
        /// <summary>
        /// The region id comes from SecureStorage key RegionId. If it is unset the read gives null,
        /// which concatenates as nothing, so the URL ends in region= with an empty value.
        /// </summary>
        public async Task<ArticleRoot> ArticleApisAsync()
        {
            var httpClient = CreateHttpClientWithDefaultHeaders();

            var regionIdTask = SecureStorage.Default.GetAsync("RegionId");
            var url = _baseUrl + "/v1/article?region=" + regionIdTask.Result;
            return await GetApiResponseAsync<ArticleRoot>(httpClient, url);
        }
        /// <summary>
        /// Posts the credentials as JSON to /v1/login and reads the body whatever the status, so
        /// that the server's validation text can be passed back.
        /// </summary>
        public async Task<LoginRoot> LoginApiAsync(string userName, string password)
        {
            HttpClient httpClient = CreateHttpClientWithDefaultHeaders();
            var loginRequest = new LoginRequest
            {
                UserName = userName,
                Password = password
            };

            HttpContent jsonContent = new StringContent(JsonConvert.SerializeObject(loginRequest), Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(_baseUrl + "/v1/login", jsonContent);
                string result = await response.Content.ReadAsStringAsync();
                // Deserialization runs before the status check, so an error reply whose body is
                // not valid JSON throws here. It then ends in the catch, which returns an empty
                // LoginRoot with no description.
                var data = JsonConvert.DeserializeObject<LoginRoot>(result);
                // An error status gives no session; only the reason the server gives is kept.
                if (!response.IsSuccessStatusCode)
                    return new LoginRoot { ValidationDescription = data?.ValidationDescription ?? string.Empty };

                // A success status returns everything the server sent, falling back to an empty
                // LoginRoot when the body deserializes to null.
                return data ?? new LoginRoot();
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoginApiAsync");
                return new LoginRoot();
            }
        }

        /// <summary>
        /// Downloads the media bundle for the stored region as a ZIP, saves it as Output.zip in app
        /// data, and refreshes the MediaFiles folder from it. The method returns nothing; any
        /// failure is only logged.
        /// </summary>
        public async Task MediaApisAsync()
        {
            try
            {
                HttpClient httpClient = CreateHttpClientWithDefaultHeaders();
                var regionId = await SecureStorage.Default.GetAsync("RegionId");
                // This token gives the GET its own four-minute limit, alongside the client's
                // timeout of the same length.
                CancellationTokenSource cancellation = new CancellationTokenSource(TimeSpan.FromMinutes(4));
                HttpResponseMessage response = await httpClient.GetAsync(_baseUrl + "/v1/mediasync?region=" + regionId, cancellation.Token).ConfigureAwait(false);
                // A non-success status throws here, before anything is written to disk.
                response.EnsureSuccessStatusCode();
                string zipFilePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "Output.zip");
                string apiFolderPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "ApiFiles");
                string mediaFolderPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "MediaFiles");

                // Save the ZIP file
                await using (var contentStream = await response.Content.ReadAsStreamAsync())
                await using (var fileStream = new FileStream(zipFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                {
                    await contentStream.CopyToAsync(fileStream);
                    await fileStream.FlushAsync();
                }

                //If MediaFiles folder exists, extract into ApiFiles and re-extract MediaFiles when the files differ
                if (Directory.Exists(mediaFolderPath))
                {
                    // ApiFiles is a scratch folder. Emptying it first keeps files left from an
                    // earlier run out of the comparison below.
                    if (Directory.Exists(apiFolderPath))
                    {
                        Directory.Delete(apiFolderPath, true);
                    }
                    Directory.CreateDirectory(apiFolderPath);
                    System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, apiFolderPath, overwriteFiles: true);
                    // The bundle has just been unpacked into ApiFiles, so its files can be
                    // compared with what MediaFiles already holds: their number, and for each
                    // file whether MediaFiles has one of that name with the same bytes.
                    string[] apiFiles = Directory.GetFiles(apiFolderPath, "*", SearchOption.AllDirectories);
                    int apiFilesCount = apiFiles.Length;
                    // The count check covers files that exist only in MediaFiles, which the
                    // per-file check below cannot see because it walks only the bundle's files.
                    // For example, three bundle files that all match against four files in
                    // MediaFiles still differ by count, so MediaFiles is rebuilt.
                    int mediaFilesCount = Directory.GetFiles(mediaFolderPath, "*", SearchOption.AllDirectories).Length;
                    bool filesChanged = apiFiles.Any(apiFile =>
                    {
                        // Maps each bundle file to the same relative path under MediaFiles, so
                        // ApiFiles/img/a.png is compared with MediaFiles/img/a.png.
                        string mediaFile = Path.Combine(mediaFolderPath, Path.GetRelativePath(apiFolderPath, apiFile));
                        // Both files are read whole into memory and compared byte by byte. Any
                        // stops at the first file that is missing or differs.
                        return !File.Exists(mediaFile) || !File.ReadAllBytes(mediaFile).AsSpan().SequenceEqual(File.ReadAllBytes(apiFile));
                    });
                    if (apiFilesCount != mediaFilesCount || filesChanged)
                    {
                        // Deleting the folder before extracting means files dropped from the
                        // bundle disappear rather than linger.
                        Directory.Delete(mediaFolderPath, true);
                        Directory.CreateDirectory(mediaFolderPath);
                        System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, mediaFolderPath, overwriteFiles: true);
                    }
                    // The scratch copy is removed whether or not MediaFiles was rebuilt.
                    Directory.Delete(apiFolderPath, true);
                }
                else
                {
                    // First run, with no MediaFiles folder yet: the bundle is unpacked directly,
                    // with no comparison.
                    Directory.CreateDirectory(mediaFolderPath);
                    System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, mediaFolderPath, overwriteFiles: true);
                }

                // This line is reached only after a successful refresh. If an earlier step throws,
                // Output.zip stays, and the next run's FileMode.Create overwrites it.
                File.Delete(zipFilePath);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "MediaApisAsync");
            }
        }
        /// <summary>
        /// Requests the signed-in member's products as of today's local date. With no loginflag
        /// set, the path becomes /v2/members//products.
        /// </summary>
        public async Task<ProductRoot> ProductApisAsync()
        {
            try
            {
                using (HttpClient httpClient = CreateHttpClientWithDefaultHeaders())
                {
                    var loginFlag = Preferences.Get("loginflag", string.Empty);
                    string url = _baseUrl + "/v2/members/" + loginFlag + "/products";

                    var builder = new UriBuilder(url);
                    // Parsing an empty string gives a collection whose ToString URL-encodes the
                    // values. The bracketed status list is therefore sent percent-encoded, and the
                    // date is sent as yyyyMMdd, for example 20240131.
                    NameValueCollection querystring = HttpUtility.ParseQueryString(string.Empty);
                    querystring["effectiveDate"] = DateTime.Now.ToString("yyyyMMdd");
                    querystring["status"] = "[K,P,G,L]";
                    // Setting Query replaces any query on the base URL with these two parameters.
                    builder.Query = querystring.ToString();
                    return await GetApiResponseAsync<ProductRoot>(httpClient, builder.ToString()) ?? new ProductRoot();
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "ProductApisAsync");
                return new ProductRoot();
            }
        }
        /// <summary>
        /// Sends one POST per display reference, each on its own client. A reference whose request
        /// fails is written to the console and skipped. The returned list therefore holds only the
        /// successes, in input order, and an empty input gives an empty list. The loop sits outside
        /// any try, so displayReferences must not be null.
        /// </summary>
        public async Task<List<DocumentRoot>> DocumentApisAsync(List<string> displayReferences)
        {
            var documentResults = new List<DocumentRoot>();

            foreach (var displayReference in displayReferences)
            {
                string url = _baseUrl +"/v2/products/"+ displayReference + "/documents";
                try
                {
                    using (HttpClient httpClient = CreateHttpClientWithDefaultHeaders())
                    {
                        // The same request body is sent for every reference; only the URL changes.
                        var document = new DocumentRequest
                        {
                            ParentRefTypeCodeIn = "600",
                            ReturnPDF = "True",
                            DocumentName = "Statement_Of_Membership_Only"
                        };
                        var request = new HttpRequestMessage(HttpMethod.Post, url);
                        var documentJson = JsonConvert.SerializeObject(document);
                        request.Content = new StringContent(documentJson, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await httpClient.SendAsync(request);
                        response.EnsureSuccessStatusCode(); // Ensure the response was successful
                        string result = await response.Content.ReadAsStringAsync();
                        var data = JsonConvert.DeserializeObject<DocumentRoot>(result) ?? new DocumentRoot();
                        // Stamps each result with the reference it was fetched for, so callers can
                        // match documents back to their products.
                        data.Documents.DisplayReference = displayReference;
                        if (data != null)
                            documentResults.Add(data);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"An error occurred for displayReference '{displayReference}': {ex.Message}");
                }
            }

            return documentResults;
        }
        /// <summary>
        /// Requires a signed-in member id. An empty loginflag throws straight into the catch below,
        /// so no request is sent, the failure is logged, and an empty MembershipRoot is returned.
        /// </summary>
        public async Task<MembershipRoot> MembershipApiAsync()
        {
            try
            {
                var userNameId = Microsoft.Maui.Storage.Preferences.Get("loginflag", string.Empty);
                if (string.IsNullOrEmpty(userNameId))
                {
                    throw new InvalidOperationException("userNameId cannot be null or empty.");
                }
                using (HttpClient httpClient = CreateHttpClientWithDefaultHeaders())
                {
                    string url = _baseUrl + "/v2/members/" + userNameId + "/MembershipCardInfo";
                    // A non-success status throws here, so an error body is never deserialized
                    // into a card.
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<MembershipRoot>(result) ?? new MembershipRoot();
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "MembershipApiAsync");
                return new MembershipRoot();
            }
        }
        /// <summary>
        /// Same flow as MembershipApiAsync against the member's Google pass endpoint: an empty
        /// loginflag or non-success status is logged and gives an empty GooglePassRoot.
        /// </summary>
        public async Task<GooglePassRoot> GooglePassDataAsync()
        {
            try
            {
                var userNameId = Microsoft.Maui.Storage.Preferences.Get("loginflag", string.Empty);
                if (string.IsNullOrEmpty(userNameId))
                {
                    throw new InvalidOperationException("userNameId cannot be null or empty.");
                }

                using (HttpClient httpClient = CreateHttpClientWithDefaultHeaders())
                {
                    string url = _baseUrl + "/v2/members/" + userNameId + "/googlePassRENVIREL";
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<GooglePassRoot>(result) ?? new GooglePassRoot();
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "GooglePassDataAsync");
                return new GooglePassRoot();
            }
        }
        /// <summary>
        /// Same flow again for the Apple pass. An empty or failed result comes back as an
        /// ApplePassRoot whose fields are unset.
        /// </summary>
        public async Task<ApplePassRoot> ApplePassDataAsync()
        {
            try
            {
                var userNameId = Microsoft.Maui.Storage.Preferences.Get("loginflag", string.Empty);
                if (string.IsNullOrEmpty(userNameId))
                {
                    throw new InvalidOperationException("userNameId cannot be null or empty.");
                }

                using (HttpClient httpClient = CreateHttpClientWithDefaultHeaders())
                {
                    string url = _baseUrl + "/v2/members/" + userNameId + "/applePassRENVIREL";
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<ApplePassRoot>(result) ?? new ApplePassRoot();
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "ApplePassDataAsync");
                return new ApplePassRoot();
            }
        }

        /// <summary>
        /// Request failures are already logged inside GetApiResponseAsync. This catch covers only
        /// client creation and the region read, and returns an empty PopularRoot without logging.
        /// </summary>
        public async Task<PopularRoot> PopularApisAsync()
        {
            try
            {
                var httpClient = CreateHttpClientWithDefaultHeaders();
                var regionIdTask = SecureStorage.Default.GetAsync("RegionId");
                var url = _baseUrl + "/v1/popular?region=" + regionIdTask.Result;
                return await GetApiResponseAsync<PopularRoot>(httpClient, url);
            }
            catch (Exception)
            {
                return new PopularRoot();
            }
        }
        #endregion
    }
}
