/*
 * Handles file uploads for logged-in users, picking a path from the "action" parameter.
 * "ajaxFileUpload" returns with nothing written, "editorUpload" reads a multipart file field, and
 * anything else treats the raw request body as the file. Both upload paths load the site
 * configuration to decide on watermarking, save the bytes through UploadEditor.FileSaveAs, and
 * optionally delete an older file named by "filename". They then write the save message as the
 * response.
 */
using System.Web;
using Common;
using Core;

namespace syveNex.api
{
    public class upload_ajax : IHttpHandler
    {



        public void ProcessRequest(HttpContext context)
        {
            // A request that fails the login check ends with an empty response.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string action = KRequest.GetString("action");
            if (action == "ajaxFileUpload")
            {
                return;
            }
            else if (action == "editorUpload")
            {
                editorUpload(context);
            }
            else
            {
                // A missing or unknown action also falls through to the raw-body upload.
                fileUpload(context);
            }

            
        }



        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler for each request.
                return false;
            }
        }
        private void fileUpload(HttpContext context)
        {   
            model.basic_order config = new bll.basic_order().loadConfig();
            string msg;
            string fileInput = KRequest.GetString("fileInput");
            string filename = KRequest.GetString("filename");
            // The whole request body is taken as the file content, while its name comes from the
            // fileInput parameter.
            byte[] fileBuffer = Common.FileHelper.ConvertStreamToByteBuffer(context.Request.InputStream);
            bool isWatermark = false;
            bool isBlank = true;//加白框
            // Watermarking is on if the config sets isusewm to 1 or the query has iswater=1, and
            // the query can never turn it off.
            if (config.isusewm == 1)
            {
                isWatermark = true;
            }
            if (KRequest.GetQueryString("iswater") == "1")
            {
                isWatermark = true;
            }
            if (KRequest.GetQueryString("isblank") == "1")
            {
                isBlank = true;
            }
            if (fileBuffer.Length == 0)
            {
                context.Response.Write("请选择要上传的文件！");
                return;
            }

            UploadEditor upload = new UploadEditor();
            msg = upload.FileSaveAs(fileBuffer, fileInput, isBlank, isWatermark);
            if (!string.IsNullOrEmpty(filename))
            {
                // The old file is deleted after the save call, whatever message that call
                // returned.
                upload.DeleteFile(filename);
            }
            context.Response.Write(msg);
            context.Response.End();
        }

        private void editorUpload(HttpContext context)
        {
            model.basic_order config = new bll.basic_order().loadConfig();
            var file = context.Request.Files["Filedata"];
            string fileInput = file == null ? "" : file.FileName;
            // A missing "Filedata" part yields an empty name and buffer, so the length check below
            // answers with the prompt.
            byte[] fileBuffer = file == null ? new byte[0] : Common.FileHelper.ConvertStreamToByteBuffer(file.InputStream);
            bool isBlank = false;  //超出指定大小，是否加白边
            bool isWatermark = false;
            if (config.isusewm == 1)
            {
                isWatermark = true;
            }
            if (KRequest.GetQueryString("iswater") == "1")
            {
                isWatermark = true;
            }
            // Here isBlank starts false, so only isblank=1 in the query turns white borders on.
            if (KRequest.GetQueryString("isblank") == "1")
            {
                isBlank = true;
            }
            if (fileBuffer.Length == 0)
            {
                context.Response.Write("请选择要上传的文件！");
                return;
            }
            
            UploadEditor upload = new UploadEditor();

            string filename = KRequest.GetString("filename");
            string msg = upload.FileSaveAs(fileBuffer, fileInput, isBlank, isWatermark);
            if (!string.IsNullOrEmpty(filename))
            {
                upload.DeleteFile(filename);
            }
            context.Response.Write(msg);
            context.Response.End();
        }
    }
}
