/*
 * SQLite table of survey text, with its status kept in processedData.
 */
using SQLite;

namespace PelsaVo.Models
{
    public class surveyModel
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string surveyData { get; set; }
        public string processedData { get; set; }
    }
}
