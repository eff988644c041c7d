/*
 * Shows the survey's yearly savings total from shared App state, scales text to the page height,
 * and moves on to an email page when savings are positive or to an end page otherwise. A shared
 * App flag, cleared on construction, ignores repeat back taps while a pop is running.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace PelsaVo;

public partial class surveySummary : ContentPage
{
    public surveySummary()
    {
        InitializeComponent();
        App.isbuttonpressed = false;
        SizeChanged += delegate
        {
            // Height is not positive before layout, so this guard keeps font sizes above zero; a
            // 600-high page gives 40 for both labels and 30 for the button.
            if (Height > 0)
            {
                lblTitle.FontSize = Height / 15;
                totalValue.FontSize = Height / 15;
                screen1Next.FontSize = Height / 20;
            }
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A zero or negative total replaces both labels with a message and shows no amount.
        if (App.totalSavings <= 0)
        {
            lblTitle.Text = "You have done very well and are";
            totalValue.Text = "making some great savings!";
        }
        else
        {
            totalValue.ScaleTo(1, 250);
            totalValue.Text = "£ " + App.totalSavings.ToString() + " per year!";
        }
    }

    private async void Handle_Next_Clicked(object sender, EventArgs e)
    {
        // The button stays disabled while the push runs, so a double tap cannot push two pages; it
        // is enabled again once the push returns.
        screen1Next.IsEnabled = false;
        if (App.totalSavings <= 0)
        {
            await Navigation.PushAsync(new surveyEnd());
        }
        else
        {
            await Navigation.PushAsync(new surveyEmail());
        }
        screen1Next.IsEnabled = true;
    }

    private async void Handle_Tapped(object sender, EventArgs e)
    {
        try
        {
            // Taps are ignored while a pop is running. If PopAsync throws, the flag stays true
            // until a new instance of this page clears it.
            if (!App.isbuttonpressed)
            {
                App.isbuttonpressed = true;
                await Navigation.PopAsync();
                App.isbuttonpressed = false;
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    protected override bool OnBackButtonPressed()
    {
        return false;
    }
}
