/*
 * Provides static data access for the disc_sellprice_matrices table of a SQLite database, building
 * SQL text from the public properties of DiscSellpriceMatrix by reflection so that column and
 * parameter names follow the model's property names. Reads go through DBConnect readers, and
 * writes run on the shared DBConnect.sql_con and DBConnect.sql_cmd inside a transaction. Every
 * public method closes the shared connection in its finally block. Any exception is logged and
 * shown in an error dialog, and the method then returns an empty or default value instead of
 * throwing. The two null-field lists decide which zero or blank values are stored as NULL.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{

	public class DiscSellpriceMatrices
	{
		/// <summary>
		/// Table name used by every statement in this class.
		/// </summary>
		public static string table_name = "disc_sellprice_matrices";

        /// <summary>
        /// Properties whose value converts to 0 are written as NULL by InsertRecord and
        /// UpdateRecord. For example, priority 0 or discount 0.0 is stored as NULL. InsertBatch
        /// does not consult this list, so zeros stay zeros there.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>()
        {
            "client_id",
            "cash_client_id",
            "group_id",
            "sub_group_id",
            "brand_id",
            "priority",
            "sellingPrice",
            "discount",
        };

        /// <summary>
        /// String properties that are written as NULL when empty or whitespace, in InsertRecord,
        /// UpdateRecord and InsertBatch.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>()
        {
            "toDate",
        };

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string SQL = @"INSERT INTO [" + table_name + "](";
                string values = "";

                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId == true && property.Name.ToString() == "id")
                        continue;

                    SQL += "[" + property.Name.ToString() + "], ";
                    values += "@" + property.Name.ToString() + ", ";
                }

                return SQL.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string SQL = @"UPDATE [" + table_name + "] SET ";

                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId == true && property.Name.ToString() == "id")
                        continue;

                    SQL += "[" + property.Name.ToString() + "] = @" + property.Name.ToString() + ", ";
                }

                return SQL.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
    
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the property names of a new DiscSellpriceMatrix joined with commas, with the
        /// trailing comma trimmed. No database call is made here.
        /// </summary>
        public static string GetFieldNames()
		{
			try
			{
				string FIELDS = "";

				var classname = new DiscSellpriceMatrix();
				foreach (var property in classname.GetType().GetProperties())
				{
					FIELDS += property.Name.ToString() + ",";
				}

				return FIELDS.TrimEnd(',');
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return string.Empty;
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// The name is embedded in square brackets, and any ] in it is doubled so the name stays
		/// inside the bracketed identifier.
		/// </summary>
		public static string GetFieldbyid(string field_to_retreive, long id)
		{
			try
			{
				string resultValue = "";
				string SQL = "select [" + field_to_retreive.Replace("]", "]]") + "] from [" + table_name + "] where id = " + id.ToString();

				// Only the first row is read. If no row matches, the result stays an empty string,
				// and a NULL column also yields an empty string through DBNull.ToString.
				using (var dr = DBConnect.GetDatareaderFromQueryString(SQL))
				{
					if (dr.HasRows)
					{
						while (dr.Read())
						{
							resultValue = dr[field_to_retreive].ToString();
							break;
						}
					}
				}

				return resultValue;
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");

				return string.Empty;
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

		/// <summary>
		/// Every property needs a column of the same name, because the reader indexer is looked up
		/// by property name. A missing column throws, and the method then returns a default record.
		/// </summary>
		public static DiscSellpriceMatrix LoadRecordById(long id)
		{
			try
			{
				string SQL = "SELECT * FROM [" + table_name + "] WHERE id = @id";
				var parameter = new Dictionary<string, string>()
				{
					{ "@id", id.ToString() }
				};

				DiscSellpriceMatrix discSellpriceMatrix = new DiscSellpriceMatrix();

				using (var dr = DBConnect.GetDatareaderFromQueryString(SQL, parameter))
				{
					if (dr.HasRows)
					{
						while (dr.Read())
						{
							foreach (var property in discSellpriceMatrix.GetType().GetProperties())
							{
								// NULL columns are skipped, so those properties keep the defaults
								// of a new DiscSellpriceMatrix.
								if (DBNull.Value != dr[property.Name.ToString()])
								{
									property.SetValue(discSellpriceMatrix, (dr[property.Name.ToString()]), null);
								}
							}
							// The method returns after the first row. When there are no rows, the
							// default-constructed record below is returned, so callers cannot tell
							// "not found" from an empty record.
							return discSellpriceMatrix;
						}
					}
				}

				return new DiscSellpriceMatrix();
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
				return new DiscSellpriceMatrix();
			}
			finally
			{
				DBConnect.CloseDBConnection();
			}
		}

        public static bool IsDiscountExistingForClientAndItem(long cash_client_id, string item_code, long disc_sellprice_matrix_id=0)
        {
            try
            {
                // An empty item code or a cash client id of 0 counts as "no duplicate" without
                // querying.
                if (string.IsNullOrEmpty(item_code) || cash_client_id == 0)
                {
                    return false;
                }

                bool hasRows = false;
                // Rows whose id equals disc_sellprice_matrix_id are excluded, so passing a
                // record's own id leaves that row out of the check. With the default 0, every row
                // whose id is not 0 is considered.
                string SQL = "SELECT * FROM [" + table_name + "] WHERE cash_client_id = " + cash_client_id.ToString() + " AND itemCode = @itemCode AND id <> "+disc_sellprice_matrix_id.ToString();
                var parameter = new Dictionary<string, string>()
                {
                    { "@itemCode", item_code }
                };

                using (var dr = DBConnect.GetDatareaderFromQueryString(SQL, parameter))
                {
                    if (dr.HasRows)
                    {
                        hasRows = true;
                    }
                    else
                    {
                        hasRows = false;
                    }

                    return hasRows;
                }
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

        public static Dictionary<string, long> InsertRecord(DiscSellpriceMatrix discSellpriceMatrix, bool skipid)
        {
            try
            {
                DBConnect.OpenDBConnection();

                // The command is assigned to the shared DBConnect.sql_cmd field, which the using
                // block disposes at its end.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL comes from a new model because only its property names matter. The
                    // values are taken from discSellpriceMatrix below.
                    string SQL = GetInsertSQLCommand(new DiscSellpriceMatrix(), skipid);
                    var transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = SQL;

                    foreach (var property in discSellpriceMatrix.GetType().GetProperties())
                    {
                        if (skipid == true && property.Name.ToString() == "id")
                            continue;

                        // The && operators bind tighter than ||, so NULL is used when a listed
                        // numeric property equals 0, or when a listed string property is empty or
                        // whitespace. Every other value is passed through unchanged.
                        if (numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(discSellpriceMatrix)) == 0 || string_fields_allowed_null.Contains(property.Name) && (string.IsNullOrEmpty(property.GetValue(discSellpriceMatrix).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(discSellpriceMatrix).ToString())))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), property.GetValue(discSellpriceMatrix)));
                        }
                    }

                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read from the connection before the commit. It is
                    // returned under "inserted_id" alongside the ExecuteNonQuery row count.
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();

                    return new Dictionary<string, long>() 
                    {
                        { "inserted_id", last_inserted_id},
                        { "number_of_affected_rows", number_of_affected_rows}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // A failure returns an empty dictionary with neither key, so callers must check
                // for the keys before reading them. The commit above is skipped on failure.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> UpdateRecord(long id, DiscSellpriceMatrix discSellpriceMatrix, bool skipid)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id is embedded in the WHERE clause, while the SET values come from
                    // discSellpriceMatrix parameters with the same NULL mapping as InsertRecord.
                    string SQL = GetUpdateSQLCommand(new DiscSellpriceMatrix(), skipid, id);
                    var transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = SQL;

                    foreach (var property in discSellpriceMatrix.GetType().GetProperties())
                    {
                        if (skipid == true && property.Name.ToString() == "id")
                            continue;

                        if (numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(discSellpriceMatrix)) == 0 || string_fields_allowed_null.Contains(property.Name) && (string.IsNullOrEmpty(property.GetValue(discSellpriceMatrix).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(discSellpriceMatrix).ToString())))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), property.GetValue(discSellpriceMatrix)));
                        }
                    }

                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // "inserted_id" here holds the connection's LastInsertRowId, not the id
                    // argument, while "number_of_affected_rows" is the update's row count.
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();

                    return new Dictionary<string, long>()
                    {
                        { "inserted_id", last_inserted_id},
                        { "number_of_affected_rows", number_of_affected_rows}
                    };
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
        /// Deletes a single row by id through DBConnect.ExecuteQuery and returns that call's result
        /// dictionary.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
		{
			try
			{
				string SQL = @"DELETE FROM [" + table_name + "] WHERE id = @id";
				var parameter = new Dictionary<string, string>()
				{
					{ "@id", id.ToString() }
				};

				return DBConnect.ExecuteQuery(SQL, parameter);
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

		public static Dictionary<string, long> TruncateTable()
		{
			try
			{
				// There is no WHERE clause, so every row of the table is removed.
				string SQL = @"delete from " + table_name;
				return DBConnect.ExecuteQuery(SQL);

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

		public static Dictionary<string, long> InsertBatch(List<DiscSellpriceMatrix> list)
		{
			try
			{
				// An empty list returns zero counts before any connection is opened.
				if (! (list.Count > 0))
				{
					return new Dictionary<string, long>()
					{
						{ "inserted_id", 0},
						{ "number_of_affected_rows", 0}
					};
				}

				DBConnect.OpenDBConnection();

				using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
				{
					// skipId is false, so the id property is included as a column and taken from
					// each model.
					string SQL = GetInsertSQLCommand(new DiscSellpriceMatrix(), false);
					// All rows share one transaction. The single commit runs only after every
					// ExecuteNonQuery succeeds, and an exception skips the commit for the whole
					// batch.
					var transaction = DBConnect.sql_con.BeginTransaction();
					
					foreach (var model in list)
					{
						DBConnect.sql_cmd.CommandText = SQL;
						
						foreach (var property in model.GetType().GetProperties())
						{
							// The null-conditional call lets a null property value reach
							// IsNullOrWhiteSpace, which treats null as blank. Such a value, or an
							// empty or whitespace toDate, is sent as DBNull.
							DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), (string_fields_allowed_null.Contains(property.Name) && string.IsNullOrWhiteSpace(property.GetValue(model)?.ToString())) ? DBNull.Value : property.GetValue(model)));
						}

						DBConnect.sql_cmd.ExecuteNonQuery();
					}

					transaction.Commit();
				}

				// Zeros are returned after a successful batch as well, so this result does not
				// report how many rows were inserted.
				return new Dictionary<string, long>()
					{
						{ "inserted_id", 0},
						{ "number_of_affected_rows", 0}
					};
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
        /// Returns query text for the grid without running it. The client ids are written into the
        /// WHERE clause as numbers.
        /// </summary>
        public static string GetDataGridSQL(long client_id, long cash_client_id)
        {
            try
            {
                string SQL = "";

                // The LEFT JOINs keep rows that have no matching item, group, sub group or brand,
                // leaving those names NULL. The two INNER JOINs on clients, aliased once for
                // client_id and once for cash_client_id, drop any row whose client or cash client
                // has no clients row. That includes a row whose cash_client_id is NULL.
                SQL = "SELECT disc_sellprice_matrices.id, " +
                   "disc_sellprice_matrices.company_id, " +
                   "fromDate, " +
                   "toDate, " +
                   "disc_sellprice_matrices.item_id, " +
                   "disc_sellprice_matrices.discount, " +
                   "disc_sellprice_matrices.priority, " +
                   "disc_sellprice_matrices.client_id, " +
                   "disc_sellprice_matrices.cash_client_id, " +
                   "disc_sellprice_matrices.sellingPrice, " +
                   "disc_sellprice_matrices.itemCode, " +
                   "items.barCode, " +
                   "items.name, " +
               "clients.name as 'clientName', " +
               "cashclients.name as 'cashClientName', " +
               "brands.name AS 'Brand', " +
               "groups.name as 'Group', " +
               "sub_groups.name as 'Subgroup' " +
               "FROM disc_sellprice_matrices " +
               "LEFT JOIN items on items.code = disc_sellprice_matrices.itemCode " +
               "LEFT JOIN groups on groups.id = disc_sellprice_matrices.group_id " +
               "LEFT JOIN sub_groups on sub_groups.id = disc_sellprice_matrices.sub_group_id " +
               "LEFT JOIN brands on brands.id = disc_sellprice_matrices.brand_id " +
               "INNER JOIN clients as 'clients' on clients.id = disc_sellprice_matrices.client_id " +
               "INNER JOIN clients as 'cashClients' on cashClients.id = disc_sellprice_matrices.cash_client_id " +
               "WHERE disc_sellprice_matrices.client_id = " + client_id + " AND disc_sellprice_matrices.cash_client_id = " + cash_client_id + ' ';



                // The highest priority is listed first, and rows with equal priority have no
                // defined order.
                SQL += "ORDER BY disc_sellprice_matrices.priority DESC";

                return SQL;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
