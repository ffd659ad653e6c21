/*
 * Checks that the iframe on qq/index.aspx takes its source from the QHHelperKey appSetting in the
 * site's web.config, followed directly by the fixed chat address with no separator. The key is
 * read from the deployed web.config, so the test follows whatever value is configured.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class ChatPageTests
    {
        private readonly SiteFixture site;

        public ChatPageTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void TheFrameOpensTheSettingFollowedByTheChatAddress()
        {
            string key = XDocument.Load(Path.Combine(site.Root, "web.config")).Descendants("add")
                .Single(a => (string)a.Attribute("key") == "QHHelperKey").Attribute("value").Value;
            Match frame = Regex.Match(site.Get("qq/index.aspx"), "<iframe id=\"Iframe1\"[^>]* src=\"([^\"]*)\"");
            Assert.Equal(key + "http://open.qiao.baidu.com/chatlink/uuid/YOUR_CHAT_UUID/site/YOUR_SITE_ID/online/url", frame.Groups[1].Value);
        }
    }
}
