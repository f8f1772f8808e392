// Stands in for the phone's device services (MAUI Essentials on Android): app info, device info,
// preferences, secure storage, app folders, connectivity, launcher, browser and share.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PhoneHost;

public static class DeviceServices
{
    /// <summary>What the app asked the launcher, browser or share sheet to open, in order ("launcher: mailto:a@b").</summary>
    public static List<string> Opened { get; } = new();

    public static HostConnectivity Connectivity { get; private set; }

    /// <summary>Online (Internet) or offline (None); setting it raises ConnectivityChanged as a phone does.</summary>
    public static bool Online
    {
        get => Connectivity?.NetworkAccess == NetworkAccess.Internet;
        set => Connectivity.Set(value ? NetworkAccess.Internet : NetworkAccess.None);
    }

    /// <summary>Installs the stand-ins. Call before the app is built; dataDir keeps preferences, secure storage and app data.</summary>
    public static void Install(string dataDir, bool offline = false)
    {
        dataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(dataDir);
        Opened.Clear();
        Set(typeof(AppInfo), "SetCurrent", new HostAppInfo());           // first: VersionTracking reads it once per process
        Set(typeof(VersionTracking), "SetDefault", null);                // forget the previous install's preferences
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        Set(typeof(Preferences), "SetDefault", new HostPreferences(Path.Combine(dataDir, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new HostSecureStorage(Path.Combine(dataDir, "securestorage.json")));
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem(dataDir));
        Set(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity = new HostConnectivity(offline ? NetworkAccess.None : NetworkAccess.Internet));
        HttpClient.DefaultProxy = new NoNetworkProxy();                  // offline, web requests fail as on a phone
        Set(typeof(Launcher), "SetDefault", new HostLauncher());
        Set(typeof(Browser), "SetDefault", new HostBrowser());
        Set(typeof(Share), "SetDefault", new HostShare());
    }

    static void Set(Type api, string method, object impl) =>
        api.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { impl });

    internal static void Record(string what)
    {
        Opened.Add(what);
        Console.WriteLine($"[phone] {what}");
    }
}

/// <summary>
/// Every value is fixed. The theme stays light whatever the host's setting, and ShowSettingsUI only
/// records the request, where MAUI opens the app's settings page on the phone.
/// </summary>
class HostAppInfo : IAppInfo
{
    public string PackageName => "com.renvirel.app";
    public string Name => "RENVIREL";
    public string VersionString => "1.0.0";
    public Version Version => new(VersionString);
    public string BuildString => "1";
    public void ShowSettingsUI() => DeviceServices.Record("settings: app settings");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class HostDeviceInfo : IDeviceInfo
{
    public string Model => "Host";
    public string Manufacturer => "Host";
    public string Name => "Host phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>A string map kept in a JSON file, written on every change.</summary>
class FileStore
{
    readonly string _path;
    protected readonly Dictionary<string, string> Values;
    public FileStore(string path)
    {
        _path = path;
        Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
    }
    protected void Save() => File.WriteAllText(_path, JsonSerializer.Serialize(Values));
}

class HostPreferences : FileStore, IPreferences
{
    public HostPreferences(string path) : base(path) { }
    static string K(string key, string shared) => $"{shared}/{key}";
    public bool ContainsKey(string key, string sharedName = null) => Values.ContainsKey(K(key, sharedName));
    public void Remove(string key, string sharedName = null) { Values.Remove(K(key, sharedName)); Save(); }
    public void Clear(string sharedName = null)
    {
        foreach (var k in Values.Keys.Where(k => k.StartsWith($"{sharedName}/")).ToList()) Values.Remove(k);
        Save();
    }
    /// <summary>
    /// Any type is stored as its invariant string and read back with Convert.ChangeType, and a
    /// DateTime is kept in its binary form. MAUI's Preferences throws NotSupportedException for
    /// types it does not support, such as a custom class.
    /// </summary>
    public void Set<T>(string key, T value, string sharedName = null)
    {
        if (value == null) { Remove(key, sharedName); return; }
        Values[K(key, sharedName)] = value switch
        {
            DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
        Save();
    }
    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        if (!Values.TryGetValue(K(key, sharedName), out var s)) return defaultValue;
        object v = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
            : Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
        return (T)v;
    }
}

/// <summary>
/// Values sit unencrypted in a JSON file, whereas MAUI's SecureStorage on Android encrypts them
/// with a key held in the Android Keystore.
/// </summary>
class HostSecureStorage : FileStore, ISecureStorage
{
    public HostSecureStorage(string path) : base(path) { }
    public Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
    public Task SetAsync(string key, string value) { Values[key] = value ?? throw new ArgumentNullException(nameof(value)); Save(); return Task.CompletedTask; }
    public bool Remove(string key) { var r = Values.Remove(key); Save(); return r; }
    public void RemoveAll() { Values.Clear(); Save(); }
}

class HostFileSystem : IFileSystem
{
    public HostFileSystem(string dataDir)
    {
        AppDataDirectory = dataDir;
        Directory.CreateDirectory(CacheDirectory = Path.Combine(dataDir, "cache"));
    }
    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }
    // The app package's raw assets: the app ships none, so they are looked up next to the host.
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

public class HostConnectivity : IConnectivity
{
    public HostConnectivity(NetworkAccess access) => NetworkAccess = access;
    public NetworkAccess NetworkAccess { get; private set; }
    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        NetworkAccess == NetworkAccess.Internet ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    public void Set(NetworkAccess access)
    {
        if (access == NetworkAccess) return;
        NetworkAccess = access;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
    }
}

/// <summary>Online: every request goes direct. Offline: through a proxy address nothing listens on, so it fails.</summary>
class NoNetworkProxy : System.Net.IWebProxy
{
    public System.Net.ICredentials Credentials { get; set; }
    public Uri GetProxy(Uri destination) => new("http://127.0.0.1:9");
    public bool IsBypassed(Uri host) => DeviceServices.Online;
}

class HostLauncher : ILauncher
{
    /// <summary>
    /// Every URI is reported as openable and every open succeeds without starting anything. MAUI
    /// instead asks the phone whether an installed app handles the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { DeviceServices.Record($"launcher: {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { DeviceServices.Record($"launcher: file {request.File?.FullPath}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

class HostBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { DeviceServices.Record($"browser: {uri}"); return Task.FromResult(true); }
}

class HostShare : IShare
{
    public Task RequestAsync(ShareTextRequest r) { DeviceServices.Record("share: " + string.Join(" | ", new[] { r.Title, r.Subject, r.Text, r.Uri }.Where(x => !string.IsNullOrEmpty(x)))); return Task.CompletedTask; }
    public Task RequestAsync(ShareFileRequest r) { DeviceServices.Record($"share: file {r.File?.FullPath}"); return Task.CompletedTask; }
    public Task RequestAsync(ShareMultipleFilesRequest r) { DeviceServices.Record($"share: files {string.Join(", ", r.Files.Select(f => f.FullPath))}"); return Task.CompletedTask; }
}
