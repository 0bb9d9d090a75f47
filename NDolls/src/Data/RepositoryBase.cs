using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Mono.Data.Sqlite;

namespace NDolls.Data
{
    public class RepositoryBase<T>
    {
        /// <summary>
        /// Runs a select and returns its rows; values stand in the SQL as @p0, @p1, ...
        /// </summary>
        public static DataTable Query(string sql, params object[] values)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, values))
            {
                DataTable dt = new DataTable();
                dt.Load(cmd.ExecuteReader());
                return dt;
            }
        }

        /// <summary>
        /// Reads the rows of a select into models of type T by column name.
        /// </summary>
        public static List<T> QueryList(string sql, params object[] values)
        {
            List<T> list = new List<T>();
            foreach (DataRow row in Query(sql, values).Rows)
            {
                T model = Activator.CreateInstance<T>();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    if (row.Table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                        property.SetValue(model, Convert.ChangeType(row[property.Name], property.PropertyType), null);
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Runs an insert, update or delete and returns the number of rows changed.
        /// </summary>
        public static int Excute(string sql, params object[] values)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(DbConfig.ConnectionString);
            conn.Open();
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }
    }
}
