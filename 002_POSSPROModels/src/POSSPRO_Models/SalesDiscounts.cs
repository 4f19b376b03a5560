/*
 * Maps the sales_discounts SQLite table to SalesDiscount objects and back, using reflection so
 * that each public property name is also a column name and a parameter name. Read methods get a
 * data reader through DBConnect, copy matching columns into objects, and close the shared
 * connection in finally. Write methods open the connection, build a command on the shared
 * DBConnect.sql_cmd field, bind values, commit a transaction and close. The private insert and
 * update builders produce column lists and named placeholders that the callers then fill one
 * property at a time, so both sides walk the same property set. Search, grid, count and combo
 * methods build or run SQL scoped to a company_id and ordered by discPerc. Every method catches
 * its own exceptions, logs them, shows an error box, and returns an empty or zero value instead of
 * throwing.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static-only data access for one table, with no instance state; all state shared between
    /// calls lives in the static fields below and in DBConnect's connection and command.
    /// </summary>
    public class SalesDiscounts
    {
        /** SECTION 1 **/
        /** TABLE ROW OPERATIONS **/
        /** AND CUSTOM DATA PULLING OPERATIONS ON TABLE **/
        public static string table_name = "sales_discounts";
        /// <summary>
        /// InsertRecord and UpdateRecord write NULL for a listed property whose value is zero.
        /// Matching uses string Contains, so a property name that appears inside any listed name
        /// also matches.
        /// </summary>
        public static string numeric_fields_allowed_null = ""; //comma separated numeric fields allowed null
        /// <summary>
        /// Same rule for string properties: InsertRecord and UpdateRecord write NULL for a listed
        /// property whose text is empty or whitespace.
        /// </summary>
        public static string string_fields_allowed_null = ""; //comma separated string fields allowed null
        /**********************************************************
         * This method returns the value of a field by row ID 
         **********************************************************/
        public static string GetFieldById(string field_to_retreive, long id)
        {
            // field_to_retreive is pasted into the SELECT and then used as the reader's column
            // key, so it must be a bare column name. For field discPerc and id 7 the query is
            // SELECT discPerc FROM [sales_discounts] WHERE id = @id, and the first row's value
            // comes back as text.
            try
            {
                string val = "";
                string query_str = @"SELECT " + field_to_retreive + @" FROM [" + table_name + @"] WHERE id = @id";
                Dictionary<string, string> param_values = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLiteDataReader query = DBConnect.GetDatareaderFromQueryString(query_str, param_values))
                {
                    if (query.HasRows)
                    {
                        while (query.Read())
                        {
                            // A database NULL becomes an empty string because DBNull.ToString()
                            // returns string.Empty, so a NULL value, a missing row and a caught
                            // error all yield "".
                            val = query[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return val;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                // Runs on success and failure alike, so callers never close the connection
                // themselves after this read.
                DBConnect.CloseDBConnection();
            }
        }
        /**********************************************************
         * This method returns a SalesDiscount object by ID 
         **********************************************************/
        public static SalesDiscount LoadRecordById(long id)
        {
            // Each public property of SalesDiscount is filled from the column with the same name.
            // A property with no matching column makes the reader lookup throw, and the catch
            // returns a blank object.
            try
            {
                string query_str = @"SELECT * FROM [" + table_name + @"] WHERE id = @id";
                Dictionary<string, string> param_values = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLiteDataReader query = DBConnect.GetDatareaderFromQueryString(query_str, param_values))
                {
                    if (query.HasRows)
                    {
                        SalesDiscount obj = new SalesDiscount();
                        while (query.Read())
                        {
                            foreach (var prop in obj.GetType().GetProperties())
                            {
                                // NULL columns are skipped, which leaves the property at its
                                // constructor default. SetValue needs the reader's runtime value
                                // to be assignable to the property type, or it throws into the
                                // catch.
                                if (DBNull.Value != query[prop.Name.ToString()])
                                {
                                    prop.SetValue(obj, query[prop.Name.ToString()]);
                                }
                            }
                            // Returns after the first row, so any further rows are ignored.
                            return obj;
                        }
                    }
                }

                // No matching row gives a default-constructed object, the same value the error
                // path returns, so callers cannot tell the two apart by the result alone.
                return new SalesDiscount();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new SalesDiscount();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************************
         * This method truncates the SalesDiscount table
         **********************************************************/
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // There is no WHERE clause, so rows for every company_id are removed, not just one
                // company's rows.
                string query_str = @"delete from " + table_name;
                return DBConnect.ExecuteQuery(query_str, null);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string queryStr = "INSERT INTO [" + table_name + "](";
                string paramStr = "";
                foreach (var prop in classname.GetType().GetProperties())
                {//get par value pair for queryStr and Parameters
                    if (skipId == true && prop.Name.ToString() == "id")
                        continue;
                    queryStr += "[" + prop.Name.ToString() + "], ";
                    paramStr += "@" + prop.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " that the loop leaves on both lists. Parameters
                // are later bound by name, so their order need not follow GetProperties order.
                return queryStr.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + paramStr.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
            }
        }

        /**********************************************************
         * This method inserts a batch of SalesDiscount list
         **********************************************************/
        public static Dictionary<string, long> InsertBatch(List<SalesDiscount> list)
        {
            try
            {
                // An empty list returns early without touching the connection. A null list throws
                // here and lands in the catch instead.
                if (list.Count <= 0)
                {//nothin' to insert
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                //set db command
                DBConnect.OpenDBConnection();
                // The command lives in the shared static DBConnect.sql_cmd, so nothing else may
                // use that field until this block ends. OpenDBConnection runs first because
                // BeginTransaction below needs an open connection.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    SalesDiscount salesDiscount = new SalesDiscount();

                    // skipId is false here, so id is both a column and a parameter, and each
                    // item's own id value is written.
                    string queryStr = GetInsertSQLCommand(salesDiscount, false);
                    //start insert
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction(); //used for performance
                    // All items share one transaction, so a single Commit covers the whole list.
                    // An exception on any row jumps to the catch before Commit runs.
                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = queryStr;
                        foreach (var prop in item.GetType().GetProperties())
                        {//get par value pair for queryStr and Parameters
                            // Values come from each item's current properties and are matched by
                            // name to the placeholders in queryStr.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();//another perfomance thing
                }

                // Success reports zero for both keys, the same shape as the empty-list return.
                // Only an empty dictionary signals the catch path.
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /********************************/
        /** SECTION 2 **/
        /** SEARCH AND SQL QUERY GETTERS **/
        /********************************/
        /**********************************************
        * This method returns the search fields
        **********************************************/
        public static string GetSearchSQL(string searchKey, string table_name)
        {
            // The table_name parameter hides the static field, so the caller picks the column
            // prefix: "TMP" for the grid's subquery alias, or the real table name for Count. For
            // searchKey 5 and prefix TMP this yields ([TMP].discPerc like '%5%').
            try
            {
                //escape single quote
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);

                //prep search string
                string searchString = " ([" + table_name + "].discPerc like '%" + searchKey + "%')";
                return searchString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************
         * This method returns the DataGrid SQL Query
         **********************************************/
        public static string GetDataGridSQL(long company_id, string search_key)
        {
            // Builds text only and executes nothing. company_id is inlined as a number, and a
            // non-empty search wraps the base query as subquery TMP so GetSearchSQL can prefix
            // columns with that alias.
            try
            {
                string queryString = "";

                queryString = "SELECT * FROM [" + table_name + "] WHERE [" + table_name + "].company_id = " + company_id;

                // Only the empty string selects the plain branch; any other value, including
                // whitespace, goes through the search branch.
                if (search_key != "")
                {//search
                    // For company 3 and key 10 the final text is Select * from (SELECT * FROM
                    // [sales_discounts] WHERE [sales_discounts].company_id = 3) as TMP Where
                    // ([TMP].discPerc like '%10%') order by TMP.discPerc.
                    queryString = "Select * from (" + queryString + ") as TMP ";
                    queryString += " Where " + GetSearchSQL(search_key, "TMP");
                    queryString += " order by " + "TMP" + ".discPerc";
                }
                else
                {//no search criteria
                    queryString += " order by " + "[" + table_name + "]" + ".discPerc";
                }
                return queryString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************
         * This method count the number of records
         **********************************************/
        public static Int64 Count(long company_id, string search_string)
        {
            try
            {
                Int64 counter = 0;
                // Counts the ids of one company, optionally narrowed by the same discPerc search
                // the grid uses. Here the search prefix is the real table name, since there is no
                // subquery alias.
                string query_str = @"SELECT COUNT(" + table_name + @".id) AS 'count' FROM " + table_name + @" WHERE " + table_name + @".company_id = @company_id";
                // Unlike GetDataGridSQL, this method treats null the same as an empty search.
                if (search_string != "" && search_string != null)
                { //append search string
                    query_str += @" and " + GetSearchSQL(search_string, table_name);
                }
                Dictionary<string, string> param_values = new Dictionary<string, string>() {
                    {"@company_id", company_id.ToString() },
                };

                using (SQLiteDataReader query = DBConnect.GetDatareaderFromQueryString(query_str, param_values))
                {
                    if (query.HasRows)
                    {//data exist
                        while (query.Read())
                        {
                            // COUNT returns one row aliased 'count', which is read back by that
                            // name and parsed through its text form into Int64.
                            counter = Convert.ToInt64(query["count"].ToString());
                            break;
                        }
                    }
                }
                return counter;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************
         * This method fetchs all the instances of 
         * this entity.
         **********************************************/
        public static string GetComboSQL(long company_id)
        {
            // Returns SQL for every discount of one company, sorted by discPerc, with company_id
            // inlined; callers run the query themselves.
            try
            {
                string queryString = "Select * from " + table_name + " where " + table_name + ".company_id = " + company_id + " order by " + table_name + ".discPerc";
                return queryString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /*******************************/
        /** SECTION 3 **/
        /** INSERT AND UPDATE QUERIES **/
        /*******************************/

        /**********************************************************
        * This method deletes a row
        **********************************************************/
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // Deletes by id alone, with no company_id condition. The result dictionary comes
                // straight from DBConnect.ExecuteQuery.
                string query_str = @"DELETE FROM [" + table_name + @"] WHERE id = @id";
                Dictionary<string, string> param_values = new Dictionary<string, string>()
                {
                    {"@id", id.ToString() },
                };
                return DBConnect.ExecuteQuery(query_str, param_values);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************************
         * This method inserts a row
         **********************************************************/
        public static Dictionary<string, long> InsertRecord(SalesDiscount salesDiscount)
        {
            // The steps run in this order: open the connection, create the shared command, begin
            // the transaction, bind values, execute, read LastInsertRowId, then commit. The
            // finally closes the connection whether or not the commit happened.
            try
            {
                //set db command
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    // The SQL template comes from a blank SalesDiscount, while the values come
                    // from salesDiscount. Both are the same type, so property names and
                    // placeholders line up.
                    string queryStr = GetInsertSQLCommand(new SalesDiscount(), true);
                    //start insert
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction(); //used for performance
                    DBConnect.sql_cmd.CommandText = queryStr;
                    foreach (var prop in salesDiscount.GetType().GetProperties())
                    {//get par value pair for queryStr and Parameters
                        // id is left out of both the column list and the parameters. The new row's
                        // rowid is read back from LastInsertRowId after the insert.
                        if (prop.Name.ToString() != "id")
                        {
                            //empty fields section for explicit NULL insertions
                            if (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(salesDiscount)) == 0)
                            { //set field as null
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else if (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(salesDiscount).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(salesDiscount).ToString())))
                            {//set field as null
                                // A listed string property that is empty or whitespace only, such
                                // as "  ", is written as NULL.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {//normal value
                                // Every other property is bound with its value unchanged.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDiscount)));
                            }
                        }
                    }
                    long sqliteResult = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read before Commit, while the same connection is still open, so it gives the
                    // rowid of the row this connection just inserted.
                    long insertQueryID = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();//another perfomance thing
                    // Success carries both keys, while failure returns an empty dictionary, so
                    // callers can test for the keys to tell the two apart.
                    return new Dictionary<string, long>() { { "inserted_id", insertQueryID }, { "number_of_affected_rows", sqliteResult } };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /**********************************************************
        * This method updates a row by id and SalesDiscount object
        **********************************************************/
        public static Dictionary<string, long> UpdateRecord(long id, SalesDiscount salesDiscount)
        {
            try
            {
                //set db command
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id goes into the WHERE clause of the SQL text, not into a parameter. The
                    // loop below skips id, so no @id placeholder is bound.
                    string queryStr = GetUpdateSQLCommand(new SalesDiscount(), true, id);
                    //start insert
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction(); //used for performance
                    DBConnect.sql_cmd.CommandText = queryStr;
                    foreach (var prop in salesDiscount.GetType().GetProperties())
                    {//get par value pair for queryStr and Parameters
                        if (prop.Name.ToString() != "id")
                        {
                            //empty fields section for explicit NULL insertions
                            if (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(salesDiscount)) == 0)
                            { //set field as null
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else if (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(salesDiscount).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(salesDiscount).ToString())))
                            {//set field as null
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {//normal value
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDiscount)));
                            }
                        }
                    }
                    long sqliteResult = DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE does not set LastInsertRowId, so inserted_id here holds the
                    // connection's last insert rowid, not the updated row's id.
                    // number_of_affected_rows shows whether any row matched.
                    long insertQueryID = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();//another perfomance thing
                    return new Dictionary<string, long>() { { "inserted_id", insertQueryID }, { "number_of_affected_rows", sqliteResult } };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string queryStr = "UPDATE [" + table_name + "] SET ";
                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                        continue;
                    queryStr += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                }
                return queryStr.TrimEnd(new char[] { ' ', ',' }) + @" WHERE id = '" + id + @"'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Gets a list of all sales discounts
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns>List of sales discounts</returns> 
        public static List<SalesDiscount> LoadAllSalesDiscounts(long company_id)
        {
            try
            {
                // company_id is inlined as a quoted literal, and no parameters are passed. Rows
                // come back in ascending discPerc order.
                string query_str = @"select * from [" + table_name + @"] where [" + table_name + @"].company_id = '" + company_id +  @"' order by [" + table_name + @"].discPerc ASC";
                using (SQLiteDataReader query = DBConnect.GetDatareaderFromQueryString(query_str, null))
                {
                    if (query.HasRows)
                    {//rows present
                        List<SalesDiscount> list = new List<SalesDiscount>();
                        while (query.Read())
                        {
                            SalesDiscount obj = new SalesDiscount();
                            // Uses the same property-to-column copy as LoadRecordById, with a
                            // fresh object per row, so NULL columns keep constructor defaults
                            // rather than values from the previous row.
                            foreach (var prop in obj.GetType().GetProperties())
                            {
                                if (DBNull.Value != query[prop.Name.ToString()])
                                {
                                    prop.SetValue(obj, query[prop.Name.ToString()]);
                                }
                            }
                            list.Add(obj);
                        }
                        return list;
                    }
                }

                // No rows and an error both give an empty list.
                return new List<SalesDiscount>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new List<SalesDiscount>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
