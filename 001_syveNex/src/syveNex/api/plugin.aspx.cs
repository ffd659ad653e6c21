/*
 * Handles two actions for logged-in users, chosen by the action request value. Upload saves a
 * posted zip package, extracts it and removes the archive. Unzip deletes a named file and its tmp
 * subfolder under upload/tmp/. Both actions write a result:'...',erro:'...' pair and end the
 * response, with any exception message placed in erro. A failed login check gets an empty ended
 * response, and an unknown action returns without writing anything.
 */
using System;
using System.IO;
using System.Web;

namespace syveNex.api
{
    public class plugin : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                Response.End();
                return;
            }
            var action = Common.KRequest.GetString("action");
            if (action == "upload")
            {
                Action_upload();
                return;
            }
            if (action == "unzip")
            {
                Action_unzip();
                return;
            }
            return;
        }

        private void Action_upload()
        {
            var result = "ok";
            var erro = "";


            try
            {
                // Only the first posted file is used; if none was posted, this index throws and
                // the catch reports err.
                var file = Request.Files[0];
                var saveName = Path.GetFileName(Request.Files[0].FileName);
                // A package is a zip archive; no other file is saved.
                if (!saveName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid file type");
                }

                // The archive is saved under upload/tmp/, but it is extracted into the site-root
                // tmp folder mapped below.
                var savePath = Common.Utils.GetMapPath("upload/tmp/") + saveName;
                file.SaveAs(savePath);
                var zip = new Common.ArchiveExtractor();
                var exPath = Server.MapPath("/tmp");
                try
                {
                    zip.Extract(exPath, savePath, "");
                }
                finally
                {
                    // The finally block removes the saved archive whether or not extraction
                    // succeeds, so only the extracted contents remain.
                    File.Delete(savePath);
                }
            }
            catch (Exception ex)
            {
                result = "err";
                erro = ex.Message.ToString();
            }


            Response.Write("result:'" + result + "',");
            Response.Write("erro:'" + erro + "'");
            Response.End();
        }

        private void Action_unzip()
        {
            string[] pathArr;
            string savePath = "", dirPath = "", path = Common.KRequest.GetString("path");
            pathArr = path.Split('/');
            // The third slash-separated segment of path names the target. For example, x/y/pkg/z
            // gives pkg, which maps to upload/tmp/pkg and upload/tmp/pkg/tmp.
            savePath = Common.Utils.GetMapPath("upload/tmp/" + pathArr[2]);
            dirPath = Common.Utils.GetMapPath("upload/tmp/" + pathArr[2] + "/tmp");
            var result = "ok";
            var erro = "";


            try
            {
                var baseDir = Common.Utils.GetMapPath("upload/tmp/");
                // Both mapped targets must resolve under upload/tmp/ before anything is deleted,
                // so segments such as .. cannot lead outside it.
                if (!IsInsideFolder(baseDir, savePath) || !IsInsideFolder(baseDir, dirPath))
                {
                    throw new ArgumentException("Invalid path");
                }
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                if (Directory.Exists(dirPath))
                {
                    Common.Utils.DelectDir(dirPath);
                }
            }
            catch (Exception ex)
            {
                result = "err";
                erro = ex.Message.ToString();
            }


            Response.Write("result:'" + result + "',");
            Response.Write("erro:'" + erro + "'");
            Response.End();
        }

        /// <summary>
        /// Resolves both paths to full form and compares them, ignoring case, against the base with
        /// exactly one trailing separator. This keeps a sibling such as upload/tmpx from passing as
        /// inside upload/tmp.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
