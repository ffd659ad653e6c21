/*
 * Opens every edit and list page of the site's modules with the admin client, then checks that
 * four edit pages echo the query values they were given. GetStringAsync throws on any status other
 * than success, so the loop alone asserts that each page answers.
 */
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class ModulePageTests
    {
        private readonly SiteFixture site;

        public ModulePageTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void EveryModulePageOpensAndTheEditPagesShowTheirQuery()
        {
            string[] pages = { "diy/edit", "diy/list", "link/edit", "link/editclass", "link/list", "link/listclass", "message/edit",
                "message/list", "model/edit", "model/edit_field", "model/list", "model/list_field", "neilian/edit", "neilian/list" };
            foreach (string page in pages)
            {
                site.Get("garraTec/module/" + page + ".aspx");
            }
            Assert.Contains("EditId: 7", site.Get("garraTec/module/link/edit.aspx?id=7"));
            Assert.Contains("EditId: 9", site.Get("garraTec/module/neilian/edit.aspx?id=9"));
            // The name is sent percent-encoded as UTF-8, and the page must show it decoded, so the
            // reply is matched against the Chinese text itself.
            Assert.Contains("model_id: 3, id: 5, name: 新闻", site.Get("garraTec/module/model/edit_field.aspx?model_id=3&id=5&name=%E6%96%B0%E9%97%BB"));
            Assert.Contains("model_id: 4, name: 新闻", site.Get("garraTec/module/model/list_field.aspx?model_id=4&name=%E6%96%B0%E9%97%BB"));
        }
    }
}
