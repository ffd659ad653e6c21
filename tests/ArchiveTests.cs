/*
 * Drives the site's template and plugin upload endpoints and its zip tool page over HTTP, then
 * checks the files they leave under the site root. All tests share the SiteFixture: Root maps site
 * paths to disk, and Get and Post send requests with a default client that passes the login
 * Anonymous is sent to. Zip builds archives in memory from name/text pairs, and Upload posts them
 * as the multipart "file" field. PostBack replays the zip tool's ASP.NET form from the last page
 * it received, so the page field carries panel state from one postback to the next within a test.
 * Tests work under upload/tmp and tmp, each with folder and archive names of its own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace SiteTests
{
    /// <summary>
    /// Template and plugin packages (api/template.aspx, api/plugin.aspx) and the zip tool page (AspxZip.aspx).
    /// </summary>
    [Collection("site")]
    public class ArchiveTests
    {
        /// <summary>
        /// Shared by every class in the "site" collection, so disk and database changes made here
        /// are visible to those tests too.
        /// </summary>
        private readonly SiteFixture site;
        /// <summary>
        /// Last HTML the zip tool returned. xUnit builds a new instance per test, so each test
        /// starts with null and its first PostBack fetches the page fresh.
        /// </summary>
        private string page;

        public ArchiveTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// For example, "upload/tmp/skinT.zip" becomes that file under the fixture's Root folder.
        /// </summary>
        private string InRoot(string path)
        {
            return Path.Combine(site.Root, path);
        }

        /// <summary>
        /// Arguments alternate entry name and entry text: Zip("a/x.txt", "hi") gives one entry
        /// "a/x.txt" holding the UTF-8 bytes of "hi". An odd count throws at i + 1. Names are
        /// stored exactly as given, including ones that start with "../".
        /// </summary>
        private static byte[] Zip(params string[] nameThenText)
        {
            MemoryStream buffer = new MemoryStream();
            // Disposing the ZipOutputStream writes the archive's central directory and closes the
            // MemoryStream. MemoryStream.ToArray still works after Close, which is why the buffer
            // is read only after the using block.
            using (ZipOutputStream zip = new ZipOutputStream(buffer))
            {
                for (int i = 0; i < nameThenText.Length; i += 2)
                {
                    zip.PutNextEntry(new ZipEntry(nameThenText[i]));
                    byte[] text = Encoding.UTF8.GetBytes(nameThenText[i + 1]);
                    zip.Write(text, 0, text.Length);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// The endpoints judge the type by fileName, so a ".aspx" name is refused whatever the
        /// bytes are. A null client means the fixture's default, logged-in one.
        /// </summary>
        private string Upload(string path, string fileName, byte[] zip, HttpClient client = null)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(zip), "file", fileName);
            return site.Post(path, form, client);
        }

        /// <summary>The zip tool's form as posted back from the page: its hidden fields, then the given fields.</summary>
        private static FormUrlEncodedContent FormOf(string page, string[] fields)
        {
            // Collects the ASP.NET hidden fields (names starting with two underscores, written as
            // name, id, value). The page needs them sent back to accept the postback as its own.
            Dictionary<string, string> form = Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            // Each field is "name=value", split at the first '=' so the value may itself contain
            // '='. A given field replaces the page's hidden value of the same name or adds a new
            // one. For example, "__EVENTTARGET=btnPanelAbout" acts as a click on that link button.
            foreach (string field in fields)
            {
                form[field.Split('=')[0]] = field.Substring(field.IndexOf('=') + 1);
            }
            return new FormUrlEncodedContent(form);
        }

        /// <summary>Posts the zip tool's form back from the last page.</summary>
        private string PostBack(params string[] fields)
        {
            // Only the first call in a test fetches the page. Later calls post from the previous
            // response, so a panel switch stays in effect for the next postback.
            page = page ?? site.Get("AspxZip.aspx");
            page = site.Post("AspxZip.aspx", FormOf(page, fields));
            // Text of whichever status label is shown, compress or decompress. It is empty when
            // neither is on the page, as on the About panel.
            return Regex.Match(page, "<span id=\"lbl(?:Compress|Decompress)Status\">(.*?)</span>").Groups[1].Value;
        }

        [Fact]
        public void TemplateUploadUnpacksUnderUploadTmp()
        {
            // The zip's folder layout is kept under upload/tmp, and the uploaded archive itself is
            // not left behind.
            Assert.Equal("result:'ok',erro:''", Upload("api/template.aspx?action=upload", "skinT.zip",
                Zip("skinT/index.html", "<p>skin</p>", "skinT/css/a.css", "p{}")));
            Assert.Equal("<p>skin</p>", File.ReadAllText(InRoot("upload/tmp/skinT/index.html")));
            Assert.Equal("p{}", File.ReadAllText(InRoot("upload/tmp/skinT/css/a.css")));
            Assert.False(File.Exists(InRoot("upload/tmp/skinT.zip")));

            // A post with no file part gets an error whose text starts with the runtime's
            // index-out-of-range message.
            string failed = site.Post("api/template.aspx?action=upload", new MultipartFormDataContent { { new StringContent("1"), "x" } });
            Assert.StartsWith("result:'err',erro:'Index was out of range", failed);
        }

        [Fact]
        public void PackagesAreZipArchivesAndABrokenOneIsReported()
        {
            // Both endpoints refuse a non-zip name before writing anything.
            Assert.Equal("result:'err',erro:'Invalid file type'", Upload("api/template.aspx?action=upload", "page.aspx", Encoding.UTF8.GetBytes("<%@ Page %>")));
            Assert.False(File.Exists(InRoot("upload/tmp/page.aspx")));
            Assert.Equal("result:'err',erro:'Invalid file type'", Upload("api/plugin.aspx?action=upload", "page.aspx", Encoding.UTF8.GetBytes("<%@ Page %>")));

            // A ".zip" name over bytes that are not an archive still gets an err reply, whatever
            // its message, and the bytes are not kept.
            Assert.StartsWith("result:'err',erro:'", Upload("api/plugin.aspx?action=upload", "broken.zip", Encoding.UTF8.GetBytes("no archive")));
            Assert.False(File.Exists(InRoot("upload/tmp/broken.zip")));
        }

        [Fact]
        public void PackagesAndTheZipToolNeedALogin()
        {
            // Anonymous callers get the login page path as the body instead of the JSON reply, and
            // neither target folder gets the package.
            byte[] zip = Zip("anonT/index.html", "x");
            Assert.Equal("/ccmsr/cc/login.aspx", Upload("api/template.aspx?action=upload", "anonT.zip", zip, site.Anonymous));
            Assert.Equal("/ccmsr/cc/login.aspx", Upload("api/plugin.aspx?action=upload", "anonT.zip", zip, site.Anonymous));
            Assert.False(Directory.Exists(InRoot("upload/tmp/anonT")));
            Assert.False(Directory.Exists(InRoot("tmp/anonT")));

            // The source folder exists on disk, so only the login check can stop the zip. The form
            // is taken from the page as the anonymous client sees it.
            Directory.CreateDirectory(InRoot("upload/tmp/anonsrc"));
            File.WriteAllText(InRoot("upload/tmp/anonsrc/a.txt"), "a");
            FormUrlEncodedContent form = FormOf(site.Get("AspxZip.aspx", site.Anonymous), new[] { "txtSrcDir=upload/tmp/anonsrc", "lstCmprLevel=9", "btnZipFiles=Zip" });
            Assert.StartsWith("/ccmsr/cc/login.aspx", site.Post("AspxZip.aspx", form, site.Anonymous));
            Assert.False(File.Exists(InRoot("upload/tmp/anonsrc.zip")));
        }

        [Fact]
        public void PluginUploadUnpacksIntoTmpAndUnzipRemovesItsLeftovers()
        {
            // Plugin packages unpack under tmp at the root, not under upload/tmp like templates.
            Assert.Equal("result:'ok',erro:''", Upload("api/plugin.aspx?action=upload", "plugT.zip", Zip("plugT/readme.txt", "plugin")));
            Assert.Equal("plugin", File.ReadAllText(InRoot("tmp/plugT/readme.txt")));
            Assert.False(File.Exists(InRoot("upload/tmp/plugT.zip")));

            // For unzip, a file path is deleted outright. A folder path loses only its tmp
            // subfolder; keep.txt beside it survives.
            File.WriteAllText(InRoot("upload/tmp/p1.zip"), "zip");
            Directory.CreateDirectory(InRoot("upload/tmp/p2/tmp"));
            File.WriteAllText(InRoot("upload/tmp/p2/tmp/t.txt"), "t");
            File.WriteAllText(InRoot("upload/tmp/p2/keep.txt"), "k");
            Assert.Equal("result:'ok',erro:''", site.Get("api/plugin.aspx?action=unzip&path=upload/tmp/p1.zip"));
            Assert.Equal("result:'ok',erro:''", site.Get("api/plugin.aspx?action=unzip&path=upload/tmp/p2"));
            Assert.False(File.Exists(InRoot("upload/tmp/p1.zip")));
            Assert.False(Directory.Exists(InRoot("upload/tmp/p2/tmp")));
            Assert.True(File.Exists(InRoot("upload/tmp/p2/keep.txt")));

            // A path ending in ".." is refused and upload/tmp itself survives.
            Assert.Equal("result:'err',erro:'Invalid path'", site.Get("api/plugin.aspx?action=unzip&path=upload/tmp/.."));
            Assert.True(Directory.Exists(InRoot("upload/tmp")));
        }

        [Fact]
        public void ZipToolSwitchesPanelsZipsAFolderAndUnzipsItBack()
        {
            // After the About click the zip panel is absent from the HTML, so a panel is rendered
            // only while selected.
            PostBack("__EVENTTARGET=btnPanelAbout");
            Assert.Contains("id=\"panelAbout\"", page);
            Assert.DoesNotContain("id=\"panelZip\"", page);
            Assert.Equal("Ready to unzip.", PostBack("__EVENTTARGET=btnPanelUnzip"));
            Assert.DoesNotContain("id=\"panelAbout\"", page);
            Assert.Equal("Ready to zip.", PostBack("__EVENTTARGET=btnPanelZip"));

            Directory.CreateDirectory(InRoot("upload/tmp/zsrc/sub"));
            File.WriteAllText(InRoot("upload/tmp/zsrc/a.txt"), "aaa");
            File.WriteAllText(InRoot("upload/tmp/zsrc/sub/b.txt"), "bbb");
            // totalDirs counts the source folder and its subfolder, giving 2. The archive is
            // written next to the source as zsrc.zip, and each entry is prefixed with the folder
            // name.
            string zipped = PostBack("txtSrcDir=upload/tmp/zsrc", "lstCmprLevel=9", "btnZipFiles=Zip");
            Assert.StartsWith("Zip totalDirs: 2.  Zip fileCount: 2.", zipped);
            using (ZipFile zip = new ZipFile(InRoot("upload/tmp/zsrc.zip")))
            {
                Assert.Equal(new[] { "zsrc/a.txt", "zsrc/sub/b.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }

            PostBack("__EVENTTARGET=btnPanelUnzip");
            // The status reports full disk paths under Root. Entries keep their zsrc prefix, so
            // files land in zout/zsrc.
            string unzipped = PostBack("txtArchivePath=upload/tmp/zsrc.zip", "txtExtractDir=upload/tmp/zout", "btnUnzip=Unzip");
            Assert.StartsWith("Extracted " + InRoot("upload/tmp/zsrc.zip") + " to " + InRoot("upload/tmp/zout") + ".  2 files", unzipped);
            Assert.Equal("aaa", File.ReadAllText(InRoot("upload/tmp/zout/zsrc/a.txt")));
            Assert.Equal("bbb", File.ReadAllText(InRoot("upload/tmp/zout/zsrc/sub/b.txt")));
        }

        [Fact]
        public void ZipToolReportsTheSizeOfTheFinishedArchive()
        {
            Directory.CreateDirectory(InRoot("upload/tmp/ssrc"));
            // Seeded random bytes barely compress, so the archive is a little over 300 KiB. The
            // page reports bytes / 1024 rounded: for example, 308000 bytes is 300.78, which shows
            // as "Zip size: 301Kb.".
            byte[] noise = new byte[300 * 1024];
            new System.Random(7).NextBytes(noise);
            File.WriteAllBytes(InRoot("upload/tmp/ssrc/noise.bin"), noise);
            string zipped = PostBack("txtSrcDir=upload/tmp/ssrc", "lstCmprLevel=9", "btnZipFiles=Zip");
            long size = (long)System.Math.Round(new FileInfo(InRoot("upload/tmp/ssrc.zip")).Length / 1024.0);
            Assert.Contains("Zip size: " + size + "Kb.", zipped);
        }

        [Fact]
        public void EntriesOutsideTheTargetFolderAreNotWritten()
        {
            // The second entry's "../" would resolve above the extraction folder. Both the
            // template upload and the zip tool write the first entry and skip that one.
            byte[] zip = Zip("good/ok.txt", "ok", "../evil.txt", "x");
            Upload("api/template.aspx?action=upload", "evil.zip", zip);
            Assert.Equal("ok", File.ReadAllText(InRoot("upload/tmp/good/ok.txt")));
            Assert.False(File.Exists(InRoot("upload/evil.txt")));

            File.WriteAllBytes(InRoot("upload/tmp/evil2.zip"), zip);
            PostBack("__EVENTTARGET=btnPanelUnzip");
            PostBack("txtArchivePath=upload/tmp/evil2.zip", "txtExtractDir=upload/tmp/ev", "btnUnzip=Unzip");
            Assert.Equal("ok", File.ReadAllText(InRoot("upload/tmp/ev/good/ok.txt")));
            Assert.False(File.Exists(InRoot("upload/tmp/evil.txt")));
        }

        [Fact]
        public void ZipToolRefusesWithoutOverwrite()
        {
            Directory.CreateDirectory(InRoot("upload/tmp/rsrc"));
            File.WriteAllText(InRoot("upload/tmp/rsrc/a.txt"), "a");
            File.WriteAllText(InRoot("upload/tmp/r.zip"), "old");
            // Checks run in this order: a missing source folder is reported first. An existing
            // archive at txtZippedAs is then left untouched until chkZipOverwrite=on is sent.
            Assert.Equal("Path does not exist.", PostBack("txtSrcDir=upload/tmp/none", "btnZipFiles=Zip"));
            Assert.Equal("Zip file exists. Check overwrite to replace.",
                PostBack("txtSrcDir=upload/tmp/rsrc", "txtZippedAs=upload/tmp/r.zip", "btnZipFiles=Zip"));
            Assert.Equal("old", File.ReadAllText(InRoot("upload/tmp/r.zip")));
            Assert.StartsWith("Zip totalDirs: 1.",
                PostBack("txtSrcDir=upload/tmp/rsrc", "txtZippedAs=upload/tmp/r.zip", "chkZipOverwrite=on", "btnZipFiles=Zip"));

            // Extraction likewise refuses an existing target folder without overwrite and writes
            // nothing into it.
            Directory.CreateDirectory(InRoot("upload/tmp/rout"));
            PostBack("__EVENTTARGET=btnPanelUnzip");
            Assert.Equal("Target directory exists. Check overwrite to extract.",
                PostBack("txtArchivePath=upload/tmp/r.zip", "txtExtractDir=upload/tmp/rout", "btnUnzip=Unzip"));
            Assert.False(File.Exists(InRoot("upload/tmp/rout/rsrc/a.txt")));
        }

        [Fact]
        public void ArchiveMadeWithAPasswordIsUnpackedWithIt()
        {
            Directory.CreateDirectory(InRoot("upload/tmp/psrc"));
            File.WriteAllText(InRoot("upload/tmp/psrc/secret.txt"), "hidden");
            // With the same password in both fields every entry is encrypted, which IsCrypted
            // shows. Extracting with that password gives back the plain text.
            PostBack("txtSrcDir=upload/tmp/psrc", "txtPassword=s3cret", "txtCfmPassword=s3cret", "btnZipFiles=Zip");
            using (ZipFile zip = new ZipFile(InRoot("upload/tmp/psrc.zip")))
            {
                Assert.True(zip[0].IsCrypted);
            }

            PostBack("__EVENTTARGET=btnPanelUnzip");
            PostBack("txtArchivePath=upload/tmp/psrc.zip", "txtExtractDir=upload/tmp/pout", "txtExtractPassword=s3cret", "btnUnzip=Unzip");
            Assert.Equal("hidden", File.ReadAllText(InRoot("upload/tmp/pout/psrc/secret.txt")));
        }
    }
}
