/*
 * Plain class with an ID, postcode and start date as text, and no SQLite attributes.
 */
namespace PelsaVo.Models
{
    public class unsentSurveyList
    {
        public int ID { get; set; }
        public string postcode { get; set; }
        public string datestarted { get; set; }
    }
}
