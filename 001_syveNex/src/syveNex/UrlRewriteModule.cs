using System;
using System.IO;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Security.Cryptography;
using System.Security;
using ServiceStack.Text;

namespace syveNex
{
    /// <summary>
    /// Rewrites friendly page addresses to internal query addresses at the start of each request.
    /// Static resources are skipped, and mobile visitors or certain query flags get a different
    /// base path.
    /// </summary>
    public class UrlRewriteModule : IHttpModule
    {
        /// <summary>
        /// These are built once in the static constructor and shared by all requests. The array
        /// index does not give the order of application; ReUrl_BeginRequest decides that.
        /// </summary>
        public static Regex[] RewriteRules = new Regex[14];
        public static Regex cityindex;
        public static Regex tltwReg;
        public static Regex productCodeReg;

        /// <summary>
        /// site站点配置信息
        /// </summary>
        public static model.basic_order site = new bll.basic_order().loadConfig();
        /// <summary>
        /// This runs once per application domain, so a change to the rule text only takes effect
        /// after the application restarts.
        /// </summary>
        static UrlRewriteModule()
        { 
            System.Text.RegularExpressions.RegexOptions options = RegexOptions.None;      
            RewriteRules[0] = new Regex(GetResourceText(102), options);
            RewriteRules[1] = new Regex(GetResourceText(146), options);
            RewriteRules[2] = new Regex(GetResourceText(182), options);
            RewriteRules[3] = new Regex(GetResourceText(248), options);
            RewriteRules[4] = new Regex(GetResourceText(342), options);
            RewriteRules[5] = new Regex(GetResourceText(410), options);
            RewriteRules[6] = new Regex(GetResourceText(502), options);
            RewriteRules[7] = new Regex(GetResourceText(616), options);
            RewriteRules[8] = new Regex(GetResourceText(706), options);
            RewriteRules[9] = new Regex(GetResourceText(746), options);
            RewriteRules[10] = new Regex(GetResourceText(776), options);
            RewriteRules[11] = new Regex(GetResourceText(796), options);
            RewriteRules[12] = new Regex(GetResourceText(824), options);
            RewriteRules[13] = new Regex(GetResourceText(854), options);
            tltwReg = new Regex(GetResourceText(46));
            productCodeReg = new Regex(GetResourceText(78));
            cityindex = new Regex(GetResourceText(0)); 
        }
        public void Dispose()
        {
        }

        #region IHttpModule 成员

        /// <summary>
        /// Hooking BeginRequest makes the rewrite happen before handler selection, so the rewritten
        /// path decides which page serves the request.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(ReUrl_BeginRequest);
        }

        /// <summary>
        /// Every rewrite step assigns NewPath, so the last step that applies wins. The two checks
        /// near the end, on the raw address and then on the final substring list, override all the
        /// pattern rules.
        /// </summary>
        public void ReUrl_BeginRequest(object sender, EventArgs e)
        {
 
            HttpApplication app = (HttpApplication)sender;//得到源
            HttpContext context = app.Context;//建立上下文
            string LJurl = GetResourceText(896);
            // The path is lower-cased, so all pattern rules and substring checks see lower-case
            // text. The raw address used later keeps its original case.
            string url = context.Request.Path.ToLower();
            // Either value is null when the request does not carry it, and concatenating null adds
            // nothing to the new path.
            string firstParam = context.Request[GetResourceText(920)];
            string secondParam = context.Request[GetResourceText(926)];
            if (firstParam == GetResourceText(932))
            {
                LJurl = GetResourceText(940);
            }
            // This check comes after the first one, so when both values match, this base path is
            // used.
            if (secondParam == GetResourceText(970))
            {
                LJurl = GetResourceText(976);
            }
            bool bmh = false;
            string[] str = new string[] { GetResourceText(1004), GetResourceText(1014), GetResourceText(1034), GetResourceText(1048), GetResourceText(1062), GetResourceText(1070), GetResourceText(1078), GetResourceText(1092) };
            int i;
            // If any entry is a substring of the path, the request passes through untouched. The
            // loop keeps scanning after a hit, but the result is the same.
            for (i = 0; i < str.Length; i++)
            {
                if (url.Contains(str[i]))
                {
                    bmh = true;
                }
            }
            if (bmh)
            {
                return;
            }
            string NewPath = url;
            string kcatid = "";
            // The category table is read once per request and passed to every lookup below.
            DataTable dt = syveNex.Core.DataCache.cachetodt("tpl_kindcat");
            if (url == GetResourceText(1128) || url == GetResourceText(1134))
            {
                NewPath = LJurl + GetResourceText(1160) + firstParam + GetResourceText(1190) + secondParam;
            }
            // The mobile check comes after the query flag checks, so the mobile base overrides
            // them. Every rule below that prefixes LJurl also builds on the mobile base.
            if (Common.Utils.IsMobileDevice())
            {
                LJurl = GetResourceText(1200);
                NewPath = LJurl + GetResourceText(1222);
            }

            // One path can match several rules. The blocks run in a fixed order (0, 1, 5, 2, 3, 4,
            // 6, 7, 8, 9, 10, 11, 12), so reordering them changes which target wins.
            foreach (Match m in RewriteRules[0].Matches(url))
            {
                string tag = m.Groups[0].ToString().Replace(GetResourceText(1128), "").Replace(GetResourceText(1246), "").Replace(GetResourceText(1262), "");
                NewPath = LJurl + GetResourceText(1276) + tag;
            }

            foreach (Match m in RewriteRules[1].Matches(url))
            {
                string kcatids = m.Groups[1].ToString();
                // When the id is not in the table, the name is empty and kcatid is set to empty
                // text. The else branch then sends the request to a fixed target instead.
                string kcatname = LookupTitleAndId(dt, kcatids, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                if (!string.IsNullOrEmpty(kcatname))
                {
                    NewPath = LJurl + kcatname + GetResourceText(1376) + kcatid + GetResourceText(1388) + kcatids + GetResourceText(1408) + firstParam + GetResourceText(1190) + secondParam;
                }
                else
                {
                    NewPath = LJurl + GetResourceText(1326) + Common.Utils.UrlEncode(GetResourceText(1356));
                }
            }

            foreach (Match m in RewriteRules[5].Matches(url))
            {
                string catid = m.Groups[1].ToString();
                string tag = m.Groups[2].ToString();
                string uandd = m.Groups[3].ToString();
                // Here a missing category yields an empty name and empty kcatid, and the path is
                // still built from them.
                string kcatname = tpl_show(dt, catid, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + uandd + GetResourceText(1418) + kcatid + GetResourceText(1436) + tag;
            }

            foreach (Match m in RewriteRules[2].Matches(url))
            {
                string whole = m.Groups[0].ToString();
                string newsid = m.Groups[1].ToString();
                string rest = whole.Replace(newsid, "").Replace(GetResourceText(1246), "").Replace(GetResourceText(1128), "");
                string kcatname = LookupTitleAndId(dt, newsid, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + kcatid + GetResourceText(1452) + rest + GetResourceText(1388) + newsid + GetResourceText(1408) + firstParam + GetResourceText(1190) + secondParam;
            }

            foreach (Match m in RewriteRules[3].Matches(url))
            {
                string kcatids = m.Groups[1].ToString();
                string tag = m.Groups[2].ToString();
                string uandd = m.Groups[3].ToString();
                string kcatname = LookupTitleAndId(dt, kcatids, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + kcatid + GetResourceText(1452) + uandd + GetResourceText(1436) + tag + GetResourceText(1388) + kcatids;
            }

            foreach (Match m in RewriteRules[4].Matches(url))
            {
                string kcatids = m.Groups[1].ToString();
                string uandd = m.Groups[2].ToString();
                string kcatname = tpl_show(dt, kcatids, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + uandd + GetResourceText(1418) + kcatid + GetResourceText(1408) + firstParam + GetResourceText(1190) + secondParam;
            }

            foreach (Match m in RewriteRules[6].Matches(url))
            {
                string catid = m.Groups[1].ToString();
                string tag = m.Groups[2].ToString();
                string uandd = m.Groups[3].ToString();
                string pagexs = m.Groups[4].ToString();
                string kcatname = tpl_show(dt, catid, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + uandd + GetResourceText(1418) + kcatid + GetResourceText(1436) + tag + GetResourceText(1468) + pagexs;
            }

            foreach (Match m in RewriteRules[7].Matches(url))
            {
                string catid = m.Groups[1].ToString();
                string uandd = m.Groups[2].ToString();
                string pagexs = m.Groups[3].ToString();
                string kcatname = tpl_show(dt, catid, out kcatid).Replace(GetResourceText(1262), GetResourceText(1312));
                NewPath = LJurl + kcatname + GetResourceText(1376) + uandd + GetResourceText(1418) + kcatid + GetResourceText(1468) + pagexs;
            }

            foreach (Match m in RewriteRules[8].Matches(url))
            {
                string tag = m.Groups[1].ToString();
                NewPath = LJurl + GetResourceText(1484) + Common.Utils.UrlEncode(tag);
            }

            foreach (Match m in RewriteRules[9].Matches(url))
            {
                NewPath = LJurl + GetResourceText(1528);
            }

            foreach (Match m in RewriteRules[10].Matches(url))
            {
                // This target is not prefixed with LJurl, so mobile visitors and flagged requests
                // get the same path.
                NewPath = GetResourceText(1556);
            }

            foreach (Match m in RewriteRules[11].Matches(url))
            {
                NewPath = GetResourceText(1608);
            }

            foreach (Match m in RewriteRules[12].Matches(url))
            {
                NewPath = LJurl + GetResourceText(1668);
            }

            if (context.Request.RawUrl.Contains(GetResourceText(1696)))
            {
                // The raw address keeps its query string and original case, and it replaces any
                // pattern result.
                NewPath = LJurl + context.Request.RawUrl.Replace(GetResourceText(1262), GetResourceText(1312));
            }

            // This check runs last, so a match here overrides every earlier rewrite, including the
            // mobile one.
            if (url.Contains(GetResourceText(1708)) || url.Contains(GetResourceText(1720)) || url.Contains(GetResourceText(1732)) || url.EndsWith(GetResourceText(1746)))
            {
                NewPath = LJurl + GetResourceText(1326) + Common.Utils.UrlEncode(GetResourceText(1758));
            }

            //设定新的相对路径         
            context.RewritePath(NewPath);//在这里要进行相对路径的设定
        }
        #endregion
        #region 首页通用方法
        /// <summary>
        /// The lookup value is appended to the filter after quote doubling and without its own
        /// quotes. Rows are sorted by id and only the first is used.
        /// </summary>
        public static string LookupTitle(DataTable dt, string mulu)
        {
            string strs;
            DataRow[] ro = dt.Select(GetResourceText(1770) + EscapeFilterValue(mulu), "id");
            if (ro.Length == 0)
            {
                return string.Empty;
            }
            // Levels 2 and 3 return catdir, and any other level returns catname. A non-numeric
            // levels value throws here.
            int levels = Convert.ToInt32(ro[0]["levels"]);
            if (levels == 2)
            {
                strs = Convert.ToString(ro[0]["catdir"]);
            }
            else
            {
                strs = Convert.ToString(ro[0]["catname"]);
            }
            if (levels == 3)
            {
                strs = Convert.ToString(ro[0]["catdir"]);
            }
            return strs;
        }

        /// <summary>
        /// This is like LookupTitle, but it quotes the value and also returns catid. When there is
        /// no row, both results are empty text.
        /// </summary>
        public static string LookupTitleAndId(DataTable dt, string mulu, out string id)
        {
            string strs;
            DataRow[] ro = dt.Select(string.Concat("id = '", EscapeFilterValue(mulu), "'"), "id");
            if (ro.Length == 0)
            {
                id = "";
                return string.Empty;
            }
            int levels = Convert.ToInt32(ro[0]["levels"]);
            if (levels == 2)
            {
                strs = Convert.ToString(ro[0]["catdir"]);
            }
            else
            {
                strs = Convert.ToString(ro[0]["catname"]);
            }
            if (levels == 3)
            {
                strs = Convert.ToString(ro[0]["catdir"]);
            }
            id = Convert.ToString(ro[0]["catid"]);
            return strs;
        }
        /// <summary>
        /// The integer is appended to the filter unquoted, so no escaping is needed.
        /// </summary>
        public static string tpl_show(DataTable dt, int mulu)
        {
            string strs;
            DataRow[] ro = dt.Select(GetResourceText(1898) + mulu, "id");
            if (ro.Length == 0)
            {
                strs = string.Empty;
            }
            else
            {
                strs = Convert.ToString(ro[0]["catname"]);
            }
            return strs;
        }

        /// <summary>
        /// This returns catname at every level, unlike LookupTitleAndId, which switches to catdir
        /// for levels 2 and 3.
        /// </summary>
        public static string tpl_show(DataTable dt, string mulu, out string kcatid)
        {
            string strs;
            DataRow[] ro = dt.Select(string.Concat("id = '", EscapeFilterValue(mulu), "'"), "id");
            if (ro.Length == 0)
            {
                strs = string.Empty;
            }
            else
            {
                strs = Convert.ToString(ro[0]["catname"]);
            }
            if (ro.Length == 0)
            {
                kcatid = "";
            }
            else
            {
                kcatid = Convert.ToString(ro[0]["catid"]);
            }
            return strs;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted DataTable.Select literal. For
        /// example, a'b becomes a''b. Null is returned as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string GetResourceText(int offset)
        {
            return (string)ResourceHost.StringTable.GetString(offset);
        }
    } 
}
