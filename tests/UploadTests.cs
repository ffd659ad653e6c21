/*
 * Tests uploads two ways. UploadTests posts to api/upload_ajax.ashx on the shared site, while
 * UploadEditorTests calls Core.UploadEditor in-process on its own copy of the web root. Picture
 * makes the images used by both classes and by UiEditorTests, with known colours at known places,
 * so pixels can be checked after a watermark or a crop. UploadEditorTests makes that copy the
 * process's current directory and reads each reply's url and path relative to it, restoring the
 * directory on Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SiteTests
{
    [Collection("site")]
    public class UploadTests
    {
        private readonly SiteFixture site;

        public UploadTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>A blue picture with an orange block over its middle half.</summary>
        public static byte[] Picture(int width, int height, string ext)
        {
            // The background is 40,120,200. The orange block starts a quarter in and is half the
            // size, so on 400 by 300 it covers x 100 to 299 and y 75 to 224.
            using (Bitmap picture = new Bitmap(width, height))
            using (MemoryStream output = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.FromArgb(40, 120, 200));
                    g.FillRectangle(Brushes.Orange, width / 4, height / 4, width / 2, height / 2);
                }
                // Any ext other than png, bmp or gif is saved as JPEG, which is lossy, so exact
                // pixel checks are made on PNG pictures only.
                picture.Save(output, ext == "png" ? ImageFormat.Png : ext == "bmp" ? ImageFormat.Bmp : ext == "gif" ? ImageFormat.Gif : ImageFormat.Jpeg);
                return output.ToArray();
            }
        }

        [Fact]
        public void BodyUploadSavesTheFileAndItsThumbnail()
        {
            byte[] jpg = Picture(400, 300, "jpg");
            // The raw body is the file and the query names it. In the reply, url is the saved
            // file, kept byte for byte, and path is the thumbnail.
            JObject reply = JObject.Parse(site.Post("api/upload_ajax.ashx?fileInput=a.jpg", new ByteArrayContent(jpg)));
            Assert.Equal(1, (int)reply["status"]);
            Assert.Equal(jpg, File.ReadAllBytes(Path.Combine(site.Root, (string)reply["url"])));
            using (Image thumb = Image.FromFile(Path.Combine(site.Root, (string)reply["path"])))
            {
                Assert.Equal(new Size(200, 150), thumb.Size);
            }
            // An empty body gets a plain-text message, not JSON.
            Assert.Equal("请选择要上传的文件！", site.Post("api/upload_ajax.ashx?fileInput=a.jpg", new ByteArrayContent(new byte[0])));
        }

        [Fact]
        public void UploadNeedsALogin()
        {
            // Without the login cookies the reply is just the login path.
            Assert.Equal("/ccmsr/cc/login.aspx", site.Post("api/upload_ajax.ashx?fileInput=a.jpg", new ByteArrayContent(Picture(40, 30, "jpg")), site.Anonymous));
        }

        [Fact]
        public void EditorUploadSavesTheFiledataPart()
        {
            byte[] png = Picture(120, 80, "png");
            MultipartFormDataContent form = new MultipartFormDataContent();
            // The editor action reads the part named Filedata. Its reply names the extension and
            // gives the same value for url and path.
            form.Add(new ByteArrayContent(png), "Filedata", "b.png");
            JObject reply = JObject.Parse(site.Post("api/upload_ajax.ashx?action=editorUpload", form));
            Assert.Equal("png", (string)reply["name"]);
            Assert.Equal((string)reply["url"], (string)reply["path"]);
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(site.Root, (string)reply["url"])));
        }
    }

    /// <summary>Core.UploadEditor on a copy of the web root as the current directory.</summary>
    public class UploadEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own copy. The before field is
        /// captured before the constructor changes the directory, so Dispose can restore it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "syvenex-upload-" + Guid.NewGuid().ToString("N"));
        private readonly string before = Directory.GetCurrentDirectory();

        public UploadEditorTests()
        {
            SiteFixture.CopyTree(Path.Combine(SiteFixture.RepoRoot(), "001_syveNex", "web"), root);
            Directory.SetCurrentDirectory(root);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(before);
            Directory.Delete(root, true);
        }

        private Bitmap Saved(string reply, string key)
        {
            // The bytes are read into memory first, so the Bitmap does not hold the file open.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(root, (string)JObject.Parse(reply)[key]))));
        }

        [Fact]
        public void RefusesOtherTypesAndFilesOverTheLimits()
        {
            UploadEditor upload = new UploadEditor();
            // The refusal text ends with the extension that was refused.
            Assert.Equal("璇烽€夋嫨涓婁紶宸插厑璁稿悗缂€鐨勫浘鐗囨垨鏂囦欢exe", upload.FileSaveAs(new byte[10], "a.exe", false, false));
            // 2048 KB plus one byte is over the limit for a .jpg but accepted for a .rar, whose
            // limit is 10240 KB, so images and other files have separate caps.
            Assert.Equal("File size exceeds the allowed limit", upload.FileSaveAs(new byte[2048 * 1024 + 1], "a.jpg", false, false));
            Assert.Equal(1, (int)JObject.Parse(upload.FileSaveAs(new byte[2048 * 1024 + 1], "a.rar", false, false))["status"]);
            Assert.Equal("File size exceeds the allowed limit", upload.FileSaveAs(new byte[10240 * 1024 + 1], "a.rar", false, false));
            // The name the file is saved under is the one checked.
            Assert.Equal("璇烽€夋嫨涓婁紶宸插厑璁稿悗缂€鐨勫浘鐗囨垨鏂囦欢aspx", upload.FileSaveAsUi(new byte[10], "a.jpg", "x.aspx", false, false));
            // Nothing may be written under today's date folder with the refused name.
            Assert.False(File.Exists(Path.Combine(root, "upfiles", DateTime.Now.ToString("yyyyMMdd"), "x.aspx")));
        }

        [Fact]
        public void ThumbnailFitsTheConfiguredBox()
        {
            UploadEditor upload = new UploadEditor();
            using (Bitmap wide = Saved(upload.FileSaveAs(Picture(400, 300, "jpg"), "a.jpg", true, false), "path"))
            using (Bitmap tall = Saved(upload.FileSaveAs(Picture(100, 500, "png"), "a.png", true, false), "path"))
            using (Bitmap small = Saved(upload.FileSaveAs(Picture(120, 80, "gif"), "a.gif", true, false), "path"))
            {
                // The ratio is kept within a 200 by 200 box: 400x300 scales by 0.5 to 200x150, and
                // 100x500 by 0.4 to 40x200. 120x80 already fits and keeps its size.
                Assert.Equal(new Size(200, 150), wide.Size);
                Assert.Equal(new Size(40, 200), tall.Size);
                Assert.Equal(new Size(120, 80), small.Size);
            }
        }

        [Fact]
        public void WatermarkOnlyWhenEnabledAndTheTypeAllows()
        {
            byte[] png = Picture(300, 200, "png");
            byte[] bmp = Picture(300, 200, "bmp");
            UploadEditor upload = new UploadEditor();
            // With isusewm still off, the PNG is stored unchanged even though the watermark flag
            // was passed.
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(root, (string)JObject.Parse(upload.FileSaveAs(png, "a.png", false, true))["url"])));
            upload.isusewm = 1;
            // With watermarks on, a BMP is still stored byte for byte, so BMP is not a type that
            // gets one.
            Assert.Equal(bmp, File.ReadAllBytes(Path.Combine(root, (string)JObject.Parse(upload.FileSaveAs(bmp, "a.bmp", false, true))["url"])));
            using (Bitmap marked = Saved(upload.FileSaveAs(png, "a.png", false, true), "url"))
            {
                // The corner keeps the background, while (250,198) was background in the source
                // but is now 200,30,30, so the mark sits at the bottom right.
                Assert.Equal(Color.FromArgb(40, 120, 200).ToArgb(), marked.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.FromArgb(200, 30, 30).ToArgb(), marked.GetPixel(250, 198).ToArgb());
            }
        }

        [Fact]
        public void CropSaveAsCutsASavedImageIntoANewFile()
        {
            UploadEditor upload = new UploadEditor();
            string url = (string)JObject.Parse(upload.FileSaveAs(Picture(400, 300, "png"), "a.png", false, false))["url"];
            // A full http address is refused with the same text RemoteSaveAs gives.
            Assert.Equal("Invalid remote file Uri", upload.CropSaveAs("http://127.0.0.1/a.png", 100, 100, 200, 100, 50, 50));
            // The cut goes to a new file with its own url. The result is 100 by 50, blue at its
            // top left and orange at its bottom right, so it straddles the edge of the orange
            // block.
            string reply = upload.CropSaveAs(url, 100, 100, 200, 100, 50, 50);
            Assert.NotEqual(url, (string)JObject.Parse(reply)["url"]);
            using (Bitmap crop = Saved(reply, "url"))
            {
                Assert.Equal(new Size(100, 50), crop.Size);
                Assert.Equal(Color.FromArgb(40, 120, 200).ToArgb(), crop.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Orange.ToArgb(), crop.GetPixel(97, 47).ToArgb());
            }
        }

        [Fact]
        public void RemoteSaveAsRefusesLocalAndPrivateAddresses()
        {
            // Loopback, localhost and one address from each of the three private IPv4 ranges must
            // all be refused.
            foreach (string uri in new[] { "http://127.0.0.1/a.jpg", "http://localhost/a.jpg", "http://192.168.1.10/a.jpg", "http://10.1.2.3/a.jpg", "http://172.20.0.1/a.jpg" })
            {
                Assert.Equal("Invalid remote file Uri", new UploadEditor().RemoteSaveAs(uri));
            }
        }

        private static byte[] Picture(int width, int height, string ext)
        {
            // Forwards to UploadTests.Picture so the tests here can call it unqualified.
            return UploadTests.Picture(width, height, ext);
        }
    }
}
