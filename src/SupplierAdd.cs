/*
 * Activates a supplier on this device from a code the user types. On tap, the code is normalized
 * and looked up in the local database; only when it is unknown and the device is online is it
 * posted, with device details, to the "installer" endpoint. A successful reply is deserialized and
 * the supplier stored locally, then the device subscription flag is recomputed both in the
 * database and in App.subscribed. The page then replaces the app's main page with either the
 * password page or the shell, choosing by passwordSetupRequired.
 */
using PelsaVo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelsaVo;

public partial class SupplierAdd : ContentPage
{
	public SupplierAdd()
	{
		InitializeComponent();

        activationCode.Text = "";
    }

    private async void Handle_Activate_Clicked(object sender, EventArgs e)
    {
        // The button stays disabled while the handler runs, and each exit path re-enables it.
        activate.IsEnabled = false;
        var results = "";
        bool passwordSetupRequired = false;
        
        if (activationCode.Text == null || activationCode.Text == "")
        {
            await DisplayAlert("Oops", "Please enter an Activation Code!", "OK");
            activate.IsEnabled = true;
            return;
        }

        try
        {
            // Spaces are stripped and a bare code gets a prefix, so " ab 12 " becomes "ab12" and
            // then "installer_ab12"; a code already containing an underscore is kept as typed.
            activationCode.Text = activationCode.Text.ToString().Replace(" ", "");

            if (!activationCode.Text.ToString().Contains("_"))
                activationCode.Text = "installer_" + activationCode.Text.ToString();


            // The local lookup uses the code in its typed case, while the server payload below
            // sends it upper-cased.
            List<supplierModel> sM = await App.Database.GetSupplierByActivationCode(activationCode.Text);
            if (sM.Count == 0)
            {
                bool connected = App.TestConnectivity();
                if (!connected)
                {
                    await DisplayAlert("No Internet!", "Please be aware that you need to be connected " +
                    "to the Internet to Activate a Supplier!", "OK");

                    activate.IsEnabled = true;
                    return;
                }


                List<appModel> deviceData = await App.Database.GetDeviceID();
                // With no device record nothing is posted, and control falls through to navigation
                // with passwordSetupRequired still false.
                if (deviceData.Count > 0)
                {
                    if (deviceData[0].userID == "")
                        deviceData[0].userID = "someone@somewhere.com";


                    JObject o = new JObject();
                    o.Add("activation_code", activationCode.Text.ToString().ToUpper());
                    o.Add("device_uuid", deviceData[0].deviceGUID);
                    o.Add("email", deviceData[0].userName);
                    o.Add("name", "NO NAME");
                    o.Add("employer_id", "0");
                    results = await App.PostData("installer", o.ToString());
                    // The server signals failure through a reply string starting with "ERROR ",
                    // compared ordinally; the user then stays on this page.
                    if (results.StartsWith("ERROR ", StringComparison.Ordinal))
                    {
                        await DisplayAlert("Oops", "Please check the Activation Code you entered" +
                       " - and try again.", "OK");
                        activate.IsEnabled = true;
                        return;
                    }

                    else
                    {
                        var root = JsonConvert.DeserializeObject<InstallerRoot>(results);

                        var supplier = root.Data.Supplier;
                        try
                        {
                            // Password setup is required only when the device was not already
                            // subscribed before this supplier was added.
                            var deviceD = await App.Database.isDeviceSubscribed(App.installerID);
                            if (deviceD[0].subscription == "on")
                            {
                                passwordSetupRequired = false;
                            }
                            else
                            {
                                passwordSetupRequired = true;
                            }

                            // A supplier without a subscription is stored with an empty string and
                            // never triggers password setup.
                            if (supplier.Subscription == null)
                            {
                                supplier.Subscription = "";
                                passwordSetupRequired = false;
                            }

                            App.Database.InsertSupplier(supplier.Id.ToString(), supplier.ActivationCode.ToString(),
                            supplier.Name.ToString(), supplier.Email ?? "", supplier.Logo ?? "", "",
                            supplier.UpdatedAt.ToString(), supplier.CreatedAt.ToString(), supplier.Subscription.ToString());

                            // The device counts as subscribed if any stored supplier is
                            // subscribed, so one subscribed supplier keeps the flag "on".
                            sM = await App.Database.SubscribedSuppliers();
                            if (sM.Count > 0)
                            {
                                App.Database.UpdateDeviceSubscription(App.installerID, "on");
                                App.subscribed = "on";
                            }
                            else
                            {
                                App.Database.UpdateDeviceSubscription(App.installerID, "");
                                App.subscribed = "";
                            }


                            await DisplayAlert("Done!", "New Supplier was added.", "OK");
                        }
                        catch (Exception ex1)
                        {
                            // After this error the handler does not return, so the page still
                            // navigates below using whatever passwordSetupRequired held when the
                            // failure happened.
                            await DisplayAlert("Oops", "Activate Supplier Error " + ex1.Message, "OK");
                            activate.IsEnabled = true;
                        }
                    }
                }

                activate.IsEnabled = true;
            }
            else
            {
                // An already activated code leaves passwordSetupRequired false, so navigation goes
                // to the shell.
                await DisplayAlert("Message", "That Supplier Code has already been Activated on this Device :)", "OK");
            }

            sM.Clear();
            sM = null;
            activate.IsEnabled = true;

            // Reached once the supplier is added or found; after an error from the activation
            // server the user stayed on this page to try again.
            if (passwordSetupRequired)
            {
                Application.Current.MainPage = new managePassword();
            }
            else
            {
                Application.Current.MainPage = new AppShell();
            }
 

        }
        catch (Exception ex)
        {
            // Errors caught here skip navigation and leave the user on this page to retry.
            await DisplayAlert("Oops", "Activate Supplier Error " + ex.Message, "OK");
            activate.IsEnabled = true;
        }

    }
}
