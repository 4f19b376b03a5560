/*
 * Static data access for the prize-item table named by table_name: each query method builds an SQL
 * string, runs it through DBConnect, and turns the result into LotteryPrizeItem or Item objects, a
 * string, a count or a bool. The methods share the connection and command that DBConnect holds,
 * and the query methods call CloseDBConnection in finally, so the connection is closed whether
 * they return or fail. Text values reach the SQL through EscapeSqlValue and column names through
 * QuoteColumnName; only InsertBatch binds SQLite parameters. Every catch block logs the error,
 * shows it in a message box and returns an empty, zero or false result instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorroNia;
using System.Windows;
using System.Data.SQLite;
using System.Data;

namespace POSSPRO_Models
{
    public class LotteryPrizeItems
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. O'Brien
        /// becomes O''Brien. Null passes through, and string concatenation then turns it into an
        /// empty literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a caller-supplied column name in square brackets. A name containing ] would end
        /// the bracket early, so it is rejected, as are null and empty names; the ArgumentException
        /// lands in the caller's catch block.
        /// </summary>
        private static string QuoteColumnName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Contains("]"))
            {
                throw new ArgumentException("Invalid column name.", "name");
            }

            return "[" + name + "]";
        }

        /// <summary>
        /// Returns true when a row of the same company and itemType, other than without_record_id,
        /// already holds field_value in field_name, so a record being edited is not matched against
        /// itself. Only HasRows is checked and no row is read. On any error it returns false, so a
        /// failure reads as no duplicate.
        /// </summary>
        public static bool RecordHasFieldWithValue(string field_name, string field_value, long company_id, long without_record_id, string item_type)
        {
            try
            {
                bool has_record_with_value = false;

                string column = QuoteColumnName(field_name);
                string sqlstr = "select " + column + " from [" + table_name + "] where " + column + "='" + EscapeSqlValue(field_value) + "' and company_id = '" + company_id + "' and id <> '" + without_record_id + "' and itemType = '" + EscapeSqlValue(item_type) + "'";
                using (var dbReader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (dbReader.HasRows)
                    {
                        has_record_with_value = true;
                    }
                    else
                    {
                        has_record_with_value = false;
                    }

                    // Closes before returning from inside the using block; the finally block then
                    // calls CloseDBConnection a second time.
                    DBConnect.CloseDBConnection();
                    return has_record_with_value;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns one column of the row with this id as a string, or an empty string when there is
        /// no such row or an error occurs. The reader is indexed by the unbracketed name, because
        /// the brackets added in the SQL are not part of the result column's name.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string fem_code = "";
                string sqlstr = "select " + QuoteColumnName(field_to_retreive) + " from [" + table_name + "] where id = '" + id + "'";
                using (var dbReader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (dbReader.HasRows)
                    {
                        // The break means at most one row is read even if several share the id.
                        while (dbReader.Read())
                        {
                            fem_code = dbReader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                DBConnect.CloseDBConnection();
                return fem_code;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills a new LotteryPrizeItem from the row with this id by reflection: each public
        /// property is read from the column of the same name and set from the raw reader value.
        /// NULL columns are skipped, so those properties keep their defaults. A property without a
        /// matching column, or a value whose type the property cannot take, throws and ends in the
        /// catch. With no row or on error an empty LotteryPrizeItem is returned, never null.
        /// </summary>
        public static LotteryPrizeItem LoadRecordByID(long id)
        {
            try
            {
                string sqlstr = "select * from [" + table_name + "] where id = '" + id + "'";
                using (var dbReader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (dbReader.HasRows)
                    {
                        LotteryPrizeItem pi = new LotteryPrizeItem();
                        while (dbReader.Read())
                        {
                            foreach (PropertyInfo prop in pi.GetType().GetProperties())
                            {
                                if (DBNull.Value != dbReader[prop.Name.ToString()])
                                {
                                    prop.SetValue(pi, dbReader[prop.Name.ToString()], null);
                                }
                            }

                            // Returns from inside the using block, so on this path the connection
                            // is closed only by finally.
                            return pi;
                        }
                    }
                }

                DBConnect.CloseDBConnection();
                return new LotteryPrizeItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new LotteryPrizeItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// For each prize-item row of the company and type, loads the linked Item through
        /// Items.LoadRecordByID using the row's item_id, keeping row order. A NULL item_id makes
        /// Convert.ToInt64 throw, which turns the whole result into an empty list.
        /// </summary>
        public static List<Item> LoadAllItemsByType(long company_id, String item_type)
        {
            try
            {
                string sqlstr = "select * from [" + table_name + "] where [" + table_name + "].company_id = '" + company_id + "' and itemType = '" + EscapeSqlValue(item_type) + "'";
                using (var dbReader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (dbReader.HasRows)
                    {
                        List<Item> items_list = new List<Item>();
                        while (dbReader.Read())
                        {
                            items_list.Add(Items.LoadRecordByID(Convert.ToInt64(dbReader["item_id"])));
                        }

                        return items_list;
                    }
                }

                DBConnect.CloseDBConnection();
                return new List<Item>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new List<Item>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Only builds and returns the query text; nothing runs here. The join adds items.name so
        /// each row carries the item's name, sorted by itemType then name. The finally block still
        /// calls CloseDBConnection.
        /// </summary>
        public static string GetComboSQL(long company_id, String itemType)
        {
            try
            {
                string sqlstr = "Select [" + table_name + "].*, items.name from [" + table_name + "] Inner Join items on items.id = [" + table_name + "].item_id where [" + table_name + "].company_id = '" + company_id + "' and [" + table_name + "].itemType = '" + EscapeSqlValue(itemType) + "' order by [" + table_name + "].itemType, items.name";
                return sqlstr;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic classname, Boolean skipId)
        {
            try
            {
                string sqlcmd = "INSERT INTO [" + table_name + "](";
                string valuescmd = "";

                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    if ((skipId) && (prop.Name.ToString() == "id"))
                    {
                        continue;
                    }

                    sqlcmd += "[" + prop.Name.ToString() + "], ";
                    valuescmd += "@" + prop.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing ", " left by the loop from both lists before they
                // are joined.
                sqlcmd = sqlcmd.TrimEnd(' ', ',') + ") VALUES (" + valuescmd.TrimEnd(' ', ',') + ")";
                return sqlcmd;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Inserts every row inside one SQLite transaction on DBConnect's shared command, with
        /// skipId false, so each row's id comes from its object. An empty list returns at once.
        /// Both success and an empty list report 0 for inserted_id and number_of_affected_rows, so
        /// these values carry no counts; an error returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<LotteryPrizeItem> list)
        {
            try
            {
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 }
                    };
                }

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sqlcmd = GetInsertSQLCommand(new LotteryPrizeItem(), false);

                    // Commit runs only after every row's ExecuteNonQuery has succeeded; an
                    // exception on any row skips it.
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (LotteryPrizeItem row in list)
                    {
                        DBConnect.sql_cmd.CommandText = sqlcmd;
                        // Each parameter is named after the same property that GetInsertSQLCommand
                        // used for its placeholder, so every @name has a value.
                        foreach (PropertyInfo prop in row.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(row)));
                        }

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }

                DBConnect.CloseDBConnection();

                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the company's rows of this type with count(id), which leaves out rows whose id is
        /// NULL. The value is read through its string form and converted to long. An aggregate
        /// query without GROUP BY yields one row, so 0 remains only when an error occurs.
        /// </summary>
        public static long Count(long company_id, String itemType)
        {
            try
            {
                long count = 0;

                string sqlstr = "select count(" + table_name + ".id) as 'count' from " + table_name + " where " + table_name + ".company_id = '" + company_id + "' and " + table_name + ".itemType = '" + EscapeSqlValue(itemType) + "'";
                using (var dbReader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (dbReader.HasRows)
                    {
                        while (dbReader.Read())
                        {
                            count = Convert.ToInt64(dbReader["count"].ToString());
                            break;
                        }
                    }
                }

                DBConnect.CloseDBConnection();
                return count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                MessageBox.Show(ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Every query here takes the table from this field; most wrap it in brackets, but Count
        /// concatenates it bare.
        /// </summary>
        public static string table_name = "scm_prize_items";
    }
}
