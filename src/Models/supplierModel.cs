/*
 * Defines the SQLite suppliers table; id is a primary key without autoincrement, so rows keep the
 * id given at insert and a repeated id is rejected.
 */
using SQLite;

namespace PelsaVo.Models
{
    public class supplierModel
    {
        [PrimaryKey]
        public int id { get; set; }
        public string activation_code { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string logo { get; set; }
        public string deleted_at { get; set; }
        public string updated_at { get; set; }
        public string created_at { get; set; }
        public string subscription { get; set; }
    }
}
