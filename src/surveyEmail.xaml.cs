/*
 * This page asks whether the user wants their report by email. No shows a closing message and a
 * Continue button. Yes opens a consent popup, and its outcome comes back as an "UpdateConsent"
 * message, handled only while the page is visible, that reads the shared App.emailMarketing value
 * and may reveal the email entry. The entered address has its whitespace stripped, is upper-cased
 * and checked by regex, then stored in App.emailAddress before moving on to surveyEnd.
 */
using Mopups.Pages;
using Mopups.Services;
using System.Text.RegularExpressions;

namespace PelsaVo;


public partial class surveyEmail : ContentPage
{
	newpopupWindow? consentPopup;
	public surveyEmail()
	{
		InitializeComponent();
		// Clears the shared flag so Handle_Back_Clicked accepts the first back tap on this page.
		App.isbuttonpressed = false;

		SizeChanged += (sender, args) =>
		{

			// Height is not yet positive before layout, so the guard skips those passes; at height
			// 800, eddieText gets 32 and the buttons and entry get 40.
			if (Height > 0)
			{
				//size fonts relative to screen
				eddieText.FontSize = Height / 25;
				buttonNo.FontSize = Height / 20;
				buttonYes.FontSize = Height / 20;
				buttonContinue.FontSize = Height / 20;
				email.FontSize = Height / 20;
				screen1Next.FontSize = Height / 20;

			}
		};

		// Starts at 0, which updateConsent treats as a value that reveals the email entry.
		App.emailMarketing = 0;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		try
		{
			
				// Paired with the Unsubscribe in OnDisappearing so the handler runs only while
				// this page is shown.
				MessagingCenter.Subscribe<App>(App.Current!, "UpdateConsent", (sender) =>
				{
					updateConsent();
				});
			
		}
		catch (Exception)
		{
			//gulp
		}
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

		MessagingCenter.Unsubscribe<App>(App.Current!, "UpdateConsent");

	}

	void updateConsent()
	{
		// A value of -1 is reset to 0 and the screen stays as it is; 0 or 1 switches to email
		// entry; any other value is ignored.
		switch (App.emailMarketing)
		{
			case -1:
				App.emailMarketing = 0;
				return;
			case 0:
			case 1:
				break;
			default:
				return;
		}

		eddieText.FontSize = Height / 18;
		eddieText.Text = "Great! Simply tap in your email address and I'll forward you your report.";
		setButtons(0);
	}

	private async void Handle_Email_Clicked(object? sender, EventArgs e)
	{
		// Kept disabled across the awaits so repeated taps cannot push surveyEnd twice.
		screen1Next.IsEnabled = false;
		//check its a valid email address
		//only accept single email, and remove spaces etc
		if (string.IsNullOrEmpty(email.Text))
		{
			// Yes returns the user to the entry; No moves on with no address stored.
			if (await DisplayAlert("No Email?", "No Email address entered - would you like a report?", "Yes", "No"))
			{

				screen1Next.IsEnabled = true;
				return;
			}
			else
			{
				await Navigation.PushAsync(new surveyEnd());
			}
		}
		else
		{
			//remove spaces
			email.Text = Regex.Replace(email.Text, @"\s+", "");
			email.Text = email.Text.ToUpper();
			//check its valid
			if (IsValidEmail(email.Text))
			{
				//store
				App.emailAddress = email.Text;
				await Navigation.PushAsync(new surveyEnd());
			}
			else
			{
				await DisplayAlert("Invalid Email", "Sorry, that doesn't look like a valid email address - please re-try.", "OK");
			}

		}

		screen1Next.IsEnabled = true;
	}
	/// <summary>
	/// Both options hide Yes and No; 0 shows the email entry and Next, any other value shows
	/// Continue.
	/// </summary>
	private void setButtons(int Option)
	{
		buttonYes.IsVisible = false;
		buttonNo.IsVisible = false;
		if (Option == 0)
		{
			email.IsVisible = true;
			screen1Next.IsVisible = true;
		}
		else
		{
			buttonContinue.IsVisible = true;
		}
	}

	private async void Handle_Yes_Clicked(object? sender, EventArgs e)
	{
		buttonYes.IsEnabled = false;

		consentPopup = new newpopupWindow(-1);
		consentPopup.SetDescription("Your Email Address",
						   "Please tap 'Agree' if you would like to share your tailored energy efficiency advice report with your energy supplier or their nominated parties. If so, your email address and your report will be held by your supplier or their nominated parties in accordance with their privacy policy.\n \n If you choose not to share your report with your supplier tap 'Decline', your email address will be used only to send your report to you. It is deleted as soon as the report has been sent and is not stored within any system.");


		//Set button text
		consentPopup.SetButtons("Agree", "Decline", "Cancel");

		//has to be manual - popup closes when screen is touched
		consentPopup.CloseWhenBackgroundIsClicked = false;

		// The user's choice is not returned here; it reaches this page through the UpdateConsent
		// message.
		await MopupService.Instance.PushAsync(consentPopup, true);

		buttonYes.IsEnabled = true;
	}
	void Handle_Close_Tapped(object? sender, EventArgs e)
	{
		MopupService.Instance.PopAllAsync(true);
	}


	private void Handle_No_Clicked(object? sender, EventArgs e)
	{
		buttonNo.IsEnabled = false;

		eddieText.FontSize = Height / 18;
		eddieText.Text = "No problem, I hope I've been of help.";
		setButtons(1);

		buttonNo.IsEnabled = true;
	}

	private async void Handle_Continue_Clicked(object? sender, EventArgs e)
	{
		buttonContinue.IsEnabled = false;

		await Navigation.PushAsync(new surveyEnd());

		buttonContinue.IsEnabled = true;
	}

	protected override bool OnBackButtonPressed()
	{
		return false;
	}

	private async void Handle_Back_Clicked(object? sender, EventArgs e)
	{
		try
		{
			// The flag is shared through App, so a second tap during an unfinished PopAsync is
			// ignored.
			if (App.isbuttonpressed) return;
			App.isbuttonpressed = true;
			await Navigation.PopAsync();
			App.isbuttonpressed = false;
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}



	public static bool IsValidEmail(string inputEmail)
	{
		// The local part allows letters, digits, underscore, hyphen and dot; the domain needs
		// dotted labels ending in a 2–4 letter suffix, or a bracketed numeric form.
		Regex r = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
		if (r.IsMatch(inputEmail))
		{
			return true;
		}
		else
		{
			return false;
		}
	}


}
