/*
 * Plays an intro animation on first display, upgrades the database, then routes the user by stored
 * supplier and device records. OnAppearing sets App.appLoaded after the animation and calls
 * CheckActivation, which either pushes Welcome or replaces the main page with managePassword,
 * capturePassword or AppShell.
 */
namespace PelsaVo;

public partial class loader : ContentPage
{

    public loader()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // appLoaded is set right after, so later appearances skip the animation and only show the
        // loading text.
        if (App.appLoaded == false)
        {
            await lblLoading.ScaleTo(.2, 10);
            await lblLoading.FadeTo(0, 10);
            lblLoading.IsVisible = true;
            await Task.WhenAny(lblLoading.FadeTo(1, 250), lblLoading.ScaleTo(.9, 250));
            await lblLoading.ScaleTo(1, 1000);
            await Task.WhenAll(
                lblLoading.ScaleTo(10, 200),
                lblLoading.FadeTo(0, 200)
            );
            lblLoading.Text = "";
        }
        else
        {
            lblLoading.Text = "Loading...";
        }

        App.appLoaded = true;

        App.Database.DBUpgrade();
        // CheckActivation is async void and not awaited, so OnAppearing returns before routing
        // finishes.
        CheckActivation();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        GC.Collect();
    }

    public async void CheckActivation()
    {

        bool expectingPassword = false;

        try
        {

            List<Models.supplierModel> items = await App.Database.GetSupplierItemsAsync();
            // Any supplier with subscription "on" means a password is expected; with no suppliers
            // the device record is removed and Welcome is shown.
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.subscription == "on")
                    {
                        expectingPassword = true;
                        break;
                    }
                }
            }
            else
            {
                App.Database.RemoveDevice();
                await Navigation.PushAsync(new Welcome());
                return;
            }

            List<Models.appModel> deviceItems = await App.Database.GetDeviceID();

            // Assumes at least one device row; an empty list throws and the catch falls back to
            // Welcome.
            App.device_uuid = deviceItems[0].deviceGUID;
            App.installerID = deviceItems[0].userID;
            App.installerName = deviceItems[0].userName;
            App.resetEmail = deviceItems[0].email;

            App.subscribed = deviceItems[0].subscription;

            if (string.IsNullOrEmpty(App.device_uuid))
            {
                await Navigation.PushAsync(new Welcome());
            }

            else
            {

                // An expected password plus a missing reset email or an unsubscribed device leads
                // to managePassword; a subscribed device goes to capturePassword, otherwise
                // AppShell.
                if (expectingPassword == true)
                {
                    if (App.resetEmail == null || App.resetEmail == "")
                    {
                        Application.Current.MainPage = new managePassword();
                        return;
                    }
                }

                if (expectingPassword == true && App.subscribed != "on")
                {
                    Application.Current.MainPage = new managePassword();
                    return;
                }

                if (App.subscribed == "on")
                {
                    Application.Current.MainPage = new capturePassword();
                }
                else
                {
                    Application.Current.MainPage = new AppShell();
                }

                return;
            }

        }
        catch (Exception)
        {
            await Navigation.PushAsync(new Welcome());
            return;
        }
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the back button so the user cannot leave this page.
        return true;
    }
}
