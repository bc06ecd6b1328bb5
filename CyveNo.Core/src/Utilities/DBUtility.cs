/*
 * Runs a caller-built SqlCommand on a new connection made from the given connection string. Each
 * method attaches that connection to the command, opens it, removes the command timeout, runs the
 * command and closes the connection. The methods differ only in what they hand back: the first
 * result table, every result table, the affected-row count, or nothing.
 */
using System.Data;
using System.Data.SqlClient;

namespace CyveNo.Core.Utilities
{
    /// <summary>	
    /// Simplifies the standard data selection and entry tasks that must be done	
    /// when calling stored procedures.	
    /// </summary>
    public  static class DBUtility
    {
        /// <summary>
        /// A method that returns the results of an SQL command
        /// </summary>
        /// <param name="cmdSqlQuery">An instance of SqlCommand</param>
        /// <param name="connectionString">The connection string to the database</param>
        /// <returns>A DataTable containing the results from the SQL query</returns>
        public static DataTable SqlSelect(SqlCommand cmdSqlQuery, string connectionString)
        {
            // The caller's command is rebound to this new connection on every call, so any
            // connection it already carried is replaced.
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            cmdSqlQuery.Connection = sqlConnection;
            DataSet objDataSet = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(cmdSqlQuery);
            sqlConnection.Open();
            try
            {
                // A CommandTimeout of 0 means no time limit. It is set before Fill, which is where the
                // command actually runs, so long-running procedures are not cut off.
                cmdSqlQuery.CommandTimeout = 0;
                sqlDataAdapter.Fill(objDataSet);
            }
            finally
            {
                sqlConnection.Close();
            }
            // Only the first result set is returned. If the command yields no result set, Tables
            // is empty and this index throws.
            return objDataSet.Tables[0];
        }

        /// <summary>
        /// A method that returns the results of an SQL command
        /// </summary>
        /// <param name="cmdSqlQuery">An instance of SqlCommand</param>
        /// <param name="connectionString">The connection string to the database</param>
        /// <returns>A DataSet containing the results from the SQL query</returns>
        public static DataSet SqlSelectDataSet(SqlCommand cmdSqlQuery, string connectionString)
        {
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            cmdSqlQuery.Connection = sqlConnection;
            DataSet objDataSet = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(cmdSqlQuery);
            sqlConnection.Open();
            try
            {
                cmdSqlQuery.CommandTimeout = 0;
                sqlDataAdapter.Fill(objDataSet);
            }
            finally
            {
                sqlConnection.Close();
            }
            // A procedure or batch that returns several result sets fills one table per set, in
            // the order they were returned.
            return objDataSet;
        }

        /// <summary>
        /// A method that executes an SQL command
        /// </summary>
        /// <param name="cmdSqlQuery">An instance of SqlCommand</param>
        /// <returns>Number of rows affected</returns>
        public static int ExecuteSqlCommand(SqlCommand cmdSqlQuery, string connectionString)
        {
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            cmdSqlQuery.Connection = sqlConnection;
            sqlConnection.Open();
            int i;
            try
            {
                cmdSqlQuery.CommandTimeout = 0;
                // For inserts, updates and deletes, ExecuteNonQuery returns the number of affected
                // rows. For other statements it returns -1.
                i = cmdSqlQuery.ExecuteNonQuery();
            }
            finally
            {
                sqlConnection.Close();
            }

            return i;
        }

        /// <summary>
        /// A method that executes an SQL command
        /// </summary>
        /// <param name="cmdSqlQuery">An instance of SqlCommand</param>
        public static void ExecuteSqlCommands(SqlCommand cmdSqlQuery, string connectionString)
        {
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            cmdSqlQuery.Connection = sqlConnection;
            sqlConnection.Open();
            try
            {
                cmdSqlQuery.CommandTimeout = 0;
                // This works the same as ExecuteSqlCommand, but the affected-row count is discarded.
                cmdSqlQuery.ExecuteNonQuery();
            }
            finally
            {
                sqlConnection.Close();
            }
        }
    }
}
