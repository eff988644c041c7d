/*
 * Shows the surveys held in the local database as a list and lets the user send them all, email
 * one as a report, or delete one. populateList rebuilds the shared listOfSurveysUnsent from
 * App.Database, reading each survey's JSON for its postcode and start date, and rebinds the list
 * view. It runs each time the page appears, after a send that returns 0, and after a delete. The
 * report and delete handlers find their survey by the ID bound to the tapped menu item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel.Communication;
using Newtonsoft.Json.Linq;

namespace PelsaVo
{
    public partial class UnsentSurveys : ContentPage
    {
        /// <summary>
        /// Cleared and refilled in place by populateList, so this same instance is what the list
        /// view is bound to.
        /// </summary>
        public List<Models.unsentSurveyList> listOfSurveysUnsent = new List<Models.unsentSurveyList>();

        public UnsentSurveys()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Declared async void, so callers continue before the database read and rebinding have
        /// finished.
        /// </summary>
        private async void populateList()
        {
            try
            {

                // ii counts the loop passes and doubles as the index into mySurveys; after the
                // loop it equals the survey count, so ii > 0 means at least one stored survey.
                int ii = 0;
                listOfSurveysUnsent.Clear();

                List<Models.surveyModel> mySurveys = await App.Database.GetSurveyItemsAsync("");

                foreach (var survey in mySurveys)
                {
                    // If surveyData is not valid JSON or lacks a key read below, an exception
                    // jumps to the alert, leaving the list partly filled and the button text as it
                    // was.
                    JObject theSurveyData = JObject.Parse(survey.surveyData);

                    listOfSurveysUnsent.Add(new Models.unsentSurveyList()
                    {
                        ID = mySurveys[ii].ID,
                        postcode = "Postcode: " + theSurveyData["postcode"].ToString(),
                        datestarted = "Undertaken: " + theSurveyData["survey_start_date"].ToString()
                    });

                    ii += 1;
                }


                if (ii > 0)
                {
                    buttonSendSurveys.Text = "Tap Here To Send Unsent Surveys";
                    // Nulling first makes the view pick up the refilled list, because reassigning
                    // the same List instance may not refresh it and List raises no change events.
                    SurveyList.ItemsSource = null;
                    SurveyList.ItemsSource = listOfSurveysUnsent;
                }
                else
                {
                    buttonSendSurveys.Text = "All Surveys have been sent :)";
                    SurveyList.ItemsSource = null;
                }

                // Asks the scroll view to remeasure now that the list content has changed size.
                unsentScrollView.InvalidateMeasure();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops", "Something went wrong! [" + ex.Message + "]", "OK");
            }
        }

        async void Handle_Send_Clicked(object sender, System.EventArgs e)
        {
            buttonSendSurveys.IsEnabled = false;

            // Only result 0 reloads the list; 1, 2 and 999 show alerts, and any other value shows
            // nothing.
            int theResult = await App.SendSurveys();

            switch (theResult)
            {
                case 0:
                    {
                        populateList();
                        break;
                    }
                case 1:
                    {
                        await DisplayAlert("Oops", "Something went wrong!", "OK");
                        break;
                    }
                case 2:
                    {
                        await DisplayAlert("Oops", "You need to be connected to the Internet to Send Data!", "OK");
                        break;
                    }
                case 999:
                    {
                        await DisplayAlert("Oops", "Sorry - Your Provider has removed your account! Your surveys were sent.", "OK");
                        break;
                    }
            }

            // Runs whatever the send result was, before the button is enabled again.
            if (App.subscribed == "on")
            {
                await App.GetJobs();
            }

            buttonSendSurveys.IsEnabled = true;
        }

        async void Handle_Report_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var answer = await DisplayAlert("Report Survey", "If you are having trouble sending this survey, click 'Report' to send it to us via eMail. We may need to contact you via your email address to fully solve the issue - we will not retain or use this email address for any other purposes.", "Report", "Cancel");

                if (answer)
                {
                    if (Email.Default.IsComposeSupported)
                    {
                        // The menu item's BindingContext is the row's unsentSurveyList, which
                        // carries the database ID.
                        var surveyItem = (sender as MenuItem).BindingContext as Models.unsentSurveyList;

                        string dataToEmail = "";
                        List<Models.surveyModel> mySurveys = await App.Database.GetSurveyItemsAsync("");

                        // Linear scan by ID; if nothing matches, dataToEmail stays empty and the
                        // email is still composed.
                        foreach (var survey in mySurveys)
                        {
                            if (survey.ID == surveyItem.ID)
                            {
                                dataToEmail = survey.surveyData;
                                break;
                            }
                        }

                        var message = new EmailMessage
                        {
                            Subject = "Advice Tool Survey Report",
                            Body = "PLEASE DO NOT CHANGE THE FOLLOWING DATA          [" + dataToEmail + "]",
                            BodyFormat = EmailBodyFormat.PlainText,
                            To = new List<string> { "info@surveysupport.example" }
                        };

                        // After the compose call the handler returns at once, so the alerts below
                        // are not reached.
                        await Email.Default.ComposeAsync(message);
                        return;

                    }
                    else
                    {
                        await DisplayAlert("Sorry...", "Cannot send emails from this device! (1)", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", "An error occurred whilst trying to send your report [" + ex.Message + "]", "OK");
            }
        }

        async void Handle_Delete_Clicked(object sender, System.EventArgs e)
        {
            var answer = await DisplayAlert("Are you sure?", "This Survey has NOT been sent, are you sure you want to permanently delete it?", "Yes", "No");

            if (answer)
            {
                var surveyItem = (sender as MenuItem).BindingContext as Models.unsentSurveyList;

                // The row is deleted by ID, then the list is rebuilt without waiting for
                // populateList to finish.
                await App.Database.DeleteSurvey(surveyItem.ID);
                populateList();
            }
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads on every appearance, so changes made elsewhere in the app show up when returning
        /// to this page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            populateList();
        }

    }
}
