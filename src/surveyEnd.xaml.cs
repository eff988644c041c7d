/*
 * Builds a JSON record of the finished survey from values held on App, saves it to the local
 * database, removes the finished job and, when subscribed, fetches more jobs. The constructor
 * starts the save and scales the fonts to the page height. The exit button clears the hotspot list
 * and returns to the root page, while the hardware back button is swallowed.
 */
using System;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelsaVo;

namespace PelsaVo;

public partial class surveyEnd : ContentPage
{
    /// <summary>
    /// JObject.Add throws on a duplicate key, so StoreData must run only once per page instance.
    /// </summary>
    JObject oJsonObject = new JObject();
    public surveyEnd()
    {
        InitializeComponent();

        exitSurvey.IsEnabled = true;

        this.SizeChanged += (object sender, EventArgs args) =>
        {
            if (this.Height > 0)
            {
                // Each font is a twentieth of the page height, so a height of 800 gives size 40.
                Title.FontSize = this.Height / 20;
                subTitle.FontSize = this.Height / 20;
                exitSurvey.FontSize = this.Height / 20;
            }
        };

        // StoreData is not awaited, so the constructor returns before saving finishes, and
        // failures appear only through the alert in its catch.
        StoreData();
    }

    async void StoreData()
    {
        try
        {
            // Store Local JSON Result Set Data
            oJsonObject.Add("job_id", App.selectedJob);
            oJsonObject.Add("external_job_id", App.selectedExternal_Job_ID);
            oJsonObject.Add("supplier_id", App.selectedProvider);
            oJsonObject.Add("device_uuid", App.device_uuid);
            oJsonObject.Add("postcode", App.surveyPostcode);
            oJsonObject.Add("installer_id", App.installerID);
            oJsonObject.Add("survey_start_date", App.survey_start_date);
            oJsonObject.Add("survey_end_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            oJsonObject.Add("mprn", App.MPRN);
            // The three parts are joined with spaces, so empty parts still leave two spaces.
            oJsonObject.Add("mpan1", App.MPAN11 + " " + App.MPAN12 + " " + App.MPAN13);
            oJsonObject.Add("mpan2", App.MPAN21 + " " + App.MPAN22 + " " + App.MPAN23);
            // A non-empty exit reason marks a refused survey with zero consents and no savings or
            // hotspots.
            if (App.reasonExit != "")
            {
                oJsonObject.Add("survey_refused", App.reasonExit);
                oJsonObject.Add("consent_survey", 0);
                oJsonObject.Add("consent_marketing", 0);
            }
            else
            {
                // Specific end survey scenario - nothing recommended (total saving is zero)
                if (App.totalSavings == 0)
                {
                    // Zero savings means nothing was recommended, so consents are forced to 0 and
                    // the email is blank.
                    oJsonObject.Add("consent_marketing", 0);
                    oJsonObject.Add("consent_survey", 0);
                    oJsonObject.Add("customer_email", "");
                }
                else
                {
                    oJsonObject.Add("consent_marketing", App.emailMarketing);
                    oJsonObject.Add("consent_survey", 1);
                    oJsonObject.Add("customer_email", App.emailAddress);
                }

                oJsonObject.Add("total_saving", App.totalSavings);

                // Add hotspot results only if any exist
                if (App.hotSpotList.Count > 0)
                {
                    oJsonObject.Add("hotspot", JToken.FromObject(App.hotSpotList));
                }
            }

            // Any double braces in the serialized text are collapsed to single braces before
            // insertion.
            await App.Database.InsertSurvey(oJsonObject.ToString().Replace("{{", "{").Replace("}}", "}"), "");
            // The job is removed only after the insert succeeds; a failed insert jumps to the
            // alert and keeps the job.
            await App.Database.RemoveJob(App.selectedJob);

            // If subscribed, retrieve any other available jobs
            if (App.subscribed == "on")
            {
                await App.GetJobs();
            }            
        }
        catch (Exception err)
        {
            await DisplayAlert("Oops", "An error occurred generating / saving survey data! [" + err.Message + "]", "OK");
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    async void Handle_Exit_Clicked(object sender, EventArgs e)
    {
        // Disabling the button blocks repeated taps while navigation runs.
        exitSurvey.IsEnabled = false;

        // Exit without hotspot saving data 
        App.hotSpotList.Clear();

        await Navigation.PopToRootAsync();

        exitSurvey.IsEnabled = true;
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the back press, so the exit button is the only way out.
        return true;
    }
}
