/*
 * Supplies the fixed database table names through read-only properties, so callers can build
 * queries without repeating the literals.
 */
using System.Data.SqlClient;


//data connector entities
namespace utils
{
    public class entities
    {
        //table names in DB
        private string tableUsers = "users";
        private string tablePosts = "posts";

        private string tableCatagories = "catagory";

        public string userTable
        {
            get
            {
                return tableUsers;
            }
        }


        public string postTable
        {
            get
            {
                return tablePosts;
            }
        }

        /// <summary>
        /// Returns the "catagory" table name, not a users table.
        /// </summary>
        public string userCatagories
        {
            get
            {
                return tableCatagories;
            }
        }
        




    }
}
