using System.Diagnostics;
using PelsaVo.Models;
using SQLite;

namespace PelsaVo.Tests;

/// <summary>
/// Starts the app on the device stand-in (stubs/Host) as the README does, types the lines and
/// answers all it printed. Data folders are seeded through the app's own models.
/// </summary>
static class Phone
{
#if DEBUG
    const string configuration = "Debug";
#else
    const string configuration = "Release";
#endif

    static readonly string root = FindRoot(AppContext.BaseDirectory);

    /// <summary>The built program of the stand-in stubs/NAME.</summary>
    public static string Built(string name) => Path.Combine(root, "stubs", name, "bin", configuration, "net10.0", name + ".dll");

    public const string NoApi = "http://127.0.0.1:9/api/";

    /// <summary>The unsubscribed supplier of the API stand-in's seed, as the device stores it.</summary>
    public static supplierModel Green => new supplierModel { id = 1, name = "Green Energy", activation_code = "installer_green1", subscription = "" };

    static string FindRoot(string folder) =>
        File.Exists(Path.Combine(folder, "PelsaVo.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));

    public static string NewDataFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelsavo-" + Guid.NewGuid())).FullName;

    public static string Run(string dataFolder, string api, params string[] lines)
    {
        using var session = new Session(dataFolder, api);
        session.Type(lines);
        return session.End();
    }

    /// <summary>A running app: lines typed now are done in turn, after those typed before.</summary>
    public sealed class Session : IDisposable
    {
        readonly Process host;
        readonly Task<string> output;
        readonly Task<string> errors;

        public Session(string dataFolder, string api)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (string argument in new[] { Built("Host"), "--data", dataFolder, "--api", api })
            {
                start.ArgumentList.Add(argument);
            }
            host = Process.Start(start);
            output = host.StandardOutput.ReadToEndAsync();
            errors = host.StandardError.ReadToEndAsync();
        }

        public void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                host.StandardInput.WriteLine(line);
            }
            host.StandardInput.Flush();
        }

        /// <summary>Ends the input and answers all the app printed.</summary>
        public string End()
        {
            host.StandardInput.Close();
            host.WaitForExit();
            return output.Result + errors.Result;
        }

        public void Dispose() => host.Dispose();
    }

    /// <summary>Activates a new device in Welcome with this email and activation code.</summary>
    public static string[] Activate(string email, string code) =>
        ["type activationID " + email, "type activationCode " + code, "tap activate"];

    /// <summary>From Home (supplier mode), offline: a survey the householder refuses, then Unsent Surveys, back online.</summary>
    public static readonly string[] RefusedSurveyOffline =
        ["offline", "select Suppliers 0", "tap Start New Survey", "type postcode1 SW1A", "type postcode2 1AA", "type MPRN 1234567890",
         "tap submit", "answer OK", "tap screen1Exit", "select reason 0", "tap screen1Next", "answer OK", "tap exitSurvey", "tap Unsent Surveys", "online"];

    public static T[] Join<T>(params T[][] parts) => parts.SelectMany(p => p).ToArray();

    /// <summary>The app's database in a data folder.</summary>
    public static SQLiteConnection Database(string folder) => new SQLiteConnection(Path.Combine(folder, "surveys.db3"));

    /// <summary>A data folder holding the app's database with this device and these suppliers.</summary>
    public static string Seed(appModel device, params supplierModel[] suppliers)
    {
        string folder = NewDataFolder();
        using var db = Database(folder);
        db.CreateTable<appModel>();
        db.CreateTable<supplierModel>();
        db.CreateTable<surveyModel>();
        db.CreateTable<jobModel>();
        db.Insert(device);
        db.InsertAll(suppliers);
        return folder;
    }
}

/// <summary>The API stand-in (stubs/ApiServer) on a free loopback port, its state in a new folder.</summary>
sealed class Api : IDisposable
{
    readonly Process process;
    readonly System.Text.StringBuilder output = new();

    public Api()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Folder = Phone.NewDataFolder();
        Url = "http://127.0.0.1:" + port + "/api/";
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        foreach (string argument in new[] { Phone.Built("ApiServer"), "--urls", "http://127.0.0.1:" + port, "--state", Folder })
        {
            start.ArgumentList.Add(argument);
        }
        var listening = new ManualResetEventSlim();
        process = new Process { StartInfo = start };
        process.OutputDataReceived += (sender, e) =>
        {
            lock (output) { output.AppendLine(e.Data); }
            if (e.Data?.Contains("listening") == true) { listening.Set(); }
        };
        process.Start();
        process.BeginOutputReadLine();
        listening.Wait(TimeSpan.FromSeconds(30));
    }

    public string Folder { get; }
    public string Url { get; }

    /// <summary>What it printed: the mails it "sent".</summary>
    public string Output
    {
        get { lock (output) { return output.ToString(); } }
    }

    /// <summary>Waits for the n-th printed line that holds the pattern, and answers its first group.</summary>
    public string WaitFor(string pattern, int n = 1)
    {
        for (int i = 0; i < 600; i++)
        {
            var matches = System.Text.RegularExpressions.Regex.Matches(Output, pattern);
            if (matches.Count >= n)
            {
                return matches[n - 1].Groups[1].Value;
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("the API stand-in printed no " + pattern);
    }

    public System.Text.Json.Nodes.JsonNode State => System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "state.json")));

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
