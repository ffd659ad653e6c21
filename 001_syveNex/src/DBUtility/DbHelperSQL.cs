// The site was written for MS Access over OleDb, which cannot run here. This helper runs the same calls
// on SQLite (Mono.Data.Sqlite) instead: the database file App_Data/site.db is built from the
// schema-and-seed file App_Data/schema.sql the first time it is needed. The callers' Access SQL is
// taken as it is: [bracketed] names and ? placeholders work in SQLite as they are, @name placeholders
// are bound in order like OleDb binds them, and SELECT TOP n becomes a LIMIT n.
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DBUtility
{
    public abstract class DbHelperSQL
    {
        private static readonly object buildLock = new object();
        private static readonly Regex topPattern = new Regex(@"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);

        private static SqliteConnection Open()
        {
            string file = Common.Utils.GetMapPath("App_Data/site.db");
            lock (buildLock)
            {
                if (!File.Exists(file))
                {
                    string schema = File.ReadAllText(Common.Utils.GetMapPath("App_Data/schema.sql"), Encoding.UTF8);
                    using (SqliteConnection build = new SqliteConnection("Data Source=" + file))
                    {
                        build.Open();
                        using (SqliteCommand command = new SqliteCommand(schema, build))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            SqliteConnection connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            return connection;
        }

        /// <summary>Access SQL to SQLite: TOP n to LIMIT n, and each @name outside quotes to a ? bound in order.</summary>
        public static string ToSqlite(string sql)
        {
            Match top = topPattern.Match(sql);
            if (top.Success)
            {
                sql = sql.Substring(0, top.Index) + "select " + sql.Substring(top.Length) + " limit " + top.Groups[1].Value;
            }
            StringBuilder result = new StringBuilder(sql.Length);
            bool quoted = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (!quoted && c == '@' && i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))
                    {
                        i++;
                    }
                    result.Append('?');
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        private static SqliteCommand Prepare(SqliteConnection connection, string sql, OleDbParameter[] cmdParms)
        {
            SqliteCommand command = new SqliteCommand(ToSqlite(sql), connection);
            if (cmdParms != null)
            {
                foreach (OleDbParameter parameter in cmdParms)
                {
                    command.Parameters.Add(new SqliteParameter { Value = parameter.Value ?? DBNull.Value });
                }
            }
            return command;
        }

        public static DataSet Query(string SQLString)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Prepare(connection, SQLString, null))
            {
                DataSet ds = new DataSet();
                new SqliteDataAdapter(command).Fill(ds, "ds");
                return ds;
            }
        }

        public static int ExecuteSql(string SQLString)
        {
            return ExecuteSql(SQLString, null);
        }

        public static int ExecuteSql(string SQLString, params OleDbParameter[] cmdParms)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Prepare(connection, SQLString, cmdParms))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static object GetSingle(string SQLString)
        {
            return GetSingle(SQLString, null);
        }

        public static object GetSingle(string SQLString, params OleDbParameter[] cmdParms)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Prepare(connection, SQLString, cmdParms))
            {
                object obj = command.ExecuteScalar();
                return (obj == null || obj == DBNull.Value) ? null : obj;
            }
        }
    }
}
