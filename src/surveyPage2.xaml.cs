/*
 * A survey screen whose label and button fonts scale with the page height; Next pushes surveyPage3
 * and Exit pushes surveyExitReason onto the navigation stack, while the hardware back button is
 * swallowed.
 */
using System;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;

namespace PelsaVo;

public partial class surveyPage2 : ContentPage
{
    public surveyPage2()
    {
        InitializeComponent();
        // Fonts are recomputed on every resize and the guard skips layouts with no height yet; for
        // example, a height of 600 gives a 60 title and 30 for the rest.
        this.SizeChanged += (sender, args) => {
            if (Height > 0)
            {
                lblTitle.FontSize = Height / 10;
                lblSubTitle.FontSize = Height / 20;
                screen1Exit.FontSize = Height / 20;
                screen1Next.FontSize = Height / 20;
            }
        };
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    async void Handle_Next_Clicked(object sender, EventArgs e)
    {
        // Disabling the button until PushAsync finishes stops a double tap from pushing two pages.
        screen1Next.IsEnabled = false;
        await Navigation.PushAsync(new surveyPage3());
        screen1Next.IsEnabled = true;
    }
    async void Handle_Back_Clicked(object sender, EventArgs e)
    {
        // Same double-tap guard as the Next handler.
        screen1Exit.IsEnabled = false;
        await Navigation.PushAsync(new surveyExitReason());
        screen1Exit.IsEnabled = true;
    }
    protected override bool OnBackButtonPressed()
    {
        return true; //disables ability to return to other page using back button
    }
}
