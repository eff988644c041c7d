/*
 * Collects an email address and a new password, checks them, stores them against the installer's
 * device record and then replaces the app's main page with the shell. The constructor scales fonts
 * to the page height on every resize and prefills the email field when App.installerName looks
 * like an email address. Handle_Clicked stops at the first failed check with an alert. Back
 * navigation is blocked, and the images are released when the page disappears.
 */
using static System.Math;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using System.Net.Http;
using System.CodeDom;
using Microsoft.Maui.Animations;
using Mopups;
using Mopups.Pages;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Xaml;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics.Text;


namespace PelsaVo;




public partial class managePassword : ContentPage
{

	public managePassword()
    {
        InitializeComponent();
 
        // Fonts are recomputed on each size change as fractions of the page height; a height of
        // 750 gives title 50, entries 30 and button 37.5. The guard skips heights of zero or
        // below.
        this.SizeChanged += delegate (object sender, EventArgs args)
        {
            if (this.Height > 0)
            {
                lblTitle.FontSize = this.Height / 15;
                password.FontSize = this.Height / 25;
                password2.FontSize = this.Height / 25; 
                email.FontSize = this.Height / 25;
                activate.FontSize = this.Height / 20;
            }

        };

        // This is the same pattern Handle_Clicked uses, so a prefilled name also passes that later
        // check.
        if (Regex.Match(App.installerName, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,10})+)$").Success)
        {
            email.Text = App.installerName;
        }


        img_gradientbackdrop.Source = "gradientbackdrop.png";
        eddie.Source = "energyeddieleftcutoff.png";

        
    }

    async void Handle_Clicked(object sender, EventArgs e)
    {

        email.Text = (email.Text ?? "").ToString().Trim().Replace(" ", "");


        if (String.IsNullOrEmpty(email.Text))
        {
            await DisplayAlert("Email", "Please enter a valid Email Address where we can send a Password reset code.", "OK");
            return;
        }

        if (String.IsNullOrEmpty(password.Text))
        {
            await DisplayAlert("Passwords", "Please enter a Password.", "OK");
            return;
        }

        if (String.IsNullOrEmpty(password2.Text))
        {
            await DisplayAlert("Passwords", "Please re-type your Password.", "OK");
            return;
        }

        if (!Regex.Match(email.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,10})+)$").Success)
        {
            await DisplayAlert("Email", "Please enter a valid Email Address where we can send a Password reset code.", "OK");
            return;
        }


        if (password.Text.ToString().Trim() == "")
        {
            await DisplayAlert("Email", "Please enter a valid Email Address where we can send a Password reset code.", "OK");
            return;
        }

        if (password.Text.ToString().Trim() == "" || password2.Text.ToString().Trim() == "")
        {
            await DisplayAlert("Passwords", "Please enter a Password then re-type it.", "OK");
            return;
        }

        // The comparison is exact and untrimmed, so a trailing space makes the two differ.
        if (password.Text.ToString() != password2.Text.ToString())
        {
            await DisplayAlert("Passwords", "Your Passwords do not match - please try again.", "OK");
            return;
        }


        // The lookaheads need a digit, a lowercase and an uppercase letter anywhere, and .{8,}
        // needs eight or more characters: "Abcdefg1" passes, "abcdefg1" fails.
        if (!Regex.Match(password.Text, @"^(?=(.*\d){1})(?=.*[a-z])(?=.*[A-Z]).{8,}$").Success)
        {
            await DisplayAlert("Passwords", "Your Password must be at least 8 characters long, at least 1 uppercase, 1 lowercase, 1 number.", "OK");
            return;
        }

        App.resetEmail = email.Text.ToString();
  
        // The untrimmed password is stored.
        App.Database.UpdateDeviceID(App.installerID, email.Text.ToString(), password.Text.ToString(), "on");

        Application.Current.MainPage = new AppShell();
    }

    /// <summary>
    /// Returning true consumes the back press, so the page can be left only by submitting.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {

        // Prevent going "Back".
        // Dev Notes: Disable Back button.
        return true;

    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Both image sources are cleared and a collection is forced when the page leaves view.
        img_gradientbackdrop.Source = null;
        eddie.Source = null;

        GC.Collect();

    }

}//End of Manage Password Page.
