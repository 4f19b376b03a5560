/*
 * Reads and writes the bundle_items table, where each row links one item to a bundle with a
 * quantity, discount, bundle name and optional end date (tillDate). Read methods build SQL text,
 * read rows through DBConnect.GetDatareaderFromQueryString and copy each column onto the
 * same-named property of BundleItem or Bundle by reflection. Write methods build INSERT or UPDATE
 * text from the model's property names and bind one parameter per property inside a transaction on
 * DBConnect.sql_con. Every public method closes the connection in its finally block, and on an
 * exception it logs, shows an error box and returns an empty value instead of throwing.
 */
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using LorroNia;

namespace POSSPRO_Models
{
	public class BundleItems
	{
		/// <summary>
		/// Table name used in every query built below.
		/// </summary>
		public static string table_name = "bundle_items";
		/// <summary>
		/// Names of numeric properties that InsertRecord and UpdateRecord write as NULL when their
		/// value converts to 0; the list is empty, so no numeric property is nulled.
		/// </summary>
		public static List<string> numeric_fields_allowed_null = new List<string>
		{
		};

		/// <summary>
		/// Names of string properties written as NULL instead of a value when null, empty or
		/// whitespace; for example a bundleName of "  " is stored as NULL. InsertRecord,
		/// UpdateRecord and InsertBatch all check this list.
		/// </summary>
		public static List<string> string_fields_allowed_null = new List<string>
		{
			"bundleName",
			"tillDate",
		};

		/// <summary>
		/// CREATE TABLE INSERT CLAUSE
		/// </summary>
		/// <param name="classname"></param>
		/// <param name="skipId"></param>
		private static string GetInsertSQLCommand(object classname, bool skipId)
		{
			// Builds a column list and a matching @parameter list from the runtime type's public
			// properties, so only the type of classname matters, not its values. For a model with
			// properties id, bundle_id and qty and skipId true the result is "INSERT INTO
			// [bundle_items]([bundle_id], [qty]) VALUES (@bundle_id, @qty)"; TrimEnd strips the
			// trailing ", " from both lists.
			try
			{
				string sqlcmd = "INSERT INTO [" + table_name + "](";
				string values = "";

				foreach (PropertyInfo field in classname.GetType().GetProperties())
				{
                    if (skipId && field.Name == "id")
					{
						continue;
					}

					sqlcmd += "[" + field.Name + "], ";
					values += "@" + field.Name + ", ";
				}

				return sqlcmd.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns one column of the row with the given id as text. The name is placed into the
		/// SELECT and then used as the reader's column key, so it must be a plain column name for
		/// the lookup to find it.
		/// </summary>
		public static string GetFieldbyId(string field_to_retreive, long id)
		{
			try
			{
				// Stays "" when no row matches, which is the same value returned on error.
				string ret_value = "";	

				string query = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = " + id.ToString();
				using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// Only the first row is read; the break ends the loop after it.
							ret_value = reader[field_to_retreive].ToString();
							break;
						}
					}
				}

				return ret_value;
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return string.Empty;
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Returns the row with the given id as a BundleItem, or a new, default BundleItem when no
		/// row matches or an error occurs.
		/// </summary>
		public static BundleItem LoadRecordByid(long id)
		{
			try
			{
				string query = "SELECT * FROM [" + table_name + "] WHERE id = '" + id.ToString() + "'";

				using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
						BundleItem existingModelClassInstance = new BundleItem();

						while (reader.Read())
						{
							// Every public property of BundleItem must have a column of the same
							// name, or the reader indexer throws; SetValue also needs the column's
							// value type to match the property type, with no conversion.
							foreach (PropertyInfo prop in existingModelClassInstance.GetType().GetProperties())
							{
								// NULL columns are skipped, so the property keeps its default
								// value.
								if (DBNull.Value != reader[prop.Name.ToString()])
								{
									prop.SetValue(existingModelClassInstance, reader[prop.Name.ToString()], null);
								}
							}

                            return existingModelClassInstance;
                        }
					}
				}

				return new BundleItem();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new BundleItem();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Aggregates all rows of one bundle into a single Bundle: its id, name, a
		/// newline-separated list such as "2 x Name" per item (quantity printed with no decimals),
		/// the sum of the items' sellingPriceSc times qty as OriginalPrice, and the same sum with
		/// each row's discount percentage taken off as BundlePrice.
		/// </summary>
		public static Bundle LoadBundleById(long id)
		{
			try
			{
                string query = "SELECT " +
                                "\tbi.bundle_id AS id, " +
                                "bi.bundleName, " +
                                "\tGROUP_CONCAT(printf(\"%.0f\", bi.qty) || \" x \" || items.name, \"\n\") AS Items, " +
                                "\tSUM(items.sellingPriceSc * bi.qty) AS OriginalPrice, " +
                                "\tSUM(items.sellingPriceSc * (1 - bi.discount/100) * bi.qty) AS BundlePrice " +
                               "FROM " +
                                "[" + table_name + "] AS bi " +
                                "INNER JOIN items ON items.id = bi.item_id " +
                                "WHERE " +
                                "bi.bundle_id = '" + id.ToString() + "' " +
                                "GROUP by " +
								"bundle_id";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
                        Bundle existingModelClassInstance = new Bundle();

                        while (reader.Read())
						{
							// The column aliases id, bundleName, Items, OriginalPrice and
							// BundlePrice are the names this reflection loop looks up, so each
							// public property of Bundle must match one of them.
							foreach (PropertyInfo prop in existingModelClassInstance.GetType().GetProperties())
							{
								if (DBNull.Value != reader[prop.Name.ToString()])
								{
									prop.SetValue(existingModelClassInstance, reader[prop.Name.ToString()], null);
								}
							}

                            return existingModelClassInstance;
                        }
					}
				}

				// Reached when the bundle id has no rows whose item_id joins to an items row.
				return new Bundle();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Bundle();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Works in two steps: GetBundleIdsByItemId finds the still-valid bundles that contain the
		/// item, then every row of those bundles is read, ordered by bundle_id, and grouped into
		/// lists keyed by bundle id. Rows ordered as bundles 3, 3, 5 become {3: [row1, row2], 5:
		/// [row3]}. Returns an empty dictionary when nothing is found or on error.
		/// </summary>
		public static Dictionary<long, List<BundleItem>> LoadBundlesByItemId(long itemId)
		{
			try
			{				
				List<long> bundleIds = GetBundleIdsByItemId(itemId);

                string sql_ids = string.Empty;

                foreach (long bundle_id in bundleIds)
					sql_ids += bundle_id.ToString() + ",";

				// The ORDER BY keeps each bundle's rows contiguous, which the grouping loop below
				// depends on.
				string query = "SELECT * FROM [" + table_name + "] WHERE bundle_id IN (" + sql_ids.TrimEnd(',') + ") ORDER BY bundle_id";

				using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
                        Dictionary<long, List<BundleItem>> bundlesByItemId  = new Dictionary<long, List<BundleItem>>();
						List<BundleItem> bundleItems = new List<BundleItem>();
						// A value of 0 means no bundle has been read yet, so the first row does
						// not close an empty group.
						long last_bundle_id = 0;
						while (reader.Read())
						{
							// A bundle_id different from the previous row's ends the previous
							// bundle, whose list is stored before a new list is started.
							if((Convert.ToInt64(reader["bundle_id"].ToString()) != last_bundle_id) && last_bundle_id != 0)
							{
                                //End Of Bundle List
                                bundlesByItemId.Add(last_bundle_id, bundleItems);
                                bundleItems = new List<BundleItem>();
                            }

                            BundleItem existingModelClassInstance = new BundleItem();

                            foreach (PropertyInfo prop in existingModelClassInstance.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(existingModelClassInstance, reader[prop.Name.ToString()], null);
                                }
                            }

							bundleItems.Add(existingModelClassInstance);

                            last_bundle_id = Convert.ToInt64(reader["bundle_id"].ToString());
                        }

						// Stores the last group, which no following row closed inside the loop.
						if (last_bundle_id != 0)
							bundlesByItemId.Add(last_bundle_id, bundleItems);

						return bundlesByItemId;
					}
				}

				return new Dictionary<long, List<BundleItem>>();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<long, List<BundleItem>>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Returns the ids of bundles containing the item that have no tillDate or a tillDate not
		/// earlier than now. The date is compared as text against the string from
		/// LorroNia.ToDBDateTime.FormatDateAsString, and the ids come back ordered by bundle name.
		/// </summary>
		public static List<long> GetBundleIdsByItemId(long itemId)
		{
			try
			{
				string query = string.Format("SELECT DISTINCT(bundle_id) FROM [{0}] WHERE item_id = {1} AND (tillDate IS NULL OR tillDate >= '{2}') ORDER BY bundleName", table_name, itemId, LorroNia.ToDBDateTime.FormatDateAsString(DateTime.Now));

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
						List<long> bundleIds = new List<long>();

                        while (reader.Read())
						{
							bundleIds.Add(Convert.ToInt64(reader["bundle_id"].ToString()));
                        }

						return bundleIds;
					}
				}

				return new List<long>();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new List<long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Returns every row of one bundle as BundleItem objects, ordered by row id, or an empty
		/// list when the bundle has no rows or on error.
		/// </summary>
		public static List<BundleItem> GetBundleItemsByBundleId(long bundleId)
		{
			try
			{
				string query = "SELECT * FROM [" + table_name + "] WHERE bundle_id = " + bundleId.ToString() + " ORDER BY id";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
				{
					if (reader.HasRows)
					{
						List<BundleItem> bundleItems = new List<BundleItem>();

						while (reader.Read())
						{
							BundleItem existingModelClassInstance = new BundleItem();

							foreach (PropertyInfo prop in existingModelClassInstance.GetType().GetProperties())
							{
								if (DBNull.Value != reader[prop.Name.ToString()])
								{
									prop.SetValue(existingModelClassInstance, reader[prop.Name.ToString()], null);
								}
							}

							bundleItems.Add(existingModelClassInstance);
                        }

						return bundleItems;
					}
				}

				return new List<BundleItem>();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new List<BundleItem>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

        /// <summary>
        /// Returns each distinct bundle name in sorted order. A NULL name comes back as "" because
        /// DBNull.ToString gives an empty string, and SQLite sorts it first.
        /// </summary>
        public static List<string> GetListofDistinctNames()
        {
            try
            {
                string query = "SELECT DISTINCT(bundleName) FROM [" + table_name + "] ORDER BY bundleName";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    if (reader.HasRows)
                    {
                        List<string> bundleNames = new List<string>();

                        while (reader.Read())
                        {
                            bundleNames.Add(reader["bundleName"].ToString());
                        }

                        return bundleNames;
                    }
                }

                return new List<string>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<string>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// True when the item appears in at least one bundle row, whatever its tillDate; LIMIT 1
        /// stops the search at the first match.
        /// </summary>
        public static bool ItemExistsInBundles(long itemId)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE item_id = '" + itemId.ToString() + "' LIMIT 1";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    if (reader.HasRows)
                        return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// True when the named bundle already has a row for the item. Single quotes in the name are
        /// doubled so the name stays inside its SQL string literal, and a null name is compared as
        /// ''; NULL names stored in the table never equal ''.
        /// </summary>
        public static bool ItemExistsInBundle(string bundleName, long itemId, long exceptId = 0)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE bundleName = '" + (bundleName ?? string.Empty).Replace("'", "''") + "' AND item_id = '" + itemId.ToString() +
                            "' and item_id <> '" + exceptId.ToString() + "' ORDER BY bundleName";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    if (reader.HasRows)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Deletes every row of the table and returns what DBConnect.ExecuteQuery reports, or an
        /// empty dictionary on error.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
		{
			try
			{
				string query = "DELETE FROM " + table_name;
				return DBConnect.ExecuteQuery(query, null);

			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<string, long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Create Records
		/// </summary>
		/// <param name="record"></param>/// 
		public static Dictionary<string, long> InsertRecord(BundleItem record)
		{
			try
			{
				// The command created below is stored in the shared DBConnect.sql_cmd field and
				// disposed at the end of the using block.
				DBConnect.OpenDBConnection();

				using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
				{
					// Passes true so the column list leaves out id, matching the loop below, which
					// binds no @id parameter.
					string sqlcmd = GetInsertSQLCommand(new BundleItem(), true);
					SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

					DBConnect.sql_cmd.CommandText = sqlcmd;

					foreach (PropertyInfo prop in record.GetType().GetProperties())
					{
						if (prop.Name.ToString() == "id")
						{
							continue;
						}

						// A property listed in numeric_fields_allowed_null with value 0, or in
						// string_fields_allowed_null with a null or blank value, is bound as
						// DBNull; any other property is bound with its own value.
						if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0) ||
							(string_fields_allowed_null.Contains(prop.Name) &&
								(string.IsNullOrEmpty(prop.GetValue(record)?.ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(record)?.ToString())))
						)
						{
							DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter { ParameterName = "@" + prop.Name.ToString(), Value = DBNull.Value });
						}
						else
						{
							DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter { ParameterName = "@" + prop.Name.ToString(), Value = prop.GetValue(record) });
						}

					}

					long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read before Commit, on the same connection, so it gives the rowid of the row
                    // just inserted.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();
                    // Callers get both counts under these keys on success; on error the dictionary
                    // is empty, so the keys must be checked before use.
                    return new Dictionary<string, long> { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<string, long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// CREATE TABLE UPDATE CLAUSE
		/// </summary>
		private static string GetUpdateSQLCommand(object model, bool skipId, long id)
		{
			try
			{
				// Builds "UPDATE [bundle_items] SET [a] = @a, [b] = @b WHERE id = '7'" from the
				// model's property names, with the id placed in the WHERE clause as a quoted
				// literal.
				string sqlcmd = "UPDATE [" + table_name + "] SET ";

				foreach (PropertyInfo field in model.GetType().GetProperties())
				{
					if (skipId && field.Name == "id")
					{
						continue;
					}

					sqlcmd += "[" + field.Name + "] = @" + field.Name + ", ";
				}

				return sqlcmd.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return string.Empty;
			}
		}

		/// <summary>
		/// Update Records
		/// </summary>
		/// <param name="record"></param>/// 
		public static Dictionary<string, long> UpdateRecord(BundleItem record)
		{
			try
			{
				// Uses the same connection, shared command field and null rules as InsertRecord,
				// with the update text in place of the insert text.
				DBConnect.OpenDBConnection();

				using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
				{
					// Only record.id feeds the WHERE clause; the new BundleItem supplies nothing
					// but its property names.
					string sqlcmd = GetUpdateSQLCommand(new BundleItem(), true, record.id);
					SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

					DBConnect.sql_cmd.CommandText = sqlcmd;

					foreach (PropertyInfo prop in record.GetType().GetProperties())
					{
						if (prop.Name.ToString() == "id")
						{
							continue;
						}

						if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0) ||
							(string_fields_allowed_null.Contains(prop.Name) &&
								(string.IsNullOrEmpty(prop.GetValue(record)?.ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(record)?.ToString())))
						)
						{
							DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter { ParameterName = "@" + prop.Name.ToString(), Value = DBNull.Value });
						}
						else
						{
							DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter { ParameterName = "@" + prop.Name.ToString(), Value = prop.GetValue(record) });
						}
					}

                    // Returns 0 when no row has the record's id, since UPDATE then changes
                    // nothing.
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long> { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }
            }
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<string, long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Insert Batch Records
		/// </summary>
		/// <param name="list"></param>/// 
		public static Dictionary<string, long> InsertBatch(List<BundleItem> list)
		{
			try
			{
				// An empty list returns zero counts without opening the connection.
				if (list.Count <= 0)
				{
					return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
				}

				DBConnect.OpenDBConnection();

				using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
				{
					string sqlcmd = GetInsertSQLCommand(new BundleItem(), true);
					// All rows are inserted inside this one transaction, which is committed only
					// after the loop finishes, so the rows are written together.
					SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

					foreach (BundleItem record in list)
					{
						DBConnect.sql_cmd.CommandText = sqlcmd;

						foreach (PropertyInfo prop in record.GetType().GetProperties())
						{
							// Only string_fields_allowed_null is checked here: a null or blank
							// listed string becomes DBNull, and numeric properties are always
							// bound with their value.
							DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter { ParameterName = "@" + prop.Name.ToString(), Value = (string_fields_allowed_null.Contains(prop.Name) && string.IsNullOrWhiteSpace(prop.GetValue(record)?.ToString())) ? DBNull.Value : prop.GetValue(record) });
						}

						DBConnect.sql_cmd.ExecuteNonQuery();
					}

					transaction.Commit();

					// Both values are 0 on success; the batch reports no inserted id or row count.
					return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<string, long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Deletes the row with the given id and returns what DBConnect.ExecuteQuery reports, or an
		/// empty dictionary on error.
		/// </summary>
		public static Dictionary<string, long> DeleteRecord(long id)
		{
			try
			{
				string query = "DELETE FROM [" + table_name + "] WHERE id = '" + id.ToString() + "'";
				return DBConnect.ExecuteQuery(query, null);
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new Dictionary<string, long>();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}
	}
}
