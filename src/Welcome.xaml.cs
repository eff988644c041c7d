/*
 * Activates the app for an installer and routes to the next page. The constructor warns when
 * offline and scales the title, inputs and button fonts to the page height. Handle_Clicked
 * validates the two inputs, fetches this device's record, posts an installer activation with the
 * device UUID, then stores the results in App's static fields and the local database. The main
 * page becomes managePassword or AppShell. Every failure path shows an alert and restores the
 * button's enabled state and "Activate" label.
 */
using PelsaVo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static PelsaVo.App;

namespace PelsaVo;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Welcome : ContentPage
{
    public Welcome()
    {
        InitializeComponent();

        // TestInternet is not awaited, so construction continues while the alert may still be
        // open, and its bool result is discarded.
        TestInternet();

        SizeChanged += (sender, args) =>
        {
            // The guard skips size events fired before layout gives a positive height; for
            // example, a height of 800 sets each font size to 40.
            if (Height > 0)
            {
                lblTitle.FontSize = (Height / 20);
                activationID.FontSize = (Height / 20);
                activationCode.FontSize = (Height / 20);
                activate.FontSize = (Height / 20);
            }

        };
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        GC.Collect();
    }

    async Task<bool> TestInternet()
    {
        if (!App.TestConnectivity())
        {
            await DisplayAlert("No Internet!", "Please be aware that you need to be connected to the Internet to Activate this App!", "OK");

        }

        // Connectivity is tested again instead of reusing the first result, so the value reflects
        // the state after any alert is dismissed.
        return (App.TestConnectivity());
    }


    async void Handle_Clicked(object sender, EventArgs e)
    {
        string jsonString;
        try
        {
            if (string.IsNullOrEmpty(activationID.Text))
            {
                await this.DisplayAlert("Oops!", "Please enter an Email Address or Installer ID!", "OK");
                return;
            }

            if (string.IsNullOrEmpty(activationCode.Text))
            {
                await this.DisplayAlert("Oops!", "Please enter an Activation Code!", "OK");
                return;
            }

            if (!App.TestConnectivity())
            {
                await DisplayAlert("No Internet!", "Please be aware that you need to be connected to the Internet to Activate this App!", "OK");
                return;
            }

            // Disabling the button stops a second tap from starting a parallel activation while
            // the awaits below are pending.
            activate.IsEnabled = false;
            activate.Text = "Wait...";

            // Failure is detected by the "ERROR " prefix on the returned string rather than by an
            // exception; PostData below is checked the same way.
            jsonString = await App.GetData("device", "");
            if (jsonString.StartsWith("ERROR ", StringComparison.Ordinal))
            {
                await this.DisplayAlert("Oops!", "Cannot Activate : " + jsonString, "OK");
                activate.IsEnabled = true;
                activate.Text = "Activate";
                return;
            }

            jsonDevice root = JsonConvert.DeserializeObject<jsonDevice>(jsonString);
            // Only the first element of data is used; an empty array throws and is reported by the
            // catch block as an unexpected error.
            jsonDeviceItem jsonData = JsonConvert.DeserializeObject<jsonDeviceItem>(root.data[0].ToString());
            if (jsonData.id != null)
            {
                if (!App.TestConnectivity())
                {
                    await DisplayAlert("No Internet!", "Please be aware that you need to be connected to the Internet to Activate this App!", "OK");
                    activate.IsEnabled = true;
                    activate.Text = "Activate";
                    return;

                }


                JObject obj = new JObject();
                // A code without an underscore gets the "installer_" prefix, so "AB12" is sent as
                // "installer_AB12". The text box itself is rewritten, so a retry does not add the
                // prefix twice.
                if (!activationCode.Text.ToString().Contains("_"))
                {
                    activationCode.Text = "installer_" + activationCode.Text.ToString();
                }

                obj.Add("activation_code", activationCode.Text.ToString());
                obj.Add("device_uuid", jsonData.device_uuid);
                obj.Add("email", activationID.Text.ToString());
                obj.Add("name", "NO NAME");
                obj.Add("employer_id", "0");

                jsonString = await App.PostData("installer", obj.ToString());

                if (jsonString.StartsWith("ERROR ", StringComparison.Ordinal))
                {
                    await this.DisplayAlert("Oops!", "Please check your ID and Activation Code and try again. An Error Occurred. [" + jsonString + "]", "OK");

                    activate.IsEnabled = true;
                    activate.Text = "Activate";
                    return;
                }



                InstallerRoot installerRoot = JsonConvert.DeserializeObject<InstallerRoot>(jsonString);


                Models.Supplier supp = installerRoot.Data.Supplier;

                Models.Installer installer = installerRoot.Data.Installer;

                // These App fields hold the activated identity for the rest of the session,
                // alongside the copy saved by SetDeviceID.
                App.device_uuid = jsonData.device_uuid;
                App.installerID = installer.Id.ToString();
                App.installerName = activationID.Text.ToString().Trim();

                App.Database.SetDeviceID(jsonData.id, jsonData.device_uuid, installer.Id.ToString(), activationID.Text.ToString());


                string subscribed = "";

                // Any non-empty Subscription value is stored as "on", while the redirect below
                // only fires when the value is exactly "on".
                if (!String.IsNullOrEmpty(supp.Subscription))
                {
                    subscribed = "on";
                }


                App.Database.InsertSupplier(supp.Id.ToString(), supp.ActivationCode.ToString(),
                supp.Name.ToString(), supp.Email ?? "", supp.Logo ?? "",
                "", supp.UpdatedAt.ToString(), supp.CreatedAt.ToString(),
                subscribed);


                //sets the product as subscribed if they have a subscription
                if (supp.Subscription == "on")
                {
                    App.subscribed = "on";
                    // Replacing MainPage ends this page, so returning here skips the AppShell
                    // switch.
                    App.Current.MainPage = new managePassword();
                    return;
                }

            }
            else
            {
                await this.DisplayAlert("Oops!", "Device was not found in JSON return string - please try again.", "OK");

                activate.IsEnabled = true;
                activate.Text = "Activate";
                return;
            }


            App.Current.MainPage = new AppShell();

            activate.IsEnabled = true;
            activate.Text = "Activate";

        }
        catch (Exception ex)
        {
            // Deserialization errors and null members in the response both land here, which leaves
            // the user free to retry.
            await this.DisplayAlert("Oops!", "Something unexpected happened. [" + ex.Message + "]", "OK");


            activate.IsEnabled = true;
            activate.Text = "Activate";
            return;
        }
    }

    /// <summary>
    /// Returning true consumes the back press, so the user cannot navigate away before activating.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        //block nav bar swipe      
        return (true);

    }
}
