/*
 * Survey page that scales its title and button fonts to the page height and opens a house page
 * when next is tapped.
 */
using Microsoft.Maui.Layouts;

namespace PelsaVo;

public partial class surveyPage3 : ContentPage
{
	public surveyPage3()
	{
		InitializeComponent();
        SizeChanged += (sender, args) =>
        {
			if (Height > 0)
			{
				lblTitle.FontSize = Height / 25;
				screen1Next.FontSize = Height / 20;
			}
		};
    }

    ///<inheritdoc />
    protected override void OnAppearing()
	{
		base.OnAppearing();
	}


	async void Handle_Next_Clicked(object sender, EventArgs e)
	{
        // Disabled during the push so repeated taps can't stack several pages.
        screen1Next.IsEnabled = false;
        await Navigation.PushAsync(new house());
        screen1Next.IsEnabled = true;
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning false leaves back navigation to the default handling.
        return false;
    }
}
