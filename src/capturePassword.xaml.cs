/*
 * Gates the app behind a password: login checks the typed text against the password on the first
 * stored device record and, on a match, replaces the main page with the shell, while reset swaps
 * in the reset page.
 */
using Mopups.Pages;

namespace PelsaVo;

public partial class capturePassword : ContentPage
{
    public capturePassword()
    {
        InitializeComponent();

        this.SizeChanged += (sender, args) =>
        {
            if (this.Height > 0)
            {
                // Sizes scale with page height, e.g. 600 gives 40, 30, 24 and 24; the guard skips
                // layouts before the height is known.
                lblTitle.FontSize = this.Height / 15;
                password.FontSize = this.Height / 20;
                login.FontSize = this.Height / 25;
                reset.FontSize = this.Height / 25;
            }
        };

        password.Focus();
    }

    async void Handle_Login_Clicked(object sender, EventArgs e)
    {
        // The match branch expects at least one stored record.
        List<Models.appModel> deviceItems = await App.Database.GetDeviceID();

        if (string.IsNullOrEmpty(password.Text))
        {
            await DisplayAlert("Incorrect Password", "Please enter a Password!", "OK");
        }
        else if (Data.surveyDatabase.PasswordMatches(this.password.Text.ToString(), deviceItems[0].password))
        {
            Application.Current.MainPage = new AppShell();
        }
        else
        {
            await DisplayAlert("Incorrect Password", "Your Password is at least 8 characters long and has at least 1 uppercase, 1 lowercase and 1 number. Try Again.", "OK");
        }
    }

    void Handle_Reset_Clicked(object sender, EventArgs e)
    {
        Application.Current.MainPage = new resetPassword();
    }

    protected override bool OnBackButtonPressed() //This is the function that will override the Back Button
    {
        // Consuming the back press keeps the user here until login or reset.
        return true;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        GC.Collect();
    }
}
