/*
 * Reads and writes post data in SQL Server through a connection built from the "saathiConnection"
 * configuration entry. Callers open a connection with connectDb and pass it to selectData or
 * insertPostData. The class keeps no state, so closing the connection and any returned reader is
 * left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace utils
{
    public class saathidata
    {
      

        public SqlConnection connectDb()
        {
            // If the configuration entry is missing, the indexer returns null and reading
            // ConnectionString throws before any connection exists.
            SqlConnection myConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["saathiConnection"].ConnectionString);

            // A failure to open is passed on to the caller.
            try
            {
                if (myConnection.State == ConnectionState.Closed)
                {
                    myConnection.Open();
                }

            }
            catch (Exception)
            {
                throw;
            }

            return myConnection;

        }

        public SqlDataReader selectData(SqlConnection con, string table, bool orderby, string orderByCol)
        {
            SqlCommand emailCountCmd = new SqlCommand();

            // Stays empty unless ordering is requested, so the query then ends at the table name.
            string orderbyTest = "";
            if (orderby)
            {
                // Converting to datetime makes stored text sort by time. For example, table
                // "posts" with column "POST_DATE" gives "Select * from posts ORDER BY
                // CONVERT(Datetime, POST_DATE) desc".
                orderbyTest = " ORDER BY CONVERT(Datetime, " + orderByCol + ") desc";
            }

            string sqlQuery = "Select * from " + table+orderbyTest;

            emailCountCmd.Connection = con;
            emailCountCmd.CommandText = sqlQuery;

                // The reader reads rows through con, so con must stay open until the caller is
                // done with it.
                SqlDataReader rdr = emailCountCmd.ExecuteReader();
                return rdr;   
        }

        public int insertPostData(  SqlConnection con,entity.UtilPost postData)
        {
            int result;
            System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>();
            SqlCommand insertCmd = new SqlCommand();
            string insertQry;
            // Defaults are written into the caller's own object, so postData shows the stored
            // values afterwards.
            if (postData.postDate == DateTime.MinValue)
            {
                // An unassigned DateTime equals MinValue, so an unset date becomes the current
                // local time.
                postData.postDate = DateTime.Now;
            }

            if (string.IsNullOrEmpty(postData.catagory))
            {
                postData.catagory = "0";
            }

            if (string.IsNullOrEmpty(postData.group))
            {
                postData.group = "xyz group";
            }

            if (string.IsNullOrEmpty(postData.postedBy))
            {
                postData.postedBy = "Guest";
            }


            insertQry = "INSERT INTO posts (POST_DATE, POSTED_BY, POST_URL, CATAGORY, GROUP_NAME) "
            + "VALUES (@postDate, @postedBy, @postUrl, @catagory, @groupName)";


            insertCmd.Connection = con;
            insertCmd.CommandText = insertQry;
            // Sent as ISO 8601 text with the time, which CONVERT reads the same in any culture or language.
            insertCmd.Parameters.AddWithValue("@postDate", postData.postDate.ToString("s"));
            insertCmd.Parameters.AddWithValue("@postedBy", postData.postedBy);
            // A parameter whose value is null counts as not supplied and fails the command, so a
            // null URL is stored as an empty string.
            insertCmd.Parameters.AddWithValue("@postUrl", postData.postUrl ?? string.Empty);
            insertCmd.Parameters.AddWithValue("@catagory", postData.catagory);
            insertCmd.Parameters.AddWithValue("@groupName", postData.group);

                // Returns the number of rows affected, which is 1 when the insert succeeds.
                result = insertCmd.ExecuteNonQuery();
                return result;    
        }
      
    }
}
