/*
 * Reads and writes rows of the sales_types table in SQLite through the static DBConnect helper,
 * and maps each row onto a SalesType by reflection, so public property names also serve as column
 * names. Lookups build a query, bind the values as parameters, read the first row or every row,
 * and copy each non-null column into the property of the same name. Inserts and updates build
 * their column lists from the same properties and bind one parameter per property inside a
 * transaction. They report results in a dictionary keyed "inserted_id" and
 * "number_of_affected_rows". Methods that reach the database close the shared connection in
 * finally, and on any exception they log it, show a message box and return an empty or zero value
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using LorroNia;
using POSSPRO_Notifications;
using System.Data;
using System.Windows;


namespace POSSPRO_Models
{
    /// <summary>
    /// Static only, with no per-instance state: the table name and the nullable-field lists below
    /// are shared by every method.
    /// </summary>
    public class SalesTypes
    {
        /// <summary>
        /// Every query in this class concatenates this name, so changing it retargets all reads and
        /// writes at once.
        /// </summary>
        public static string table_name = "sales_types";
        /// <summary>
        /// Property names whose zero value InsertRecord and UpdateRecord store as NULL; they are
        /// matched with string Contains, so a name counts as listed when it appears anywhere in
        /// this text.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        /// <summary>
        /// Same rule for string properties: a listed property whose value is empty or whitespace is
        /// stored as NULL.
        /// </summary>
        public static string string_fields_allowed_null = "";

        
        

        /**
         * GETS A FIELD FROM CURRENT RECORD
         * 
         * @params {string} field_to_retreive	Field to retreive
         * @params {long} id	id of the record to retreive
         * @returns {string} string value of the field
         *  
         */
        public static string GetFieldById(string field_to_retreive, long id)
        {
            // Returns the text of one column for the row with this id, or an empty string when
            // nothing matches or on error.
            try
            {
                // Stays empty when no row matches; a NULL column also gives an empty string,
                // because DBNull converts to String.Empty, so callers cannot tell the two cases
                // apart.
                string result = "";
                // Only the id is bound as a parameter; the column name is written straight into
                // the SQL and also used to index the reader, so it must be an exact column name.
                string sqlString = "select " + field_to_retreive + " from [" + table_name + "] where id = @id";
                var parameters = new Dictionary<string, string> {
                                                                {"@id",id.ToString()}
                                                                };
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, parameters))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // Only the first row is used; the break stops the loop after it.
                            result = dataReader[field_to_retreive].ToString();
                            break;

                        }
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Errors never reach the caller: they are logged, shown in a message box, and an
                // empty string is returned.
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                //then return empty
                return string.Empty;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }


        /**
         * GETS ID BY FIELD VALUE
         * 
         **/
        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                // 0 is the not-found result, and it is also what the catch path returns.
                long result = 0;
                // Returns the id of the first row whose column equals value; for example
                // ("description", "Retail") gives that row's id, or 0 if there is none.
                string sqlString = "select id from [" + table_name + "] where " + fieldToFilter + " = @Value";
                var parameters = new Dictionary<string, string> { { "@Value", value } };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, parameters))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            result = Convert.ToInt64(dataReader["id"]);
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                //then return empty
                return 0;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }


        /**
         * LOAD RECORD BY ID
         * 
         */
        public static SalesType LoadRecordById(long id)
        {
            try
            {
                // Every column is selected so that each SalesType property can find its column in
                // the result.
                string sqlString = "select * from [" + table_name + "] where id = @id";
                var parameters = new Dictionary<string, string> {
                                                                {"@id",id.ToString()}
                                                                 };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, parameters))
                {
                    // If no row matches, a default-constructed SalesType is returned rather than
                    // null, so callers must check its fields to detect not found.
                    if (dataReader.HasRows)
                    {
                        // Created only once a row exists; the loop returns on the first row, so
                        // with duplicates only the first row read is used.
                        SalesType recordToReturn = new SalesType();

                        while (dataReader.Read())
                        {

                            // Each public property is read from the reader column of the same
                            // name, so every property needs a matching column. DBNull columns are
                            // skipped and keep the property's default. Other values are assigned
                            // as the reader returns them, with no type conversion, so property
                            // types must match the stored values.
                            foreach (var property in recordToReturn.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(recordToReturn, dataReader[property.Name.ToString()]);
                                }

                            }

                            return recordToReturn;


                        }
                    }
                    //not found
                    return new SalesType();

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Same default instance on error, so a failed load looks the same as a missing
                // record.
                return new SalesType();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }


        /*
        * LOAD A LIST OF ALL RECORDS
        * 
        * */
        public static List<SalesType> LoadAllRecordsToList()
        {
            try
            {
                // Rows come back sorted by description; the query has no parameters, hence the
                // null below.
                string sqlString = "SELECT * FROM [" + table_name + "] ORDER BY description ";


                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, null))
                {
                    if (dataReader.HasRows)
                    {
                        List<SalesType> list = new List<SalesType>();
                        while (dataReader.Read())
                        {

                            // A fresh instance for each row, filled the same way as in
                            // LoadRecordById.
                            SalesType recordToReturn = new SalesType();

                            foreach (var property in recordToReturn.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(recordToReturn, dataReader[property.Name.ToString()]);
                                }

                            }

                            list.Add(recordToReturn);


                        }

                        return list;
                    }
                    // An empty table gives an empty list, never null; the error path at the catch
                    // does the same.
                    return new List<SalesType>();

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<SalesType>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /**
         * LOAD RECORD BY STRING VALUE
         * 
         */
        public static SalesType LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                // Like LoadRecordById, but filtered on any column by equality; the column name is
                // concatenated and the value is bound as @stringValue.
                string sqlString = "select * from [" + table_name + "] where " + stringFieldToFilter + " = @stringValue";
                var parameters = new Dictionary<string, string> {
                                                                {"@stringValue",stringValue}};

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, parameters))
                {
                    if (dataReader.HasRows)
                    {
                        // Only the first matching row is mapped and returned; later matches are
                        // ignored.
                        SalesType recordToReturn = new SalesType();

                        while (dataReader.Read())
                        {

                            foreach (var property in recordToReturn.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(recordToReturn, dataReader[property.Name.ToString()]);
                                }

                            }

                            return recordToReturn;


                        }
                    }
                    //not found
                    return new SalesType();

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SalesType();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }



        /*
       * TRUNCATE TABLE
       * 
       * */
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // Removes every row without dropping the table; the result is whatever
                // DBConnect.ExecuteQuery returns, or an empty dictionary on error.
                string sqlString = "delete from " + table_name;

                return DBConnect.ExecuteQuery(sqlString, null, String.Empty);

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /*
        * RETURNS QUERY SQL TO BE USED FOR INSERT
        * 
        * */
        private static string GetInsertSQLCommand(Object classname, bool skipId)
        {
            // Builds an INSERT with one column and one @parameter per public property of the given
            // object, using only its type, not its values. With properties id, description and
            // defaultSelection and skipId true, the result is "INSERT INTO
            // [sales_types]([description], [defaultSelection]) VALUES (@description,
            // @defaultSelection)". Callers must bind parameters with exactly these names.
            try
            {
                //prepare sql strings
                string sqlString = "INSERT INTO [" + table_name + "](";
                string sqlStringValues = "";

                foreach (var property in classname.GetType().GetProperties())
                {

                    // True for every property when skipId is false; when it is true, only the
                    // property named exactly "id" is dropped.
                    if ((skipId && property.Name.ToString() != "id") || !skipId)
                    {
                        sqlString += "[" + property.Name.ToString() + "], ";
                        sqlStringValues += "@" + property.Name.ToString() + ", ";
                    }


                }

                // TrimEnd strips the trailing ", " the loop leaves; the characters are trimmed as
                // a set, so any run of spaces and commas at the end is removed.
                return sqlString.TrimEnd(' ', ',') + ") VALUES (" + sqlStringValues.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // No connection is opened here, so finally has nothing to close.
                return String.Empty;
            }
            finally
            {

            }

        }


        /*
        * INSERT A BATCH OF RECORDS
        * 
        * */
        public static Dictionary<string, long> InsertBatch(List<SalesType> list)
        {
            // An empty list returns zero counts before any connection is opened.
            try
            {
                //if no items in list
                if (list.Count <= 0)
                {
                    //return 0
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                //open db connection
                DBConnect.OpenDBConnection();
                // The command is kept in the shared DBConnect.sql_cmd and disposed by the using.
                // The INSERT text is built once with skipId false, so each record's own id value
                // is written.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {


                    //get query string first here because we only need to get it once for all the list
                    string sqlString = GetInsertSQLCommand(new SalesType(), false);
                    //then begin transaction
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    //then loop through items and insert
                    foreach (SalesType record in list)
                    {



                        //then assign query string to cmd
                        DBConnect.sql_cmd.CommandText = sqlString;

                        //then loop through fileds and insert parameters
                        foreach (var property in record.GetType().GetProperties())
                        {



                            // Every property, id included, is bound by name from the record's
                            // current value; unlike InsertRecord, zero and empty values are
                            // written as they are, not as NULL.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));

                        }


                        //then execute non query
                        DBConnect.sql_cmd.ExecuteNonQuery();

                    }
                    //finally commit
                    transaction.Commit();




                }
                //just return zeros for lack of anything better to return
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                // If any insert throws, control jumps here before Commit, so the batch is not
                // committed, and an empty dictionary is returned instead of the zero counts.
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }







        /*
       * SEARCH for datagrid
       * 
       * */
        public static string GetSearchSQL(string searchKey)
        {
            // Returns a condition fragment, not a full query: the key goes through
            // StringManipulation.EscapeSingleQuote and is wrapped in a LIKE pattern. For example,
            // "cash" gives " (sales_types.description like '%cash%')", which matches any
            // description containing it.
            try
            {

                //escape quotes in search string
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);

                // The leading space and the parentheses let the fragment be appended directly
                // after WHERE by GetDataGridSQL and Count.
                return " (" + table_name + ".description like '%" + searchKey + "%')";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return String.Empty;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /*
        * PREPARE LIST FOR DATAGRID
        * 
        * */
        public static string GetDataGridSQL(string searchKey = "")
        {
            try
            {

                // defaultSelection shows Yes only when it equals '1' and No otherwise, NULL
                // included. The alias keeps the original column name for whatever binds to it.
                string sqlString = "SELECT id, description, (CASE WHEN defaultSelection = '1' THEN 'Yes' ELSE 'No' END) AS defaultSelection FROM " + table_name + " ";

                // Only the empty string skips the filter; "cash" gives "SELECT id, description,
                // (CASE ...) AS defaultSelection FROM sales_types  WHERE  (sales_types.description
                // like '%cash%') ORDER BY sales_types.description".
                if (searchKey != "")
                {
                    sqlString += " WHERE " + SalesTypes.GetSearchSQL(searchKey);
                }

                sqlString += " ORDER BY " + table_name + ".description";


                return sqlString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return String.Empty;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /*
        * GET COUNT
        * 
        * */
        public static long  Count(string searchKey = "")
        {
            try
            {

                long result = 0;

                // Counts ids, filtered by the same description search that GetDataGridSQL uses, so
                // the count matches the grid rows for the same key.
                string sqlString = "SELECT COUNT(" + table_name + ".id) AS 'count' FROM " + table_name + " ";

                // Unlike GetDataGridSQL, a null key is also treated here as no filter.
                if (searchKey != "" && searchKey != null)
                {
                    sqlString += " WHERE " + SalesTypes.GetSearchSQL(searchKey);
                }


                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, null))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // The count is converted through its string form; COUNT always yields
                            // one row, so an empty table gives 0.
                            result = Convert.ToInt64(dataReader["count"].ToString());
                            break;

                        }
                    }
                    return result;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /*
        * PREPARE LIST FOR COMBO
        * 
        * */
        public static string GetComboSQL()
        {
            try
            {

                // All columns in description order; only the SQL text is returned, and the caller
                // runs it.
                string sqlString = "SELECT * FROM " + table_name + " ORDER BY " + table_name + ".description";


                return sqlString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return String.Empty;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }



       


        /*
       * DELETE FROM TABLE BY ID
       * 
       * */
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // Deletes the row with this id; an id that matches no row runs without error and
                // deletes nothing.
                string sqlString = "delete from [" + table_name + "] where id = @id";
                var parameters = new Dictionary<string, string> {
                                                                {"@id",id.ToString()}
                                                                 };

                return DBConnect.ExecuteQuery(sqlString, parameters, String.Empty);

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }


        /*
        * RETURNS BOOLEAN IF THE RECORD HAS THIS FIELD (USED TO CHECK FOR DUPLICATE MOSTLY)
        * 
        * */
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long withoutRecordId)
        {
            try
            {
                bool HasField = false;

                // Looks for any other row whose column equals fieldValue. It excludes the row
                // whose id is withoutRecordId, so a record being edited does not match itself; for
                // a new record, pass an id that no row has.
                string sqlString = "SELECT id FROM [" + table_name + "] WHERE " + fieldName + "=@fieldValue AND id <> @withoutRecordId";
                var parameters = new Dictionary<string, string>{
                            {"@fieldValue",fieldValue},
                            {"@withoutRecordId",withoutRecordId.ToString()}
                        };


                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlString, parameters))
                {
                    // Only the presence of a row is checked; no row is read.
                    if (dataReader.HasRows)
                    {
                        HasField = true;
                    }
                    else
                    {
                        HasField = false;
                    }
                    return HasField;
                }


            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // On error this returns false, the same answer as no duplicate found.
                return false;
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }





        /*
       * INSERT A RECORD
       * 
       * */
        public static Dictionary<string, long> InsertRecord(SalesType record)
        {
            try
            {

                //open db connection
                DBConnect.OpenDBConnection();
                // The INSERT is built with skipId true, so id is left out and SQLite assigns it;
                // the loop below also skips id, keeping the bound parameters in step with the SQL
                // text.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    //sqlite command text
                    string SQL_String = GetInsertSQLCommand(new SalesType(), true);

                    //sqlite transaction
                    System.Data.SQLite.SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = SQL_String;
                    foreach (var property in record.GetType().GetProperties())
                    {

                        if (property.Name.ToString() != "id")
                        {
                            //if its numeric field and can be null and the value is zero, set the field value to database null
                            if ((SalesTypes.numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0)
                            || (SalesTypes.string_fields_allowed_null.Contains(property.Name)) && (string.IsNullOrEmpty(property.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(record).ToString())))
                            {
                                // Reached when the property is listed in
                                // numeric_fields_allowed_null and its value converts to 0, or is
                                // listed in string_fields_allowed_null and is empty or whitespace;
                                // && binds tighter than ||, so the string case needs both tests.
                                // For example, a listed numeric field holding 0 is saved as NULL.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                // Any other property is bound with its current value unchanged.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));

                            }

                        }


                    }

                    // The number of rows the insert changed, returned as number_of_affected_rows.
                    var result = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read before Commit, while the connection is still open, so it is the rowid
                    // SQLite gave this insert.
                    var lastInsertId = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    // For example, a new row given rowid 12 returns inserted_id 12 and
                    // number_of_affected_rows 1.
                    return new Dictionary<string, long>() { { "inserted_id", lastInsertId }, { "number_of_affected_rows", result } };

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // An empty dictionary on error, so callers must check that the keys exist before
                // reading them.
                return new Dictionary<string, long>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }


        }




        /*
       * UPDATE RECORD
       * 
       * */
        public static Dictionary<string, long> UpdateRecord(long id, SalesType record)
        {
            try
            {


                //open db connection
                DBConnect.OpenDBConnection();
                // The UPDATE targets the id argument, not the record's id property, which is never
                // bound; the other parameters follow the same NULL rules as InsertRecord.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    //sqlite command text
                    string SQL_String = GetUpdateSQLCommand(new SalesType(), true, id);

                    //sqlite transaction
                    System.Data.SQLite.SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = SQL_String;
                    foreach (var property in record.GetType().GetProperties())
                    {

                        if (property.Name.ToString() != "id")
                        {
                            //if its numeric field and can be null and the value is zero, set the field value to database null
                            if ((SalesTypes.numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0)
                            || (SalesTypes.string_fields_allowed_null.Contains(property.Name)) && (string.IsNullOrEmpty(property.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(record).ToString())))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));

                            }
                        }

                    }
                    // 0 affected rows means no row had that id.
                    var result = DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE does not set SQLite's last insert rowid, so this is not the
                    // updated row's id; use the id argument for that.
                    var lastInsertId = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long>() { { "inserted_id", lastInsertId }, { "number_of_affected_rows", result } };


                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }

        }


        /*
       * RETURNS QUERY SQL TO BE USED FOR UPDATE
       * 
       * */
        private static string GetUpdateSQLCommand(Object model, bool skipId, long id)
        {
            // Builds "UPDATE [sales_types] SET [col] = @col, ..." from the object's public
            // properties, skipping id when skipId is true, then appends the id as a quoted
            // literal. For properties id, description and defaultSelection and id 7, the result is
            // "UPDATE [sales_types] SET [description] = @description, [defaultSelection] =
            // @defaultSelection WHERE id = '7'".
            try
            {
                var sqlString = "UPDATE [" + table_name + "] SET ";

                foreach (var property in model.GetType().GetProperties())
                {

                    if ((skipId && property.Name.ToString() != "id") || !skipId)
                    {
                        sqlString += "[" + property.Name.ToString() + "] = @" + property.Name.ToString() + ", ";
                    }


                }

                // id is a long, so its text holds only digits and an optional minus sign.
                return sqlString.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return String.Empty;
            }
            finally
            {

            }

        }


        /*
        * load all records for syncing
        * 
        * */
        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {

                // LIMIT 0,@Limit reads from the first row and returns up to @Limit rows, 5000 by
                // default, with only the three columns named here.
                string sqlString = "SELECT id, description, defaultSelection FROM [" + table_name + "] LIMIT 0,@Limit;";

                // Sets up DBConnect's shared command so that the text and parameter can be placed
                // on it before ExecuteCommandToList runs it.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sqlString;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                // Each row comes back as a dictionary of strings; the error path returns an empty
                // list.
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                //if error show
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                //then close db connection
                DBConnect.CloseDBConnection();
            }
        }

    }







}
