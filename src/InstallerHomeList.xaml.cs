/*
 * Runs an installer's home page in one of two modes, chosen by the shared App.subscribed flag.
 * When the flag is "on" the page lists stored jobs with a blank-survey row on top; otherwise it
 * lists stored suppliers. Each time the page appears it clears the shared survey and job fields on
 * App, uploads pending surveys and fills the visible list from the local database. Selecting a row
 * copies that job's or supplier's details into static App fields before a survey page is pushed. A
 * connectivity handler keeps an offline banner in step and is attached while the page is showing.
 */
using SQLite;
using System.Net.Http;
using System.Xml.Serialization;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Platform;
using Newtonsoft.Json;
using PelsaVo.Models;
using Mopups.Services;

namespace PelsaVo;

public partial class InstallerHomeList : ContentPage
{
    
    public object HomeHeading { get; }

    public InstallerHomeList()
	{
        InitializeComponent();

		// The toolbar is built once per page instance from the flag's value at construction.
		// OnAppearing checks the flag again, but only to choose which list to fill.
		if (App.subscribed == "on")
		{
			ListTitle.Text = "Your Jobs";
			Suppliers.IsVisible = false;
			Jobs.IsVisible = true;

			ToolbarItem refreshTLI = new ToolbarItem
			{
				Text = "Refresh Jobs",
				Command = new Command(refreshJobsHandler)
			};

			ToolbarItem startTLI = new ToolbarItem
			{
				Text = "Start Survey",
				Command = new Command(startSurveyHandler)
			};

			ToolbarItems.Add(refreshTLI);
			ToolbarItems.Add(startTLI);
		}
		else
		{
			ToolbarItem startTLI = new ToolbarItem
			{
				Text = "Start New Survey",
				Command = new Command(startSurveyHandler)
			};

			ToolbarItems.Add(startTLI);
		}
    }

    protected override async void OnAppearing()
    {

		base.OnAppearing();

		// The banner starts from a one-off check. After that, Connectivity_ConnectivityChanged
		// keeps it updated.
		networkAvailability.IsVisible = !App.TestConnectivity();

        // Every return to this page clears the job, meter and survey values, so nothing carries
        // over from a finished survey.
        resetVars();


		// Attach the network change event handler
		Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

		// Pending surveys are sent before the list loads. populateJobs and populateList are async
		// void, so OnAppearing does not wait for the list to finish filling.
		await App.SendSurveys();

		if (App.subscribed == "on")
		{
			populateJobs();
			Jobs.RefreshCommand = new Command(() =>
			{
				refreshList();
			});
		}
		else
		{
			populateList();
		}
    }

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

		// Detach the network change event handler
		Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
	}

	private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
	{
		// Handle network connectivity changes here
		if (e.NetworkAccess == NetworkAccess.Internet)
		{
			// Internet connection is available
			networkAvailability.IsVisible = false;
		}
		else
		{
			// No internet connection
			networkAvailability.IsVisible = true;
		}
	}

	private async void populateJobs()
    {

        try
        {
			Jobs.ItemsSource = null;

            List<jobModel> listOJobs = await App.Database.GetJobItemsAsync();

			foreach (var job in listOJobs)
			{
				// Only dates of exactly eight characters in yyyyMMdd form are changed. Today's
				// date shows as "Today" and any other is reordered to dd/MM/yyyy. Values of other
				// lengths are shown as stored.
				if (job.appointment_date != "" && job.appointment_date.Length == 8)
				{
					if (job.appointment_date == DateTime.Now.ToString("yyyyMMdd"))
					{
						job.appointment_date = "Today";
					}
					else
					{
						job.appointment_date = job.appointment_date.Substring(6, 2) + "/" + job.appointment_date.Substring(4, 2) + "/" + job.appointment_date.Substring(0, 4);
					}
				}			
			}

			// Add Blank Survey option
			var jobZero = new jobModel();
			// Id 0 marks the blank-survey row. Handle_JobSelected copies no job details for it,
			// Handle_VOID_Job_Clicked refuses it, and startSurveyHandler asks for a supplier when
			// App.selectedJob is 0.
			jobZero.id = 0;
			jobZero.job_id = "Tap Here to Undertake a Blank Survey";
			jobZero.name = "Always select the Job from below if you can find it!";
			jobZero.address = "";
			jobZero.appointment_date = "";
			jobZero.appointment_time = "";
			listOJobs.Insert(0, jobZero);

			// The list is hidden while its source is replaced and rebound, then shown again.
			Jobs.IsVisible = false;
			Jobs.ItemsSource = listOJobs;

			UpdateJobListView(Jobs);

			Jobs.IsVisible = true;

			// Row 0 is the blank-survey entry, so the list always starts with that row selected.
			Jobs.SelectedItem = (Jobs.ItemsSource as List<jobModel>)[0];
			listScrollView.InvalidateMeasure();
		}
        catch (Exception e)
        {
            await DisplayAlert("Oops!", "Error iHome (1) " + e.Message, "OK");
        }
    }
	/// <summary>
	/// Setting ItemsSource to null and then back to the same list makes the ListView rebuild every
	/// row, so the rewritten date labels are shown.
	/// </summary>
	private void UpdateJobListView(ListView listview)
	{
		// After repopulating the ItemsSource, update the labels
		var currentItemsSource = listview.ItemsSource;
		listview.ItemsSource = null;
		listview.ItemsSource = currentItemsSource;
	}

    private async void populateList()
    {

        try
        {
            List<supplierModel> listOSupplier = await App.Database.GetSupplierItemsAsync();

			Suppliers.ItemsSource = listOSupplier;

			// A pull-to-refresh sends surveys, downloads jobs and reloads suppliers. populateList
			// is not awaited, so IsRefreshing is cleared before the reload finishes.
			Suppliers.RefreshCommand = new Command(async () =>
			{
				Suppliers.IsRefreshing = true;
				await App.SendSurveys();
				await App.GetJobs();
				populateList();
				Suppliers.IsRefreshing = false;
			});

			Suppliers.ItemsSource = listOSupplier;
        }
        catch (Exception e)
        {
            await DisplayAlert("Oops!", "Error iHome (1) " + e.Message, "OK");
        }
    }


    /// <summary>
    /// Empties every survey and job field on App and sets selectedJob to 0. selectedProvider and
    /// supplierLogo are left unchanged.
    /// </summary>
    private void resetVars()
    {
		App.surveyPostcode = "";
		App.MPRN = "";
		App.MPAN11 = "";
		App.MPAN12 = "";
		App.MPAN13 = "";

		App.MPAN21 = "";
		App.MPAN22 = "";
		App.MPAN23 = "";


		App.survey_start_date = "";
		App.reasonExit = "";
		App.totalSavings = 0.0;
		App.emailAddress = "";

		App.selectedJob = 0;
		App.selectedExternal_Job_ID = "";
		App.jobPostcode = "";
		App.jobMPRN = "";
		App.jobMPAN11 = "";
		App.jobMPAN12 = "";
		App.jobMPAN13 = "";

		App.jobMPAN21 = "";
		App.jobMPAN22 = "";
		App.jobMPAN23 = "";
    }
    private void refreshJobsHandler()
    {
		refreshList();
    }

	private async void refreshList()
    {

		Jobs.IsRefreshing = true;

		await App.SendSurveys();

		// GetJobs returns how many jobs were added or updated, and the alert appears only when
		// that count is above zero.
		int newJobsCount = await App.GetJobs();

		if (newJobsCount > 0)
		{
			await DisplayAlert("Jobs", newJobsCount.ToString() + " Job(s) have been added or updated!", "OK");
		}
	    
		populateJobs();

		Jobs.IsRefreshing = false;
    }

    private async void startSurveyHandler()
    {

		if (App.subscribed == "on")
		{
			if (Jobs.SelectedItem != null)
			{

				// A selectedJob of 0 means the blank survey, so a supplier must be chosen here.
				// With exactly one supplier its id is used without a prompt, and supplierLogo is
				// not set on that path.
				if (App.selectedJob == 0)
				{

					List<string> chooseName = new List<string>();

					List<supplierModel> sList = await App.Database.GetSupplierItemsAsync();

					int supCount = 0;
					int selId = 0;
					foreach (supplierModel s in sList)
					{
						chooseName.Add(s.name);

						selId = s.id;
						supCount++;
					}

					if (supCount == 1)
					{
						App.selectedProvider = selId;
					}
					else
					{

						// The chosen name is matched against every supplier without stopping
						// early. If two suppliers share a name, the last one wins.
						string sAction = await DisplayActionSheet("For Which Supplier?", "Cancel", null, chooseName.ToArray());
						if (sAction != "Cancel")
						{
							foreach (supplierModel s in sList)
							{
								if (s.name == sAction)
								{
									App.selectedProvider = s.id;
									App.supplierLogo = s.logo;
								}
							}
						}
						else
						{
							return;
						}
					}
				}

				// The start time is local time formatted as "yyyy-MM-dd HH:mm:ss".
				App.survey_start_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				// The handler is detached before the push. The later OnDisappearing detach then
				// does nothing, because removing a handler that is not attached has no effect.
				// PushAsync is not awaited.
				Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
				Navigation.PushAsync(new surveyPage1());
			}
			else
			{

				await DisplayAlert("Select Job", "Please select a Job from the list", "OK");
			}
		}
		else
		{

			// Handle_ItemSelected has already stored the supplier's id and logo, so only the start
			// time is set here.
			if (Suppliers.SelectedItem != null)
			{
				App.survey_start_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
				Navigation.PushAsync(new surveyPage1());
			}
			else
			{

				await DisplayAlert("Select Supplier", "Please select a Supplier from the list", "OK");
			}
		}


    }

	private async void Handle_Remove_Supplier_Clicked(object sender, EventArgs e)
	{
		if (await DisplayAlert("Are you sure?", "Are you sure you want to permanently remove this Supplier from further Surveys?", "Yes", "No")) // if user taps Yes
		{
			var selectedSupplier = (sender as MenuItem).BindingContext as supplierModel;

			// After the deletion, the subscription flag is recalculated from the suppliers that
			// are still subscribed and saved for this installer. The list is then reloaded.
			await App.Database.DeleteSupplier(selectedSupplier.id);

			List<supplierModel> subscribedList = await App.Database.SubscribedSuppliers();

			if (subscribedList.Count > 0)
			{
				App.Database.UpdateDeviceSubscription(App.installerID, "on");
				App.subscribed = "on";
			}
			else
			{
				App.Database.UpdateDeviceSubscription(App.installerID, "");
				App.subscribed = "";
			}

			populateList();
		}	
	}

	private async void Handle_VOID_Job_Clicked(object sender, EventArgs e)
	{
		var selectedJob = (sender as MenuItem).BindingContext as jobModel;

		// The blank-survey row has id 0 and cannot be voided. The check uses the row whose menu
		// was opened, not the current selection.
		if (selectedJob.id == 0)
		{
			await DisplayAlert("Sorry", "Please select a Job!", "OK");
			return;
		}
		

		// The anonymous object becomes the JSON survey record. A provider_id that is not numeric
		// becomes 0, both dates are the current time, and the savings are the text "0".
		var VOIDJob = new
		{
			jobId = selectedJob.id,
			external_job_id = selectedJob.job_id,
			provider_id = int.TryParse(selectedJob.provider_id, out int providerID) ? providerID : 0,
			device_uuid = App.device_uuid,
			postcode = selectedJob.postcode,
			installer_id = App.installerID,
			survey_start_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
			survey_end_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
			mprn = selectedJob.mprn,
			mpan1 = selectedJob.mpan1,
			mpan2 = selectedJob.mpan2,
			reasonExit = "VOID",
			speSavings = "0",
			saSavings = "0"
		};

		if (await DisplayAlert("Are you sure?", "Are you sure you want to VOID Job " + VOIDJob.external_job_id + " at " + VOIDJob.postcode + "?", "Yes", "No")) // if user taps Yes
		{

			// Save to local survey DB
			string jsonData = JsonConvert.SerializeObject(VOIDJob);

			// The record is stored first, then the job is removed, then surveys are sent. This
			// order keeps the VOID record in the local survey store before the job disappears.
			await App.Database.InsertSurvey(jsonData, "");

			// Remove from Job list

			await App.Database.RemoveJob(selectedJob.id);

			// Send to server

			await App.SendSurveys();

			// refreshList sends surveys again, downloads jobs and rebuilds the list, so the voided
			// job no longer appears.
			refreshList();
		}
	}

	private async void Handle_JobSelected(object sender, SelectedItemChangedEventArgs e)
	{

		if (sender != null)
		{
			var selectedValue = ((ListView)sender).SelectedItem as jobModel;

			if (selectedValue != null)
			{
				// The job fields are cleared first, so none is left over from an earlier selection,
				// and choosing the blank-survey row leaves them all empty.
				resetVars();
				App.selectedJob = selectedValue.id;
				if (selectedValue.id > 0)
				{
					List<supplierModel> listOSupplier = await App.Database.GetSupplierItemsAsync();

					// provider_id is stored as text; one that is empty or not numeric gives 0, no
					// supplier.
					int.TryParse(selectedValue.provider_id, out int providerID);
					foreach (supplierModel supp in listOSupplier)
					{
						if (supp.id == providerID)
						{
							App.supplierLogo = supp.logo;
							break;
						}
					}

					App.selectedExternal_Job_ID = selectedValue.job_id;
					App.selectedProvider = providerID;
					// Spaces are removed from the postcode, and a null postcode becomes an empty
					// string.
					App.jobPostcode = selectedValue.postcode?.Replace(" ", "") ?? "";
					App.jobMPRN = selectedValue.mprn;

					// mpan1 is split 2/3/3 into the three short fields, for example "12345678"
					// becomes "12", "345", "678". Shorter or missing values leave the fields empty.
					if (selectedValue.mpan1?.Length >= 8)
					{
						App.jobMPAN11 = selectedValue.mpan1.Substring(0, 2);
						App.jobMPAN12 = selectedValue.mpan1.Substring(2, 3);
						App.jobMPAN13 = selectedValue.mpan1.Substring(5, 3);
					}

					// mpan2 is split 2/8/3. For example, "1234567890123" becomes "12", "34567890"
					// and "123". Values shorter than 13 characters leave the fields empty.
					if (selectedValue.mpan2?.Length >= 13)
					{
						App.jobMPAN21 = selectedValue.mpan2.Substring(0, 2);
						App.jobMPAN22 = selectedValue.mpan2.Substring(2, 8);
						App.jobMPAN23 = selectedValue.mpan2.Substring(10, 3);
					}
				}
			}
		}
	}

	/// <summary>
	/// In supplier mode, selecting a row stores that supplier's id and logo for the survey that
	/// follows.
	/// </summary>
	private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)

	{
		if (sender != null)
		{
			var selectedValue = ((ListView)sender).SelectedItem as supplierModel;
			if (selectedValue != null)
			{

				App.selectedProvider = selectedValue.id;
				App.supplierLogo = selectedValue.logo;
			}
		}
	}
}
