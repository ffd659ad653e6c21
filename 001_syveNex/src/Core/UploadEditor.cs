/*
 * Stores uploaded bytes under a date-named folder of the site and returns a small JSON string
 * describing the saved file. It also saves images fetched from other hosts or cropped from
 * existing files. All entry points share one pipeline: check the extension against a deny list and
 * then an allow list, check the size limit, optionally make a thumbnail, optionally watermark,
 * create the folder, and write the file. The limits and watermark settings are copied from the
 * stored configuration when the object is built and are read by every later call. Validation
 * failures return plain message strings, while unexpected exceptions inside the save methods
 * return a JSON error object with code 1.
 */
using System;
using model;
using bll;
using Common;
namespace Core
{
    /// <summary>
    /// ?涓婁紶绫?
    /// </summary>
    public class UploadEditor
    {

        /// <summary>
        /// Configuration loaded once in the constructor; the public fields below are copied from
        /// it, so changing sysConfig afterwards does not affect them.
        /// </summary>
        public model.basic_order sysConfig;
        /// <summary>
        /// Thumbnail box in pixels; a thumbnail is only made when both this and ImageMaxHeight are
        /// above zero.
        /// </summary>
        public int ImageMaxWidth;
        public int ImageMaxHeight;
        public int watermarktransparency;
        public int wtposiation;
        public int wtquality;
        /// <summary>
        /// Comma-separated allow list, joined with videoextension in IsFileType; entries are
        /// compared without regard to case.
        /// </summary>
        public string fileextension;
        public string videoextension;
        /// <summary>
        /// Size limits in kilobytes, compared against byte counts times 1024 in IsAllowedSize; zero
        /// or a negative value means no limit.
        /// </summary>
        public int imagesize;
        public int attachsize;
        /// <summary>
        /// Any value above zero turns watermarking on in IsWatermarkFile; zero turns it off even
        /// when a caller asks for a watermark.
        /// </summary>
        public int isusewm;
        public string watermark;
        /// <summary>
        /// Passed to GetUpLoadPath by both save methods; callers set it before saving.
        /// </summary>
        public int order_id;

        public UploadEditor()
        {
            // Every new instance reads the configuration again, so settings changed there take
            // effect for the next instance.
            sysConfig = new bll.basic_order().loadConfig();
            ImageMaxWidth = sysConfig.swidth;
            ImageMaxHeight = sysConfig.sheight;
            watermarktransparency = sysConfig.wtpellucidity;
            wtposiation = sysConfig.wtposiation;
            wtquality = sysConfig.wtquality;
            fileextension = "jpg,jpeg,gif,bmp,png,doc,xls,swf,xlsx,docx,rar";
            videoextension = "flv,mp4,wmv,wav,mp3,mp3pro,rm,ogg,avi,mpg,asx,asf,swf";
            imagesize = Convert.ToInt32(sysConfig.imagesize);
            attachsize = Convert.ToInt32(sysConfig.attachsize);
            isusewm = Convert.ToInt32(sysConfig.isusewm);
            watermark = sysConfig.watermark;
        }
        /// <summary>
        /// 涓婁紶鏂囦欢淇濆瓨
        /// </summary>
        /// <param name="byteData">鐢ㄤ簬涓婁紶???</param>
        /// <param name="fileName">涓婁紶鏂囦欢鍚?</param>
        /// <param name="isThumbnail">鏄惁瑕佺敓鎴愮缉?</param>
        /// <param name="isWater">鏄惁瑕佸姞姘村嵃</param>
        /// <returns></returns>

        public string FileSaveAs(byte[] byteData, string fileName, bool isThumbnail, bool isWater)
        {
            string strResult;
            try
            {
                // Only the text after the last dot of the incoming name is kept; a name without a
                // dot yields an empty extension, which IsFileType then rejects.
                string extension = System.IO.Path.GetExtension(fileName).Trim('.');
                string newFileName, newThumbnailFileName, upLoadPath, fullUpLoadPath, newFilePath, newThumbnailPath;
                byte[] thumbData;
                // The stored name is a fresh random code plus the original extension, so the
                // caller's name never reaches the disk and two uploads of the same file do not
                // collide.
                newFileName = Common.Utils.GetRamCodemd5() + "." + extension;
                newThumbnailFileName = "thumb_" + newFileName;
                upLoadPath = GetUpLoadPath(order_id);
                // upLoadPath is the site-relative form returned in the JSON, and fullUpLoadPath is
                // the mapped disk folder used for writing.
                fullUpLoadPath = Common.Utils.GetMapPath(upLoadPath);
                newFilePath = upLoadPath + newFileName;
                newThumbnailPath = upLoadPath + newThumbnailFileName;
                thumbData = null;
                if (byteData == null)
                {
                    strResult = "璇烽€夋嫨闇€鏌ヨ鐨勬枃浠?";
                    return strResult;
                }
                if (!IsFileType(extension))
                {
                    strResult = "璇烽€夋嫨涓婁紶宸插厑璁稿悗缂€鐨勫浘鐗囨垨鏂囦欢" + extension;
                    return strResult;
                }
                if (!IsAllowedSize(extension, byteData.Length))
                {
                    strResult = "File size exceeds the allowed limit";
                    return strResult;
                }
                // The thumbnail is made from the bytes before watermarking, so a thumbnail never
                // carries the watermark.
                if (IsImage(extension) && isThumbnail && ImageMaxWidth > 0 && ImageMaxHeight > 0)
                {
                    thumbData = Thumbnail.MakeThumbnailImage(byteData, extension, ImageMaxWidth, ImageMaxHeight, "FITZOOM");
                }
                else
                {
                    // When no thumbnail is made, the "path" field in the result points at the main
                    // file, so callers can always use it.
                    newThumbnailPath = newFilePath;
                }
                if (IsWatermarkFile(extension) && isWater)
                {
                    // The watermark replaces byteData, so the saved file and the "size" value both
                    // reflect the watermarked bytes.
                    byteData = WaterMark.AddImageSignPic(byteData, extension, watermark, wtposiation, wtquality, watermarktransparency);
                }
                // The folder is only created after every check has passed, so rejected uploads
                // leave no empty folders.
                if (!System.IO.Directory.Exists(fullUpLoadPath))
                {
                    System.IO.Directory.CreateDirectory(fullUpLoadPath);
                }
                //淇濆瓨鍘熷浘
                FileHelper.SaveFile(byteData, fullUpLoadPath + newFileName);
                if (thumbData != null)
                {
                    FileHelper.SaveFile(thumbData, fullUpLoadPath + newThumbnailFileName);
                }
                // Paths are joined into the JSON without escaping; "name" holds the extension, not
                // the original file name.
                strResult = @"{""status"":1,""url"":""" + newFilePath + @""",""path"":""" + newThumbnailPath + @""",""size"":" + byteData.Length + @",""name"":""" + extension + @""",""state"":""ok""}";
            }
            catch
            {
                strResult = @"{""code"":1,""msg"":""撅紒鏁版嵁閿欒""}";
            }

            return strResult;
        }
        /// <summary>
        /// Works like FileSaveAs, except that the caller picks the stored name, so the name is
        /// checked against the upload folder before anything is written.
        /// </summary>
        public string FileSaveAsUi(byte[] byteData, string fileName, string newFileName, bool isThumbnail, bool isWater)
        {
            string strResult;
            try
            {
                // The file is written under newFileName, so its extension is the one checked.
                string extension = System.IO.Path.GetExtension(newFileName).Trim('.');
                string newThumbnailFileName, upLoadPath, fullUpLoadPath, newFilePath, newThumbnailPath;
                byte[] thumbData;
                newThumbnailFileName = "thumb_" + newFileName;
                upLoadPath = GetUpLoadPath(order_id);
                fullUpLoadPath = Common.Utils.GetMapPath(upLoadPath);
                newFilePath = upLoadPath + newFileName;
                newThumbnailPath = upLoadPath + newThumbnailFileName;
                thumbData = null;
                if (byteData == null)
                {
                    strResult = "璇烽€夋嫨闇€鏌ヨ鐨勬枃浠?";
                    return strResult;
                }
                if (!IsFileType(extension))
                {
                    strResult = "璇烽€夋嫨涓婁紶宸插厑璁稿悗缂€鐨勫浘鐗囨垨鏂囦欢" + extension;
                    return strResult;
                }
                if (!IsAllowedSize(extension, byteData.Length))
                {
                    strResult = "File size exceeds the allowed limit";
                    return strResult;
                }
                // Both target paths must resolve inside the upload folder; a name such as
                // "../x.jpg" or one holding a separator that leaves the folder fails here, before
                // any folder is created or file written.
                if (!IsInsideFolder(fullUpLoadPath, fullUpLoadPath + newFileName) || !IsInsideFolder(fullUpLoadPath, fullUpLoadPath + newThumbnailFileName))
                {
                    strResult = "Invalid file name";
                    return strResult;
                }
                if (IsImage(extension) && isThumbnail && ImageMaxWidth > 0 && ImageMaxHeight > 0)
                {
                    thumbData = Thumbnail.MakeThumbnailImage(byteData, extension, ImageMaxWidth, ImageMaxHeight, "FITZOOM");
                }
                else
                {
                    // As in FileSaveAs, the thumbnail path falls back to the main file when no
                    // thumbnail is made.
                    newThumbnailPath = newFilePath;
                }
                if (IsWatermarkFile(extension) && isWater)
                {
                    byteData = WaterMark.AddImageSignPic(byteData, extension, watermark, wtposiation, wtquality, watermarktransparency);
                }
                if (!System.IO.Directory.Exists(fullUpLoadPath))
                {
                    System.IO.Directory.CreateDirectory(fullUpLoadPath);
                }
                //淇濆瓨鍘熷浘
                FileHelper.SaveFile(byteData, fullUpLoadPath + newFileName);
                if (thumbData != null)
                {
                    FileHelper.SaveFile(thumbData, fullUpLoadPath + newThumbnailFileName);
                }
                strResult = @"{""status"":1,""url"":""" + newFilePath + @""",""path"":""" + newThumbnailPath + @""",""size"":" + byteData.Length + @",""name"":""" + extension + @""",""state"":""ok""}";
            }
            catch
            {

                strResult = @"{""code"":1,""msg"":""撅紒鏁版嵁閿欒""}";
            }

            return strResult;
        }
        /// <summary>
        /// 鏃堕棿???
        /// </summary>
        /// <returns></returns>
        private string GetTimeFilePath()
        {
            // Builds a year-month folder with a day subfolder, such as "upfiles/yyyyMM/dd/", with
            // a trailing slash so that a file name can be appended directly.
            return "upfiles" + "/" + System.DateTime.Now.ToString("yyyyMM") + "/" + System.DateTime.Now.ToString("dd") + "/";
        }
        private string GetUpLoadPath(int orderId)
        {
            // Builds one folder per calendar day as "upfiles/yyyyMMdd/"; the trailing slash lets
            // callers append a file name directly.
            return "upfiles" + "/" + System.DateTime.Now.ToString("yyyyMMdd") + "/";
        }
        private static bool IsInsideFolder(string folder, string filePath)
        {
            // Both paths are fully resolved first, so ".." segments are applied before the
            // comparison.
            string basePath = System.IO.Path.GetFullPath(folder);
            // The trailing separator makes sure a sibling folder that only shares a prefix, such
            // as "upfiles/2024010" against "upfiles/20240101x", cannot pass the StartsWith test.
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(filePath);
            // The length check rejects a path equal to the folder itself, which happens when the
            // file name is empty. The comparison ignores case, matching file systems that are not
            // case-sensitive.
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 鏄惁娣诲姞姘村嵃???
        /// </summary>
        /// <param name="extension">???</param>
        /// <returns></returns>
        private bool IsWatermarkFile(string extension)
        {
            // The global switch is checked first; only jpg, jpeg, gif and png are then
            // watermarked, so bmp images, though treated as images elsewhere, are stored unmarked.
            if (isusewm > 0)
            {
                System.Collections.ArrayList wmType = new System.Collections.ArrayList();
                wmType.Add("jpg");
                wmType.Add("jpeg");
                wmType.Add("gif");
                wmType.Add("png");
                if (wmType.Contains(extension.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 鏄惁鏄浘鐗?
        /// </summary>
        /// <param name="extension">???</param>
        /// <returns></returns>
        private bool IsImage(string extension)
        {
            System.Collections.ArrayList imgType = new System.Collections.ArrayList();
            imgType.Add("jpg");
            imgType.Add("jpeg");
            imgType.Add("gif");
            imgType.Add("png");
            imgType.Add("bmp");
            // The extension is lower-cased before the lookup, so "JPG" counts as an image; these
            // five types decide both thumbnail creation and which size limit applies.
            if (imgType.Contains(extension.ToLower()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 鏄惁鏄厑璁哥殑鏂囦欢鎷撳睍???
        /// </summary>
        /// <param name="extension">???</param>
        /// <returns></returns>
        private bool IsFileType(string extension)
        {
            // The deny list is checked first and wins, so an extension listed here is refused even
            // if it also appears in the allow lists.
            string[] denyStr = new string[] { "denied-ext-1", "denied-ext-2", "denied-ext-3", "denied-ext-4", "denied-ext-5", "denied-ext-6", "denied-ext-7", "denied-ext-8", "denied-ext-9", "denied-ext-10" };
            for (int i = 0; i < denyStr.Length; i++)
            {
                if (denyStr[i].ToLower() == extension.ToLower())
                {
                    return false;
                }
            }
            // swf appears in both lists; duplicates do no harm because the first match returns
            // true.
            string[] extStr = (fileextension + "," + videoextension).Split(',');
            for (int i = 0; i < extStr.Length; i++)
            {
                if (extStr[i].ToLower() == extension.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 鏄惁鏄厑璁哥殑???
        /// </summary>
        /// <param name="fileSize">鏂囦欢瀛楄妭??</param>
        /// <returns>???</returns>
        private bool IsAllowedSize(string extension, int fileSize)
        {
            // Images are held to imagesize and everything else to attachsize. For example, with
            // imagesize 200 the limit is 204800 bytes, so a 204801-byte png is refused while a
            // file of exactly 204800 bytes passes.
            if (IsImage(extension))
            {
                if (imagesize > 0)
                {
                    if (fileSize > imagesize * 1024)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (attachsize > 0)
                {
                    if (fileSize > attachsize * 1024)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 濡傛槸浠庣嚎涓婂姞杞界殑鏂囦欢杩斿洖鍒癠RI
        /// </summary>
        /// <param name="sourceUri"></param>
        /// <returns></returns>
        private bool IsInternetHostUri(string sourceUri)
        {
            // The Uri constructor throws on a relative or malformed address, and the exception
            // reaches the caller, because neither caller catches around this check.
            Uri sourceAddrUri = new Uri(sourceUri);
            if (sourceAddrUri.HostNameType == UriHostNameType.IPv4)
            {
                // An IPv4 literal is judged directly, without a DNS lookup.
                return (!IsLocalAddress(System.Net.IPAddress.Parse(sourceAddrUri.DnsSafeHost)));
            }
            else if (sourceAddrUri.HostNameType == UriHostNameType.Dns)
            {
                // A host name is resolved, and it is accepted as soon as one IPv4 address is not
                // local. A name whose addresses are all local, or IPv6 only, falls through to
                // false.
                System.Net.IPAddress[] hostAddress = System.Net.Dns.GetHostEntry(sourceAddrUri.DnsSafeHost).AddressList;

                for (int i = 0; i < hostAddress.Length; i++)
                {
                    if (hostAddress[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        if (IsLocalAddress(hostAddress[i]))
                        {
                            continue;
                        }
                        return true;
                    }
                }
        
            }

            // Hosts given as IPv6 literals, or of any other type, are always refused.
            return false;
        }
        private bool IsLocalAddress(System.Net.IPAddress ip)
        {
            // Loopback is tested for both address families before the IPv4-only private ranges.
            if (System.Net.IPAddress.IsLoopback(ip)) return true;

            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                byte[] address = ip.GetAddressBytes();

                if (address[0] == 192 && address[1] == 168) return true;

                if (address[0] == 10) return true;

                if (address[0] == 169 && address[1] == 254) return true;

                if (address[0] == 172 && address[1] >= 16 && address[1] <= 31) return true;
            }
            return false;
        }
        /// <summary>
        /// 瑁佸壀涓婁紶鍥剧墖
        /// </summary>
        /// <param name="fileUri"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <param name="cropWidth"></param>
        /// <param name="cropHeight"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public string CropSaveAs(string fileUri, int maxWidth, int maxHeight, int cropWidth, int cropHeight, int X, int Y)
        {

            string extension;
            byte[] byteData;
            string filePath = null;

            // The extension is taken from the address itself, so a URL without one, or one that is
            // not one of the five image types, is refused before any download.
            extension = System.IO.Path.GetExtension(fileUri).Trim('.');
            if (String.IsNullOrEmpty(extension)) return "URL鍦板潃涓虹┖";
            if (!IsImage(extension)) return "URL鍦板潃涓虹┖";
            byteData = null;
            // Addresses with an http or https scheme are downloaded; anything else is treated as a
            // site-relative path and mapped to disk.
            if (fileUri.ToLower().StartsWith("http://") || fileUri.ToLower().StartsWith("https://"))
            {
                // The same host check as RemoteSaveAs.
                if (!IsInternetHostUri(fileUri))
                {
                    return "Invalid remote file Uri";
                }
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    byteData = webClient.DownloadData(fileUri);
                }
            }
            else
            {
                // If the mapped file does not exist, byteData stays null when it reaches the
                // cropping call.
                filePath = Common.Utils.GetMapPath(fileUri);
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.FileStream stream = System.IO.File.OpenRead(filePath);
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

                    reader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    byteData = reader.ReadBytes(((int)reader.BaseStream.Length));
                    stream.Close();
                }
            }
            // The crop box (cropWidth, cropHeight, X, Y) and the max size are handed to the
            // thumbnail helper, and its output replaces the source bytes.
            byteData = Thumbnail.MakeThumbnailImage(byteData, extension, maxWidth, maxHeight, cropWidth, cropHeight, X, Y);
            // The cropped bytes go through the full FileSaveAs pipeline with no thumbnail and no
            // watermark, so they get a new random name and the same type and size checks; fileUri
            // only supplies the extension.
            var fileurl = FileSaveAs(byteData, fileUri, false, false);
            DeleteFile(fileUri);//blog鍒犻櫎鍘熷浘鐗?
            return fileurl;
        }
        /// <summary>
        /// 浠庝簰鑱旂綉涓婁繚瀛樻枃?
        /// </summary>
        /// <param name="sourceUri">鍦ㄧ嚎鏂囦欢鐨勫湴????</param>
        /// <returns>濡傛灉澶辫触杩斿洖鍘熸鍦ㄧ嚎鏂囦欢鍝嶅簲澶撮敊璇俊鎭紝濡傛灉???</returns>
        public string RemoteSaveAs(string sourceUri)
        {

            // 寤虹珛鍒拌繙绋嬩富鏈虹殑杩炴帴
            System.Net.HttpWebResponse httpWebResponse;
            // 鍒ゆ柇杩滅▼涓绘満鐨勫湴鍧€鏄惁鍚堟硶
            if (IsInternetHostUri(sourceUri))
            {
                // The host is checked before any request is made, so private or loopback targets
                // never receive a connection.
                try
                {
                    httpWebResponse = (System.Net.WebRequest.Create(sourceUri) as System.Net.HttpWebRequest).GetResponse() as System.Net.HttpWebResponse;
                }
                catch (System.Net.WebException error)
                {
                    // A non-success status comes as an exception that carries the response; the
                    // status check below reports it.
                    httpWebResponse = error.Response as System.Net.HttpWebResponse;
                    // A WebException without a response, such as a DNS or connection failure, is
                    // thrown on to the caller, not turned into a message.
                    if (httpWebResponse == null)
                    {
                        throw;
                    }
                }
            }
            else // 涓嶅悎娉曞氨杩斿洖绌烘爣璁? //鎴栬€呭姞涓婅繖涓履鍊夸粬鍏嶈绯诲垪妫€娴嬩簡
            {
                return "Invalid remote file Uri";
            }
            /////////浠旂粏鏌ヨ杩滅▼涓绘満鐨勮繑鍥炲ご ///////
            try
            {

                // 鍑哄紓甯稿氨杩斿洖绌烘爣璁?
                if (httpWebResponse.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    // Only a 200 status is accepted; redirects that the request followed already
                    // resolve to their final status.
                    return "棰濪aSite鍝嶅簲閿欒錛佺姸鎬佺爜 - " + httpWebResponse.StatusCode + " 鐘舵€佹弿杩?" + httpWebResponse.StatusDescription;
                }
                // 涓嶆槸 RAW 灏辫繑鍥炵┖鏍囪
                if (httpWebResponse.ContentType.IndexOf("image") == -1)
                {
                    return "璇ヨ矾寰勪笉鏄浘鐗囬摼鎺?";
                }
                // 鍥剧墖鍦板潃姝ｅ父涓旂鍚堣姹傦紝寮€濮嬭幏鍙栵紒

                try
                {
                    // The whole body is read into memory before saving, so the size limit in
                    // FileSaveAs is applied only after the download finishes.
                    byte[] lodaBytes = FileHelper.ConvertStreamToByteBuffer(httpWebResponse.GetResponseStream());
                    // The source URI supplies the extension for the saved name, so a remote image
                    // whose address has no allowed extension is refused even with an image content
                    // type.
                    return FileSaveAs(lodaBytes, sourceUri, false, false);
                }
                catch (Exception error)
                {
                    return "涓嬭浇鍑洪敊閿欒:" + error.Message + "";
                }
            }
            finally
            {
                // The finally block closes the response on every path after the request, including
                // the early status and content-type returns.
                if (httpWebResponse != null)
                    httpWebResponse.Close();
            }
        }
        /// <summary>
        /// 鍒犻櫎鍥剧墖 鏆傜紦涓嶅仛
        /// </summary>
        /// <param name="fileUri"></param>
        public void DeleteFile(String fileUri)
        {
        }
    }
}
