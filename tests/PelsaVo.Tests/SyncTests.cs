/*
 * Runs the app end to end against an Api instance reached at its Url. Each test makes a device
 * data folder, or seeds one, and plays a scripted list of UI steps through Phone.Run, which
 * returns a text transcript of pages, alerts and lists. The assertions check that transcript, the
 * server's State JSON, and the device's SQLite database, which is opened afterwards through
 * Phone.Database. Phone.Join combines step lists so that shared sequences such as Phone.Activate
 * can be reused.
 */
using PelsaVo.Models;
using Xunit;

namespace PelsaVo.Tests;

/// <summary>The app's calls to the API (GetData, PostData, GetJobs, SendSurveys) against the API stand-in.</summary>
public class SyncTests
{
    [Fact]
    public void ActivationRegistersTheDeviceAndLinksItsInstaller()
    {
        using var api = new Api();
        string device = Phone.NewDataFolder();

        // The first tap raises the missing-code alert, the unknown code gets a 404 carrying the
        // server's message, and the third attempt reaches the installer home list.
        string output = Phone.Run(device, api.Url, Phone.Join(
            ["type activationID ann@example.com", "tap activate", "answer OK"],
            Phone.Activate("ann@example.com", "nosuchcode"), ["answer OK"],
            Phone.Activate("ann@example.com", "installer_GREEN1"), ["show"]));

        Assert.Contains("alert: Oops! | Please enter an Activation Code!", output);
        Assert.Contains("[ERROR 404 {\"message\":\"Activation code not recognised\"}]", output);
        Assert.Contains("page: InstallerHomeList", output);
        Assert.Contains("0: Green Energy", output);
        // Only the device record the activation linked has an installer_id, and its uuid must
        // equal the GUID stored on the phone.
        var linked = api.State["devices"].AsArray().Single(d => d["installer_id"] != null);
        Assert.Equal("ann@example.com", api.State["installers"][0]["email"].ToString());
        using var db = Phone.Database(device);
        Assert.Equal(linked["device_uuid"].ToString(), db.Table<appModel>().Single().deviceGUID);
    }

    [Fact]
    public void GetJobsStoresTheInstallersJobsAndCountsTheNewOnes()
    {
        using var api = new Api();
        string device = Phone.NewDataFolder();

        // The first password pair is refused with the length alert and the second pair is
        // accepted. Jobs are then refreshed twice.
        string output = Phone.Run(device, api.Url, Phone.Join(
            Phone.Activate("ann@example.com", "sunny2"),
            ["type password secret123", "type password2 secret123", "tap activate", "answer OK",
             "type password Secret123", "type password2 Secret123", "tap activate",
             "tap Refresh Jobs", "answer OK", "tap Refresh Jobs", "show"]));

        Assert.Contains("page: managePassword", output);
        Assert.Contains("alert: Passwords | Your Password must be at least 8 characters long", output);
        // Exactly one "added" alert appears over both refreshes, so the second refresh, which
        // finds nothing new, must not report any added jobs.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Job\\(s\\) have been added"));
        Assert.Contains("alert: Jobs | 2 Job(s) have been added or updated!", output);
        Assert.Contains("Jobs list, 3 rows", output);
        using var db = Phone.Database(device);
        Assert.Equal(["JOB-1001", "JOB-1002"], db.Table<jobModel>().OrderBy(j => j.job_id).ToList().Select(j => j.job_id));
        var stored = db.Table<appModel>().Single();
        Assert.Equal(("ann@example.com", "on"), (stored.email, stored.subscription));
        // The stored password must not hold the typed text.
        Assert.DoesNotContain("Secret123", stored.password);
    }

    [Fact]
    public void SendSurveysAnswersEachResult()
    {
        using var api = new Api();
        string known = Phone.NewDataFolder();
        // The first send happens offline and gets the internet alert. The send after going online
        // delivers the refused survey.
        string sent = Phone.Run(known, api.Url, Phone.Join(Phone.Activate("ann@example.com", "green1"), Phone.RefusedSurveyOffline,
            ["offline", "tap buttonSendSurveys", "answer OK", "online", "tap buttonSendSurveys", "show"]));
        Assert.Contains("alert: Oops | You need to be connected to the Internet to Send Data!", sent);
        Assert.Contains("buttonSendSurveys Button \"All Surveys have been sent :)\"", sent);
        Assert.Equal("No Time", api.State["surveys"].AsArray().Single()["survey_refused"].ToString());

        // A device seeded with a user the API does not know.
        string unknown = Phone.Seed(new appModel { deviceGUID = "u9", userID = "99", userName = "old@example.com", subscription = "" },
            Phone.Green);
        // With no API reachable, a generic alert is shown and the survey stays listed on the
        // device.
        string down = Phone.Run(unknown, Phone.NoApi, Phone.Join(Phone.RefusedSurveyOffline, ["tap buttonSendSurveys", "answer OK", "show"]));
        Assert.Contains("alert: Oops | Something went wrong!", down);
        Assert.Contains("0: Postcode: SW1A1AA", down);

        string removed = Phone.Run(unknown, api.Url, Phone.Join(Phone.RefusedSurveyOffline, ["tap buttonSendSurveys", "answer OK"]));
        Assert.Contains("alert: Oops | Sorry - Your Provider has removed your account! Your surveys were sent.", removed);
        // This is one survey from the first device plus two from the unknown one: the survey left
        // over from the failed run and the new one. Both are delivered despite the removed-account
        // alert.
        Assert.Equal(3, api.State["surveys"].AsArray().Count);
    }
}
