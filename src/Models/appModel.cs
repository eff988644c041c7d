/*
 * Defines the SQLite table for device registration and account fields; ID autoincrements, and the
 * passwordResetCode column added by DBUpgrade has no property here.
 */
using SQLite;

namespace PelsaVo.Models
{
    public class appModel
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string deviceServerID { get; set; }
        public string deviceGUID { get; set; }
        public string userID { get; set; }
        public string userName { get; set; }
        public string appBorn { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string subscription { get; set; }
    }
}
