using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Reflection;
using LorroNia;

namespace POSSPRO_Models
{
    /// <summary>
    /// Reads and writes models for the data classes, a property being the column of the same
    /// name. Nothing here catches an error or closes the connection: each data class method keeps
    /// its own try/catch (log, show, empty result) and closes the connection in its finally.
    /// </summary>
    internal static class Records
    {
        /// <summary>
        /// Copies the columns of the current row into the properties of the same name. NULLs and
        /// columns with no such property are skipped, so a table that lacks a later column (a
        /// database not yet migrated) still reads.
        /// </summary>
        internal static T ReadRecord<T>(SQLiteDataReader reader) where T : new()
        {
            T record = new T();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                if (property == null || !property.CanWrite || reader.IsDBNull(i))
                {
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = reader.GetValue(i);
                property.SetValue(record, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
            return record;
        }

        /// <summary>
        /// The first row of the query, or a new T (id 0) when there is none.
        /// </summary>
        internal static T LoadFirst<T>(string sql, Dictionary<string, string> parameters) where T : new()
        {
            using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
            {
                if (reader.Read())
                {
                    return ReadRecord<T>(reader);
                }
            }
            return new T();
        }

        /// <summary>
        /// Every row of the query, in its order.
        /// </summary>
        internal static List<T> LoadList<T>(string sql, Dictionary<string, string> parameters) where T : new()
        {
            List<T> list = new List<T>();
            using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
            {
                while (reader.Read())
                {
                    list.Add(ReadRecord<T>(reader));
                }
            }
            return list;
        }

        /// <summary>
        /// The row of the table with this id, or a new T (id 0) when there is none.
        /// </summary>
        internal static T LoadRecordByID<T>(string table_name, long id) where T : new()
        {
            return LoadFirst<T>("SELECT * FROM [" + table_name + "] WHERE id = @id", new Dictionary<string, string> { { "@id", id.ToString() } });
        }

        /// <summary>
        /// The first column of the first row, null when the query returns no row (Convert.ToInt64
        /// and Convert.ToDouble make that 0).
        /// </summary>
        internal static object LoadValue(string sql, Dictionary<string, string> parameters = null)
        {
            using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
            {
                return reader.Read() ? reader[0] : null;
            }
        }

        /// <summary>
        /// The properties of T written as columns: all, but id when skipId and those named in skip.
        /// </summary>
        private static List<PropertyInfo> Columns<T>(bool skipId, ICollection<string> skip)
        {
            List<PropertyInfo> properties = new List<PropertyInfo>();
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                if ((skipId && property.Name == "id") || (skip != null && skip.Contains(property.Name)))
                {
                    continue;
                }
                properties.Add(property);
            }
            return properties;
        }

        /// <summary>
        /// "@name" with the value of the property in record (passed through toColumnValue when
        /// given); null becomes NULL.
        /// </summary>
        private static SQLiteParameter Parameter(PropertyInfo property, object record, Func<string, object, object> toColumnValue = null)
        {
            object value = property.GetValue(record);
            if (toColumnValue != null)
            {
                value = toColumnValue(property.Name, value);
            }
            return new SQLiteParameter("@" + property.Name, value ?? DBNull.Value);
        }

        /// <summary>
        /// "INSERT INTO [table] ([a], [b]) VALUES (@a, @b)", or REPLACE INTO with replace.
        /// </summary>
        private static string InsertSql(string table_name, List<PropertyInfo> properties, bool replace)
        {
            List<string> columns = new List<string>();
            List<string> values = new List<string>();
            foreach (PropertyInfo property in properties)
            {
                columns.Add("[" + property.Name + "]");
                values.Add("@" + property.Name);
            }
            return (replace ? "REPLACE" : "INSERT") + " INTO [" + table_name + "] (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
        }

        /// <summary>
        /// Inserts the record; with skipId without its id, so SQLite assigns one. Returns
        /// inserted_id (0 when no row went in) and number_of_affected_rows.
        /// </summary>
        internal static Dictionary<string, long> InsertRecord<T>(string table_name, T record, bool skipId = true)
        {
            List<PropertyInfo> properties = Columns<T>(skipId, null);
            var parameters = new List<SQLiteParameter>();
            foreach (PropertyInfo property in properties)
            {
                parameters.Add(Parameter(property, record));
            }

            DBConnect.OpenDBConnection();
            using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
            {
                DBConnect.sql_cmd.CommandText = InsertSql(table_name, properties, false);
                DBConnect.sql_cmd.Parameters.AddRange(parameters.ToArray());
                long affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                return new Dictionary<string, long>() { { "inserted_id", affectedRows > 0 ? DBConnect.sql_con.LastInsertRowId : 0 }, { "number_of_affected_rows", affectedRows } };
            }
        }

        /// <summary>
        /// Writes every column of the record but id to the row with the given id. inserted_id is 0.
        /// </summary>
        internal static Dictionary<string, long> UpdateRecord<T>(string table_name, long id, T record)
        {
            List<string> assignments = new List<string>();
            var parameters = new List<SQLiteParameter>();
            foreach (PropertyInfo property in Columns<T>(true, null))
            {
                assignments.Add("[" + property.Name + "] = @" + property.Name);
                parameters.Add(Parameter(property, record));
            }
            parameters.Add(new SQLiteParameter("@id", id));

            DBConnect.OpenDBConnection();
            using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
            {
                DBConnect.sql_cmd.CommandText = "UPDATE [" + table_name + "] SET " + string.Join(", ", assignments) + " WHERE id = @id";
                DBConnect.sql_cmd.Parameters.AddRange(parameters.ToArray());
                long affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", affectedRows } };
            }
        }

        /// <summary>
        /// Inserts (with replace: replaces) every record in one transaction, one statement whose
        /// parameters are set again for each record. Columns are all properties but id when skipId
        /// and those named in skip; toColumnValue, when given, maps (name, value) to what is stored.
        /// Both counts of the result are 0, also for an empty or null list.
        /// </summary>
        internal static Dictionary<string, long> InsertBatch<T>(string table_name, List<T> list, bool replace = false, bool skipId = false,
            ICollection<string> skip = null, Func<string, object, object> toColumnValue = null)
        {
            if (list == null || list.Count <= 0)
            {
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }

            List<PropertyInfo> properties = Columns<T>(skipId, skip);
            string sql = InsertSql(table_name, properties, replace);

            DBConnect.OpenDBConnection();
            using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
            {
                SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                DBConnect.sql_cmd.CommandText = sql;
                foreach (T record in list)
                {
                    DBConnect.sql_cmd.Parameters.Clear();
                    foreach (PropertyInfo property in properties)
                    {
                        DBConnect.sql_cmd.Parameters.Add(Parameter(property, record, toColumnValue));
                    }
                    DBConnect.sql_cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
        }
    }
}
