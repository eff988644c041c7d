/*
 * Shows one room as a background image with up to five tappable hotspots placed on a grid, plus a
 * running savings total in a label. The room constructor reads App.hotSpotList, places either the
 * pending or the done view of each of this room's hotspots at its stored grid cell, and subscribes
 * to the app's UpdateTotalSaving message. Tapping a hotspot fills a popup from the matching list
 * entry, records that entry's list index and the current total, and pushes the popup with Mopups.
 * When the message arrives, updateTotals redraws the total and swaps the hotspot to its done view.
 * If the total grew since the popup opened, it also plays a coin sound and flies three coin images
 * to the total.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Storage;
using Mopups.Services;
using Plugin.Maui.Audio;

namespace PelsaVo;

public partial class room : ContentPage
{
    /// <summary>
    /// Room number from the constructor; it filters App.hotSpotList and picks the background image
    /// (0 to 3).
    /// </summary>
    private int selectedRoom;
    /// <summary>
    /// Index into App.hotSpotList, not a roomHotSpotID; set by showPopup and read by updateHotspot
    /// to know which hotspot to mark done.
    /// </summary>
    private int selectedHotspot;
    private newpopupWindow messagePopup;
    /// <summary>
    /// App.totalSavings as it was just before the popup opened; updateTotals compares against it to
    /// decide whether to play the coin animation.
    /// </summary>
    private double initialSaving;

    /// <summary>
    /// Only builds the XAML: no message subscription, no hotspot placement, and selectedRoom stays
    /// 0.
    /// </summary>
    public room()
    {
        InitializeComponent();
    }
    public room(int roomID)
    {
        InitializeComponent();

        // Scales the total's font with the page height, e.g. a 750-unit-high page gives a font
        // size of 50; sizes of zero or less, seen before layout, are skipped.
        SizeChanged += (sender, args) =>
        {
            if (Height > 0)
            {
                this.total.FontSize = this.Height / 15;
            }
        };

        // The callback runs updateTotals whenever the App instance sends UpdateTotalSaving;
        // OnDisappearing removes this subscription.
        MessagingCenter.Subscribe(Application.Current as App, "UpdateTotalSaving", (App sender) =>
        {
            this.updateTotals();
        });

        selectedRoom = roomID;
        // Every hotspot view starts hidden and is taken out of the grid, so only the ones that
        // have a list entry for this room come back below.
        hotspot5done.IsVisible = hotspot4done.IsVisible = hotspot1.IsVisible = hotspot2.IsVisible = hotspot3.IsVisible = hotspot4.IsVisible = hotspot5.IsVisible = hotspot1done.IsVisible = hotspot2done.IsVisible = hotspot3done.IsVisible = false;

        roomgrid.Remove(hotspot1);
        roomgrid.Remove(hotspot2);
        roomgrid.Remove(hotspot3);
        roomgrid.Remove(hotspot4);
        roomgrid.Remove(hotspot5);
        roomgrid.Remove(hotspot1done);
        roomgrid.Remove(hotspot2done);
        roomgrid.Remove(hotspot3done);
        roomgrid.Remove(hotspot4done);
        roomgrid.Remove(hotspot5done);

        // For each list entry of this room, the switch maps roomHotSpotID 0 to 4 onto hotspot1 to
        // hotspot5. It adds the done view when hotSpotProcessed is 0 or more, otherwise the
        // pending view, at column locationX and row locationY.
        for (int i = 0; i < App.hotSpotList.Count; i++)
        {
            if (App.hotSpotList[i].roomID == selectedRoom)
            {
                switch (App.hotSpotList[i].roomHotSpotID)
                {
                    case 0:
                        if (App.hotSpotList[i].hotSpotProcessed >= 0)
                        {
                            hotspot1.IsVisible = false;
                            hotspot1done.IsVisible = true;
                            roomgrid.Add(hotspot1done, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        else
                        {
                            hotspot1.IsVisible = true;
                            roomgrid.Add(hotspot1, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                            break;
                    case 1:
                        if(selectedRoom == 3)
                        {
                            // In room 3, roomHotSpotID 1 is never placed; this continue moves on
                            // to the next list entry, so hotspot2 stays off the grid.
                            continue;
                        }
                        if (App.hotSpotList[i].hotSpotProcessed >= 0)
                        {
                            hotspot2.IsVisible = false;
                            hotspot2done.IsVisible = true;
                            roomgrid.Add(hotspot2done, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        else
                        {
                            hotspot2.IsVisible = true;
                            roomgrid.Add(hotspot2, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                            break;
                    case 2:
                        if (App.hotSpotList[i].hotSpotProcessed >= 0)
                        {
                            hotspot3.IsVisible = false;
                            hotspot3done.IsVisible = true;
                            roomgrid.Add(hotspot3done, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        else
                        {
                            hotspot3.IsVisible = true;
                            roomgrid.Add(hotspot3, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        break;

                    case 3:
                        if (App.hotSpotList[i].hotSpotProcessed >= 0)
                        {
                            hotspot4.IsVisible = false;
                            hotspot4done.IsVisible = true;
                            roomgrid.Add(hotspot4done, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        else
                        {
                            hotspot4.IsVisible = true;
                            roomgrid.Add(hotspot4, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        break;

                    case 4:
                        if (App.hotSpotList[i].hotSpotProcessed >= 0)
                        {
                            hotspot5.IsVisible = false;
                            hotspot5done.IsVisible = true;
                            roomgrid.Add(hotspot5done, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        else
                        {
                            hotspot5.IsVisible = true;
                            roomgrid.Add(hotspot5, App.hotSpotList[i].locationX, App.hotSpotList[i].locationY);
                        }
                        break;
                }
            }
        }
        // Picks the background for rooms 0 to 3; any other roomID leaves the image source as the
        // XAML sets it.
        switch (selectedRoom)
        {
            case 0:
                {
                    imgroom.Source = "fullbedroom.png";
                    break;
                }
            case 1:
                {
                    imgroom.Source = "fullbathroom.png";
                    break;
                }
            case 2:
                {
                    imgroom.Source = "fulllivingroom.png";
                    break;
                }
            case 3:
                {
                    imgroom.Source = "fullkitchen.png";
                    break;
                }
        }
    }


    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Unsubscribe from custom events.
        MessagingCenter.Unsubscribe<App>(Application.Current as App, "UpdateTotalSaving");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Forces a full garbage collection each time the page is shown, before the total label is
        // refreshed.
        GC.Collect();
        // Total savings
        this.setTotals();
    }

    /// <summary>
    /// Runs without being awaited by updateTotals, so everything up to its first await happens
    /// before updateTotals continues. That covers the view swap and the coin start positions, so
    /// the coins are placed before their flight begins.
    /// </summary>
    async void updateHotspot()
    {
        switch (App.hotSpotList[selectedHotspot].roomHotSpotID)
        {
            case 0:
                this.hotspot1.IsVisible = false;
                this.hotspot1done.IsVisible = true;

                // The done view is removed before being added, so it is never in the grid twice,
                // even if the constructor already placed it.
                this.roomgrid.Remove(hotspot1done);
                roomgrid.Add(hotspot1done, App.hotSpotList[selectedHotspot].locationX, App.hotSpotList[selectedHotspot].locationY);

                // Copies the pending hotspot's layout X and Y into all three coins' translations,
                // so their flight to the total starts from this hotspot.
                this.coin.TranslationX = this.hotspot1.X;
                this.coin.TranslationY = this.hotspot1.Y;

                this.coin2.TranslationX = this.hotspot1.X;
                this.coin2.TranslationY = this.hotspot1.Y;

                this.coin3.TranslationX = this.hotspot1.X;
                this.coin3.TranslationY = this.hotspot1.Y;

                this.hotspot1done.Opacity = 0;

                // WhenAny returns once the shortest animation, the 500 ms scale to 2, ends. The
                // scale back to 1 then runs during the last 500 ms of the fade and the full turn,
                // so the whole effect takes about one second.
                await Task.WhenAny(
                this.hotspot1done.FadeTo(1, 1000),
                this.hotspot1done.RotateTo(360, 1000),
                this.hotspot1done.ScaleTo(2, 500));
                await this.hotspot1done.ScaleTo(1, 500);
                break;


            case 1:
                this.hotspot2.IsVisible = false;
                this.hotspot2done.IsVisible = true;

                this.roomgrid.Remove(hotspot2done);
                roomgrid.Add(hotspot2done, App.hotSpotList[selectedHotspot].locationX, App.hotSpotList[selectedHotspot].locationY);

                this.coin.TranslationX = this.hotspot2.X;
                this.coin.TranslationY = this.hotspot2.Y;

                this.coin2.TranslationX = this.hotspot2.X;
                this.coin2.TranslationY = this.hotspot2.Y;

                this.coin3.TranslationX = this.hotspot2.X;
                this.coin3.TranslationY = this.hotspot2.Y;

                this.hotspot2done.Opacity = 0;

                await Task.WhenAny(
                this.hotspot2done.FadeTo(1, 1000),
                this.hotspot2done.RotateTo(360, 1000),
                this.hotspot2done.ScaleTo(2, 500));
                await this.hotspot2done.ScaleTo(1, 500);
                break;


            case 2:
                this.hotspot3.IsVisible = false;
                this.hotspot3done.IsVisible = true;

                this.roomgrid.Remove(hotspot3done);
                roomgrid.Add(hotspot3done, App.hotSpotList[selectedHotspot].locationX, App.hotSpotList[selectedHotspot].locationY);

                this.coin.TranslationX = this.hotspot3.X;
                this.coin.TranslationY = this.hotspot3.Y;

                this.coin2.TranslationX = this.hotspot3.X;
                this.coin2.TranslationY = this.hotspot3.Y;

                this.coin3.TranslationX = this.hotspot3.X;
                this.coin3.TranslationY = this.hotspot3.Y;

                this.hotspot3done.Opacity = 0;

                await Task.WhenAny(
                this.hotspot3done.FadeTo(1, 1000),
                this.hotspot3done.RotateTo(360, 1000),
                this.hotspot3done.ScaleTo(2, 500));
                await this.hotspot3done.ScaleTo(1, 500);
                break;

            case 3:
                this.hotspot4.IsVisible = false;
                this.hotspot4done.IsVisible = true;

                this.roomgrid.Remove(hotspot4done);
                roomgrid.Add(hotspot4done, App.hotSpotList[selectedHotspot].locationX, App.hotSpotList[selectedHotspot].locationY);

                this.coin.TranslationX = this.hotspot4.X;
                this.coin.TranslationY = this.hotspot4.Y;

                this.coin2.TranslationX = this.hotspot4.X;
                this.coin2.TranslationY = this.hotspot4.Y;

                this.coin3.TranslationX = this.hotspot4.X;
                this.coin3.TranslationY = this.hotspot4.Y;

                this.hotspot4done.Opacity = 0;

                await Task.WhenAny(
                this.hotspot4done.FadeTo(1, 1000),
                this.hotspot4done.RotateTo(360, 1000),
                this.hotspot4done.ScaleTo(2, 500));
                await this.hotspot4done.ScaleTo(1, 500);
                break;

            case 4:
                this.hotspot5.IsVisible = false;
                this.hotspot5done.IsVisible = true;

                this.roomgrid.Remove(hotspot5done);
                roomgrid.Add(hotspot5done, App.hotSpotList[selectedHotspot].locationX, App.hotSpotList[selectedHotspot].locationY);

                this.coin.TranslationX = this.hotspot5.X;
                this.coin.TranslationY = this.hotspot5.Y;

                this.coin2.TranslationX = this.hotspot5.X;
                this.coin2.TranslationY = this.hotspot5.Y;

                this.coin3.TranslationX = this.hotspot5.X;
                this.coin3.TranslationY = this.hotspot5.Y;

                this.hotspot5done.Opacity = 0;

                await Task.WhenAny(
                this.hotspot5done.FadeTo(1, 1000),
                this.hotspot5done.RotateTo(360, 1000),
                this.hotspot5done.ScaleTo(2, 500));
                await this.hotspot5done.ScaleTo(1, 500);
                break;

        }
    }
    /// <summary>
    /// Clamps a negative App.totalSavings to 0 in the shared field itself, then writes it as
    /// culture currency with two decimals, right-aligned to 12 characters; e.g. 12.5 becomes
    /// "$12.50" with six leading spaces under en-US.
    /// </summary>
    private void setTotals()
    {
        if (App.totalSavings < 0)
        {
            App.totalSavings = 0;
        }
        this.total.Text = String.Format("{0,12:C2}", App.totalSavings);
    }
    

    /// <summary>
    /// The label and the hotspot always update. The coin sound and flight only run when the total
    /// is higher than initialSaving, so an unchanged or smaller total gives no animation.
    /// </summary>
    async void updateTotals()
    {
        this.setTotals();
        this.updateHotspot();
        if (initialSaving < App.totalSavings)
        {
            // Number animation
            await Task.WhenAll(
                this.total.FadeTo(1, 5),
                this.coin.FadeTo(1, 5),
                this.coin2.FadeTo(1, 5),
                this.coin3.FadeTo(1, 5),
                coin.ScaleTo(2, 5),
                coin2.ScaleTo(2, 5),
                coin3.ScaleTo(2, 5)              
                );

            // Plays coins.mp3 from the app package at full volume; the player is created anew on
            // each run and only held in this local.
            var audioManager = Plugin.Maui.Audio.AudioManager.Current;
            var audioStream = await FileSystem.OpenAppPackageFileAsync("coins.mp3");
            var player = audioManager.CreatePlayer(audioStream);
            player.Volume = 1;
            player.Play();

            // The total turns dark green during the flight and is set back to orange once the
            // coins are gone.
            this.total.TextColor = Color.FromArgb("#006400");

            this.coin.IsVisible = true;
            this.coin2.IsVisible = true;
            this.coin3.IsVisible = true;

            await Task.WhenAll(
                this.coin.FadeTo(1, 5),
                this.coin2.FadeTo(1, 5),
                this.coin3.FadeTo(1, 5)
                );  
            
            // Each coin moves so its left edge lands at the total's horizontal centre; e.g.
            // total.X 100, Width 200 and coin.X 20 give TranslationX 180. The Y target is
            // total.AnchorY plus total.Height minus the coin's Y. The three durations and easings
            // differ so the coins arrive at different times, while all fade out over 900 ms.
            await Task.WhenAll(
                this.coin.TranslateTo((this.total.X + this.total.Width / 2 - this.coin.X),
                    (coin.Y - (total.AnchorY + total.Height)) * (-1),
                    1000, Easing.CubicOut),
                this.coin.FadeTo(0, 900),
                this.coin2.TranslateTo((this.total.X + this.total.Width / 2 - this.coin2.X),
                (coin2.Y - (total.AnchorY + total.Height)) * (-1),
                    750, Easing.CubicInOut),
                this.coin2.FadeTo(0, 900),
               this.coin3.TranslateTo((this.total.X + this.total.Width / 2 - this.coin3.X),
                (coin3.Y - (total.AnchorY + total.Height)) * (-1),
                    850, Easing.CubicIn),
                  this.coin3.FadeTo(0, 900),
                this.total.ScaleTo(1.5, 300)
                );
            // Once hidden, the coins get their scale reset to 1 for the next run; their
            // translations are set again by updateHotspot each time.
            this.coin.IsVisible = false;
            this.coin2.IsVisible = false;
            this.coin3.IsVisible = false;

            await this.coin.ScaleTo(1, 5);
            await this.coin2.ScaleTo(1, 5);
            await this.coin3.ScaleTo(1, 5);
            await this.total.ScaleTo(1, 300);

            await this.total.FadeTo(1, 5);
            this.total.TextColor = Color.FromArgb("#f68d3a");
        }
    }
    /// <summary>
    /// index is the roomHotSpotID, 0 to 4. The loop stops at the first entry matching this room and
    /// index. If none matches, the popup opens with no text set and selectedHotspot keeps its old
    /// value.
    /// </summary>
    private async void showPopup(int index)
    {

        try
        {

            this.messagePopup = new newpopupWindow(selectedRoom);
            for (int i = 0; i < App.hotSpotList.Count; i++)
            {

                if (App.hotSpotList[i].roomID == selectedRoom && App.hotSpotList[i].roomHotSpotID == index)
                {
                    this.messagePopup.SetDescription(App.hotSpotList[i].hotSpotMainTitle, App.hotSpotList[i].hotSpotMainDescription);
                    this.messagePopup.SetButtons(App.hotSpotList[i].hotSpotButton0Text, App.hotSpotList[i].hotSpotButton1Text, App.hotSpotList[i].hotSpotButton2Text);
                    this.messagePopup.SetYesAdvice(App.hotSpotList[i].hotSpotButton0Title, App.hotSpotList[i].hotSpotButton0Description);
                    this.messagePopup.SetNoAdvice(App.hotSpotList[i].hotSpotButton1Title, App.hotSpotList[i].hotSpotButton1Description);
                    this.messagePopup.SetRoom(selectedRoom);
                    this.messagePopup.SetHotspotID(index);
                    selectedHotspot = i;
                    break;
                }
            }
            // Tapping outside the popup does not close it, so it closes only through its own
            // controls.
            this.messagePopup.CloseWhenBackgroundIsClicked = false;
            // Captured before the popup is pushed, so any change the popup makes to
            // App.totalSavings shows up as growth in updateTotals.
            this.initialSaving = App.totalSavings;
            await MopupService.Instance.PushAsync(this.messagePopup);

        }
        catch (Exception ex)
        {
            throw (ex);
        }
    }

        /// <summary>
        /// The five tap handlers map hotspot1 to hotspot5 onto roomHotSpotID 0 to 4.
        /// </summary>
        void hotspot1Tapped(System.Object sender, System.EventArgs args)
    {
        this.showPopup(0);
    }
    void hotspot2Tapped(System.Object sender, System.EventArgs args)
    {
        this.showPopup(1);
    }
    void hotspot3Tapped(System.Object sender, System.EventArgs args)
    {
        this.showPopup(2);
    }
    void hotspot4Tapped(System.Object sender, System.EventArgs args)
    {
        this.showPopup(3);
    }
    void hotspot5Tapped(System.Object sender, System.EventArgs args)
    {
        this.showPopup(4);
    }
    async void OnBackTapped(object sender, System.EventArgs args)
    {
        try
        {
            // Passing false pops this page off the navigation stack without a transition
            // animation.
            await this.Navigation.PopAsync(false);
        }
        catch (Exception ex)
        {
            throw (ex);
        }
    }
    /// <summary>
    /// Returning false leaves the back button unhandled here, so the platform's default back
    /// navigation still takes place.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return false;
    }
}
