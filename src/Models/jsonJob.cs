/*
 * Maps a job list response: jsonJob holds a message and an array of jsonJobItem, each field tied
 * by JsonProperty to its snake_case JSON key. The item fields line up with UpdateJob's parameters.
 * Appointment date and time stay strings, as the jobModel columns are.
 */
using Newtonsoft.Json;

namespace PelsaVo.Models
{
    public class jsonJob
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public jsonJobItem[] Data { get; set; }
    }
    public class jsonJobItem
    {
        /// <summary>
        /// Distinct from JobID, which is the value UpdateJob matches jobs on; UpdateJob has no
        /// parameter for this long.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("job_id")]
        public string JobID { get; set; }

        [JsonProperty("provider_id")]
        public string ProviderID { get; set; }

        [JsonProperty("installer_id")]
        public string InstallerID { get; set; }

        [JsonProperty("mprn")]
        public string Mprn { get; set; }

        [JsonProperty("mpan1")]
        public string Mpan1 { get; set; }

        [JsonProperty("mpan2")]
        public string Mpan2 { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("appointment_date")]
        public string AppointmentDate { get; set; }

        [JsonProperty("appointment_time")]
        public string AppointmentTime { get; set; }
    }
}
