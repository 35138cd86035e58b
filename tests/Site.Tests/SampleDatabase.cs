using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Site.Tests
{
    /// <summary>
    /// Reads and writes a database of the SQL Server stand-in that ./start.sh runs (a sample account set's database, or
    /// master): the parameters are given as name and value in turn, e.g. ("@code", code).
    /// </summary>
    internal static class SampleDatabase
    {
        static SqlCommand Command(SqlConnection connection, string sql, object[] nameValues)
        {
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < nameValues.Length; i += 2)
                command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            return command;
        }

        static SqlConnection Connection(string database)
        {
            return new SqlConnection(string.Format("Data Source={0};User ID={1};pwd={2};Initial Catalog={3}",
                SiteSettings.Server, SiteSettings.User, SiteSettings.Password, database));
        }

        /// <summary>The rows of a query.</summary>
        public static DataTable Query(string database, string sql, params object[] nameValues)
        {
            using (SqlConnection connection = Connection(database))
            using (SqlCommand command = Command(connection, sql, nameValues))
            {
                var table = new DataTable();
                new SqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        /// <summary>The first row of a query, or null.</summary>
        public static DataRow Row(string database, string sql, params object[] nameValues)
        {
            DataTable table = Query(database, sql, nameValues);
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        /// <summary>The first value of the first row of a query.</summary>
        public static object Value(string database, string sql, params object[] nameValues)
        {
            return Row(database, sql, nameValues)[0];
        }

        /// <summary>The rows of a query, each value as text (a decimal without its trailing zeros).</summary>
        public static List<string[]> Texts(string database, string sql, params object[] nameValues)
        {
            return Query(database, sql, nameValues).Rows.Cast<DataRow>()
                .Select(row => row.ItemArray.Select(v => v is decimal ? ((decimal)v).ToString("0.####") : v.ToString()).ToArray()).ToList();
        }

        /// <summary>The first value of each row of a query, as text.</summary>
        public static string[] Column(string database, string sql, params object[] nameValues)
        {
            return Texts(database, sql, nameValues).Select(row => row[0]).ToArray();
        }

        public static void Execute(string database, string sql, params object[] nameValues)
        {
            using (SqlConnection connection = Connection(database))
            using (SqlCommand command = Command(connection, sql, nameValues))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
