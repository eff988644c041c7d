// Part of the device stand-in (the phone that hosts the app): the Essentials the app calls,
// answered the way a phone would. MAUI keeps their setters internal, so Install sets them by
// reflection.
using System.Reflection;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Host;

sealed class DeviceEssentials : IConnectivity, IDeviceDisplay, IDeviceInfo, IFileSystem, IEmail
{
    readonly string dataFolder;
    readonly string packageFolder = Path.Combine(AppContext.BaseDirectory, "Resources", "Raw");
    bool online = true;

    public DeviceEssentials(string dataFolder)
    {
        this.dataFolder = dataFolder;
    }

    public void Install()
    {
        Set(typeof(Connectivity), "SetCurrent");
        Set(typeof(DeviceDisplay), "SetCurrent");
        Set(typeof(DeviceInfo), "SetCurrent");
        Set(typeof(FileSystem), "SetCurrent");
        Set(typeof(Email), "SetDefault");
    }

    void Set(Type type, string setter)
    {
        type.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, [this]);
    }

    // Connectivity: online until switched off.
    public NetworkAccess NetworkAccess => online ? NetworkAccess.Internet : NetworkAccess.None;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => online ? [ConnectionProfile.WiFi] : [];
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    public void SetOnline(bool value)
    {
        online = value;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }

    // DeviceDisplay: a 2338 x 1080 phone screen held sideways, the house's reference size.
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(2338, 1080, 2.75, DisplayOrientation.Landscape, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }

    // DeviceInfo: an Android phone.
    public string Model => "Device stand-in";
    public string Manufacturer => "stubs";
    public string Name => "Device stand-in";
    public string VersionString => "14";
    public Version Version => new Version(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    // FileSystem: app data in the folder given on the command line; packaged files beside the app.
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(dataFolder).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(packageFolder, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(packageFolder, filename)));

    // Email: the phone's mail app, which shows the message it was handed.
    public bool IsComposeSupported => true;

    public Task ComposeAsync(EmailMessage message)
    {
        Console.WriteLine("email to " + string.Join(", ", message.To) + ": " + message.Subject);
        Console.WriteLine("  " + message.Body);
        return Task.CompletedTask;
    }
}
