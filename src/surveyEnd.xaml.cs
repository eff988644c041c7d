using System;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelsaVo;

namespace PelsaVo;

public partial class surveyEnd : ContentPage
{
    JObject oJasonObject = new JObject();
    public surveyEnd()
    {
        InitializeComponent();

        exitSurvey.IsEnabled = true;

        this.SizeChanged += (object sender, EventArgs args) =>
        {
            if (this.Height > 0)
            {
                // Fonts scale with page height, e.g. 800 gives 40. The check skips the zero or
                // negative height reported before layout.
                Title.FontSize = this.Height / 20;
                subTitle.FontSize = this.Height / 20;
                exitSurvey.FontSize = this.Height / 20;
            }
        };

        StoreData();
    }

    /// <summary>
    /// async void: runs from the constructor without being awaited, so the page shows and Finish
    /// can be pressed while saving is still in progress. Failures surface only through the alert
    /// below.
    /// </summary>
    async void StoreData()
    {
        try
        {
            // Store Local JSON Result Set Data
            oJasonObject.Add("job_id", App.selectedJob);
            oJasonObject.Add("external_job_id", App.selectedExternal_Job_ID);
            oJasonObject.Add("supplier_id", App.selectedProvider);
            oJasonObject.Add("device_uuid", App.device_uuid);
            oJasonObject.Add("postcode", App.surveyPostcode);
            oJasonObject.Add("installer_id", App.installerID);
            oJasonObject.Add("survey_start_date", App.survey_start_date);
            oJasonObject.Add("survey_end_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            oJasonObject.Add("mprn", App.MPRN);
            // MPAN parts are joined with single spaces; empty parts still leave the spaces, e.g. "
            // " when all three are blank.
            oJasonObject.Add("mpan1", App.MPAN11 + " " + App.MPAN12 + " " + App.MPAN13);
            oJasonObject.Add("mpan2", App.MPAN21 + " " + App.MPAN22 + " " + App.MPAN23);
            // A non-empty exit reason marks a refused survey: both consents are 0, and no email,
            // saving or hotspots are stored.
            if (App.reasonExit != "")
            {
                oJasonObject.Add("survey_refused", App.reasonExit);
                oJasonObject.Add("consent_survey", 0);
                oJasonObject.Add("consent_marketing", 0);
            }
            else
            {
                // Specific end survey scenario - nothing recommended (total saving is zero)
                if (App.totalSavings == 0)
                {
                    oJasonObject.Add("consent_marketing", 0);
                    oJasonObject.Add("consent_survey", 0);
                    oJasonObject.Add("customer_email", "");
                }
                else
                {
                    oJasonObject.Add("consent_marketing", App.emailMarketing);
                    oJasonObject.Add("consent_survey", 1);
                    oJasonObject.Add("customer_email", App.emailAddress);
                }

                oJasonObject.Add("total_saving", App.totalSavings);

                // Add hotspot results only if any exist
                if (App.hotSpotList.Count > 0)
                {
                    oJasonObject.Add("hotspot", JToken.FromObject(App.hotSpotList));
                }
            }

            // Stored before the job is removed, so if the insert throws, the catch skips removal
            // and the job stays on the device.
            await App.Database.InsertSurvey(oJasonObject.ToString().Replace("{{", "{").Replace("}}", "}"), "");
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
        exitSurvey.IsEnabled = false;

        // Exit without hotspot saving data 
        App.hotSpotList.Clear();

        // Hotspots are cleared before popping so the next survey starts with an empty list.
        await Navigation.PopToRootAsync();

        exitSurvey.IsEnabled = true;
    }

    /// <summary>
    /// Returning true swallows the hardware back button, so Finish is the only way out of this
    /// page.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
