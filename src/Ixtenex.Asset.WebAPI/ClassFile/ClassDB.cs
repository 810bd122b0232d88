/*
 * Runs SQL text or stored procedures against the database named by the sql_ConStrng connection
 * string and returns the outcome as a DataTable, a DataSet or an affected-row count. Each method
 * creates its own connection and command, attaches any given parameters and disposes both before
 * returning, so calls share no connection state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace Ixtenex.Asset.WebAPI.General
{
    public class ClassDB
    {
        /// <summary>
        /// Read when the class is constructed; if the sql_ConStrng entry is absent, the indexer
        /// yields null and construction throws.
        /// </summary>
        private string ConStr = System.Configuration.ConfigurationManager.ConnectionStrings["sql_ConStrng"].ConnectionString;
        public DataTable GetDataTable(string commandText, System.Data.CommandType commandType, List<SqlParameter> parameters = null)
        {
            DataTable result = new DataTable();

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(ConStr))

                using (SqlCommand sqlCommand = new SqlCommand(commandText, sqlConnection))
                {
                    sqlCommand.CommandType = commandType;

                    if (parameters != null)
                    {
                        foreach (SqlParameter parameter in parameters)
                            sqlCommand.Parameters.Add(parameter);
                        // A timeout of 0 means no limit, but it is set only when a parameter list
                        // is passed; calls without parameters keep the default timeout.
                        sqlCommand.CommandTimeout = 0;
                    }

                    using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand))
                        adapter.Fill(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataSet GetDataSet(string commandText, System.Data.CommandType commandType, SqlParameter[] parameters = null)
        {
            DataSet result = new DataSet();

            using (SqlConnection sqlConnection = new SqlConnection(ConStr))
            {
                using (SqlCommand sqlCommand = new SqlCommand(commandText, sqlConnection))
                {
                    sqlCommand.CommandType = commandType;

                    if (parameters != null)
                    {
                        foreach (SqlParameter parameter in parameters)
                        {
                            // Only parameters whose IsNullable is false are attached; any
                            // parameter marked nullable is left off, so the command runs without
                            // it.
                            if (!parameter.IsNullable)
                            {
                                sqlCommand.Parameters.Add(parameter);
                            }
                        }
                        sqlCommand.CommandTimeout = 0;
                    }

                    using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand))
                        adapter.Fill(result);
                }
            }

            return result;
        }

        public int ExecuteNonQuery(string commandText, System.Data.CommandType commandType, SqlParameter[] parameters = null)
        {
            int result;

            using (SqlConnection sqlConnection = new SqlConnection(ConStr))
            using (SqlCommand sqlCommand = new SqlCommand(commandText, sqlConnection))
            {
                sqlCommand.CommandType = commandType;

                if (parameters != null)
                {
                    foreach (SqlParameter parameter in parameters)
                        sqlCommand.Parameters.Add(parameter);
                    sqlCommand.CommandTimeout = 0;
                }
                sqlConnection.Open();
                // The returned count is what ADO.NET reports for rows affected, or -1 when no
                // count applies.
                result = sqlCommand.ExecuteNonQuery();
                sqlConnection.Close();
            }

            return result;
        }
    }
}
