/*
 * Collects the survey's starting details (postcode, installer ID and meter reference numbers)
 * before a device is handed to the customer. The constructor clears the survey values held on App
 * and prefills the boxes from the App job fields. Text-changed handlers move focus to the next box
 * once a box is full. The Next tap disables the button and runs ProcessNextClick, which checks the
 * fields in a fixed order and, on success, copies them back into App and pushes surveyPage2. Both
 * back paths return to the root page.
 */
using System.Text.RegularExpressions;

namespace PelsaVo;

public partial class surveyPage1 : ContentPage
{
    public surveyPage1()
    {
        InitializeComponent();

        //make sure the flags that prevent click spamming are set to false
        App.isbuttonpressed = false;

        //clear all strings and their resulting labels to be clears and restart the survey
        App.totalSavings = 0;
        App.emailAddress = "";
        App.surveyPostcode = "";
        App.reasonExit = "";
        App.emailMarketing = 0;
        App.MPRN = "";
        App.MPAN11 = "";
        App.MPAN12 = "";
        App.MPAN13 = "";
        App.MPAN21 = "";
        App.MPAN22 = "";
        App.MPAN23 = "";
        App.hotSpotList.Clear();

        // Every input scales with page height, for example a height of 800 gives a font size of
        // 40; the Height > 0 check skips sizes of zero or below, such as before layout has run.
        this.SizeChanged += (sender, args) =>
        {
            if (Height > 0)
            {
                postcode1.FontSize = Height / 20;
                postcode2.FontSize = Height / 20;
                lblPostcode.FontSize = Height / 20;
                lblInstallerID.FontSize = Height / 20;
                installerID.FontSize = Height / 20;
                MPRN.FontSize = Height / 20;
                lblMPRN.FontSize = Height / 20;
                lblMPAN.FontSize = Height / 20;
                MPAN11.FontSize = Height / 20;
                MPAN12.FontSize = Height / 20;
                MPAN13.FontSize = Height / 20;
                MPAN21.FontSize = Height / 20;
                MPAN22.FontSize = Height / 20;
                MPAN23.FontSize = Height / 20;
            }
        };

        //prefil from the job if we can
        if (IsValidPostcode(Regex.Replace(App.jobPostcode, @"\s+", "")))
        {
            //split the postcode to your two boxes
            postcode1.Text = App.jobPostcode[..^3];
            // The box split uses the raw job value, not the space-stripped copy that was
            // validated, so "AB1 2CD" gives "AB1 " and "2CD"; spaces are stripped again when Next
            // is pressed.
            postcode2.Text = App.jobPostcode.Substring(App.jobPostcode.Length - 3, 3);
        }

        // The meter boxes are prefilled whether or not the job postcode passed, so empty job
        // values simply leave them blank.
        MPRN.Text = App.jobMPRN;
        MPAN11.Text = App.jobMPAN11;
        MPAN12.Text = App.jobMPAN12;
        MPAN13.Text = App.jobMPAN13;
        MPAN21.Text = App.jobMPAN21;
        MPAN22.Text = App.jobMPAN22;
        MPAN23.Text = App.jobMPAN23;
    }

    /// <summary>
    /// Runs each time the page is shown, including on return from surveyPage2, so the installer box
    /// is refilled from App.installerName, which ProcessNextClick saves.
    /// </summary>
    protected override void OnAppearing()
    {
        installerID.Text = App.installerName;
        postcode1.Focus();

        // Turns a null MPRN into an empty string because ProcessNextClick and
        // Handle_MPRN_TextChanged read MPRN.Text.Length directly.
        if (string.IsNullOrEmpty(MPRN.Text))
        {
            MPRN.Text = "";
        }

        // The images are assigned here and cleared in OnDisappearing, so their bitmaps are only
        // held while the page is on screen.
        img_gradientbackdrop.Source = "gradientbackdrop.png";
        img_returnscreen.Source = "returnscreen.png";
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        img_gradientbackdrop.Source = null;
        img_returnscreen.Source = null;

        // Forces a collection right after the image sources are released.
        GC.Collect();
    }

    void Handle_Next_Clicked(object sender, System.EventArgs e)
    {
        submit.IsEnabled = false; //stop the user clicking the button to fire the events again
        // ProcessNextClick is async void and not awaited; every early return in it sets
        // submit.IsEnabled back to true, so the button is never left disabled after a failed
        // check.
        ProcessNextClick();
    }

    /// <summary>
    /// Only the first failing check is reported: it shows an alert, paints that box yellow, focuses
    /// it, re-enables submit and returns. The order is postcode presence, postcode format,
    /// installer ID, MPRN length, the second MPAN row when there is no MPRN, then each MPAN part's
    /// length.
    /// </summary>
    async private void ProcessNextClick()
    {
        string tmpPostcode = "";

        //clear any existing error fields
        clearFields();

        //check for errors
        if (string.IsNullOrEmpty(postcode1.Text) || string.IsNullOrEmpty(postcode2.Text))
        {
            await DisplayAlert("Oops!", "Please enter the current Postcode!", "OK");
            postcode1.BackgroundColor = Color.FromArgb("#FFFF00");
            postcode2.BackgroundColor = Color.FromArgb("#FFFF00");
            postcode1.Focus();
            submit.IsEnabled = true;
            return;
        }

        //form the postcode
        tmpPostcode = postcode1.Text + postcode2.Text;

        //remove spaces from postcodes
        tmpPostcode = Regex.Replace(tmpPostcode, @"\s+", "");

        // The space-free form is what gets validated and stored, so "AB1 " plus "2CD" is checked
        // as "AB12CD", which the optional \s? in the pattern allows.
        if (!IsValidPostcode(tmpPostcode))
        {
            await DisplayAlert("Invalid Postcode", "Sorry, that doesn't look like a valid postcode - please re-try.", "OK");
            postcode1.BackgroundColor = Color.FromArgb("#FFFF00");
            postcode2.BackgroundColor = Color.FromArgb("#FFFF00");
            postcode1.Focus();
            submit.IsEnabled = true;
            return;
        }

        if (string.IsNullOrEmpty(installerID.Text))
        {
            await DisplayAlert("Oops!", "Please enter your ID!", "OK");
            installerID.BackgroundColor = Color.FromArgb("#FFFF00");
            installerID.Focus();
            submit.IsEnabled = true;
            return;
        }

        //validate if MPRN entered - need to check if its 10 digits
        if (MPRN.Text.Length > 0 && MPRN.Text.Length < 10)
        {
            // Only lengths 1 to 9 fail here; an empty MPRN falls through to the MPAN check, and 10
            // or more characters pass.
            await DisplayAlert("Oops!", "Please enter a 10 digit MPRN code!", "OK");
            MPRN.BackgroundColor = Color.FromArgb("#FFFF00");
            MPRN.Focus();
            submit.IsEnabled = true;
            return;
        }

        //check in case they decided to not complete the MPRN and just complete the MPAN boxes
        if (string.IsNullOrEmpty(MPRN.Text))
        {
            // With no MPRN, all three parts of the second MPAN row are required, while the first
            // row stays optional.
            if (string.IsNullOrEmpty(MPAN21.Text))
            {
                await DisplayAlert("Oops!", "Please enter a MPRN or the MPAN Distributor ID code!", "OK");
                MPAN21.BackgroundColor = Color.FromArgb("#FFFF00");
                MPAN21.Focus();
                submit.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(MPAN22.Text))
            {
                await DisplayAlert("Oops!", "Please enter a MPRN or the MPAN Unique Identifier Code!", "OK");
                MPAN22.BackgroundColor = Color.FromArgb("#FFFF00");
                MPAN22.Focus();
                submit.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(MPAN23.Text))
            {
                await DisplayAlert("Oops!", "Please enter a MPRN or the MPAN Check Digit code!", "OK");
                MPAN23.BackgroundColor = Color.FromArgb("#FFFF00");
                MPAN23.Focus();
                submit.IsEnabled = true;
                return;
            }
        }

        //validate all the MPAN entries if they were entered correctly
        if (!string.IsNullOrEmpty(MPAN11.Text) && MPAN11.Text.Length > 0 && MPAN11.Text.Length < 2)
        {
            // Each MPAN length check only flags a partly filled box: empty passes and a
            // full-length entry passes, so for MPAN12 "" and "123" pass but "12" fails.
            await DisplayAlert("Oops!", "Please enter a 2 digit MPAN Profile Type code!", "OK");
            MPAN11.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN11.Focus();
            submit.IsEnabled = true;
            return;
        }
        if (!string.IsNullOrEmpty(MPAN12.Text) && MPAN12.Text.Length > 0 && MPAN12.Text.Length < 3)
        {
            await DisplayAlert("Oops!", "Please enter a 3 digit MPAN Meter Time-Switch Code!", "OK");
            MPAN12.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN12.Focus();
            submit.IsEnabled = true;
            return;
        }
        if (!string.IsNullOrEmpty(MPAN13.Text) && MPAN13.Text.Length > 0 && MPAN13.Text.Length < 3)
        {
            await DisplayAlert("Oops!", "Please enter a 3 digit MPAN Line Loss Factor code!", "OK");
            MPAN13.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN13.Focus();
            submit.IsEnabled = true;
            return;
        }
        if (!string.IsNullOrEmpty(MPAN21.Text) && MPAN21.Text.Length > 0 && MPAN21.Text.Length < 2)
        {
            await DisplayAlert("Oops!", "Please enter a 2 digit MPAN Distributor ID code!", "OK");
            MPAN21.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN21.Focus();
            submit.IsEnabled = true;
            return;
        }
        if (!string.IsNullOrEmpty(MPAN22.Text) && MPAN22.Text.Length > 0 && MPAN22.Text.Length < 8)
        {
            await DisplayAlert("Oops!", "Please enter a 8 digit MPAN Unique Identifier Code!", "OK");
            MPAN22.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN22.Focus();
            submit.IsEnabled = true;
            return;
        }
        if (!string.IsNullOrEmpty(MPAN23.Text) && MPAN23.Text.Length > 0 && MPAN23.Text.Length < 3)
        {
            await DisplayAlert("Oops!", "Please enter a 3 digit MPAN Check Digit code!", "OK");
            MPAN23.BackgroundColor = Color.FromArgb("#FFFF00");
            MPAN23.Focus();
            submit.IsEnabled = true;
            return;
        }

        // Passed the error checking so store values
        clearFields();
        //save the values to the app variables
        App.surveyPostcode = tmpPostcode;
        // Saving the installer name here is what lets OnAppearing restore it when the user comes
        // back to this page.
        App.installerName = installerID.Text;
        App.MPRN = MPRN.Text;
        App.MPAN11 = MPAN11.Text;
        App.MPAN12 = MPAN12.Text;
        App.MPAN13 = MPAN13.Text;
        App.MPAN21 = MPAN21.Text;
        App.MPAN22 = MPAN22.Text;
        App.MPAN23 = MPAN23.Text;

        //show user a message telling them to pass the device to the customer for the survey
        await DisplayAlert("Pass to Customer", "Please pass this device to your customer to undertake a short survey.", "OK");

        //go to next page
        await Navigation.PushAsync(new surveyPage2());

        //any code after the next page transition will be displayed wth the NextPage appears <----- IMPORTANT
        submit.IsEnabled = true;
    }

    void Handle_Postcode1_Changed(object sender, TextChangedEventArgs e)
    {
        postcode1.Text = postcode1.Text.ToUpper(); //make sure postcode in uppercase regardless of what was typed
        // The focus jump happens only at four characters, so a shorter first half needs the user
        // to move to the second box themselves.
        if (postcode1.Text.Length == 4)
        {
            postcode2.Focus();
        }
    }

    void Handle_Postcode2_Changed(object sender, TextChangedEventArgs e)
    {
        postcode2.Text = postcode2.Text.ToUpper(); //make sure postcode in uppercase regardless of what was typed
        if (postcode2.Text.Length == 3)
        {
            MPRN.Focus();
        }
    }

    /// <summary>
    /// MPRN and MPAN handlers form a chain: each moves focus on when its box reaches the length
    /// ProcessNextClick expects (10, then 2, 3, 3, 2, 8, 3), ending on the submit button.
    /// </summary>
    void Handle_MPRN_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPRN.Text.Length == 10)
        {
            MPAN11.Focus();
        }
    }

    void Handle_MPAN11_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN11.Text.Length == 2)
        {
            MPAN12.Focus();
        }
    }

    void Handle_MPAN12_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN12.Text.Length == 3)
        {
            MPAN13.Focus();
        }
    }

    void Handle_MPAN13_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN13.Text.Length == 3)
        {
            MPAN21.Focus();
        }
    }

    void Handle_MPAN21_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN21.Text.Length == 2)
        {
            MPAN22.Focus();
        }
    }

    void Handle_MPAN22_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN22.Text.Length == 8)
        {
            MPAN23.Focus();
        }
    }

    void Handle_MPAN23_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (MPAN23.Text.Length == 3)
        {
            submit.Focus();
        }
    }

    /// <summary>
    /// Resets every input to white; it runs before validation so an earlier yellow highlight
    /// disappears, and again once all checks pass.
    /// </summary>
    void clearFields()
    {
        postcode1.BackgroundColor = Color.FromArgb("#FFFFFF");
        postcode2.BackgroundColor = Color.FromArgb("#FFFFFF");
        installerID.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPRN.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN11.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN12.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN13.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN21.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN22.BackgroundColor = Color.FromArgb("#FFFFFF");
        MPAN23.BackgroundColor = Color.FromArgb("#FFFFFF");
    }

    /// <summary>
    /// The anchored pattern accepts "GIR 0AA" or an outward part (letter, optional second letter
    /// from A to H or J to Y, one or two digits, or a digit then a letter) followed by an optional
    /// space and a digit with two letters. For example, "SW1A1AA" matches as S, W, 1, A then 1AA.
    /// </summary>
    public static bool IsValidPostcode(string inputPostcode)
    {
        Regex postcodeRegex = new Regex("^(([Gg][Ii][Rr] 0[Aa]{2})|((([A-Za-z][0-9]{1,2})|(([A-Za-z][A-Ha-hJ-Yj-y][0-9]{1,2})|(([A-Za-z][0-9][A-Za-z])|([A-Za-z][A-Ha-hJ-Yj-y][0-9][A-Za-z]?))))\\s?[0-9][A-Za-z]{2}))$");

        if (postcodeRegex.IsMatch(inputPostcode))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void Handle_Back_Clicked(object sender, System.EventArgs e)
    {
        // The shared flag blocks repeated taps from starting several navigations; the constructor
        // sets it back to false for each new instance of the page.
        if (!App.isbuttonpressed)
        {
            App.isbuttonpressed = true;
            // Neither call is awaited: the pop to root starts, and this page is then removed from
            // the navigation stack.
            Navigation.PopToRootAsync();
            Navigation.RemovePage(this);
        }
    }

    /// <summary>
    /// Returning true stops the default single-page pop, so the hardware back button also goes
    /// straight to the root page; this path does not check App.isbuttonpressed.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        Navigation.PopToRootAsync();
        return true;
    }
}
