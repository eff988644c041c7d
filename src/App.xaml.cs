using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelsaVo.Data;

namespace PelsaVo;

public partial class App : Application
{
    /// <summary>
    /// The provider's API. By default the API stand-in on this machine's loopback.
    /// </summary>
    public static string ApiBaseAddress = "http://127.0.0.1:5080/api/";

    static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    static surveyDatabase database;

    public static bool appLoaded = false;
    public static bool isbuttonpressed = false;

    // Device and installer, from the activation or the database.
    public static string device_uuid = "";
    public static string installerID = "";
    public static string installerName = "";
    public static string resetEmail = "";
    public static string subscribed = "";
    public static string passwordResetCode = "";

    // The job and supplier the survey is for.
    public static int selectedJob = 0;
    public static int selectedProvider = 0;
    public static string selectedExternal_Job_ID = "";
    public static string supplierLogo = "";
    public static string jobPostcode = "";
    public static string jobMPRN = "";
    public static string jobMPAN11 = "";
    public static string jobMPAN12 = "";
    public static string jobMPAN13 = "";
    public static string jobMPAN21 = "";
    public static string jobMPAN22 = "";
    public static string jobMPAN23 = "";

    // The survey's answers.
    public static string survey_start_date = "";
    public static string surveyPostcode = "";
    public static string MPRN = "";
    public static string MPAN11 = "";
    public static string MPAN12 = "";
    public static string MPAN13 = "";
    public static string MPAN21 = "";
    public static string MPAN22 = "";
    public static string MPAN23 = "";
    public static string reasonExit = "";
    public static string emailAddress = "";
    public static int emailMarketing = 0;
    public static double totalSavings = 0;
    public static List<hotspotData> hotSpotList = new List<hotspotData>();
    public static bool showBedroom = false;
    public static bool showBathroom = false;
    public static bool showLivingroom = false;
    public static bool showKitchen = false;

    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        // loader pushes Welcome, or replaces this page once it knows where the app starts.
        return new Window(new NavigationPage(new loader()));
    }

    public static surveyDatabase Database
    {
        get
        {
            return database ??= new surveyDatabase(Path.Combine(FileSystem.AppDataDirectory, "surveys.db3"));
        }
    }

    public static bool TestConnectivity()
    {
        return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
    }

    /// <summary>
    /// GETs endpoint?query from the API: the body, or a text starting "ERROR " on any failure.
    /// </summary>
    public static async Task<string> GetData(string endpoint, string query)
    {
        try
        {
            string url = ApiBaseAddress + endpoint + (string.IsNullOrEmpty(query) ? "" : "?" + query);
            using HttpResponseMessage response = await httpClient.GetAsync(url);
            return await ReadAnswer(response);
        }
        catch (Exception ex)
        {
            return "ERROR " + ex.Message;
        }
    }

    /// <summary>
    /// POSTs the JSON to endpoint: the body, or a text starting "ERROR " on any failure.
    /// </summary>
    public static async Task<string> PostData(string endpoint, string json)
    {
        try
        {
            using StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await httpClient.PostAsync(ApiBaseAddress + endpoint, content);
            return await ReadAnswer(response);
        }
        catch (Exception ex)
        {
            return "ERROR " + ex.Message;
        }
    }

    static async Task<string> ReadAnswer(HttpResponseMessage response)
    {
        string body = await response.Content.ReadAsStringAsync();
        return response.IsSuccessStatusCode ? body : "ERROR " + (int)response.StatusCode + " " + body;
    }

    /// <summary>
    /// Sends every stored survey and deletes each one the API took. 0: all sent; 1: one could not
    /// be sent and stays; 2: no Internet; 999: the API no longer knows the installer (the surveys
    /// were still taken).
    /// </summary>
    public static async Task<int> SendSurveys()
    {
        if (!TestConnectivity())
        {
            return 2;
        }

        int result = 0;
        foreach (Models.surveyModel survey in await Database.GetSurveyItemsAsync(""))
        {
            string answer = await PostData("survey", survey.surveyData);
            if (answer.StartsWith("ERROR ", StringComparison.Ordinal))
            {
                result = 1;
                continue;
            }

            await Database.DeleteSurvey(survey.ID);
            if (JObject.Parse(answer)["data"]?["installer_known"]?.Value<bool>() == false && result != 1)
            {
                result = 999;
            }
        }
        return result;
    }

    /// <summary>
    /// Fetches this installer's jobs and stores each one whose survey is not queued here: the
    /// count of jobs added or changed, 0 when offline or on an error.
    /// </summary>
    public static async Task<int> GetJobs()
    {
        if (!TestConnectivity())
        {
            return 0;
        }

        // The API lists a job until its survey arrives, so a job finished here stays removed while
        // its survey is queued. Read before the fetch: a survey gone by then has reached the API.
        List<string> queued = (await Database.GetSurveyItemsAsync("")).ConvertAll(s => JObject.Parse(s.surveyData)["external_job_id"]?.ToString());

        string answer = await GetData("jobs", "installer_id=" + Uri.EscapeDataString(installerID) + "&device_uuid=" + Uri.EscapeDataString(device_uuid));
        if (answer.StartsWith("ERROR ", StringComparison.Ordinal))
        {
            return 0;
        }

        List<Models.jobModel> stored = await Database.GetJobItemsAsync();
        int count = 0;
        foreach (Models.jsonJobItem job in JsonConvert.DeserializeObject<Models.jsonJob>(answer).Data ?? [])
        {
            if (queued.Contains(job.JobID))
            {
                continue;
            }
            Models.jobModel known = stored.Find(j => j.job_id == job.JobID);
            if (known == null || (known.name, known.address, known.postcode, known.mprn, known.mpan1, known.mpan2, known.appointment_date, known.appointment_time)
                != (job.Name, job.Address, job.Postcode, job.Mprn, job.Mpan1, job.Mpan2, job.AppointmentDate, job.AppointmentTime))
            {
                count++;
            }
            await Database.UpdateJob(installerID, job.JobID, job.Name, job.Address, job.ProviderID, job.Mprn, job.Mpan1, job.Mpan2, job.AppointmentDate, job.AppointmentTime, job.Postcode);
        }
        return count;
    }
}
