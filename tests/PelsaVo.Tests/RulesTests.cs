/*
 * Checks the app's field validation and its SQLite-backed database class without a device. Each
 * test gets its own database file in the temp folder, so no rows carry over between tests, and
 * Dispose releases pooled connections before deleting that file. Many database writes return
 * before their rows land, so tests poll through Until until a read shows the expected state, then
 * assert. Columns opens a separate synchronous connection to read a table's schema, which the
 * upgrade tests use to see added columns.
 */
using PelsaVo.Data;
using PelsaVo.Models;
using SQLite;
using Xunit;

namespace PelsaVo.Tests;

/// <summary>The rules the jobs rest on that need no device: field checks and the database.</summary>
public class RulesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets a fresh GUID-named file.
    /// </summary>
    readonly string path = Path.Combine(Path.GetTempPath(), "pelsavo-" + Guid.NewGuid() + ".db3");
    readonly surveyDatabase db;

    public RulesTests()
    {
        db = new surveyDatabase(path);
    }

    public void Dispose()
    {
        // Closes the pooled async connections first so the file is no longer held open when it is
        // deleted.
        SQLiteAsyncConnection.ResetPool();
        File.Delete(path);
    }

    /// <summary>Most writes are async void: wait until the database shows what they did.</summary>
    static async Task<T> Until<T>(Func<Task<T>> read, Func<T, bool> done)
    {
        // Reads once, then up to 250 more times 20 ms apart (about 5 seconds in all). It returns
        // the last value even if done never held, so the caller's assertion reports the failure
        // instead of Until throwing.
        T value = await read();
        for (int i = 0; i < 250 && !done(value); i++)
        {
            await Task.Delay(20);
            value = await read();
        }
        return value;
    }

    [Theory]
    [InlineData("SW1A1AA", true)]
    [InlineData("M11AE", true)]
    [InlineData("SW1A", false)]
    [InlineData("1AA1AA", false)]
    [InlineData("XSW1A1AA", false)]
    public void PostcodesAreChecked(string postcode, bool valid)
    {
        // A full code is accepted even when it is five characters long, but a code with only its
        // first half, a leading digit, or an extra leading letter is rejected.
        Assert.Equal(valid, surveyPage1.IsValidPostcode(postcode));
    }

    [Theory]
    [InlineData("JANE.DOE@EXAMPLE.CO.UK", true)]
    [InlineData("A@[10.0.0.1]", true)]
    [InlineData("JANE.DOE@EXAMPLE", false)]
    [InlineData("JANE DOE@EXAMPLE.COM", false)]
    public void EmailsAreChecked(string email, bool valid)
    {
        // A bracketed IP literal after the @ is accepted, while a domain with no dot or a space
        // before the @ is rejected.
        Assert.Equal(valid, surveyEmail.IsValidEmail(email));
    }

    [Fact]
    public async Task ActivationCodesAreFoundWithoutRegardToCase()
    {
        // InsertSupplier returns no task, so the test waits until the row is readable.
        db.InsertSupplier("7", "installer_Green1", "Green Energy", "g@example.com", "", "", "", "", "");
        await Until(db.GetSupplierItemsAsync, l => l.Count == 1);

        // The lookup ignores case, and "*" also matches the one stored supplier.
        Assert.Single(await db.GetSupplierByActivationCode("INSTALLER_GREEN1"));
        Assert.Empty(await db.GetSupplierByActivationCode("INSTALLER_BLUE1"));
        Assert.Single(await db.GetSupplierByActivationCode("*"));
    }

    [Fact]
    public async Task UpdateJobInsertsThenUpdates()
    {
        string today = DateTime.Now.ToString("yyyyMMdd");
        await db.UpdateJob("1", "J1", "Ann", "1 High St", "7", "1234567890", "", "", today, "09:00", "SW1A1AA");
        // Same job id as the first call, so the row is replaced in place and only its address,
        // time and provider change.
        await db.UpdateJob("1", "J1", "Ann", "2 High St", "7", "1234567890", "", "", today, "10:00", "SW1A1AA");

        jobModel job = Assert.Single(await db.GetJobItemsAsync());
        Assert.Equal(("2 High St", "10:00", "7"), (job.address, job.appointment_time, job.provider_id));
    }

    [Fact]
    public async Task OldJobsAreRemoved()
    {
        await db.UpdateJob("1", "OLD", "Ann", "", "7", "", "", "", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"), "", "");
        await db.UpdateJob("1", "NOW", "Bob", "", "7", "", "", "", DateTime.Now.ToString("yyyyMMdd"), "", "");

        // Not awaited, so the next line polls until only today's job is left.
        db.RemoveOldJobs();
        var jobs = await Until(db.GetJobItemsAsync, l => l.Count == 1);

        Assert.Equal("NOW", Assert.Single(jobs).job_id);
    }

    [Fact]
    public async Task MaintenanceRunsEachCodeAndRefusesOthers()
    {
        db.DBUpgrade();
        // Seeding starts only once the upgrade's column appears in the schema.
        await Until(() => Task.FromResult(Columns("appModel")), c => c.Contains("passwordResetCode"));
        db.SetDeviceID("1", "uuid", "5", "ann@example.com");
        db.InsertSupplier("7", "installer_green1", "Green", "", "", "", "", "", "");
        await db.InsertSurvey("{}", "");
        await Until(db.GetDeviceID, l => l.Count == 1);
        await Until(db.GetSupplierItemsAsync, l => l.Count == 1);

        // An unknown code returns an empty string and deletes nothing, as the following assertions
        // still see every row.
        Assert.Equal("", await db.DBMaintenance("nothing"));
        // Each code clears one table and leaves the others: this one empties surveys, "DAS"
        // empties suppliers, and "DEDB" empties the device row.
        Assert.Equal("OK", await db.DBMaintenance("dasvy"));
        Assert.Empty(await db.GetSurveyItemsAsync(""));
        Assert.Single(await db.GetSupplierItemsAsync());
        Assert.Equal("OK", await db.DBMaintenance("DAS"));
        Assert.Empty(await db.GetSupplierItemsAsync());
        Assert.Single(await db.GetDeviceID());
        Assert.Equal("OK", await db.DBMaintenance("DEDB"));
        Assert.Empty(await db.GetDeviceID());
    }

    [Fact]
    public async Task UpgradeAddsItsColumns()
    {
        // A new database lacks the column until DBUpgrade runs.
        Assert.DoesNotContain("passwordResetCode", Columns("appModel"));

        db.DBUpgrade();
        await Until(() => Task.FromResult(Columns("appModel")), c => c.Contains("passwordResetCode"));

        Assert.Contains("passwordResetCode", Columns("appModel"));
        Assert.Contains("subscription", Columns("supplierModel"));
    }

    List<string> Columns(string table)
    {
        // Opens a synchronous connection to the same file, which is disposed when the method
        // returns.
        using var connection = new SQLiteConnection(path);
        return connection.GetTableInfo(table).Select(c => c.Name).ToList();
    }
}
