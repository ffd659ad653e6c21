/*
 * An HTTP handler that serves three actions, picked by a request parameter. One returns the first
 * row of a configuration query as name/value JSON. One saves a large form through a parameterized
 * SQL statement. One reports counts and sample values from a per-user query, using a user id
 * decrypted from a cookie. Every literal, including SQL, JSON fragments, form field names and
 * cookie names, comes from ResolveString, so the text sent or run is defined by the string table.
 * The response fields are per-instance state, and IsReusable returns false, so each request gets
 * fresh values.
 */
using System;
using System.Web;
using System.Text;
using System.Data;
using Common;
using DBUtility;
using System.Data.OleDb;

namespace syveNex.api
{
    public class config : IHttpHandler
    {
        /// <summary>
        /// Indices into the string table. select_success appends the resolved strings in this exact
        /// order to build one SQL statement, so their sequence and count must stay in step with the
        /// parameters array built there.
        /// </summary>
        private static readonly int[] InsertSqlParts = {
            13968, 14018, 14064, 14098, 14160, 8950, 14182, 14204, 14246, 14284,
            14310, 14340, 14386, 14440, 14474, 14496, 14538, 14584, 14638, 14696,
            14746, 14796, 14850, 14892, 8984, 14930, 14960, 15006, 15056, 15094,
            15140, 15174, 15212, 15250, 15292, 15346, 15408, 15454, 15504, 15546,
            15604, 15646, 15696, 15766, 15852, 15898, 15956, 15994, 16044, 16090,
            16128, 16170, 16224, 16286, 3002, 16332, 16374 };

        /// <summary>
        /// Stays null unless sigle_config finds a row. Concatenating null in C# yields an empty
        /// string, so the response then carries an empty value between the two fragments.
        /// </summary>
        public string json1 = null;
        private StringBuilder builder = new StringBuilder();
        private int status = 0;
        /// <summary>
        /// Default message, kept when the configuration query returns rows. sigle_config replaces
        /// it only when the query comes back empty.
        /// </summary>
        private string message = ResolveString(4274);
        public string order_company;
        /// <summary>
        /// Read from a cookie on every request before dispatch, whichever action runs.
        /// </summary>
        public string userName;

        public void ProcessRequest(HttpContext context)
        {

            // An act value that matches none of the three branches leaves the response body empty.
            string act = KRequest.GetString(ResolveString(2012));

            userName = Utils.GetCookie(ResolveString(2028), ResolveString(2050));

            if (act == ResolveString(12908))
            {
                sigle_config(context);
            }
            else
            if (act == ResolveString(12918))
            {
                select_success(context);
            }
            else
            if (act == ResolveString(12934))
            {
                select_count(context);
            }


        }

        /// <summary>
        /// Returning false stops ASP.NET from pooling this instance. That matters because builder,
        /// status and message are instance fields that would otherwise carry over between requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only row 0 of the query is used. Any further rows are ignored.
        /// </summary>
        private void sigle_config(HttpContext context)
        {
            DataTable informationList = DbHelperSQL.Query(ResolveString(12970)).Tables[0];

            if (informationList.Rows.Count > 0)
            {
                //建表
                DataTable dt = new DataTable();
                // Both columns get the type named by the same string-table entry.
                dt.Columns.Add(ResolveString(4898), Type.GetType(ResolveString(13036)));
                dt.Columns.Add(ResolveString(8238), Type.GetType(ResolveString(13036)));

                string columnName = "";
                // Turns the first row into one name/value row per source column, so the JSON lists
                // every column by name.
                for (int i = 0; i < informationList.Columns.Count; i++)
                {
                    columnName = informationList.Columns[i].ColumnName;
                    dt.Rows.Add(new object[] { columnName, informationList.Rows[0][columnName].ToString() });
                }

                // One column of that row holds several values joined by '*'. Each piece becomes
                // its own row named with the 13094 prefix plus its index, for example "A*B" gives
                // prefix+"0"→A and prefix+"1"→B. select_success reads form fields named with the
                // same prefix and index.
                string[] project_name = informationList.Rows[0][ResolveString(13066)].ToString().Split('*');

                for (int k = 0; k < project_name.Length; k++)
                {
                    dt.Rows.Add(new object[] { ResolveString(13094) + k, project_name[k] });
                }

                json1 = JsonHelper.DataTableToJSON(dt);
                // Set only after json1 is filled, so status 1 always comes with a non-null
                // payload.
                status = 1;
            }
            else
            {
                message = ResolveString(13106);
            }

            // The response is assembled by hand from status, json1 and message, each wrapped in
            // fixed fragments. json1 is inserted as-is, not quoted or escaped.
            builder.Append(ResolveString(2452) + status + ResolveString(2472));
            builder.Append(ResolveString(2478) + json1 + ResolveString(2472));
            builder.Append(ResolveString(2496) + message + ResolveString(2514));
            context.Response.Write(builder.ToString());
        }

        private void select_success(HttpContext context)
        {
            // This comma-separated list decides how many prefixed project fields are read below,
            // and the raw value is also stored as parameter 54.
            string projectname = FormText(13150);

            string other_projectname = "";

            // Leading and trailing commas are trimmed first, so "a,b," gives two entries and reads
            // fields prefix+"0" and prefix+"1". Split always returns at least one element, even
            // for an empty string, so the loop runs at least once.
            string[] projectNames = projectname.Trim(',').Split(',');
            for (int i = 0; i < projectNames.Length; i++)
            {
                // Each field is stripped of surrounding commas, then followed by a separator
                // string.
                other_projectname += KRequest.GetFormString(ResolveString(13094) + i).Trim(',') + ResolveString(13962);
            }
            // Removes only the last character of the joined string. This is meant to drop the
            // separator added by the final iteration.
            other_projectname = other_projectname.Remove(other_projectname.Length - 1, 1);

            StringBuilder strSql = new StringBuilder();
            // Joins all fragments into one SQL text. Changing a fragment's position changes the
            // statement.
            foreach (int part in InsertSqlParts)
            {
                strSql.Append(ResolveString(part));
            }

            // Fifty-six parameters, each with a type and size. Values are assigned by index below,
            // so adding or removing one means shifting every later index and keeping the SQL
            // fragments aligned with them.
            OleDbParameter[] parameters = {
                                new OleDbParameter(ResolveString(16422),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16446),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16464),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16496),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(9596),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16508),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16520),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16542),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16562),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16576),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16592),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16616),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16644),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16662),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16674),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16696),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16720),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16748),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16778),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(16804),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(16830),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16858),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16880),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(9614),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(16900),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16916),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16940),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(16966),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(16986),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17010),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17028),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17048),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17068),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17090),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17118),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17150),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17174),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17200),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17222),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17252),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17274),OleDbType.Integer,4),
                                  new OleDbParameter(ResolveString(17300),OleDbType.VarChar,255),
                                  new OleDbParameter(ResolveString(17336),OleDbType.VarChar,255),
                                  new OleDbParameter(ResolveString(17380),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17404),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17434),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17454),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17480),OleDbType.VarChar,50),
                                  new OleDbParameter(ResolveString(17504),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17524),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17546),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17574),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17606),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(3208),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17630),OleDbType.VarChar,250),
                                  new OleDbParameter(ResolveString(17652),OleDbType.VarChar,250)};
            // Text fields are read and trimmed through FormText. Numeric fields go through FormInt
            // with a per-field fallback, such as 350, 280, 100 or 9, handed to Utils.StrToInt.
            parameters[0].Value = FormText(5986);
            parameters[1].Value = FormText(5958);
            parameters[2].Value = FormText(6120);
            parameters[3].Value = FormText(6162);
            parameters[4].Value = FormText(6190);
            parameters[5].Value = FormText(6218);
            parameters[6].Value = FormText(6068);
            parameters[7].Value = FormText(6248);
            parameters[8].Value = FormText(6280);
            parameters[9].Value = FormText(6308);
            parameters[10].Value = FormText(6346);
            parameters[11].Value = FormText(6396);
            parameters[12].Value = FormText(13114);
            parameters[13].Value = FormText(6434);
            parameters[14].Value = FormText(13130);
            parameters[15].Value = FormText(6468);
            parameters[16].Value = FormText(13170);
            // The only slot filled from the joined per-project values instead of directly from a
            // single form field.
            parameters[17].Value = other_projectname;
            parameters[18].Value = FormText(13216);
            parameters[19].Value = FormInt(13258, 0);
            parameters[20].Value = FormText(13282);
            parameters[21].Value = FormText(13308);
            parameters[22].Value = FormText(13328);
            parameters[23].Value = FormInt(8478, 2);
            parameters[24].Value = FormText(6552);
            parameters[25].Value = FormText(13346);
            parameters[26].Value = FormText(13368);
            parameters[27].Value = FormInt(13392, 1);
            parameters[28].Value = FormText(13410);
            parameters[29].Value = FormInt(13432, 350);
            parameters[30].Value = FormInt(13448, 280);
            parameters[31].Value = FormInt(13466, 100);
            parameters[32].Value = FormInt(13484, 100);
            parameters[33].Value = FormInt(13504, 9);
            parameters[34].Value = FormInt(13530, 9);
            parameters[35].Value = FormInt(13560, 9);
            parameters[36].Value = FormText(13582);
            parameters[37].Value = FormText(13606);
            parameters[38].Value = FormText(13626);
            parameters[39].Value = FormText(13196);
            parameters[40].Value = FormInt(13654, 0);
            parameters[41].Value = FormText(13678);
            parameters[42].Value = FormText(13712);
            parameters[43].Value = FormText(13754);
            parameters[44].Value = FormText(13776);
            parameters[45].Value = FormText(13804);
            parameters[46].Value = FormText(13822);
            parameters[47].Value = FormText(13846);
            parameters[48].Value = FormText(13240);
            parameters[49].Value = FormText(13868);
            parameters[50].Value = FormText(13888);
            parameters[51].Value = FormText(6522);
            parameters[52].Value = FormText(13914);
            parameters[53].Value = FormText(2878);
            parameters[54].Value = projectname;
            parameters[55].Value = FormText(6022);

            // ExecuteSql's count decides the reply: above zero sends the first fixed string, zero
            // or less sends the other.
            if (DbHelperSQL.ExecuteSql(strSql.ToString(), parameters) > 0)
            {
                context.Response.Write(ResolveString(17678));
            }
            else
            {
                context.Response.Write(ResolveString(17736));
            }
        }

        private void select_count(HttpContext context)
        {
            int selectedCount = 0;
            string selectedValue = "";
            int restCount = 0;
            string restValue = "";
            int state = 1;

            // The user id comes from a cookie decrypted with DESEncrypt and converted with
            // Convert.ToInt32. The decrypted text must be a valid integer, otherwise the
            // conversion throws and no response is written.
            int userId = Convert.ToInt32(DESEncrypt.Decrypt(Utils.GetCookie(ResolveString(17794), ResolveString(2050)), ResolveString(4364)));
            // userId is an int, so only digits and an optional sign reach the concatenated query.
            DataTable list = DbHelperSQL.Query(ResolveString(17814) + userId + ResolveString(17966)).Tables[0];
            int total = list.Rows.Count;

            if (total > 0)
            {
                // Splits the user's rows using two DataTable.Select filter expressions.
                // RowsToTable returns null when a filter matches nothing, hence the null checks.
                DataTable selectedTable = RowsToTable(list.Select(ResolveString(18022)));
                selectedCount = selectedTable == null ? 0 : selectedTable.Rows.Count;
                // The rest count is total minus selected, not the second filter's row count. With
                // 5 rows and 2 selected it reports 3, whatever the second filter matches.
                restCount = total - selectedCount;
                if (selectedCount > 0)
                {
                    // Only the first matching row's value is reported, for both the selected and
                    // the rest groups.
                    selectedValue = selectedTable.Rows[0][ResolveString(18044)].ToString();
                }

                DataTable restTable = RowsToTable(list.Select(ResolveString(18070)));
                if (restTable != null && restTable.Rows.Count > 0)
                {
                    restValue = restTable.Rows[0][ResolveString(18044)].ToString();
                }
            }
            else
            {
                // State 0 tells the caller the user has no rows. Both counts then stay 0 and both
                // values stay empty.
                state = 0;
            }

            StringBuilder output = new StringBuilder();
            // The reply is built line by line from fixed fragments, with counts and values
            // inserted unescaped.
            output.AppendLine(ResolveString(18094));
            output.AppendLine(ResolveString(18100) + state + ResolveString(2472));
            output.AppendLine(ResolveString(18122) + selectedCount + ResolveString(2472));
            output.AppendLine(ResolveString(18142) + selectedValue + ResolveString(7868));
            output.AppendLine(ResolveString(18164) + restCount + ResolveString(2472));
            output.AppendLine(ResolveString(18184) + restValue + ResolveString(18206));
            output.AppendLine(ResolveString(18212));
            context.Response.Write(output.ToString());
        }

        /// <summary>
        /// Returns null for a null or empty array, never an empty table. Clone copies only the
        /// schema of the rows' source table, and ImportRow then copies each row's values into it.
        /// </summary>
        private DataTable RowsToTable(DataRow[] rows)
        {
            if (rows == null || rows.Length == 0)
            {
                return null;
            }

            DataTable table = rows[0].Table.Clone();
            foreach (DataRow row in rows)
            {
                table.ImportRow(row);
            }
            return table;
        }

        /// <summary>
        /// Returns a price as a string. A base amount is chosen from the first three characters of
        /// ranking, after two strings are removed from them. It is then adjusted for keyword length
        /// and search engine, with 200 as the floor. ranking must have at least three characters
        /// for Substring(0, 3).
        /// </summary>
        public string moneykwf(string ranking, string Keywords, string searchengine)
        {
            int money = 3500;
            int length = Keywords.Length;
            string rank = ranking.Substring(0, 3).Replace(ResolveString(18218), "").Replace(ResolveString(18224), "");

            // The first four matched ranks give 3500, 3000, 2500 and 2000. Any other rank gives
            // 1500.
            if (rank == ResolveString(18230))
            {
                money = 3500;
            }
            else
            if (rank == ResolveString(18236))
            {
                money = 3000;
            }
            else
            if (rank == ResolveString(18242))
            {
                money = 2500;
            }
            else
            if (rank == ResolveString(18248))
            {
                money = 2000;
            }
            else
            {
                money = 1500;
            }

            // Length adjustment: under 4 adds 600, exactly 4 leaves the amount unchanged, 5
            // subtracts 500, 6 subtracts 800, 7 subtracts 1200, and 8 or more subtracts 1800.
            if (length < 4)
            {
                money += 600;
            }
            else
            if (length != 4)
            {
                if (length == 5)
                {
                    money -= 500;
                }
                else
                if (length == 6)
                {
                    money -= 800;
                }
                else
                if (length == 7)
                {
                    money -= 1200;
                }
                else
                {
                    money -= 1800;
                }
            }

            // Another 200 is subtracted when searchengine does not contain the string from entry
            // 18254.
            if (searchengine.IndexOf(ResolveString(18254)) < 0)
            {
                money -= 200;
            }

            // Floors the result. For example, base 1500 with a 9-character keyword gives -300,
            // minus 200 gives -500, so 200 is returned. The first rank with a 3-character keyword
            // and a matching engine gives 4100.
            if (money <= 0)
            {
                money = 200;
            }
            return money.ToString();
        }

        /// <summary>
        /// Reads a form field by string-table name and trims whitespace. Commas and other
        /// characters are kept.
        /// </summary>
        private static string FormText(int nameId)
        {
            return KRequest.GetFormString(ResolveString(nameId)).Trim();
        }

        private static int FormInt(int nameId, int defaultValue)
        {
            return Utils.StrToInt(KRequest.GetFormString(ResolveString(nameId)).Trim(), defaultValue);
        }

        /// <summary>
        /// Every literal in the handler goes through here, so changing a string-table entry changes
        /// SQL, field names or output text without any code change.
        /// </summary>
        private static string ResolveString(int id)
        {
            return (string)ResourceHost.StringTable.GetString(id);
        }
    }
}
