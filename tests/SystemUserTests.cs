/*
 * Drives the system-user methods of api/PagedDataHandler.ashx with the admin client, then checks
 * the database through SiteData. NewUser inserts a row and answers its userid. The database is
 * shared with the other classes in the collection, so the total and the first id are read from
 * companySys rather than fixed. Anonymous requests must get the login page's path and change
 * nothing.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SiteTests
{
    /// <summary>
    /// api/PagedDataHandler.ashx: listall writes its reply with literals that the first commit leaves blank, so it is no
    /// JSON as a whole and its test reads the values that the reply carries; the other replies are JSON.
    /// </summary>
    [Collection("site")]
    public class SystemUserTests
    {
        private readonly SiteFixture site;

        public SystemUserTests(SiteFixture site)
        {
            this.site = site;
        }

        private static string Field(string reply, string name)
        {
            // Finds a quoted string value by key; for example "allcount":"42" gives 42. A missing
            // key gives an empty string, since a failed match's group value is empty.
            return Regex.Match(reply, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;
        }

        private static JToken Data(string reply)
        {
            // 7 is the length of "data":, so start is the first character of the value. Everything
            // from there up to the last "msg" key is parsed as the data value.
            int start = reply.IndexOf("\"data\":") + 7;
            return JToken.Parse(reply.Substring(start, reply.LastIndexOf("\"msg\"") - start));
        }

        private long NewUser(string name, int company)
        {
            // The second statement asks SQLite for the rowid of the last insert, which serves as
            // the new userid.
            return SiteData.Long(site, "insert into System_User (order_company, order_userName) values (" + company + ", '" + name + "'); select last_insert_rowid()");
        }

        [Fact]
        public void ListAllAnswersTheFirstPageAndTheTotal()
        {
            // 16 rows ensure there is more than one page of 15, so the first page must come back
            // full.
            for (int i = 0; i < 16; i++)
            {
                NewUser("列表" + i, 0);
            }
            string reply = site.Get("api/PagedDataHandler.ashx?method=listall");
            Assert.Equal(SiteData.Long(site, "select count(*) from companySys").ToString(), Field(reply, "allcount"));
            JArray page = (JArray)Data(reply);
            Assert.Equal(15, page.Count);
            // The page must begin with the lowest userid, so the list is in ascending userid
            // order.
            Assert.Equal(SiteData.Long(site, "select min(userid) from companySys"), (long)page[0]["userid"]);
        }

        [Fact]
        public void ListOneAnswersTheUserOfTheCompany()
        {
            NewUser("公司用户", 7001);
            JObject reply = JObject.Parse(site.Get("api/PagedDataHandler.ashx?method=listone&id=7001"));
            Assert.Equal("公司用户", (string)reply["data"]["order_userName"]);
        }

        [Fact]
        public void AddInsertsTheSystemUser()
        {
            JObject reply = JObject.Parse(site.Post("api/PagedDataHandler.ashx?method=add", SiteData.Form(
                "order_userName", "新用户", "passwordsha256", "abc", "user_level", "2")));
            Assert.Equal("1", (string)reply["success"]);
            Assert.Equal("abc|2", SiteData.Scalar(site, "select passwordsha256||'|'||user_level from companySys where order_userName='新用户'"));
        }

        [Fact]
        public void EditChangesTheNamedUser()
        {
            long id = NewUser("旧用户", 0);
            JObject reply = JObject.Parse(site.Post("api/PagedDataHandler.ashx?method=edit&id=" + id, SiteData.Form(
                "order_userName", "改用户", "passwordsha256", "def", "user_level", "3")));
            // Edit answers the count of changed rows as data, here exactly one, where add and del
            // answer success as the string "1".
            Assert.Equal(1, (int)reply["data"]);
            Assert.Equal("改用户|def|3", SiteData.Scalar(site, "select order_userName||'|'||passwordsha256||'|'||user_level from System_User where userid=" + id));
        }

        [Fact]
        public void DelRemovesTheUser()
        {
            long id = NewUser("删用户", 0);
            JObject reply = JObject.Parse(site.Get("api/PagedDataHandler.ashx?method=del&id=" + id));
            Assert.Equal("1", (string)reply["success"]);
            Assert.Equal(0L, SiteData.Long(site, "select count(*) from System_User where userid=" + id));
        }

        [Fact]
        public void TheUsersNeedALogin()
        {
            long id = NewUser("匿名删", 0);
            // The anonymous reply body is just the login path. The row must still be there
            // afterwards, which shows the anonymous del did nothing.
            Assert.Equal("/ccmsr/cc/login.aspx", site.Get("api/PagedDataHandler.ashx?method=listall", site.Anonymous));
            Assert.Equal("/ccmsr/cc/login.aspx", site.Get("api/PagedDataHandler.ashx?method=del&id=" + id, site.Anonymous));
            Assert.Equal(1L, SiteData.Long(site, "select count(*) from System_User where userid=" + id));
        }
    }
}
