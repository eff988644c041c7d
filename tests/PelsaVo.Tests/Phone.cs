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

    public static string Root => root;

    static string FindRoot(string folder) =>
        File.Exists(Path.Combine(folder, "PelsaVo.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));

    public static string NewDataFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelsavo-" + Guid.NewGuid())).FullName;

    public static string Run(string dataFolder, string api, params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (string argument in new[] { Path.Combine(root, "stubs/Host/bin", configuration, "net10.0/Host.dll"), "--data", dataFolder, "--api", api })
        {
            start.ArgumentList.Add(argument);
        }
        using Process host = Process.Start(start);
        Task<string> errors = host.StandardError.ReadToEndAsync();
        foreach (string line in lines)
        {
            host.StandardInput.WriteLine(line);
        }
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output + errors.Result;
    }

    /// <summary>A data folder holding the app's database with this device and these suppliers.</summary>
    public static string Seed(appModel device, params supplierModel[] suppliers)
    {
        string folder = NewDataFolder();
        using var db = new SQLiteConnection(Path.Combine(folder, "surveys.db3"));
        db.CreateTable<appModel>();
        db.CreateTable<supplierModel>();
        db.CreateTable<surveyModel>();
        db.CreateTable<jobModel>();
        db.Insert(device);
        db.InsertAll(suppliers);
        return folder;
    }
}
