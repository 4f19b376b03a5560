/*
 * Reads and writes the SQLite brands table for the Brand model, using reflection over Brand's
 * public properties so that property names double as column and parameter names. Insert
 * statements, field lists and row-to-object loading all depend on that name match. Every method
 * catches its own exceptions, logs them, shows an error box and returns an empty fallback (empty
 * string, empty dictionary or a fresh Brand) instead of throwing. Most methods close the shared
 * DBConnect connection in finally, and InsertBatch opens it first because it works directly on
 * DBConnect.sql_con and DBConnect.sql_cmd.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class Brands
    {
        /// <summary>
        /// Table name spliced into every statement below. It is a public static field, so a change
        /// here redirects every method.
        /// </summary>
        public static string table_name = "brands";
        /// <summary>
        /// Public and mutable, so every caller shares and can change the same list instance.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string> 
        { 
            "rewardPoints"
            , "obsCut"
        };
        public static List<string> string_fields_allowed_null = new List<string>
        {
            "logo"
            , "obs"
        };
        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                var propertyNames = "INSERT INTO [" + table_name + "](";
                var placeholders = "";

                // The parameter is dynamic, so the columns come from whatever object is passed,
                // not necessarily a Brand.
                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }

                    propertyNames += "[" + prop.Name.ToString() + "], ";

                    placeholders += "@" + prop.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing ", " left by the loop. With no properties the result
                // is "INSERT INTO [brands]() VALUES ()".
                return propertyNames.TrimEnd(' ', ',') + ") VALUES (" + placeholders.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return string.Empty;
            }
            finally
            { }
        }
        /// <summary>
        /// Returns the property names comma-joined without spaces, e.g. "id,name,company_id", in
        /// reflection order.
        /// </summary>
        public static string GetFieldNames()
        {
            try
            {
                var fieldsToReturn = "";

                Brand newclass = new Brand();

                foreach (var p in newclass.GetType().GetProperties())
                {
                    fieldsToReturn += p.Name.ToString() + ",";
                }

                return fieldsToReturn.TrimEnd(',');
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                var fielnameToReturn = "";

                // The column name is spliced into SQL, so it is first matched case-insensitively
                // against Brand's properties. An unknown name returns "" without querying.
                if (!typeof(Brand).GetProperties().Any(p => string.Equals(p.Name, field_to_retreive, StringComparison.OrdinalIgnoreCase)))
                {
                    return fielnameToReturn;
                }

                // The id is a long, so concatenating it yields only digits.
                var sql_command = $"select [{field_to_retreive}] from [" + table_name + "] where id = " + id;

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command, null))
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read, and no row leaves the result as "".
                        while (dr.Read()) 
                        {
                            fielnameToReturn = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return fielnameToReturn;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Returns a new Brand when no row matches or on error, so callers cannot tell a missing id
        /// from a blank record by the return value alone.
        /// </summary>
        public static Brand LoadRecordByid(long id)
        {
            try
            {
                var sql_command = $"SELECT * FROM [{table_name}] WHERE id = @id";

                var the_params = new Dictionary<string, string>
                {
                    {"@id", id.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command, the_params))
                {
                    if (dr.HasRows)
                    {
                        var newclass = new Brand();

                        while (dr.Read())
                        {
                            // Each property reads the column of the same name. A property with no
                            // matching column, or a value whose type doesn't fit the property,
                            // throws and lands in the catch.
                            foreach (var p in newclass.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving the property at its default.
                                if (DBNull.Value != dr[p.Name.ToString()])
                                {
                                    p.SetValue(newclass, dr[p.Name.ToString()]);
                                }
                            }

                            // Returns after the first row even though the loop could continue.
                            return newclass;
                        }
                    }
                }

                return new Brand();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new Brand();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // A DELETE with no WHERE removes every row. The dictionary returned by
                // ExecuteQuery is passed through unchanged.
                var sql_command = $"delete from {table_name}";

                return DBConnect.ExecuteQuery(sql_command, null, "");
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        public static Dictionary<string, long> InsertBatch(List<Brand> list)
        {
            try
            {
                // An empty list returns zero counts without opening a connection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 },
                    };
                }

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false, so the id of each Brand is inserted as given.
                    var sql_command = GetInsertSQLCommand(new Brand(), false);

                    // All rows go in one transaction, committed only after the loop. An exception
                    // before Commit jumps to the catch, which returns an empty dictionary.
                    var sql_transaction = DBConnect.sql_con.BeginTransaction();

                    foreach (var classname in list)
                    {
                        // The same command text is reused for every row, with values supplied
                        // through parameters named after the properties.
                        DBConnect.sql_cmd.CommandText = sql_command;

                        foreach (var p in classname.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(), p.GetValue(classname)));
                        }

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    sql_transaction.Commit();
                }

                // Success always reports zeros, so callers can only tell success from failure by
                // whether the keys are present.
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 },
                };
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Only builds the query text, filtered to one company and sorted by brand name. The caller
        /// runs it.
        /// </summary>
        public static string GetComboSQL(long company_id)
        {
            try
            {
                var sql_command = "Select * from brands " +
                    "where brands.company_id = " + company_id + " " +
                    "order by brands.name";

                return sql_command;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(null, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod()?.Name}",
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
