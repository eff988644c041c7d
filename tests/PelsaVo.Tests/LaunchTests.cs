/*
 * Seeds a data folder per case and checks the first page the host prints. An empty folder opens
 * Welcome, and an unsubscribed supplier opens Home listing it. A subscribed supplier with a stored
 * password opens the password capture page, and one without a password opens managePassword.
 */
using PelsaVo.Models;
using Xunit;

namespace PelsaVo.Tests;

/// <summary>Launch routing: where the app starts, from what the device holds.</summary>
public class LaunchTests
{
    static supplierModel Supplier(string subscription) =>
        new supplierModel { id = 1, name = "Green Energy", activation_code = "installer_green1", subscription = subscription };

    [Fact]
    public void StartsWhereTheDeviceLeftOff()
    {
        Assert.Contains("page: Welcome", Phone.Run(Phone.NewDataFolder(), Phone.NoApi));

        string activated = Phone.Seed(new appModel { deviceGUID = "u1", userID = "5", userName = "ann@example.com", subscription = "" }, Supplier(""));
        string home = Phone.Run(activated, Phone.NoApi, "show");
        Assert.Contains("page: InstallerHomeList", home);
        Assert.Contains("0: Green Energy", home);

        string locked = Phone.Seed(new appModel { deviceGUID = "u1", userID = "5", userName = "ann@example.com", email = "ann@example.com", password = "Secret123", subscription = "on" }, Supplier("on"));
        Assert.Contains("page: capturePassword", Phone.Run(locked, Phone.NoApi));

        // This case uses the same subscribed supplier as the locked one, but the appModel holds no
        // email or password.
        string noPassword = Phone.Seed(new appModel { deviceGUID = "u1", userID = "5", userName = "ann@example.com", subscription = "" }, Supplier("on"));
        Assert.Contains("page: managePassword", Phone.Run(noPassword, Phone.NoApi));
    }
}
