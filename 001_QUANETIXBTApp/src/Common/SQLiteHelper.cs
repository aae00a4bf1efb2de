using System.Data.SQLite;
using System.IO;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// The program's local database, bidfile.db beside the exe, made when missing with its table
    /// bid_file_info: one row a tender version, with the bid's create code, section number and
    /// bidder name.
    /// </summary>
    public static class SQLiteHelper
    {
        public static string DbPath => Path.Combine(PathHelper.AppDir, "bidfile.db");

        /// <summary>Runs the statement with its parameters and answers the number of rows it changed.</summary>
        public static int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = DbPath }.ConnectionString))
            {
                connection.Open();
                using (var create = new SQLiteCommand("CREATE TABLE IF NOT EXISTS bid_file_info (version TEXT, create_code TEXT, bid_section_no TEXT, tbr_name TEXT);", connection))
                    create.ExecuteNonQuery();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    return command.ExecuteNonQuery();
                }
            }
        }
    }
}
