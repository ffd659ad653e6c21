using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Mono.Data.Sqlite;

namespace SiteTests
{
    /// <summary>
    /// The started site's database (App_Data/site.db of site.Root), where tests make their rows and read them
    /// back, and the forms they post.
    /// </summary>
    public static class SiteData
    {
        /// <summary>Runs the SQL and answers the first value it selects (e.g. "insert ...; select last_insert_rowid()").</summary>
        public static object Scalar(SiteFixture site, string sql)
        {
            string file = Path.Combine(site.Root, "App_Data", "site.db");
            if (!File.Exists(file))
            {
                // The site builds the database from its schema on the first query.
                site.Get("api/ad.ashx?action=GetClassList");
            }
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        public static long Long(SiteFixture site, string sql)
        {
            return (long)Scalar(site, sql);
        }

        public static FormUrlEncodedContent Form(params string[] pairs)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                fields.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            }
            return new FormUrlEncodedContent(fields);
        }
    }
}
