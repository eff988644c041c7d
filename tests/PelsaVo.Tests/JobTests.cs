using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using PelsaVo.Models;
using Xunit;

namespace PelsaVo.Tests;

/// <summary>Each job of the app, run from its start on the device stand-in as a user would.</summary>
public class JobTests
{
    /// <summary>
    /// Only "on" seeds a subscribed supplier (id 2). Because this appModel always carries a
    /// password, such a device opens locked, as LaunchTests shows. Any other value seeds the
    /// unsubscribed Phone.Green.
    /// </summary>
    static string Device(string subscription = "") => Phone.Seed(
        new appModel { deviceGUID = "u1", userID = "5", userName = "ann@example.com", email = "ann@example.com", password = "Secret123", subscription = subscription },
        subscription == "on" ? new supplierModel { id = 2, name = "Sunny Power", activation_code = "installer_sunny2", subscription = "on" } : Phone.Green);

    /// <summary>
    /// Each part is escaped and joined with [\s\S]*, so the match needs every part after the one
    /// before it, across line breaks. For example, parts "a" and "b" give a[\s\S]*b, which matches
    /// "a\nxb" but not "b a".
    /// </summary>
    static void InOrder(string output, params string[] parts) =>
        Assert.Matches(string.Join("[\\s\\S]*", parts.Select(Regex.Escape)), output);

    [Fact]
    public void UnlockAndLockApp()
    {
        // Secret1234 differs from the seeded Secret123, so the first login is refused, and its
        // alert is answered before the right password is typed.
        string output = Phone.Run(Device("on"), Phone.NoApi,
            "type password Secret1234", "tap login", "answer OK", "type password Secret123", "tap login",
            "tap Lock App", "type password Secret123", "tap login");

        InOrder(output, "page: capturePassword", "alert: Incorrect Password", "page: InstallerHomeList", "page: capturePassword", "page: InstallerHomeList");
    }

    [Fact]
    public void ResetPasswordWithTheMailedCode()
    {
        using var api = new Api();
        string device = Phone.NewDataFolder();
        string output;
        using (var session = new Phone.Session(device, api.Url))
        {
            session.Type(Phone.Join(Phone.Activate("ANN42", "sunny2"),
                ["type email ann@example.com", "type password Secret123", "type password2 Secret123", "tap activate", "tap Lock App", "tap reset", "answer OK", "tap cancel", "tap reset"]));
            // Reset is tapped twice, once before cancel and once after, so n = 2 waits for the
            // second matching mail line and returns its six-digit group.
            string code = api.WaitFor(@"mail to ann@example.com: your password reset code is (\d{6})", 2);
            // The first reactivate is expected to raise the incorrect-code alert, which is
            // answered before the mailed code is typed.
            session.Type("answer OK", "type resetCode 000000", "type password NewPass99", "type password2 NewPass99", "tap reactivate", "answer OK",
                "type resetCode " + code, "tap reactivate");
            output = session.End();
        }

        InOrder(output, "page: resetPassword", "page: capturePassword", "page: resetPassword", "alert: Reset Code | Sorry - you entered and incorrect Reset Code", "page: InstallerHomeList");
        // A fresh run on the same folder logs in with the new password, so the reset must have
        // reached the database, not just the running app.
        Assert.Contains("page: InstallerHomeList", Phone.Run(device, api.Url, "type password NewPass99", "tap login"));
        using var db = Phone.Database(device);
        // The stored email is the one typed on the password page, not the activation ID ANN42.
        Assert.Equal("ann@example.com", db.Table<appModel>().Single().email);
    }

    [Fact]
    public void HomeInSupplierMode()
    {
        using var api = new Api();
        string device = Phone.NewDataFolder();

        // An unsubscribed code puts Home in supplier mode, listing suppliers, and removing the
        // only one is expected to leave 0 rows before another is added.
        string output = Phone.Run(device, api.Url, Phone.Join(Phone.Activate("ann@example.com", "green1"),
            ["refresh Suppliers", "select Suppliers 0", "tap Start New Survey", "back", "menu Suppliers 0 Remove", "answer Yes", "show",
             "tap Add Supplier", "type activationCode breeze3", "tap activate", "answer OK"]));

        InOrder(output, "page: InstallerHomeList", "page: surveyPage1", "page: InstallerHomeList", "Suppliers list, 0 rows",
            "alert: Done! | New Supplier was added.", "page: managePassword");
        using var db = Phone.Database(device);
        // Only the added supplier remains, with its email and logo stored as empty strings, and
        // its job is the single row of the job table.
        Assert.Equal(("Breeze Gas", "", ""), db.Table<supplierModel>().ToList().Select(s => (s.name, s.email, s.logo)).Single());
        Assert.Equal("JOB-3001", db.Table<jobModel>().Single().job_id);
    }

    [Fact]
    public void HomeInJobsModeAfterAddingASubscribedSupplier()
    {
        using var api = new Api();
        string device = Phone.NewDataFolder();

        // The sequence covers several cases in turn. It tries a wrong code, then a subscribed code
        // that leads to setting a password, then SUNNY2 in upper case, which is expected to be
        // refused as already activated. It then refreshes and refuses a job's survey, voids jobs,
        // and reaches the supplier choice offered before a new survey.
        string output = Phone.Run(device, api.Url, Phone.Join(Phone.Activate("ann@example.com", "green1"),
            ["tap Add Supplier", "type activationCode nosuch", "tap activate", "answer OK", "type activationCode sunny2", "tap activate", "answer OK",
             "type password Secret123", "type password2 Secret123", "tap activate",
             "tap Add Supplier", "type activationCode SUNNY2", "tap activate", "answer OK",
             "tap Refresh Jobs", "answer OK", "show", "select Jobs 1", "tap Start Survey", "show",
             "tap submit", "answer OK", "tap screen1Exit", "select reason 0", "tap screen1Next", "answer OK", "tap exitSurvey",
             "select Jobs 2", "menu Jobs 0 VOID", "answer OK", "select Jobs 0", "menu Jobs 1 VOID", "answer Yes", "show",
             "select Jobs 0", "tap Start Survey", "answer Sunny Power"]));

        // Slicing from the survey's end page checks that the surveyed job is gone from every list
        // shown afterwards.
        Assert.DoesNotContain("JOB-1001", output[output.IndexOf("page: surveyEnd")..]);
        InOrder(output, "alert: Oops | Please check the Activation Code you entered - and try again.",
            "alert: Done! | New Supplier was added.", "page: managePassword", "page: InstallerHomeList",
            "alert: Message | That Supplier Code has already been Activated on this Device :)",
            "alert: Jobs | 3 Job(s) have been added or updated!", "1: JOB-1001  -  SW1A 1AA  -  Today 09:00",
            "page: surveyPage1", "postcode1 Entry \"SW1A\"", "postcode2 Entry \"1AA\"", "MPRN Entry \"1234567890\"", "MPAN11 Entry \"01\"", "MPAN22 Entry \"34567890\"",
            "page: surveyEnd", "alert: Sorry | Please select a Job!", "alert: Are you sure? | Are you sure you want to VOID Job JOB-1002", "Jobs list, 2 rows",
            "choose: For Which Supplier? [Green Energy / Sunny Power / Cancel]", "page: surveyPage1");
        // From the last listing on, the voided job must not appear.
        Assert.DoesNotContain("JOB-1002", output[output.LastIndexOf("Jobs list")..]);
        Assert.Equal(["JOB-1001", "JOB-1002"], api.State["closed_jobs"].AsArray().Select(j => j.ToString()).Order());
        Assert.Equal("JOB-1001", (string)api.State["surveys"][0]["external_job_id"]);
        Assert.Equal(2, (int)api.State["surveys"][1]["provider_id"]);

        // A job sent with no supplier, postcode or first meter number is picked, then another job,
        // whose survey starts with none of the first job's numbers.
        using (var db = Phone.Database(device))
        {
            // Only mpan2 and today's date in yyyyMMdd form are set, with provider_id empty and the
            // postcode left unset.
            db.Insert(new jobModel { job_id = "JOB-9", provider_id = "", mpan2 = "1234567890123", appointment_date = DateTime.Now.ToString("yyyyMMdd") });
        }
        string next = Phone.Run(device, api.Url, "type password Secret123", "tap login", "select Jobs 1", "select Jobs 2", "tap Start Survey", "show");
        // The UI thread prints any exception from the app's queued work as "app error", so its
        // absence shows that picking the sparse job threw nothing.
        Assert.DoesNotContain("app error", next);
        // The postcode must come from the job started, and MPAN21 must be empty rather than keep
        // the earlier job's number.
        InOrder(next, "page: surveyPage1", "postcode1 Entry \"CF10\"", "MPAN21 Entry \"\"");
    }

    [Fact]
    public void UnsentSurveysDeleteAndReport()
    {
        string device = Device();
        using (var db = Phone.Database(device))
        {
            // With processedData empty, the survey is listed as unsent, and its row text is built
            // from the postcode and start time in surveyData.
            db.Insert(new surveyModel { surveyData = "{\"postcode\": \"SW1A1AA\", \"survey_start_date\": \"2026-12-01 10:00:00\"}", processedData = "" });
        }

        string output = Phone.Run(device, Phone.NoApi,
            "tap Unsent Surveys", "show", "menu SurveyList 0 Report", "answer Report", "menu SurveyList 0 Destroy", "answer Yes", "show");

        // Report mails the stored survey JSON. Then Destroy, confirmed with Yes, empties the list
        // and changes the send button's text.
        InOrder(output, "0: Postcode: SW1A1AA Undertaken: 2026-12-01 10:00:00",
            "email to info@surveysupport.example: Advice Tool Survey Report", "[{\"postcode\": \"SW1A1AA\"",
            "buttonSendSurveys Button \"All Surveys have been sent :)\"", "SurveyList list, 0 rows");
    }

    [Fact]
    public void SettingsRunsSupportCodes()
    {
        string device = Device();
        using (var db = Phone.Database(device))
        {
            // One stored survey gives the support code something to clear.
            db.Insert(new surveyModel { surveyData = "{}", processedData = "" });
        }

        string output = Phone.Run(device, Phone.NoApi,
            "tap Settings", "tap run", "answer OK", "type supportCode XYZ", "tap run", "answer OK", "type supportCode dasvy", "tap run", "answer OK");

        // An empty code and an unknown one each raise an alert before the known code runs.
        InOrder(output, "alert: Oops | Please enter a Support Code!", "alert: Oops | That Support Code was not recognised.", "alert: Done! | Support Code dasvy was run");
        using var check = Phone.Database(device);
        // The known code empties the survey table but keeps the single seeded supplier.
        Assert.Empty(check.Table<surveyModel>().ToList());
        Assert.Single(check.Table<supplierModel>().ToList());
    }

    [Fact]
    public void TheSurveyFromPostcodeToSavingAndEmail()
    {
        using var api = new Api();
        string device = Device();

        // The "offline" line keeps the finished survey on the device, so this run only saves it.
        // The canvas touches are pixel points that each open a room: (1200,450), (1500,450),
        // (1200,700) and (1500,700). Of these, the first and fourth have a hotspot answered.
        string output = Phone.Run(device, api.Url,
            "offline", "select Suppliers 0", "tap Start New Survey", "type postcode1 ZZ99", "type postcode2 999", "tap submit", "answer OK",
            "type postcode1 SW1A", "type postcode2 1AA", "type MPRN 1234567890", "tap submit", "answer OK", "tap screen1Next", "tap screen1Next",
            "touch canvasView 1200 450", "tap hotspot1", "tap button2", "tap closePopup", "show", "tap back",
            "touch canvasView 1500 450", "tap back", "touch canvasView 1200 700", "tap back",
            "touch canvasView 1500 700", "tap hotspot5", "tap button2", "tap closePopup", "tap back", "show",
            "tap btnDone", "show", "tap screen1Next", "tap buttonYes", "tap button1", "type email ann@example.com", "tap screen1Next", "tap exitSurvey");

        InOrder(output, "alert: Invalid Postcode", "page: surveyPage2", "page: surveyPage3", "page: house", "page: room",
            "page: popup newpopupWindow", "£7.00", "page: house", "btnDone Button \"Continue\"\n",
            "page: surveySummary", "totalValue Label \"£ 19 per year!\"", "page: surveyEmail", "page: popup newpopupWindow", "page: surveyEnd");
        using (var db = Phone.Database(device))
        {
            JObject survey = JObject.Parse(db.Table<surveyModel>().Single().surveyData);
            // The postcode is stored without its space, the email in upper case, and the saving as
            // the 19 the summary showed.
            Assert.Equal(("SW1A1AA", "1234567890", 19.0, 1, "ANN@EXAMPLE.COM"),
                ((string)survey["postcode"], (string)survey["mprn"], (double)survey["total_saving"], (int)survey["consent_marketing"], (string)survey["customer_email"]));
            // Only hotspots with hotSpotProcessed of 0 or more count. They come out as room 0
            // hotspot 0 and room 3 hotspot 4, from the first and fourth touched rooms, each with
            // outcome 1.
            Assert.Equal([(0, 0, 1), (3, 4, 1)], survey["hotspot"].Where(h => (int)h["hotSpotProcessed"] >= 0).Select(h => ((int)h["roomID"], (int)h["roomHotSpotID"], (int)h["questionOutcome"])));
        }

        Phone.Run(device, api.Url);
        Assert.Equal(19.0, (double)api.State["surveys"][0]["total_saving"]);
    }
}
