/*
 * Tests the api/ui.ashx in-page editor. addKeyword writes one column of one row chosen by mode, id
 * and key. addDIY writes a template file, and uploadimage stores a picture and its address. Each
 * reply is a single-quoted state object, and each test reads the site's SQLite database directly
 * with Scalar to see what was written. Anonymous calls must get the login path and leave the data
 * unchanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Http;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class UiEditorTests
    {
        private readonly SiteFixture site;

        public UiEditorTests(SiteFixture site)
        {
            this.site = site;
        }

        private object Scalar(string sql)
        {
            // Opens a new connection to the fixture's copy of the database for each query.
            // ExecuteScalar gives the first column of the first row, or null when no row comes
            // back, as for an insert.
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(site.Root, "App_Data", "site.db")))
            {
                db.Open();
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void AddKeywordSetsOneColumnOfTheRowAndRefusesOddKeys()
        {
            // The title key strips the <b> tags and echoes the stored text as state. The content
            // key below keeps its markup and answers a fixed success text.
            Assert.Equal("{'state':'新公司'}", site.Get("api/ui.ashx?event_type=addKeyword&mode=company&id=1&key=title&content=%3Cb%3E新公司%3C/b%3E"));
            Assert.Equal("新公司", Scalar("select title from companyinfo where id=1"));
            Assert.Equal("{'state':'添加成功'}", site.Get("api/ui.ashx?event_type=addKeyword&mode=company&id=1&key=content&content=%3Cp%3Ex%3C/p%3E"));
            Assert.Equal("<p>x</p>", Scalar("select content from companyinfo where id=1"));
            // A key holding = and a comma could name more than one column. It is refused, and
            // content keeps its earlier value.
            Assert.Equal("{'state':'添加失败'}", site.Get("api/ui.ashx?event_type=addKeyword&mode=company&id=1&key=title%3D1,content&content=y"));
            Assert.Equal("<p>x</p>", Scalar("select content from companyinfo where id=1"));
        }

        [Fact]
        public void TheEditorNeedsALogin()
        {
            string title = (string)Scalar("select title from companyinfo where id=1");
            Assert.Equal("/ccmsr/cc/login.aspx", site.Get("api/ui.ashx?event_type=addKeyword&mode=company&id=1&key=title&content=匿名", site.Anonymous));
            Assert.Equal(title, Scalar("select title from companyinfo where id=1"));
        }

        [Fact]
        public void AddKeywordLeavesOtherRowsAndRefreshesTheCacheFiles()
        {
            // Row 2 is added beside the row planinfo already holds, so the check below shows that
            // only row 2 changed.
            Scalar("insert into planinfo (id, title) values (2, '方案二')");
            Assert.Equal("{'state':'方案改'}", site.Get("api/ui.ashx?event_type=addKeyword&mode=plan&id=2&key=title&content=方案改"));
            // Config is read below without a where clause, so it has one row, and its field3 is
            // the one set.
            Assert.Equal("{'state':'热线'}", site.Get("api/ui.ashx?event_type=addKeyword&mode=config&id=0&key=field3&content=热线"));
            Assert.Equal("热线", Scalar("select field3 from config"));
            Assert.Equal("方案一,方案改", Scalar("select group_concat(title) from (select title from planinfo order by id)"));
            // The edit also writes cache_config.ashx in the web root as JSON, where field3 shows
            // up under alias3 and color_rgb holds three decimal numbers joined by commas.
            JObject cached = JObject.Parse(File.ReadAllText(Path.Combine(site.Root, "cache_config.ashx")));
            Assert.Equal("热线", (string)cached["alias3"]);
            Assert.Equal("51,102,153", (string)cached["color_rgb"]);
        }

        [Fact]
        public void AddDiySavesTheTemplateWithLabelTags()
        {
            string html = "<div><span class=\"t\" data-label=\"title\">T</span><p>keep</p></div>";
            Assert.Equal("{'state':'添加成功'}", site.Post("api/ui.ashx?event_type=addDIY&id=pc_about", new FormUrlEncodedContent(new Dictionary<string, string> { { "content", html } })));
            // The opening tag of the element with data-label="title" becomes {label:title}. Its
            // closing </span> stays, and the rest of the markup is kept.
            Assert.Equal("<div>{label:title}T</span><p>keep</p></div>", File.ReadAllText(Path.Combine(site.Root, "templates", "pc_about.html")));
            // An id with ../ must be refused, and no file may be written one folder up.
            Assert.Equal("{'state':'添加失败'}", site.Get("api/ui.ashx?event_type=addDIY&id=../pc_out&content=x"));
            Assert.False(File.Exists(Path.Combine(site.Root, "pc_out.html")));
        }

        [Fact]
        public void UploadImageStoresTheSavedFilesAddress()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(UploadTests.Picture(400, 300, "jpg")), "file", "a.jpg");
            // State carries the saved address, rooted at the web root, and the same address must
            // be stored in manuinfo.image for id 1.
            string address = JObject.Parse(site.Post("api/ui.ashx?event_type=uploadimage&mode=manu&id=1&key=image&thumb=1", form))["state"].ToString();
            Assert.Equal(address, Scalar("select image from manuinfo where id=1"));
            // The thumbnail sits in the same folder with thumb_ before the file name; 400 by 300
            // becomes 200 by 150.
            using (Image saved = Image.FromFile(site.Root + address))
            using (Image thumb = Image.FromFile(site.Root + address.Substring(0, address.LastIndexOf('/') + 1) + "thumb_" + Path.GetFileName(address)))
            {
                Assert.Equal(new Size(400, 300), saved.Size);
                Assert.Equal(new Size(200, 150), thumb.Size);
            }
            // A request without a file part gets its own message.
            Assert.Equal("{'state':'请选择文件!'}", site.Get("api/ui.ashx?event_type=uploadimage&mode=manu&id=1&key=image"));
            form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[10]), "file", "a.exe");
            // An .exe part is refused, and the stored address stays the one from the first upload.
            Assert.Equal("{'state':'添加失败'}", site.Post("api/ui.ashx?event_type=uploadimage&mode=manu&id=1&key=image", form));
            Assert.Equal(address, Scalar("select image from manuinfo where id=1"));
        }
    }
}
