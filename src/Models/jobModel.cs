/*
 * Defines the SQLite jobs table: id is a local autoincrement key, while job_id holds the job
 * identifier that UpdateJob matches on. Appointment date and time are kept as text.
 */
using SQLite;

namespace PelsaVo.Models
{
    public class jobModel
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string job_id { get; set; }
        public string provider_id { get; set; }
        public string installer_id { get; set; }
        public string mprn { get; set; }
        public string mpan1 { get; set; }
        public string mpan2 { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public string name { get; set; }
        public string appointment_date { get; set; }
        public string appointment_time { get; set; }
    }
}
