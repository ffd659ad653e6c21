/*
 * Integration tests for the ad actions at api/ad.ashx, run against a shared site fixture. Each
 * test seeds KS_ADClass and KS_AD with direct SQL through SiteData, calls an action over HTTP, and
 * checks both the JSON reply and the database. Since the database is shared, tests create uniquely
 * named rows and compare counts instead of assuming an empty table.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SiteTests
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so these tests do not hit the same
    /// site at once.
    /// </summary>
    [Collection("site")]
    public class AdTests
    {
        private readonly SiteFixture site;

        public AdTests(SiteFixture site)
        {
            this.site = site;
        }

        private long NewClass(string name)
        {
            // The SQL ends with select last_insert_rowid(), SQLite's id of the row just inserted,
            // which the helper returns. Names are spliced into the SQL text, so they must contain
            // no single quote.
            return SiteData.Long(site, "insert into KS_ADClass (class_name) values ('" + name + "'); select last_insert_rowid()");
        }

        private long NewAd(long classId, string name, int sort)
        {
            return SiteData.Long(site, "insert into KS_AD (class_id, name, sort) values (" + classId + ", '" + name + "', " + sort + "); select last_insert_rowid()");
        }

        [Fact]
        public void AddClassInsertsTheClassThatGetClassListShows()
        {
            // AddClass gives the new class a random two-digit id: clear those ids so that it cannot collide.
            SiteData.Scalar(site, "delete from KS_ADClass where class_id < 100");
            JObject reply = JObject.Parse(site.Post("api/ad.ashx?action=AddClass", SiteData.Form("name", "新分类")));
            Assert.Equal("添加成功", (string)reply["msg"]);
            Assert.Equal(1L, SiteData.Long(site, "select count(*) from KS_ADClass where class_name='新分类' and class_id < 100"));
            JToken list = JObject.Parse(site.Get("api/ad.ashx?action=GetClassList"))["json"];
            Assert.Contains(list, c => (string)c["class_name"] == "新分类");
        }

        [Fact]
        public void AddClassFindsAFreeIdWhenTheDrawnOneIsTaken()
        {
            // The recursive CTE counts 0 to 99, and insert or ignore fills every id in that range
            // that is still free. Whatever id AddClass draws first is then occupied, and the
            // insert can succeed only if AddClass finds another id.
            SiteData.Scalar(site, "with recursive n(i) as (select 0 union all select i + 1 from n where i < 99) "
                + "insert or ignore into KS_ADClass (class_id, class_name) select i, '占用' from n");
            JObject reply = JObject.Parse(site.Post("api/ad.ashx?action=AddClass", SiteData.Form("name", "满分类")));
            Assert.Equal("添加成功", (string)reply["msg"]);
            Assert.Equal(1L, SiteData.Long(site, "select count(*) from KS_ADClass where class_name='满分类'"));
        }

        [Fact]
        public void GetClassInfoAndUpdateClassWorkOnTheNamedClass()
        {
            long classId = NewClass("旧名");
            Assert.Equal("旧名", (string)JObject.Parse(site.Get("api/ad.ashx?action=GetClassInfo&class_id=" + classId))["json"]["class_name"]);
            site.Post("api/ad.ashx?action=UpdateClass&class_id=" + classId, SiteData.Form("name", "新名"));
            Assert.Equal("新名", SiteData.Scalar(site, "select class_name from KS_ADClass where class_id=" + classId));
        }

        [Fact]
        public void GetADListJoinsTheClassNameInSortOrder()
        {
            long classId = NewClass("列表类");
            long ad = NewAd(classId, "排在前", -5);
            JArray list = (JArray)JObject.Parse(site.Get("api/ad.ashx?action=GetADList"))["json"];
            Assert.Equal("列表类", (string)list.Single(a => (long)a["id"] == ad)["class_name"]);
            // Comparing the sort values with an ordered copy of themselves shows that the list
            // comes back in ascending sort order. The ad with sort -5 puts a negative value into
            // that check.
            Assert.Equal(list.Select(a => (long)a["sort"]).OrderBy(s => s), list.Select(a => (long)a["sort"]));
            Assert.Equal(SiteData.Long(site, "select count(*) from KS_AD"), list.Count);
        }

        [Fact]
        public void GetADInfoSplicesTheClassListIntoTheAd()
        {
            long ad = NewAd(NewClass("详情类"), "详情", 0);
            JToken json = JObject.Parse(site.Get("api/ad.ashx?action=GetADInfo&id=" + ad))["json"];
            Assert.Equal("详情", (string)json["name"]);
            // classList holds every row of KS_ADClass, not just the ad's own class.
            Assert.Equal(SiteData.Long(site, "select count(*) from KS_ADClass"), json["classList"].Count());
        }

        [Fact]
        public void GetNewADAnswersABlankFormAlsoOnAnEmptyTable()
        {
            NewAd(NewClass("表单类"), "有名", 0);
            JToken json = JObject.Parse(site.Get("api/ad.ashx?action=GetNewAD"))["json"];
            Assert.Equal("", (string)json["name"]);
            Assert.Contains(json["classList"], c => (string)c["class_name"] == "表单类");
            // Once KS_AD is empty, GetNewAD still answers, with id as JSON null and content as
            // empty text.
            SiteData.Scalar(site, "delete from KS_AD");
            json = JObject.Parse(site.Get("api/ad.ashx?action=GetNewAD"))["json"];
            Assert.Equal(JTokenType.Null, json["id"].Type);
            Assert.Equal("", (string)json["content"]);
        }

        [Fact]
        public void AddADNeedsAClassAndInsertsTheAd()
        {
            long classId = NewClass("添加类");
            long ads = SiteData.Long(site, "select count(*) from KS_AD");
            // Without class_id in the query string the add is refused with ret 0, and the ad count
            // stays the same.
            JObject refused = JObject.Parse(site.Post("api/ad.ashx?action=AddAD", SiteData.Form("name", "无类")));
            Assert.Equal(0, (int)refused["ret"]);
            Assert.Equal("添加失败", (string)refused["msg"]);
            Assert.Equal(ads, SiteData.Long(site, "select count(*) from KS_AD"));
            site.Post("api/ad.ashx?action=AddAD&class_id=" + classId, SiteData.Form(
                "name", "新广告", "pic", "/a.jpg", "url", "/a", "content", "内容", "sort", "7"));
            // Joining the columns with | checks all five stored values in one query; sort, posted
            // as "7", reads back as 7.
            Assert.Equal("新广告|/a.jpg|/a|内容|7", SiteData.Scalar(site,
                "select name||'|'||pic||'|'||url||'|'||content||'|'||sort from KS_AD where class_id=" + classId));
        }

        [Fact]
        public void UpdateADChangesTheAdAndItsClass()
        {
            long ad = NewAd(NewClass("原类"), "原名", 0);
            long other = NewClass("新类");
            // The class_id and id travel in the query string while the fields travel in the form.
            // The expected row shows the ad moved to the other class.
            JObject reply = JObject.Parse(site.Post("api/ad.ashx?action=UpdateAD&class_id=" + other + "&id=" + ad, SiteData.Form(
                "name", "改名", "pic", "/b.jpg", "url", "/b", "content", "改", "sort", "3")));
            Assert.Equal("修改成功", (string)reply["msg"]);
            Assert.Equal(other + "|改名|/b.jpg|/b|改|3", SiteData.Scalar(site,
                "select class_id||'|'||name||'|'||pic||'|'||url||'|'||content||'|'||sort from KS_AD where id=" + ad));
        }

        [Fact]
        public void ChangesNeedALogin()
        {
            long classId = NewClass("匿名类");
            // site.Anonymous posts without the login, and the reply is the login page path rather
            // than JSON. The following count check shows that nothing was written.
            Assert.Equal("/ccmsr/cc/login.aspx", site.Post("api/ad.ashx?action=AddAD&class_id=" + classId,
                SiteData.Form("name", "匿名广告"), site.Anonymous));
            Assert.Equal(0L, SiteData.Long(site, "select count(*) from KS_AD where class_id=" + classId));
        }

        [Fact]
        public void DeleteClassRefusesWhileAdsRemainAndDeletesOnceTheyAreGone()
        {
            long classId = NewClass("删除类");
            long ad = NewAd(classId, "删除广告", 0);
            // A class that still has an ad is refused and kept. After DeleteAD removes the ad, the
            // same request succeeds.
            JObject refused = JObject.Parse(site.Get("api/ad.ashx?action=DeleteClass&class_id=" + classId));
            Assert.Equal(0, (int)refused["ret"]);
            Assert.Equal("该分类下存在广告，不能删除", (string)refused["msg"]);
            Assert.Equal(1L, SiteData.Long(site, "select count(*) from KS_ADClass where class_id=" + classId));

            Assert.Equal(1, (int)JObject.Parse(site.Get("api/ad.ashx?action=DeleteAD&id=" + ad))["ret"]);
            Assert.Equal(0L, SiteData.Long(site, "select count(*) from KS_AD where id=" + ad));
            Assert.Equal(1, (int)JObject.Parse(site.Get("api/ad.ashx?action=DeleteClass&class_id=" + classId))["ret"]);
            Assert.Equal(0L, SiteData.Long(site, "select count(*) from KS_ADClass where class_id=" + classId));
        }
    }
}
