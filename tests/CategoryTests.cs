/*
 * Calls the category API over HTTP and checks its JSON replies (done, msg, data) along with the
 * jalvator_category and jalvator_content rows behind them. SiteData runs SQL on the fixture's
 * database. Tests that change data first insert their own rows and keep the id from
 * last_insert_rowid. The seeded rows are only read, so tests sharing the "site" fixture do not
 * disturb one another.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class CategoryTests
    {
        private readonly SiteFixture site;

        public CategoryTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void GetCategoryAnswersTheSeededTree()
        {
            // getcategory nests each node's children in its list array, so the seeded tree is
            // walked two levels down from a top-level name. model_name and url come joined onto
            // each node.
            JObject reply = JObject.Parse(site.Get("api/category.aspx?action=getcategory"));
            Assert.Equal(1, (int)reply["done"]);
            JArray tree = (JArray)reply["data"];
            JToken news = tree.First(c => (string)c["catname"] == "新闻中心");
            JToken company = news["list"].Single();
            Assert.Equal("公司新闻", (string)company["catname"]);
            Assert.Equal("年度报道", (string)company["list"].Single()["catname"]);
            Assert.Equal("单页", (string)tree.First(c => (string)c["catname"] == "关于我们")["model_name"]);
            Assert.Equal("/products/", (string)tree.First(c => (int)c["id"] == 5)["url"]);
        }

        [Fact]
        public void GetOneCategorySplicesTheTreeAndTheModelsBesideTheRow()
        {
            // The row's own columns come back with the category tree and the model list spliced in
            // beside them. The JSONPath check shows the tree nodes carry no model key of their
            // own.
            JToken data = JObject.Parse(site.Get("api/category.aspx?action=getonecategory&catid=3"))["data"];
            Assert.Equal(3, (int)data["catid"]);
            Assert.Equal("company-news", (string)data["catdir"]);
            Assert.Contains(data["category"], c => (string)c["catname"] == "新闻中心");
            Assert.Contains(data["model"], m => (string)m["model_name"] == "产品模型");
            Assert.DoesNotContain(data.SelectTokens("$.category..model"), m => true);
        }

        [Fact]
        public void GetAddCategoryAnswersTheBlankForm()
        {
            // A blank form has a null catname, listorder 99 and modelid 1. Its category list holds
            // only top-level rows, counted straight from the table.
            JToken data = JObject.Parse(site.Get("api/category.aspx?action=getaddcategory"))["data"];
            Assert.Equal(JTokenType.Null, data["catname"].Type);
            Assert.Equal(99, (int)data["listorder"]);
            Assert.Equal(1, (int)data["modelid"]);
            Assert.Equal(SiteData.Long(site, "select count(*) from jalvator_category where parentid=0"), data["category"].Count());
            Assert.Equal(2, data["model"].Count());
        }

        [Fact]
        public void GetModelCategoryKeepsTheCategoriesOfThatModel()
        {
            // The id is a category's id, and the tree holds the categories sharing its model, here
            // model 2.
            JToken tree = JObject.Parse(site.Get("api/category.aspx?action=getmodelcategory&id=5"))["data"]["category"];
            Assert.Contains(tree, c => (string)c["catname"] == "产品展示");
            Assert.All(tree, c => Assert.Equal(2, (int)c["modelid"]));
            // A hidden category has no row to take the model from.
            long hidden = SiteData.Long(site, "insert into jalvator_category (catname, ishide) values ('隐藏', 1); select last_insert_rowid()");
            // The reply is done 0 with null data rather than an empty tree.
            JObject missing = JObject.Parse(site.Get("api/category.aspx?action=getmodelcategory&id=" + hidden));
            Assert.Equal(0, (int)missing["done"]);
            Assert.Equal(JTokenType.Null, missing["data"].Type);
        }

        [Fact]
        public void AddCategoryInsertsUnderTheParent()
        {
            // catid in the query names the parent. The new child is found by parentid, with its
            // fields joined by '|' so one value checks them all.
            long parent = SiteData.Long(site, "insert into jalvator_category (catname) values ('添加父类'); select last_insert_rowid()");
            JObject reply = JObject.Parse(site.Post("api/category.aspx?action=addcategory&catid=" + parent, SiteData.Form(
                "catname", "添加子类", "catdir", "add-child", "listorder", "3", "typeid", "1", "modelid", "2")));
            Assert.Equal(1, (int)reply["done"]);
            Assert.Equal("添加成功", (string)reply["msg"]);
            Assert.Equal("add-child|3|1|2", SiteData.Scalar(site,
                "select catdir||'|'||listorder||'|'||typeid||'|'||modelid from jalvator_category where parentid=" + parent));
        }

        [Fact]
        public void EditCategoryChangesTheCategoryNamedByCatid()
        {
            long catid = SiteData.Long(site, "insert into jalvator_category (catname) values ('修改前'); select last_insert_rowid()");
            JObject reply = JObject.Parse(site.Post("api/category.aspx?action=editcategory&catid=" + catid, SiteData.Form(
                "catname", "修改后", "url", "edited", "listorder", "5", "typeid", "0", "modelid", "2")));
            Assert.Equal(1, (int)reply["done"]);
            Assert.Equal("修改成功", (string)reply["msg"]);
            Assert.Equal("修改后|edited|5|0", SiteData.Scalar(site,
                "select catname||'|'||url||'|'||listorder||'|'||modelid from jalvator_category where catid=" + catid));
            // An unknown catid answers done 0, the failure message and data 0.
            JObject failed = JObject.Parse(site.Post("api/category.aspx?action=editcategory&catid=999", SiteData.Form("catname", "无")));
            Assert.Equal(0, (int)failed["done"]);
            Assert.Equal("修改失败", (string)failed["msg"]);
            Assert.Equal(0, (int)failed["data"]);
        }

        [Fact]
        public void ListOrderSetsTheOrder()
        {
            long catid = SiteData.Long(site, "insert into jalvator_category (catname) values ('排序'); select last_insert_rowid()");
            // Only the named row takes the new order.
            Assert.Equal(1, (int)JObject.Parse(site.Get("api/category.aspx?action=listorder&catid=" + catid + "&orders=42"))["done"]);
            Assert.Equal(42L, SiteData.Long(site, "select listorder from jalvator_category where catid=" + catid));
        }

        [Fact]
        public void DelCategoryRemovesTheSubtreeAndItsContentOnly()
        {
            // Builds a three-level chain with one content row on each level. Deleting the top must
            // remove exactly those three categories and three contents, checked against totals
            // taken beforehand.
            long top = SiteData.Long(site, "insert into jalvator_category (catname) values ('删除'); select last_insert_rowid()");
            long child = SiteData.Long(site, "insert into jalvator_category (parentid, catname) values (" + top + ", '删除子'); select last_insert_rowid()");
            long grandchild = SiteData.Long(site, "insert into jalvator_category (parentid, catname) values (" + child + ", '删除孙'); select last_insert_rowid()");
            SiteData.Scalar(site, "insert into jalvator_content (catid, title) values (" + top + ", 'a'), (" + child + ", 'b'), (" + grandchild + ", 'c')");
            long categories = SiteData.Long(site, "select count(*) from jalvator_category");
            long contents = SiteData.Long(site, "select count(*) from jalvator_content");

            Assert.Equal(1, (int)JObject.Parse(site.Get("api/category.aspx?action=delcategory&catid=" + top))["done"]);
            string subtree = "(" + top + "," + child + "," + grandchild + ")";
            Assert.Equal(0L, SiteData.Long(site, "select count(*) from jalvator_category where catid in " + subtree));
            Assert.Equal(categories - 3, SiteData.Long(site, "select count(*) from jalvator_category"));
            Assert.Equal(contents - 3, SiteData.Long(site, "select count(*) from jalvator_content"));
        }

        [Fact]
        public void ChangesNeedALogin()
        {
            long catid = SiteData.Long(site, "insert into jalvator_category (catname) values ('匿名'); select last_insert_rowid()");
            // The anonymous call gets the login path as its body, and the row stays.
            Assert.Equal("/ccmsr/cc/login.aspx", site.Get("api/category.aspx?action=delcategory&catid=" + catid, site.Anonymous));
            Assert.Equal(1L, SiteData.Long(site, "select count(*) from jalvator_category where catid=" + catid));
        }
    }
}
