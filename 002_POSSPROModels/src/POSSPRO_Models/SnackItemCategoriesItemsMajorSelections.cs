/*
 * Static data-access helpers for the SQLite table named in table_name. Each method builds a SQL
 * string, runs it through DBConnect, and maps result rows onto
 * SnackItemCategoriesItemsMajorSelection by reflection, matching each public property name to a
 * column of the same name. Insert and update SQL are also generated from that property list, so
 * column names and parameter names always agree. Each method catches any exception, logs it,
 * passes it to Message.Show with an error icon, and returns an empty or default value instead of
 * throwing. Every public method closes the shared connection in its finally block, and the insert,
 * update and batch methods open it themselves and work through the static DBConnect.sql_cmd.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
  {
  public class SnackItemCategoriesItemsMajorSelections
    {
    /// <summary>
    /// Used in every query built here; most wrap it in square brackets, while the search, grid,
    /// count and combo SQL use it bare, also as a column qualifier such as table.description.
    /// </summary>
    public static string table_name = "snack_item_categories_items_major_selections";

    /// <summary>
    /// InsertRecord and UpdateRecord test this with string.Contains against each property name; a
    /// match whose value converts to 0 is written as NULL. Contains matches substrings, and an
    /// empty string contains no name, so as set here no numeric property is ever nulled.
    /// </summary>
    public static string numeric_fields_allowed_null = "";
    /// <summary>
    /// Same check for string properties: a listed property whose value is empty or whitespace is
    /// written as NULL. While this is empty, every string value is written as given.
    /// </summary>
    public static string string_fields_allowed_null = "";

    public static string GetFieldById( string field_to_retreive, long id )
      {
      try
        {
        string result = "";

        string query_string = "select " + field_to_retreive + " from [" + table_name + "] where id = @id";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@id", id.ToString()}
        };

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, query_parameters))
          {
          if (reader.HasRows)
            {
            // Only the first row is read; the break leaves the loop after it.
            while (reader.Read())
              {
              // A NULL column comes back as DBNull, whose ToString gives "", so NULL and "no row"
              // both return an empty string.
              result = reader[field_to_retreive].ToString();

              break;
              }
            }
          }

        return result;
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }
      finally
        {
        // Runs after the using block has disposed the reader, so the shared connection is closed
        // only once the reader is done with it.
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Returns the id of the first row whose named column equals value, or 0 when none match or on
    /// error, so 0 serves as "not found".
    /// </summary>
    public static long GetIdByFieldValue( string fieldToFilter, string value )
      {
      try
        {
        long result = 0;

        string query_string = "select id from [" + table_name + "] where " + fieldToFilter + " = @Value";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@Value", value }
        };

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, query_parameters))
          {
          if (reader.HasRows)
            {
            while (reader.Read())
              {
              result = Convert.ToInt64(reader["id"]);

              break;
              }
            }
          }

        return result;
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return 0;
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Loads the row with the given id into a new model. When no row matches or an error occurs, a
    /// fresh default instance is returned rather than null, so callers must inspect its values to
    /// tell the cases apart.
    /// </summary>
    public static SnackItemCategoriesItemsMajorSelection LoadRecordById( long id )
      {
      try
        {
        string query_string = "select * from [" + table_name + "] where id = @id";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@id", id.ToString()}
        };

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, query_parameters))
          {
          if (reader.HasRows)
            {
            var newRecord = new SnackItemCategoriesItemsMajorSelection();

            while (reader.Read())
              {
              //Sets all the records from records table this singular record, this gets all the fields and with nulldbvalue check
              foreach (var property in newRecord.GetType().GetProperties())
                {
                //if reader has any db_null value, skip it so that the class's own defualt value will be set, because
                //setting null to a data typed value throws error
                if (DBNull.Value != reader[property.Name.ToString()])
                  {
                  property.SetValue(newRecord, reader[property.Name.ToString()]);
                  }
                }

              // Returning inside the loop keeps only the first matching row.
              return newRecord;
              }
            }
          }

        //if code execution reaches here, means the query string returned no result.
        return new SnackItemCategoriesItemsMajorSelection();
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new SnackItemCategoriesItemsMajorSelection();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Returns all rows for one snack_item_categories_items_id, sorted by description, or an empty
    /// list when there are none or on error. Here itemId is written into the SQL as a number rather
    /// than bound as a parameter, and null is passed for the parameter set.
    /// </summary>
    public static List<SnackItemCategoriesItemsMajorSelection> LoadAllRecordsToList(long itemId )
      {
      try
        {
        string query_string = "SELECT * FROM [" + table_name + "] WHERE [" + table_name + "].snack_item_categories_items_id = " + itemId + " ORDER BY description ";

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, null))
          {
          if (reader.HasRows)
            {
            // The list is created only when rows exist; otherwise execution falls through to the
            // empty list below.
            var resultList = new List<SnackItemCategoriesItemsMajorSelection>();

            while (reader.Read())
              {
              var newRecord = new SnackItemCategoriesItemsMajorSelection();

              // Same property-to-column mapping as LoadRecordById, repeated for each row, so each
              // row becomes its own new model instance.
              foreach (var property in newRecord.GetType().GetProperties())
                {
                //if reader has any db_null value, skip it so that the class's own defualt value will be set, because
                //setting null to a data typed value throws error
                if (DBNull.Value != reader[property.Name.ToString()])
                  {
                  property.SetValue(newRecord, reader[property.Name.ToString()]);
                  }
                }

              resultList.Add(newRecord);
              }

            return resultList;
            }
          }

        //if code execution reaches here, means the query string returned no result.
        return new List<SnackItemCategoriesItemsMajorSelection>();
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new List<SnackItemCategoriesItemsMajorSelection>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Like LoadRecordById, but filters on any column equal to a bound string value. With no ORDER
    /// BY, the row returned when several match is whichever SQLite yields first.
    /// </summary>
    public static SnackItemCategoriesItemsMajorSelection LoadRecordByStringValue( string stringFieldToFilter, string stringValue )
      {
      try
        {
        string query_string = "select * from [" + table_name + "] where " + stringFieldToFilter + " = @stringValue";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@stringValue", stringValue}
        };

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, query_parameters))
          {
          if (reader.HasRows)
            {
            var newRecord = new SnackItemCategoriesItemsMajorSelection();

            while (reader.Read())
              {
              //Sets all the records from records table this singular record, this gets all the fields and with nulldbvalue check
              foreach (var property in newRecord.GetType().GetProperties())
                {
                //if reader has any db_null value, skip it so that the class's own defualt value will be set, because
                //setting null to a data typed value throws error
                if (DBNull.Value != reader[property.Name.ToString()])
                  {
                  property.SetValue(newRecord, reader[property.Name.ToString()]);
                  }
                }

              return newRecord;
              }
            }
          }

        //if code execution reaches here, means the query string returned no result.
        return new SnackItemCategoriesItemsMajorSelection();
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new SnackItemCategoriesItemsMajorSelection();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Removes every row with a plain DELETE and no WHERE clause, returning whatever
    /// DBConnect.ExecuteQuery reports, or an empty dictionary on error.
    /// </summary>
    public static Dictionary<string, long> TruncateTable()
      {
      try
        {
        string query_string = "delete from " + table_name;

        return DBConnect.ExecuteQuery(query_string, null, perform_validation: "");
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    static string GetInsertSQLCommand( dynamic classname, bool skipId )
      {
      try
        {
        string sql_to_insert_record = "INSERT INTO [" + table_name + "](";
        string sql_parameters = "";

        foreach (var item in classname.GetType().GetProperties())
          {
          if (skipId && (item.Name.ToString() == "id"))
            continue;

          // Each name is followed by ", ", which the TrimEnd below strips from the end of both
          // lists.
          sql_to_insert_record += "[" + item.Name.ToString() + "], ";
          sql_parameters += "@" + item.Name.ToString() + ", ";
          }

        // TrimEnd removes every trailing space and comma, so only the separator after the last
        // name is lost and the names themselves are unaffected.
        return sql_to_insert_record.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + sql_parameters.TrimEnd(new char[] { ' ', ',' }) + ")";
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }

      finally
        {

        }
      }

    /// <summary>
    /// Inserts each record in the list inside one transaction. skipId is false, so each record's
    /// own id is written instead of letting the database assign one. An empty list skips opening
    /// the connection. In both branches the returned dictionary holds inserted_id 0 and
    /// number_of_affected_rows 0.
    /// </summary>
    public static Dictionary<string, long> InsertBatch( List<SnackItemCategoriesItemsMajorSelection> list )
      {
      try
        {
        if (list.Count > 0)
          {
          // The connection must be open before CreateCommand and BeginTransaction are called on
          // sql_con below.
          DBConnect.OpenDBConnection();

          //Populate SQL Command into DBConnect
          using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
            {
            // Built once from a blank model, since every record has the same property set and so
            // needs the same SQL.
            string insert_sql_cmd = GetInsertSQLCommand(new SnackItemCategoriesItemsMajorSelection(), false);

            // Commit runs only after every row has executed; an exception in any row skips it and
            // goes straight to the catch.
            SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

            foreach (var record in list)
              {
              DBConnect.sql_cmd.CommandText = insert_sql_cmd;

              foreach (var item in record.GetType().GetProperties())
                {
                // Each parameter is named "@" plus the property name, matching the placeholders
                // produced by GetInsertSQLCommand.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item.Name.ToString(), item.GetValue(record)));
                }

              DBConnect.sql_cmd.ExecuteNonQuery();
              }

            tr.Commit();
            }

          return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
          }
        else
          {
          return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
          }
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    //Returns the autocustomized where clause for use in datagrids and combostrings
    public static string GetSearchSQL( string searchKey )
      {
      try
        {
        // The key is placed inside a single-quoted SQL literal below, so its quotes are escaped
        // first by StringManipulation.
        searchKey = StringManipulation.EscapeSingleQuote(searchKey);

        // Example: key "cola" gives " (table.description like '%cola%')", matching any description
        // that contains cola anywhere.
        return " (" + table_name + ".description like '%" + searchKey + "%')";
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    //Used in datagrids list, autocustomized, only get data seach keyword specified
    public static string GetDataGridSQL( long snackItemCategoriesItemsId, string searchKey = "" )
      {
      try
        {
        // The id is written into the SQL as a number; the trailing space keeps it apart from the
        // AND or ORDER BY appended next.
        string query = "SELECT * FROM " + table_name + " WHERE " + table_name + ".snack_item_categories_items_id = " + snackItemCategoriesItemsId + " ";

        if (searchKey != "")
          {
          query = query + " AND " + GetSearchSQL(searchKey);
          }

        query = query + " ORDER BY " + table_name + ".description";

        return query;
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    //Used in datagrids list, autocustomized, only count data when search key specified
    public static long Count( long snackItemCategoriesItemsId, string searchKey = "" )
      {
      try
        {
        long result = 0;

        string query = "SELECT COUNT(" + table_name + ".id) AS 'count'  FROM " + table_name + " WHERE " + table_name + ".snack_item_categories_items_id = " + snackItemCategoriesItemsId + " ";

        if (searchKey != "" && searchKey != null)
          {
          query = query + " AND " + GetSearchSQL(searchKey);
          }

        using (var reader = DBConnect.GetDatareaderFromQueryString(query, null))
          {
          if (reader.HasRows)
            {
            while (reader.Read())
              {
              // COUNT returns one row even when nothing matches, so an empty match gives 0; the
              // alias 'count' is read back by that name.
              result = Convert.ToInt64(reader["count"].ToString());

              break;
              }
            }
          }

        return result;
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return 0;
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    //Used in combostring, this autocustomized
    public static string GetComboSQL()
      {
      try
        {
        string query = "SELECT * FROM " + table_name + " ORDER BY " + table_name + ".description";

        return query;
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Deletes the row with the bound id and returns DBConnect.ExecuteQuery's result dictionary, or
    /// an empty dictionary on error.
    /// </summary>
    public static Dictionary<string, long> DeleteRecord( long id )
      {
      try
        {
        string query_string = "delete from [" + table_name + "] where id = @id";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@id", id.ToString()}
        };

        return DBConnect.ExecuteQuery(query_string, query_parameters, perform_validation: "");
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Deletes, in one statement, every row linked to the given snack_item_categories_items_id,
    /// using the same result and error handling as DeleteRecord.
    /// </summary>
    public static Dictionary<string, long> DeleteRecordsForSnackRestaurantItemsCategoriesItem( long itemsCategoriesItemId )
      {
      try
        {
        string query_string = "delete from [" + table_name + "] where snack_item_categories_items_id = @itemsCategoriesItemId";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@itemsCategoriesItemId", itemsCategoriesItemId.ToString()}
        };

        return DBConnect.ExecuteQuery(query_string, query_parameters, perform_validation: "");
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    //Can be used to check duplication
    public static bool RecordHasFieldWithValue( string fieldName, string fieldValue, long snackItemCategoriesItemsId, long withoutRecordId )
      {
      try
        {
        bool retVal = false;

        string query_string = "SELECT id FROM [" + table_name + "] WHERE " + fieldName + "=@fieldValue AND snack_item_categories_items_id = @snackItemCategoriesItemsId AND id <> @withoutRecordId";

        var query_parameters = new Dictionary<string, string>()
        {
          {"@fieldValue", fieldValue},
          {"@withoutRecordId", withoutRecordId.ToString()},
          {"@snackItemCategoriesItemsId", snackItemCategoriesItemsId.ToString()}
        };

        using (var reader = DBConnect.GetDatareaderFromQueryString(query_string, query_parameters))
          {
          // HasRows alone decides the answer; no row is read.
          if (reader.HasRows)
            {
            retVal = true;
            }
          else
            {
            retVal = false;
            }

          return retVal;
          }
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return false;
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Inserts one record and lets the database assign its id: skipId true leaves id out of the
    /// SQL, and the loop below binds no id parameter. It returns inserted_id and
    /// number_of_affected_rows, but on error the dictionary is empty, so callers need to check for
    /// the keys.
    /// </summary>
    public static Dictionary<string, long> InsertRecord( SnackItemCategoriesItemsMajorSelection record )
      {
      try
        {
        DBConnect.OpenDBConnection();

        //Populate SQL Command into DBConnect
        using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
          {
          string insert_sql_cmd = GetInsertSQLCommand(new SnackItemCategoriesItemsMajorSelection(), true);

          SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

          DBConnect.sql_cmd.CommandText = insert_sql_cmd;

          foreach (var item in record.GetType().GetProperties())
            {
            if (item.Name.ToString() != "id")
              {
              // A property is bound as NULL when it is in the numeric list and its value converts
              // to 0, or when it is in the string list and its value is empty or whitespace; every
              // other property is bound with its own value.
              if ((numeric_fields_allowed_null.Contains(item.Name) && Convert.ToDouble(item.GetValue(record)) == 0) || (string_fields_allowed_null.Contains(item.Name) && (string.IsNullOrEmpty(item.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(item.GetValue(record).ToString()))))
                {
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item.Name.ToString(), System.DBNull.Value));
                }
              else
                {
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item.Name.ToString(), item.GetValue(record)));
                }
              }
            }

          //Execute SQL Command
          long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
          // Read on the same connection before Commit, right after the insert, so it gives the id
          // of the row just added.
          long inserted_id = DBConnect.sql_con.LastInsertRowId;

          tr.Commit();

          return new Dictionary<string, long>() { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
          }
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    /// <summary>
    /// Overwrites every non-id column of the row with the given id from record's values; record's
    /// own id property is never bound, so only the id argument picks the row. NULL binding follows
    /// the same rule as InsertRecord.
    /// </summary>
    public static Dictionary<string, long> UpdateRecord( long id, SnackItemCategoriesItemsMajorSelection record )
      {
      try
        {
        DBConnect.OpenDBConnection();

        //Populate SQL Command into DBConnect
        using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
          {
          // The target id is written into the WHERE clause of the SQL text, while all other values
          // are bound as parameters in the loop below.
          string update_sql_cmd = GetUpdateSQLCommand(new SnackItemCategoriesItemsMajorSelection(), true, id);

          SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

          DBConnect.sql_cmd.CommandText = update_sql_cmd;

          foreach (var item in record.GetType().GetProperties())
            {
            if (item.Name.ToString() != "id")
              {
              if ((numeric_fields_allowed_null.Contains(item.Name) && Convert.ToDouble(item.GetValue(record)) == 0) || (string_fields_allowed_null.Contains(item.Name) && (string.IsNullOrEmpty(item.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(item.GetValue(record).ToString()))))
                {
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item.Name.ToString(), System.DBNull.Value));
                }
              else
                {
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item.Name.ToString(), item.GetValue(record)));
                }
              }
            }

          //Execute SQL Command
          long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
          long inserted_id = DBConnect.sql_con.LastInsertRowId;

          tr.Commit();

          return new Dictionary<string, long>() { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
          }
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new Dictionary<string, long>();
        }
      finally
        {
        DBConnect.CloseDBConnection();
        }
      }

    static string GetUpdateSQLCommand( dynamic model, bool skipId, long id )
      {
      try
        {
        string sql_to_update_record = "UPDATE [" + table_name + "] SET ";

        foreach (var item in model.GetType().GetProperties())
          {
          if (skipId && (item.Name.ToString() == "id"))
            continue;

          sql_to_update_record = sql_to_update_record + "[" + item.Name.ToString() + "] = @" + item.Name.ToString() + ", ";
          }

        // TrimEnd removes the ", " left after the last assignment before the WHERE clause is
        // added.
        return sql_to_update_record.TrimEnd(new char[] { ' ', ',' }) + " WHERE id = '" + id.ToString() + "'";
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return string.Empty;
        }

      finally
        {

        }
      }

    //Only load id, snack_item_categories_items_id and description
    public static List<Dictionary<string, string>> LoadAllToSync( string limit = "5000" )
      {
      try
        {
        // "LIMIT 0,@Limit" means offset 0 and at most limit rows, with limit bound from its string
        // form. With no ORDER BY, the rows kept when the table has more than the limit are
        // whichever SQLite returns first.
        string sql = "SELECT id, snack_item_categories_items_id, description FROM [" + table_name + "] LIMIT 0,@Limit;";

        // Prepares DBConnect.sql_cmd, which the next lines fill in and ExecuteCommandToList then
        // runs; its list of string dictionaries is returned unchanged.
        DBConnect.CreateEmptySqlCmd();

        DBConnect.sql_cmd.CommandText = sql;
        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

        return DBConnect.ExecuteCommandToList();
        }
      catch (Exception e)
        {
        Log.LogError(e);

        Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return new List<Dictionary<string, string>>();
        }

      finally
        {
        DBConnect.CloseDBConnection();
        }
      }
    }
  }
