/*
 * Shows a page where the user picks a reason for declining the advice, stores it in shared App
 * state, empties App.hotSpotList and opens surveyEnd. Both buttons share App.isbuttonpressed to
 * ignore repeated taps, and the constructor clears it so a flag left set by an earlier page cannot
 * block this one.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PelsaVo;

public partial class surveyExitReason : ContentPage
{
    public surveyExitReason()
    {
        InitializeComponent();
        App.isbuttonpressed = false;

        SizeChanged += (sender, args) =>
        {
            // Until the page is laid out, Height is not positive, so resizing waits for a real
            // height.
            if (Height > 0)
            {
                // A height of 800 gives a font size of 40.
                lblTitle.FontSize = Height / 20;
                reason.FontSize = Height/20;
                screen1Next.FontSize = Height / 20;
            }
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    private async void Handle_Next_Clicked(Object sender, EventArgs e)
    {
        //Avoid double clicking on the button
        if (App.isbuttonpressed)
            return;
        // The flag is set before the first await, so taps made while an alert is open return
        // early.
        App.isbuttonpressed = true;

        //Check if reason is entered
        if(reason.SelectedItem == null)
        {
            await DisplayAlert("Please select your Reason", "Please select the reason you do not want the advice.", "OK");
            // The flag is cleared again so the user can pick a reason and retry.
            App.isbuttonpressed = false;
        }
        else
        {
            App.reasonExit = (string)reason.SelectedItem;
            //empty out the hotspot list if anything is there
            App.hotSpotList.Clear();
            await DisplayAlert("Thank You!", "Please pass this device back to your installer.", "OK");
            await Navigation.PushAsync(new surveyEnd());
            App.isbuttonpressed = false;
        }
    }

    private async void Handle_Back_Clicked(Object sender, EventArgs e)
    {
        try
        {
            //Avoid double clicking on the button
            if (App.isbuttonpressed)
                return;
            App.isbuttonpressed = true;
            await Navigation.PopAsync();
            App.isbuttonpressed = false;
        }
        catch(Exception x)
        {
            throw x;
        }
        
    }

    /// <summary>
    /// Returning false leaves the hardware back press to the default handling.
    /// </summary>
    protected override bool OnBackButtonPressed() { return false; }
}
