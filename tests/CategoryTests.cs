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
            JObject reply = JObject.Parse(site.Get("api/category.aspx?action=getcategory"));
            Assert.Equal(1, (int)reply["done"]);
            JArray tree = (JArray)reply["data"];
            JToken news = tree.First(c => (string)c["catname"] == "新闻中心");
            JToken company = news["list"].Single();
            Assert.Equal("公司新闻", (string)company["catname"]);
            Assert.Equal("年度报道", (string)company["list"].Single()["catname"]);
            Assert.Equal("单页", (string)tree.First(c => (string)c["catname"] == "关于我们")["model_name"]);
        }
    }
}
