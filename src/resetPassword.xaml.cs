using System;
using Microsoft.Maui.Controls;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace PelsaVo
{
	public partial class resetPassword : ContentPage
	{
		/// <summary>
		/// Each new instance sends a fresh code from its constructor, replacing any earlier
		/// App.passwordResetCode.
		/// </summary>
		public resetPassword ()
		{
			
			InitializeComponent ();

			// Font sizes follow the page height. For example, a height of 600 gives a title of 40,
			// fields of 30 and buttons of 20. A height of 0 before layout is skipped.
			this.SizeChanged += (object sender, EventArgs args) =>
			{
				if (Height > 0)
				{

					lblTitle.FontSize = Height / 15;

					resetCode.FontSize = Height / 20;
					password.FontSize = Height / 20;
					password2.FontSize = Height / 20;
					
					reactivate.FontSize = Height / 30;
					cancel.FontSize = Height / 30;
				}
			};

			eddie.Source = "energyeddieleftcutoff.png";

			// Not awaited, so the page shows while the code is still being sent.
			sendResetCode ();

		}

		async void sendResetCode()
		{
			// First test to see if the user's device is connected to the Internet:
			if (!App.TestConnectivity())
			{
				await DisplayAlert("No Internet!", "Please be aware that you need to be connected to the Internet to Reset your Password!", "OK");
				// Re-direct them to the login page:
				App.Current.MainPage = new capturePassword();
				return;
			}

			// create a 6 digit reset code:
			String code = RandomNumberGenerator.GetInt32 (0, 1000000).ToString ("D6");


			// Save locally on their device as well:
			App.Database.UpdateDevicePasswordResetCode (App.installerID, code);


			// email it out to them:
			string response = "";
			Newtonsoft.Json.Linq.JObject postData = new Newtonsoft.Json.Linq.JObject ();
			postData.Add ("installer_id", App.installerID);
			postData.Add ("installer_email", App.resetEmail);
			postData.Add ("reset_code", code);

			// Globally contains the reset code required by the user to enter on this screen after they type their new password in:
			App.passwordResetCode = code;

			// The response from the internet: starts with ERROR on failure.
			response = await App.PostData ("resetPassword", postData.ToString ());

			// Only a reply starting with "ERROR " (with the trailing space) counts as a failure.
			// The code is already stored locally and in App.passwordResetCode by this point, so it
			// stays in place even when the email fails.
			if (response.StartsWith ("ERROR ", StringComparison.Ordinal)) {
				await DisplayAlert ("Oops!", "An Error Occurred. [" + response + "]", "OK");
				return;
			}



			await DisplayAlert ("Passwords", "A New 6 Digit Password Reset code has just been emailed to you. Please check your Email and enter the Reset Code we sent you with your New Password on this Screen. Dont forget to check your Junk folder!", "OK");
		}

		async void Handle_Reset_Clicked (object sender, System.EventArgs e)
		{
			// Null counts as empty, and spaces anywhere in the code are removed.
			resetCode.Text = (resetCode.Text ?? "").ToString ().Trim ().Replace (" ", "");
			if (string.IsNullOrEmpty (resetCode.Text)) {
				await DisplayAlert ("Reset Code", "Please enter the 6 digit Password Reset code that was emailed to you.", "OK");
				return;
			}
			if (string.IsNullOrEmpty (password.Text)) {
				await DisplayAlert ("Passwords", "Please enter a Password.", "OK");
				return;
			}
			if (string.IsNullOrEmpty (password2.Text)) {
				await DisplayAlert ("Passwords", "Please re-type your Password.", "OK");
				return;
			}


			if (resetCode.Text.ToString () == "") {
				await DisplayAlert ("Reset Code", "Please enter the 6 digit Password Reset code that was emailed to you.", "OK");
				return;
			}
			// The entered code already has every space removed, so "123 456" matches "123456".
			if (resetCode.Text.ToString ().Trim () != App.passwordResetCode) {
				await DisplayAlert ("Reset Code", "Sorry - you entered and incorrect Reset Code - please use the code we emailed to you.", "OK");
				return;
			}
			if (password.Text.ToString ().Trim () == "") {
				await DisplayAlert ("Email", "Please enter a valid Email Address where we can send a Password reset code.", "OK");
				return;
			}
			if (password.Text.ToString ().Trim () == "" || password2.Text.ToString ().Trim () == "") {
				await DisplayAlert ("Passwords", "Please enter a Password then re-type it.", "OK");
				return;
			}
			// This compares the untrimmed text, while the empty checks above trim it.
			if (password.Text.ToString () != password2.Text.ToString ()) {
				await DisplayAlert ("Passwords", "Your Passwords do not match - please try again.", "OK");
				return;
			}


			// So we need password to be a minimum length
			// and contain at least one uppercase character, one lowercase character and one digit
			// Note that "?=" means "must exist", and ".{8,}" at end means "at least 8 chars.

			if (!Regex.Match (password.Text, "^(?=(.*\\d){1})(?=.*[a-z])(?=.*[A-Z]).{8,}$").Success) {
				await DisplayAlert ("Passwords", "Your Password must be at least 8 characters long, at least 1 uppercase, 1 lowercase, 1 number.", "OK");
				return;
			}

			// Store the New Password in the local database
			App.Database.UpdateDeviceID (App.installerID, App.resetEmail, password.Text.ToString (), App.subscribed);

			// Now use your shiny new password to try and log in like all the other times before this was necessary:
			App.Current.MainPage = new AppShell ();
		}

		void Handle_Cancel_Clicked (object sender, System.EventArgs e)
		{
			App.Current.MainPage = new capturePassword ();
		}
		protected override bool OnBackButtonPressed ()
		{
			// so that the user cant accidentally bounce out of this screen using the buttons at bottom of the device.
			return true;
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

			// Clears the image once the page leaves the screen.
			eddie.Source = null;
			GC.Collect ();
		}
	}
}
