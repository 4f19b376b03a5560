/*
 * Reads and writes the single-row SQLite table of point-of-sale settings and maps its columns onto
 * a Setting object by reflection, so each column must share a name with a property. Loads fill a
 * new Setting from the first row and then look up cost_center_id from Warehouses using the loaded
 * pos_id. Inserts and updates build their SQL from the Setting property list and bind one
 * parameter per property under the same name. Every method uses the static LorroNia.DBConnect
 * connection and closes it in finally. Errors are logged and shown in a message box, and an empty
 * or default value is returned instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Reflection;

namespace POSSPRO_Models
{
  public class Settings
  {
    /// <summary>
    /// Concatenated into every query string rather than bound as a parameter, so it must stay a
    /// fixed, valid table name.
    /// </summary>
    public static string table_name = "pos_settings";
    /// <summary>
    /// In InsertRecord and UpdateRecord a listed numeric property equal to 0 is written as NULL, so
    /// gasoline_warehouse_id = 0 is stored as NULL.
    /// </summary>
    public static List<string> numeric_fields_allowed_null = new List<string> { "gasoline_warehouse_id" };
    /// <summary>
    /// In InsertRecord and UpdateRecord a listed string property that is null, empty or only
    /// whitespace, such as "   ", is written as NULL.
    /// </summary>
    public static List<string> string_fields_allowed_null = new List<string> { "footer_message", "address_on_receipt", "phone_number_on_receipt" };

    /// <summary>
    /// Returns the row with the given id as a Setting, or a fresh Setting when no row matches or an
    /// error occurs, so callers cannot tell a missing row from a default one.
    /// </summary>
    public static Setting LoadRecordByID(long id)
    {
      try
      {
        string sql_query = "SELECT * FROM [" + table_name + "] WHERE id = @id";

        Dictionary<string, string> dict_params = new Dictionary<string, string>
        {
          { "@id", id.ToString() }
        };

        using (SQLiteDataReader reader = LorroNia.DBConnect.GetDatareaderFromQueryString(sql_query, dict_params))
        {
          if (reader.HasRows)
          {
            Setting setting = new Setting();
            while (reader.Read())
            {
              // The reader is indexed by each property name, so a property without a matching
              // column throws and sends the method to the catch path.
              foreach (PropertyInfo propertyInfo in setting.GetType().GetProperties())
              {
                // NULL columns are skipped, so the property keeps the value the Setting
                // constructor gave it.
                if (DBNull.Value != reader[propertyInfo.Name.ToString()])
                {
                  propertyInfo.SetValue(setting, reader[propertyInfo.Name.ToString()], null);
                }
              }

              #region Make sure cost center is a number
              // cost_center_id is overwritten from the warehouse's defaultCostcenter_id, found by
              // pos_id, but only when that value is numeric. Otherwise it keeps whatever the row
              // supplied.
              string cost_center_id = Warehouses.GetFieldbyID("defaultCostcenter_id", setting.pos_id);
              if (LorroNia.Validation.StringIsNumeric(cost_center_id) == true)
              {
                setting.cost_center_id = Convert.ToInt64(cost_center_id);
              }
              #endregion //Make sure cost center is a number

              // Returning inside the loop means only the first row read is used.
              return setting;
            }
          }
        }
        return new Setting();
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return new Setting();
      }
      finally
      {
        // Runs after every return above too, so the connection is closed whether a row was found
        // or not.
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    /// <summary>
    /// Deletes every row in the table. It returns whatever ExecuteQuery reports, or an empty
    /// dictionary after an error.
    /// </summary>
    public static Dictionary<string, long> TruncateTable()
    {
      try
      {
        string sql_query = "delete from " + table_name;
        return LorroNia.DBConnect.ExecuteQuery(sql_query);
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return new Dictionary<string, long>();
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    /// <summary>
    /// Same mapping as LoadRecordByID, but without a WHERE or ORDER BY, so the row returned is
    /// whichever SQLite yields first.
    /// </summary>
    public static Setting LoadFirstRecord()
    {
      try
      {
        string sql_query = "select * from " + table_name;

        using (SQLiteDataReader reader = LorroNia.DBConnect.GetDatareaderFromQueryString(sql_query))
        {
          if (reader.HasRows)
          {
            Setting setting = new Setting();
            while (reader.Read())
            {
              foreach (PropertyInfo propertyInfo in setting.GetType().GetProperties())
              {
                if (DBNull.Value != reader[propertyInfo.Name.ToString()])
                {
                  propertyInfo.SetValue(setting, reader[propertyInfo.Name.ToString()], null);
                }
              }

              #region Make sure cost center is a number
              string cost_center_id = Warehouses.GetFieldbyID("defaultCostcenter_id", setting.pos_id);
              if (LorroNia.Validation.StringIsNumeric(cost_center_id) == true)
              {
                setting.cost_center_id = Convert.ToInt64(cost_center_id);
              }
              #endregion //Make sure cost center is a number

              return setting;
            }
          }
        }
        return new Setting();
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return new Setting();
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    public static long Count()
    {
      try
      {
        long count = 0;
        // count(id) counts only non-null ids, and Coalesce keeps the result at 0 for an empty
        // table.
        string sql_query = "select Coalesce(count(" + table_name + ".id),0) as 'count' from " + table_name;

        using (SQLiteDataReader reader = LorroNia.DBConnect.GetDatareaderFromQueryString(sql_query))
        {
          if (reader.HasRows)
          {
            while (reader.Read())
            {
              count = Convert.ToInt64(reader["count"].ToString());
              // The query yields one row, so the loop stops after reading it. Any error also
              // yields 0.
              break;
            }
          }
        }
        return count;
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return 0;
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    private static string GetInsertSQLCommand(object model, bool skipId)
    {
      try
      {
        string sql_opener = "INSERT INTO [" + table_name + "](";
        string sql_closer = "";

        foreach (PropertyInfo propertyInfo in model.GetType().GetProperties())
        {
          if (skipId == true && propertyInfo.Name == "id") continue;
          sql_opener += "[" + propertyInfo.Name + "], ";
          sql_closer += "@" + propertyInfo.Name + ", ";
        }

        return sql_opener.TrimEnd(' ', ',') + ") VALUES (" + sql_closer.TrimEnd(' ', ',') + ")";
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return string.Empty;
      }
      finally
      {
      }
    }

    /// <summary>
    /// Inserts one row without an id, so SQLite assigns it. The result holds inserted_id and
    /// number_of_affected_rows, or is empty after an error, so callers must check that the keys
    /// exist.
    /// </summary>
    public static Dictionary<string, long> InsertRecord(Setting setting)
    {
      try
      {
        LorroNia.DBConnect.OpenDBConnection();

        using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
        {
          // The SQL is built from a blank Setting, which has the same property names as the one
          // passed in, so every placeholder gets a matching parameter below.
          string sql_query = GetInsertSQLCommand(new Setting(), true);
          var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
          LorroNia.DBConnect.sql_cmd.CommandText = sql_query;

          foreach (PropertyInfo propertyInfo in setting.GetType().GetProperties())
          {
            // Skipped here because the SQL, built with skipId true, has no @id placeholder.
            if (propertyInfo.Name.ToString() == "id") continue;
            // Applies the null rules of the two lists above. Every other property is bound as its
            // current value.
            if ((numeric_fields_allowed_null.Contains(propertyInfo.Name) && Convert.ToDouble(propertyInfo.GetValue(setting)) == 0) ||
              (string_fields_allowed_null.Contains(propertyInfo.Name) &&
                  (string.IsNullOrEmpty(propertyInfo.GetValue(setting)?.ToString()) || string.IsNullOrWhiteSpace(propertyInfo.GetValue(setting)?.ToString()))
                  )
              )
            {
              LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), DBNull.Value));
            }
            else
            {
              LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), propertyInfo.GetValue(setting)));
            }
          }

          var number_of_affected_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
          // Read on the same connection right after the insert, before commit, so it is the rowid
          // of the row just written.
          var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;

          transaction.Commit();

          var retVal = new Dictionary<string, long>
          {
            ["inserted_id"] = inserted_id,
            ["number_of_affected_rows"] = number_of_affected_rows
          };

          return retVal;
        }
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return new Dictionary<string, long>();
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    /// <summary>
    /// Inserts the row with its own id and binds every value as it is, with none of the null rules
    /// used by InsertRecord. Both result values are always 0.
    /// </summary>
    public static Dictionary<string, long> InsertBatch(Setting setting)
    {
      try
      {
        LorroNia.DBConnect.OpenDBConnection();

        using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
        {
          string sql_query = GetInsertSQLCommand(new Setting(), false);
          var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
          LorroNia.DBConnect.sql_cmd.CommandText = sql_query;

          foreach (PropertyInfo propertyInfo in setting.GetType().GetProperties())
          {
            // id is bound as well, because this SQL was built with skipId false and so has an @id
            // placeholder.
            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), propertyInfo.GetValue(setting)));
          }

          LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
          transaction.Commit();
        }

        var retVal = new Dictionary<string, long>
        {
          ["inserted_id"] = 0,
          ["number_of_affected_rows"] = 0
        };

        return retVal;
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return new Dictionary<string, long>();
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }

    private static string GetUpdateSQLCommand(object model, bool skipId, long id)
    {
      try
      {
        string sql_query = "UPDATE [" + table_name + "] SET ";

        foreach (PropertyInfo propertyInfo in model.GetType().GetProperties())
        {
          if (skipId == true && propertyInfo.Name == "id") continue;
          sql_query += "[" + propertyInfo.Name + "] = @" + propertyInfo.Name + ", ";
        }
        return sql_query.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        return string.Empty;
      }
      finally
      {
      }
    }

    /// <summary>
    /// Overwrites every column of the row with this id from the Setting passed in, using the same
    /// null rules as InsertRecord.
    /// </summary>
    public static Dictionary<string, long> UpdateRecord(long id, Setting setting)
    {
      try
      {
        LorroNia.DBConnect.OpenDBConnection();

        using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
        {
          string sql_query = GetUpdateSQLCommand(new Setting(), true, id);
          var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
          LorroNia.DBConnect.sql_cmd.CommandText = sql_query;

          foreach (PropertyInfo propertyInfo in setting.GetType().GetProperties())
          {
            if (propertyInfo.Name.ToString() == "id") continue;
            if ((numeric_fields_allowed_null.Contains(propertyInfo.Name) && Convert.ToDouble(propertyInfo.GetValue(setting)) == 0) ||
              (string_fields_allowed_null.Contains(propertyInfo.Name) &&
                  (string.IsNullOrEmpty(propertyInfo.GetValue(setting)?.ToString()) || string.IsNullOrWhiteSpace(propertyInfo.GetValue(setting)?.ToString()))
                  )
              )
            {
              LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), DBNull.Value));
            }
            else
            {
              LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), propertyInfo.GetValue(setting)));
            }
          }

          // This is 0 when no row has the given id, since the WHERE clause then matches nothing.
          var number_of_affected_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
          var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;

          transaction.Commit();

          var retVal = new Dictionary<string, long>
          {
            ["inserted_id"] = inserted_id,
            ["number_of_affected_rows"] = number_of_affected_rows
          };

          return retVal;
        }
      }
      catch (Exception ex)
      {
        LorroNia.Log.LogError(ex);
        POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        // An empty dictionary signals failure, as in the other write methods.
        return new Dictionary<string, long>();
      }
      finally
      {
        LorroNia.DBConnect.CloseDBConnection();
      }
    }
  }
}
