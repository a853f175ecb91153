/*
 * Runs SQL text, passed in as whole query strings, against one SQL Server connection string
 * through a single set of shared connection, adapter, command and dataset fields. The constructor
 * builds these objects once. The insert, update and delete methods reuse that command and
 * connection, while each read path first calls newObj so it starts with a fresh connection and an
 * empty dataset. Each method opens the connection just before executing and closes it afterwards,
 * so no connection stays open between calls. Most failures come back as return values (false,
 * "ERROR", or an empty DataSet, DataTable or adapter) rather than as exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MaxTool.Data
{
    public class SQLDB
    {
        private SqlConnection con;
        private SqlDataAdapter dap;
        private DataSet ds;
        private SqlDataReader dr;
        private SqlCommand cmd;
        private string connectionString = "";

        public SQLDB(string ConString)
        {
            connectionString = ConString;
            newObj();
        }

        /// <summary>
        /// Replaces every shared object and binds the new command to the new connection; because ds
        /// is recreated here, a dataset handed out earlier is not refilled by later selects.
        /// </summary>
        private void newObj()
        {
            con = new SqlConnection(connectionString);
            dap = new SqlDataAdapter();
            ds = new DataSet();   // Return dataset
            cmd = new SqlCommand();
            cmd.Connection = con;
        }

        /// <summary>
        /// Unlike update and delete, exceptions here reach the caller; a failed ExecuteNonQuery
        /// still closes the connection.
        /// </summary>
        public bool InsertCommand(string Query)
        {
            cmd.CommandText = Query;
            dap.InsertCommand = cmd;
            con.Open();
            try
            {
                dap.InsertCommand.ExecuteNonQuery();
            }
            finally
            {
                con.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns false on any failure, with the connection closed.
        /// </summary>
        public bool UpdateCommand(string Query)
        {
            try
            {
                cmd.CommandText = Query;
                dap.UpdateCommand = cmd;
                con.Open();
                dap.UpdateCommand.ExecuteNonQuery();
                con.Close();
                return true;
            }
            catch (Exception)
            {
                con.Close();
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateCommand: any exception is swallowed and reported as
        /// false after closing the connection.
        /// </summary>
        public bool DeleteCommand(string Query)
        {
            try
            {
                cmd.CommandText = Query;
                dap.DeleteCommand = cmd;
                con.Open();
                dap.DeleteCommand.ExecuteNonQuery();
                con.Close();
                return true;
            }
            catch (Exception)
            {
                con.Close();
                return false;
            }
        }

        private bool SelectCmd(string sql)
        {
            try
            {
                // Starting from fresh objects keeps tables from earlier selects out of the dataset
                // that is about to be filled.
                newObj();
                cmd.CommandText = sql;
                dap.SelectCommand = cmd;
                con.Open();
                // Fills a table named "DS" in the fresh dataset, so it is the only table there,
                // which is why GetDataTable can take Tables[0].
                dap.Fill(ds, "DS");
                con.Close();
                return true;
            }
            catch
            {
                con.Close();
                return false;
            }
        }

        public string SelectSingleValue(string Query)
        {
            newObj();
            try
            {
                cmd.CommandText = Query;
                dap.SelectCommand = cmd;
                con.Open();
                // When the query returns no rows, ExecuteScalar yields null and ToString throws,
                // so the caller gets "ERROR" instead of an exception; a database NULL becomes an
                // empty string instead.
                string strSingleValue = dap.SelectCommand.ExecuteScalar().ToString();
                con.Close();
                return strSingleValue;
            }
            catch
            {
                con.Close();
                return "ERROR";
            }
        }

        public DataSet GetDataSet(string Query)
        {
            if (SelectCmd(Query))
            {
                return ds;
            }
            else
            {
                return new DataSet();
            }
        }

        public DataTable GetDataTable(string Query)
        {
            if (SelectCmd(Query))
            {
                return ds.Tables[0];
            }
            else
            {
                return new DataTable();
            }
        }


        /// <summary>
        /// On success the returned adapter still holds the select command and its connection, so
        /// the caller can use it again; on failure a new adapter with no commands is returned.
        /// </summary>
        public SqlDataAdapter GetDataAdapter(string Query)
        {
            if (SelectCmd(Query))
            {
                return dap;
            }
            else
            {
                return new SqlDataAdapter();
            }
        }

        /// <summary>
        /// Recreates the shared objects, runs the query as a reader, advances it to the first row
        /// and keeps the reader in the dr field.
        /// </summary>
        private SqlDataReader GetRowValue(string Query)
        {
            try
            {
                newObj();
                cmd.CommandText = Query;
                con.Open();
                dr = cmd.ExecuteReader();
                dr.Read();
                con.Close();
                return dr;
            }
            catch
            {
                con.Close();
                return dr;
            }
        }   
    }
}
