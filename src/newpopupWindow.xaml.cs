using System;
using Microsoft.Maui.Controls;
using Mopups.Services;
using Microsoft.Maui.Devices;
using Mopups.Animations;
using Microsoft.Maui.Graphics;
using Mopups.Enums;
using Mopups.Pages;
using Microsoft.Maui.Animations;


namespace PelsaVo;

public partial class newpopupWindow : PopupPage
{
    //Local variables
    private int roomSelected;
    private string yesAdvice;
    private string yesAdviceTitle;
    private string noAdvice;
    private string noAdviceTitle;
    /// <summary>
    /// This value is stored but never read here; savings per answer come from App.hotSpotList.
    /// </summary>
    private double savings;
    private int roomID;
    private int hotspotID;


    /// <summary>
    /// Without a room, roomSelected keeps its default of 0, so this popup acts as a room popup, and
    /// no font-size resize handler is attached.
    /// </summary>
    public newpopupWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Values of 0 and above mark a room question that changes the savings total. Values below zero
    /// mark the marketing-email question.
    /// </summary>
    public newpopupWindow(int room)
    {
        InitializeComponent();

        //Set the text font sizes when the popup window size changes - different for each device
        this.SizeChanged += (object sender, EventArgs args) =>
        {
			//Do not perform size change operation when initialising, because the layout is being updated (blank screen).
            if(this.Height > 0)
			{
				//Set the title and question font sizes
				if (room >= 0)
				{
                    // Android uses larger fractions of the popup height for the text than other
                    // platforms. Example: a height of 600 gives a 30 title and 24 question on
                    // Android, but 24 and 20 elsewhere.
                    if (DeviceInfo.Current.Platform == DevicePlatform.Android)
					{
                        popupTitle.FontSize = this.Height / 20;
                        popupLabel.FontSize = this.Height / 25;
					}
					else
					{
                        popupTitle.FontSize = this.Height / 25;
                        popupLabel.FontSize = this.Height / 30;
					}

                }
				//Set the title and question font sizes for non-Hotspot popup windows
				else
				{
					// Popups that are not about a room always use the larger ratios, whatever the
					// platform.
					popupTitle.FontSize = this.Height / 20;
					popupLabel.FontSize = this.Height / 25;
				}

				//Set the button text font sizes for all popup windows
				button1.FontSize = this.Height / 25;
				// The buttons share one size, height/25, so their text stays in step across the
				// row.
				button2.FontSize = this.Height / 25;
				button3.FontSize = this.Height / 25;
				closePopup.FontSize = this.Height / 25;
			}
        };

        //Store the room selected (from 0 to 9 indexed from zero) - if -1 this is not a
        //hotspot popup window, and therefore does not need to acknowledge room selections
        roomSelected = room;
    }

    //Set the title and the description within the popup window
    public void SetDescription(string descriptionTitle, string Description)
    {
        popupTitle.Text = descriptionTitle;
        popupLabel.Text = Description;
    }

    //Set the advice associated with a "yes" answer
    public void SetYesAdvice(string adviceTitle, string Advice)
    {
        //Make the yes advice and title local variables
        yesAdvice = Advice;
        yesAdviceTitle = adviceTitle;
    }

    //Set the advice associated with a "no" answer
    public void SetNoAdvice(string adviceTitle, string Advice)
    {
        //Make the no advice and title local variables
        noAdvice = Advice;
        noAdviceTitle = adviceTitle;
    }

    //Sets the savings associated with the hotspot popup
    public void SetSaving(double saving)
    {
        //Make the savings a local variable
        savings = saving;
    }

    //Set the room number associated with a hotspot
    public void SetRoom(int roomIndex)
    {
        //Make the room number local
        roomID = roomIndex;
    }

    //Set the hotspot number associated with a room
    public void SetHotspotID(int hotspotIndex)
    {
        //Make the hotspot number local
        hotspotID = hotspotIndex;
    }

    //Set the buttons to the left, middle, and right
    public void SetButtons(string buttonOne, string buttonTwo, string buttonThree)
    {
        //Set the first button
        button1.Text = buttonOne;

        //Clear any text boxes between the left and right if buttonTwo is null,
        //and display the first and third buttons only
        if(!string.IsNullOrEmpty(buttonTwo))
        {
            button2.Text = buttonTwo;
            // Visibility is set again every time, because buttons hidden by an earlier call or the
            // XAML default stay hidden otherwise.
            button2.IsVisible = true;                
        }
        //To disable the middle button
        else
        {
            // A null or empty label hides the button, leaving only the buttons that have text.
            button2.IsVisible = false;
        }

        //Assign text to the third button
        if (!string.IsNullOrEmpty(buttonThree))
        {
            button3.Text = buttonThree;
            button3.IsVisible = true;
        }
        //To disable the button
        else
        {
            button3.IsVisible = false;
        }
    }

    //Function to update the total savings when the user clicks a button
    private void processButtonClick(int index)
    {
        // Any failure is shown in an alert and the popup stays open. An exception after the
        // subtraction but before the addition leaves that saving out of the total.
        try
        {
			//This question is to do with a room popup, so the button selection must update the global total savings variable
			//in App.xaml.cs - subtract the previous saving and select a new one depending on the answer
			if (roomSelected >= 0)
			{
				//Selects the hotspot corresponding to the one previously clicked popup - to ensure the total savings
				//automatically updates with changes to the answers, because the popup page does not store the hotspot
				//number, only the room associated with the hotspot
				for (var i = 0; i < App.hotSpotList.Count; i++)
				{
					// A hotspot is matched on both roomID and roomHotSpotID, as set through
					// SetRoom and SetHotspotID. If nothing matches, the total and the list stay
					// unchanged.
					if (App.hotSpotList[i].roomID == roomID && App.hotSpotList[i].roomHotSpotID == hotspotID)
					{
						//Subtract the previous savings for each possible outcome (button pressed)
						switch (App.hotSpotList[i].hotSpotProcessed)
						{
							//Subtract the saving associated with each button
							case 0:
								// Take back the saving added when this hotspot was last answered,
								// so re-answering replaces it rather than adding to it. Any other
								// stored value, such as one never set to 0, 1 or 2, subtracts
								// nothing.
								App.totalSavings -= App.hotSpotList[i].hotSpotButton0Saving;
								break;

							case 1:
								App.totalSavings -= App.hotSpotList[i].hotSpotButton1Saving;
								break;

							case 2:
								App.totalSavings -= App.hotSpotList[i].hotSpotButton2Saving;
								break;
						}

						//Store the button index as the answer to the question
						App.hotSpotList[i].questionOutcome = index;

						//Add the clicked button saving to the total savings if that button was the answer to the question
						switch (index)
						{
							//Add the saving associated with each button
							case 0:
								// Example: a previous answer of 1 with a saving of 40 and a new
								// answer of 0 with a saving of 65 move the total by -40 then +65,
								// a net +25.
								App.totalSavings += App.hotSpotList[i].hotSpotButton0Saving;
								break;

							case 1:
								App.totalSavings += App.hotSpotList[i].hotSpotButton1Saving;
								break;

							case 2:
								App.totalSavings += App.hotSpotList[i].hotSpotButton2Saving;
								break;
						}

						//Remember the button last processed for this hotspot
						App.hotSpotList[i].hotSpotProcessed = index;

						//Stop the for-loop
						break;
					}
				}
			}
		}
        //Catch all other exceptions thrown by the system
        catch (Exception ex)
        {
            //Display the error to the user
            DisplayAlert("Oops!", "Error (E1-popupWindows) occurred: " + ex.Message, "OK");
        }
    }

    //Processes the close tapped event
    private void Handle_Closed_Tapped(object sender, EventArgs e)
    {
        //Close popup
        MopupService.Instance.PopAllAsync(true);

        //Update the widgets and the total savings if this is a hotspot popup
        if(roomSelected >= 0)
		{
            //Update the widgets after popping the popup
            MessagingCenter.Send<App>((App)Application.Current, "UpdateTotalSaving");
        }
    }

    //Handles popup window actions on the left button being pressed by the user
    private void Handle_One_Clicked(object sender, EventArgs e)
    {
        //Update the total savings
        processButtonClick(0);

        //The advice title and advice title associated with the yes answer is specified by room popup
        //that opens up this popup - see properties of room popups in App.xaml.cs and the function
        //that generates the yes advice and title
        if (roomSelected >= 0)
        {
            // Advice is passed as (text, title) to match the parameter order of
            // setPopupDefaultItems. Swapping them puts the title in the body label.
            setPopupDefaultItems(yesAdvice, yesAdviceTitle);
        }
        //This is a use popup (no hotspot or eownedOrsocial), so store the true response
        //and resolve the function
        else
        {
            //Yes was pressed on a user popup
            App.emailMarketing = 1;
            // Empty strings force the popup to close and the consent refresh to be sent.
            setPopupDefaultItems("", "");
        }
    }

    //Handles popup window actions on the middle button being pressed by the user
    private void Handle_Two_Clicked(object sender, EventArgs e)
    {
        //Update the total savings
        processButtonClick(1);

        //The advice title and advice associated with the no answer is specified by room popup
        //that opens up this popup - see properties of room popups in App.xaml.cs and the function
        //that generates the no advice and title
        if (roomSelected >= 0)
		{
            // If the no advice and title were never set, they are null rather than "", so the
            // advice view opens with empty labels instead of the popup closing.
            setPopupDefaultItems(noAdvice, noAdviceTitle);
        }
        //This is a use popup (no hotspot or eownedOrsocial), so store the false response
        //and resolve the function
        else
        {
            //No was pressed on a user popup
            App.emailMarketing = 0;
            setPopupDefaultItems("", "");
        }
    }

    //Handles popup window actions on the right button being pressed by the user
    private void Handle_Three_Clicked(object sender, EventArgs e)
    {
        //Update the total savings
        processButtonClick(2);

        //Set the email marketing response on the user popup
        //if not resolvable using a yes/no response - hide
        if (roomSelected < 0)
		{
            // -1 records that neither yes nor no was chosen, unlike 1 and 0 from the other two
            // buttons.
            App.emailMarketing = -1;
        }

        //The function to set the next popup values - empty for the none button
        setPopupDefaultItems("", "");
    }

    //Show the advice for the answer, or close the popup window when there is none
    private void setPopupDefaultItems(string setLabelItem, string setTitleItem)
    {
        // Both strings empty means there is no advice to show, so the popup closes. When only one
        // is empty, the advice view is still shown, with a blank title or body.
        if(setLabelItem == "" && setTitleItem == "")
        {
            //Function does not have to process a yes/no answer - close the popup window and return
            MopupService.Instance.PopAllAsync(true);

            //If this was a hotspot popup update the homepage only (widgets updated)
            if (roomSelected >= 0)
            {
                //Update the widgets after popping the popup
                MessagingCenter.Send<App>((App)Application.Current, "UpdateTotalSaving");
            }
            //If this is the user popup window update the widgets and the settings page
            //if email marketing was clicked, and the email button has to be highlighted accordingly
            else
			{
				// Room values below zero mark the marketing-email popup, so the consent view is
				// refreshed instead of the savings total.
				MessagingCenter.Send<App>((App)Application.Current, "UpdateConsent");
			}		

        }
        else
        {
            //Process the title and text
            closePopup.IsVisible = true;
            // All answer buttons are hidden so that the same question cannot be answered again
            // from the advice view. Only Continue remains, and it closes the popup.
            button1.IsVisible = button2.IsVisible = button3.IsVisible = false;
            popupTitle.Text = setTitleItem;
            popupLabel.Text = setLabelItem;
        }   
    }
}
