/*
 * Accepts a zip template package from a logged-in user, extracts it into /upload/tmp/ and then
 * deletes the uploaded archive. The outcome is written as a result:'...',erro:'...' pair, with any
 * exception message in erro; a failed login check ends the response empty.
 */
using System;
using System.IO;
using System.Web;

namespace syveNex.api
{
    public class template : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                Response.End();
                return;
            }
            string action = Common.KRequest.GetString("action");
            if (action == "upload")
            {
                Action_upload();
                return;
            }
        }

        private void Action_upload()
        {
            var result = "ok";
            var erro = "";

            try
            {
                // Only the first posted file is read; a missing file throws here and is reported
                // as err.
                var file = Request.Files[0];

                // 保存文件名
                var saveName = Path.GetFileName(Request.Files[0].FileName);
                // A template package is a zip archive; no other file is saved.
                if (!saveName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid file type");
                }

                // 保存目录
                var savePath = Common.Utils.GetMapPath("/upload/tmp/") + saveName;
                file.SaveAs(savePath);

                // ===== 解压文件 =====
                var zip = new Common.ArchiveExtractor();
                // This is the same virtual path the archive was saved under, so the extracted
                // entries sit beside it until the finally block deletes it.
                var exPath = Server.MapPath("/upload/tmp/");
                try
                {
                    zip.Extract(exPath, savePath, "");
                }
                finally
                {
                    // 删除临时压缩文件
                    File.Delete(savePath);
                }
            }
            catch (Exception ex)
            {
                result = "err";
                erro = ex.Message.ToString();
            }

            // The reply has no surrounding braces, and the error message is placed between the
            // quotes unchanged.
            Response.Write("result:'" + result + "',");
            Response.Write("erro:'" + erro + "'");
            Response.End();
        }

    }
}
