using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace LorroNia
{
    /// <summary>
    /// The one shared connection to the local SQLite database, and the helpers every data class
    /// runs its SQL through. Values reach the SQL as parameters ("@name" => value). Nothing here
    /// shows a window: errors are logged and thrown to the caller, which reports them.
    /// </summary>
    public static class DBConnect
    {
        public static SQLiteConnection sql_con = new SQLiteConnection(GetConnectionString());
        public static SQLiteCommand sql_cmd;

        // While false, CloseDBConnection leaves the connection open, so a run of queries (a receipt,
        // a sales screen loading) does not reopen it for each one.
        private static bool autoCloseConnection = true;

        // The readers GetDatareaderFromQueryString handed out. While one is still open, a query
        // run inside its loop does not close the connection under it.
        private static readonly List<SQLiteDataReader> openReaders = new List<SQLiteDataReader>();

        private static string GetConnectionString()
        {
            // FailIfMissing keeps an absent file from being created empty: the file is made from
            // the shipped schema by FilesAndFolders.CopyDatabaseFileIfNotExists. Foreign keys are
            // not enforced: the syncs empty parent tables before their children (the migrations
            // switch them on and off themselves). Every value is bound as invariant text, so a
            // bool is stored as 'True'/'False', as the SQL compares it; the columns' types turn
            // numbers back into numbers.
            return "Data Source=" + FilesAndFolders.GetDatabaseFilePath() + ";Version=3;FailIfMissing=True;Pooling=False;Foreign Keys=False;Flags=Default,BindAllAsText,BindInvariantText;";
        }

        public static void OpenDBConnection()
        {
            if (sql_con.State != ConnectionState.Open)
            {
                sql_con.Open();
            }
        }

        public static void CloseDBConnection()
        {
            lock (openReaders)
            {
                openReaders.RemoveAll(reader => reader.IsClosed);
                if (autoCloseConnection && openReaders.Count == 0 && sql_con.State != ConnectionState.Closed)
                {
                    sql_con.Close();
                }
            }
        }

        public static void SetAutoCloseConnection(bool autoClose)
        {
            autoCloseConnection = autoClose;
            if (autoClose)
            {
                CloseDBConnection();
            }
        }

        /// <summary>
        /// Closes and releases the connection for good, when the program ends.
        /// </summary>
        public static void DisposeConnection()
        {
            autoCloseConnection = true;
            CloseDBConnection();
            sql_con.Dispose();
            SQLiteConnection.ClearAllPools();
        }

        private static void AddParameters(SQLiteCommand command, Dictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// The caller disposes the reader and then calls CloseDBConnection.
        /// </summary>
        public static SQLiteDataReader GetDatareaderFromQueryString(string sql, Dictionary<string, string> parameters = null)
        {
            try
            {
                OpenDBConnection();
                sql_cmd = sql_con.CreateCommand();
                sql_cmd.CommandText = sql;
                AddParameters(sql_cmd, parameters);
                SQLiteDataReader reader = sql_cmd.ExecuteReader();
                lock (openReaders)
                {
                    openReaders.Add(reader);
                }
                return reader;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs one or more statements and returns "number_of_affected_rows" and, after an insert,
        /// "inserted_id". perform_validation is passed on by callers that build their SQL from
        /// checked input; the statements run the same either way.
        /// </summary>
        public static Dictionary<string, long> ExecuteQuery(string sql, Dictionary<string, string> parameters = null, string perform_validation = "")
        {
            try
            {
                OpenDBConnection();
                using (sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = sql;
                    AddParameters(sql_cmd, parameters);
                    long affectedRows = sql_cmd.ExecuteNonQuery();
                    string statement = sql.TrimStart().ToLowerInvariant();
                    long insertedId = affectedRows > 0 && (statement.StartsWith("insert") || statement.StartsWith("replace")) ? sql_con.LastInsertRowId : 0;
                    return new Dictionary<string, long>
                    {
                        { "number_of_affected_rows", affectedRows },
                        { "inserted_id", insertedId }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
            finally
            {
                CloseDBConnection();
            }
        }

        public static void TruncateTable(string table)
        {
            ExecuteQuery("DELETE FROM [" + table + "];");
        }

        /// <summary>
        /// Deletes the rows of a table that belong to any company other than the given one.
        /// </summary>
        public static void DeleteRecordsNotBelongingToCompany(string table, long company_id)
        {
            ExecuteQuery("DELETE FROM [" + table + "] WHERE company_id <> @company_id;", new Dictionary<string, string> { { "@company_id", company_id.ToString() } });
        }

        /// <summary>
        /// Starts a fresh command on the open connection, for callers that add their own
        /// parameters and then call ExecuteCommandToList.
        /// </summary>
        public static void CreateEmptySqlCmd()
        {
            OpenDBConnection();
            sql_cmd = sql_con.CreateCommand();
        }

        /// <summary>
        /// Runs sql_cmd and returns each row as column name => text (null as empty text).
        /// </summary>
        public static List<Dictionary<string, string>> ExecuteCommandToList()
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            try
            {
                OpenDBConnection();
                using (SQLiteDataReader reader = sql_cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Dictionary<string, string> row = new Dictionary<string, string>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i));
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
            finally
            {
                CloseDBConnection();
            }
        }

        public static DataTable GenerateDataTable(string sql, Dictionary<string, string> parameters = null)
        {
            try
            {
                OpenDBConnection();
                // Named, so that WriteXml can write it.
                DataTable table = new DataTable("Table");
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, sql_con))
                {
                    AddParameters(adapter.SelectCommand, parameters);
                    adapter.Fill(table);
                }
                return table;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
            finally
            {
                CloseDBConnection();
            }
        }

        /// <summary>
        /// The rows of the query for a combo box. With addFirstOption a first row is put before
        /// them whose display field holds firstOptionText and whose value field is 0 (the "select"
        /// prompt); valueField names the value column ("id" when not given).
        /// </summary>
        public static DataSet GenerateComboDataset(string sql, string displayField, string firstOptionText, bool addFirstOption, string valueField = "id", Dictionary<string, string> parameters = null)
        {
            DataSet dataSet = new DataSet();
            DataTable table = GenerateDataTable(sql, parameters);
            if (addFirstOption)
            {
                DataRow first = table.NewRow();
                first[displayField] = firstOptionText;
                if (table.Columns.Contains(valueField))
                {
                    first[valueField] = 0;
                }
                table.Rows.InsertAt(first, 0);
            }
            dataSet.Tables.Add(table);
            return dataSet;
        }

        /// <summary>
        /// As GenerateComboDataset, with a first option whose value is the given id.
        /// </summary>
        public static DataSet GenerateComboDatasetWithId(string sql, string displayField, string firstOptionText, int firstOptionId)
        {
            DataSet dataSet = GenerateComboDataset(sql, displayField, firstOptionText, true);
            dataSet.Tables[0].Rows[0]["id"] = firstOptionId;
            return dataSet;
        }

        public static DataSet GenerateComboDatasetWithoutAddingExtraOption(string sql)
        {
            return GenerateComboDataset(sql, "", "", false);
        }

        /// <summary>
        /// The rows of the query as a view for a DataGrid. With readOnly the view refuses edits;
        /// with allowNew it offers a new-row line; sort names the column order of the view.
        /// </summary>
        public static IEnumerable GenerateDataGridSource(string sql, bool readOnly = false, bool allowNew = false, string sort = "", Dictionary<string, string> parameters = null)
        {
            DataView view = GenerateDataTable(sql, parameters).DefaultView;
            view.AllowEdit = !readOnly;
            view.AllowDelete = !readOnly;
            view.AllowNew = allowNew;
            if (!string.IsNullOrEmpty(sort))
            {
                view.Sort = sort;
            }
            return view;
        }
    }
}
