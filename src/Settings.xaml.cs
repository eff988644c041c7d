namespace PelsaVo;

public partial class Settings : ContentPage
{
    public Settings()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Runs the support code through the database's maintenance: "OK" when it was done, "" when
    /// the code is not recognised.
    /// </summary>
    private async void Handle_Run_Clicked(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(supportCode.Text))
        {
            await DisplayAlert("Oops", "Please enter a Support Code!", "OK");
            return;
        }

        if (await App.Database.DBMaintenance(supportCode.Text) == "OK")
        {
            await DisplayAlert("Done!", "Support Code " + supportCode.Text + " was run on this device.", "OK");
        }
        else
        {
            await DisplayAlert("Oops", "That Support Code was not recognised.", "OK");
        }
    }
}
