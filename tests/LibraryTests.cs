/*
 * Calls Common library helpers on files, tables and images made in the test. Most tests run inside
 * a TempRoot whose Dir stands for the site root, so helpers that map site paths read and write
 * there. Cache entries are process-wide, so tests that fill a key remove it again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Common;
using Xunit;

namespace SiteTests
{
    /// <summary>Public calls of the Common library that no page reaches, called on input made here.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// Files shipped in the repository's web folder, such as the orderjson settings.
        /// </summary>
        private static string SiteFile(string name)
        {
            return Path.Combine(SiteFixture.RepoRoot(), "001_syveNex", "web", name);
        }

        [Fact]
        public void SerializationHelperSavesLoadsAndReadsSettings()
        {
            using (TempRoot root = new TempRoot())
            {
                string file = Path.Combine(root.Dir, "order.xml");
                // Save and Load round-trip the object through a file. Loadjson reads JSON from a
                // file, and Loadjsonk parses a JSON string.
                SerializationHelper.Save(new model.basic_order { title = "标题", wmwidth = 90 }, file);
                model.basic_order loaded = (model.basic_order)SerializationHelper.Load(typeof(model.basic_order), file);
                Assert.Equal("标题", loaded.title);
                Assert.Equal(90, loaded.wmwidth);

                Assert.Equal("Demo site", ((model.basic_order)SerializationHelper.Loadjson(SiteFile("orderjson"))).title);
                Assert.Equal("k", ((model.basic_order)SerializationHelper.Loadjsonk("{\"title\":\"k\"}")).title);
            }
        }

        [Fact]
        public void XmlHelperEditsAndReadsFiles()
        {
            using (TempRoot root = new TempRoot())
            {
                string file = Path.Combine(root.Dir, "a.xml");
                string other = Path.Combine(root.Dir, "b.xml");
                File.WriteAllText(file, "<categorys><category title=\"news\"><article aid=\"1\">old</article></category></categorys>");
                File.WriteAllText(other, "<modules><module>member</module><module>shop</module></modules>");

                XmlDocument node = new XmlDocument();
                node.LoadXml("<category title=\"ad\" />");
                Assert.True(XmlHelper.AppendChild(file, "/categorys", node.DocumentElement));
                // This overload copies the /modules children of b.xml under the matched category
                // in a.xml. That is why that category's text later reads membershop.
                Assert.True(XmlHelper.AppendChild(other, "/modules", file, "/categorys/category[@title='ad']"));
                Assert.True(XmlHelper.UpdateNodeInnerText(file, "/categorys/category[@title='news']/article[@aid=1]", "new"));

                XmlDocument doc = XmlHelper.LoadXmlDoc(file);
                Assert.Equal("new", doc.SelectSingleNode("//article").InnerText);
                Assert.Equal("membershop", doc.SelectSingleNode("/categorys/category[@title='ad']").InnerText);
                Assert.Equal(2, XmlHelper.ReadNodes(other, "/modules").Count);
                // a.xml's root now holds two categories: news and the appended ad.
                Assert.Equal(2, XmlHelper.ReadNodes(file, "/categorys").Count);
                Assert.Equal("<![CDATA[a<b]]>", XmlHelper.GetCData("a<b"));
            }
        }

        [Fact]
        public void RssBuilderWritesTheFeedFile()
        {
            using (TempRoot root = new TempRoot())
            {
                // Sets up the request BuildRSS maps "rss.xml" through, so the feed lands in Dir.
                // The item link is the base URL, the id and the link joined by '/'.
                root.Request();
                DataTable items = new DataTable();
                foreach (string column in new[] { "id", "link", "title", "description", "AddTime" })
                {
                    items.Columns.Add(column);
                }
                items.Rows.Add("7", "a", "新闻", "first", "2024-01-02");

                Assert.True(new RssBuilder().BuildRSS("http://example.com", "rss.xml", "Feed", "About", items));
                XmlDocument feed = new XmlDocument();
                feed.Load(Path.Combine(root.Dir, "rss.xml"));
                Assert.Equal("Feed", feed.SelectSingleNode("/rss/channel/title").InnerText);
                Assert.Equal("新闻", feed.SelectSingleNode("/rss/channel/item/title").InnerText);
                Assert.Equal("http://example.com/7/a", feed.SelectSingleNode("/rss/channel/item/link").InnerText);
                // RFC 1123, as RSS readers parse it.
                string published = feed.SelectSingleNode("/rss/channel/item/pubDate").InnerText;
                Assert.EndsWith(" GMT", published);
                Assert.Equal(new DateTime(2024, 1, 2), DateTime.Parse(published));
            }
        }

        /// <summary>
        /// Writes a solid-colour PNG of the given size.
        /// </summary>
        private static void Fill(string file, int width, int height, Color color)
        {
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(color);
                image.Save(file, ImageFormat.Png);
            }
        }

        [Fact]
        public void WaterMarkAddsTheImageToPicturesLargeEnough()
        {
            using (TempRoot root = new TempRoot())
            {
                Directory.CreateDirectory(Path.Combine(root.Dir, "upload"));
                string picture = Path.Combine(root.Dir, "upload", "pic.png");
                string small = Path.Combine(root.Dir, "upload", "small.png");
                string mark = Path.Combine(root.Dir, "mark.png");
                // The picture is 120x40, small is 60x20 and the mark is 30x10.
                Fill(picture, 120, 40, Color.Blue);
                Fill(small, 60, 20, Color.Blue);
                Fill(mark, 30, 10, Color.Red);
                byte[] before = File.ReadAllBytes(picture);
                byte[] smallBefore = File.ReadAllBytes(small);

                // This overload puts the watermark where format says.
                Assert.True(new WaterMark().AddImagePath("/upload/pic.png", mark, "bottomRight", 0.5));
                // bottomRight puts the mark over x 90 to 119 and y 30 to 39, so (105, 35) is red
                // while (15, 5) stays blue. The file is read through a MemoryStream so the Bitmap
                // holds no lock and the file can be rewritten below.
                using (Bitmap result = new Bitmap(new MemoryStream(File.ReadAllBytes(picture))))
                {
                    Assert.Equal(Color.Red.ToArgb(), result.GetPixel(105, 35).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(15, 5).ToArgb());
                }
                // A picture that does not exist gives false.
                Assert.False(new WaterMark().AddImagePath("/upload/none.png", mark, "center", 0.5));
                File.WriteAllBytes(picture, before);

                // Without a format the mark goes to the top-left corner instead.
                Assert.True(new WaterMark().AddImagePath("/upload/pic.png", mark, 0.5));
                using (Bitmap result = new Bitmap(new MemoryStream(File.ReadAllBytes(picture))))
                {
                    Assert.Equal(Color.Red.ToArgb(), result.GetPixel(15, 5).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(100, 30).ToArgb());
                }
                // A picture this small still gives true but is left byte-for-byte unchanged.
                Assert.True(new WaterMark().AddImagePath("/upload/small.png", mark, 0.5));
                Assert.Equal(smallBefore, File.ReadAllBytes(small));
            }
        }

        [Fact]
        public void CachetodtReadsWhatWritecacheWrote()
        {
            using (TempRoot root = new TempRoot())
            {
                DataTable table = new DataTable();
                table.Columns.Add("id", typeof(int));
                table.Columns.Add("catname");
                table.Rows.Add(3, "新闻");
                string json = JsonHelper.DataTableToJSON(table);

                // writecache writes the JSON to "name.ashx" under the root, and cachetodt turns
                // the cached text back into a table.
                Utils.writecache("test_category", json);
                Assert.Equal(json, File.ReadAllText(Path.Combine(root.Dir, "test_category.ashx")));
                Assert.Equal("新闻", syveNex.Core.DataCache.cachetodt("test_category").Rows[0]["catname"]);
                // Without the cache entry the file is read and cached again.
                CacheHelper.RemoveCache("test_category");
                // The second read parses the file again, and the integer id comes back as a long.
                Assert.Equal(3L, syveNex.Core.DataCache.cachetodt("test_category").Rows[0]["id"]);
                Assert.Equal(json, CacheHelper.Get("test_category"));
                CacheHelper.RemoveCache("test_category");
            }
        }

        [Fact]
        public void LoadConfigServesTheSettingsFromTheCacheAfterTheFirstRead()
        {
            using (TempRoot root = new TempRoot())
            {
                // Clearing the key first makes the first load read the copied file. Deleting the
                // file then shows the second load comes from the cache as the same instance.
                CacheHelper.RemoveCache(CacheKey.order_config);
                File.Copy(SiteFile("orderjson"), Path.Combine(root.Dir, "orderjson"));
                model.basic_order first = new bll.basic_order().loadConfig();
                Assert.Equal("Demo site", first.title);
                File.Delete(Path.Combine(root.Dir, "orderjson"));
                Assert.Same(first, new bll.basic_order().loadConfig());
                CacheHelper.RemoveCache(CacheKey.order_config);
            }
        }
    }
}
