/*
 * Checks the robots.txt editor of the admin area. The page must show the file's current text
 * HTML-encoded, and a form post must replace the file with exactly the posted text. Submit replays
 * the page's hidden fields so the post is taken as a postback of that page.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class RobotsAdminTests
    {
        private const string Page = "robots/admin/index.aspx";
        private readonly SiteFixture site;

        public RobotsAdminTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void TheEditorShowsRobotsTxtAndWritesThePostedTextBackWhole()
        {
            string robots = Path.Combine(site.Root, "robots.txt");
            Assert.Contains(WebUtility.HtmlEncode(File.ReadAllText(robots)), site.Get(Page));
            string longer = "User-agent: *\nDisallow: /api/\nDisallow: /upload/tmp/\n# 后台";
            // A longer text is written first and a shorter one second, so a file overwritten
            // without being cut to the new length would not match.
            Submit(longer);
            Assert.Equal(longer, File.ReadAllText(robots));
            Submit("User-agent: *");
            Assert.Equal("User-agent: *", File.ReadAllText(robots));
        }

        private void Submit(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Only hidden inputs whose attributes come in the order type, name, id, value are
            // picked up, and their values are HTML-decoded before being sent back.
            foreach (Match hidden in Regex.Matches(site.Get(Page), "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            }
            form["txtContent"] = text;
            form["btnSubmit"] = "Save";
            site.Post(Page, new FormUrlEncodedContent(form));
        }
    }
}
