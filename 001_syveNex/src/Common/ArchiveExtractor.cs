/*
 * Unpacks a zip archive into a target folder with SharpZipLib, optionally with a password. Extract
 * checks that the archive exists, calls unZipFile, and then rescales the byte total to kilobytes.
 * unZipFile reads the entries in order and rebuilds each entry's relative folder under the target.
 * It writes only entries whose resolved path starts with the target's full path. The counters
 * FileCount and lCount are instance fields, so their values carry over between calls on the same
 * object.
 */
using System;
using System.IO;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;


namespace Common
{
    public class ArchiveExtractor
    {
        /// <summary>
        /// Collects the bytes written by unZipFile. Extract then rescales it to kilobytes, e.g.
        /// 5120 becomes 5.
        /// </summary>
        private int FileCount; //文件总数  
        private int t1;
        private DateTime Start_Time;//解压开始时间  
        private DateTime End_Time; //解压结束时间  
        /// <summary>
        /// Grows for every entry that is passed, including entries that are skipped or are folders,
        /// because the increment sits outside the write condition.
        /// </summary>
        private int lCount; //已解压文件数  
        /// <summary>
        /// 解压压缩文件
        /// </summary>
        /// <param name="patch">解压到路径</param>
        /// <param name="rarName">zip压缩文件</param>
        /// <param name="password">解压密码</param>
        public void Extract(string patch, string rarName, string password)
        {
            string pt;   //解压后要存放的路径  
            string ps;   //解压所用的密码  
            int time;    //解压完成需要的时间  

            pt = patch;
            ps = password; //设置用于解密的密码  

            if (File.Exists(rarName))
            {
                FileInfo Fi = new FileInfo(rarName);
                long length = Fi.Length;
            }
            // When the archive file is missing, Extract returns without extracting and without
            // raising an error.
            if (File.Exists(rarName))
            {
                try
                {
                    //开始执行解压  
                    unZipFile(rarName, pt, ps, true, true);
                    // Rounds to the nearest kilobyte: 1536 bytes gives 1.5, which Math.Round turns
                    // into 2.
                    FileCount = (int)Math.Round(FileCount / 1024.0);
                    t1 = (int)Math.Round(t1 / 1024.0);
                    Start_Time = default(DateTime);
                    time = End_Time.Millisecond - Start_Time.Millisecond;//计算解压实际所用时间 毫秒为单位  
                    Math.Round(FileCount / (double)time * 1000);//计算每秒解压量  
                }

                catch (Exception)
                {
                    //拆包失败  
                    throw;
                }

            }


        }
        /// <summary>  
        /// 执行解压缩操作  
        /// </summary>  
        private void unZipFile(string zipFile, string targetPath, string password, bool overwrite, bool keepFolders)
        {
            ZipInputStream zipStream = null;
            string pt = targetPath;
            // A null or empty target means the current working directory.
            if (pt == null || pt.Length == 0)
            {
                pt = Directory.GetCurrentDirectory();
            }
            // Adds a trailing backslash so that plain concatenation forms a path, e.g. "C:\out"
            // becomes "C:\out\".
            if (!pt.EndsWith("\\"))
            {
                pt = pt + "\\";
            }
            //ZipEntry而实际上是条目的意思，应称其为ZipItem更合适。  
            try
            {
                // Resolved once so that each entry's full path can be compared with it by prefix.
                string fullTarget = Path.GetFullPath(pt);
                zipStream = new ZipInputStream(File.OpenRead(zipFile));
                // An empty password is treated the same as no password.
                if (password != null && password.Length>0)
                {
                    zipStream.Password = password;
                }
                
                ZipEntry zipEntry = zipStream.GetNextEntry();//获取下一个压缩的文件  
                while (zipEntry != null)
                {
                    // Entries the stream cannot decompress are skipped, but lCount still counts
                    // them.
                    if (zipStream.CanDecompressEntry) //判断文件或目录是否可读  
                    {
                        string entryFolder = "";
                        string dirPath = "";

                        dirPath = zipEntry.Name;//获取文件或文件夹名（带相对路径）  


                        if (keepFolders && dirPath != null && dirPath.Length > 0) //判断是否保留目录结构以及名称是否为空  
                        {
                            // Take the entry "a/b/c.txt": entryFolder becomes "a\b\". For the root-level
                            // entry "c.txt", entryFolder is just "\", and GetFullPath absorbs the doubled
                            // separator.
                            entryFolder = Path.GetDirectoryName(dirPath) + "" + "\\";
                        }
                        string fileName = Path.GetFileName(dirPath);
                        // GetFullPath collapses ".." segments. With target "C:\out\", the entry
                        // "..\x.txt" resolves to "C:\x.txt" and fails the prefix test, so it is
                        // neither created nor written.
                        string entryPath = Path.GetFullPath(pt + entryFolder + fileName);
                        bool withinTarget = entryPath.StartsWith(fullTarget, StringComparison.OrdinalIgnoreCase);
                        if (withinTarget)
                        {
                            // A folder entry such as "a/b/" has an empty fileName, so it only
                            // creates its folder here.
                            Directory.CreateDirectory(pt+entryFolder);
                        }
                        // Missing files are always written; an existing file is replaced only when
                        // overwrite is true.
                        if (withinTarget && fileName != null && fileName.Length > 0 && ((File.Exists(pt + entryFolder + fileName) && overwrite) || !File.Exists(pt + entryFolder + fileName))) //判断文件是否已存在  
                        {

                            using (FileStream streamWriter = File.Create(pt + entryFolder + fileName)) //出错时也关闭写入流  
                            {
                                int size = 2048;
                                byte[] data = new byte[2049];
                                while (true)
                                {
                                    // Reads up to 2049 bytes per pass. A return of 0 marks the end
                                    // of the current entry, not the end of the archive.
                                    size = zipStream.Read(data,0,data.Length); //读取该文件   
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size); //将数据写入对应硬盘  
                                        FileCount = FileCount + size; //统计解压数据量  

                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                streamWriter.Close();//关闭写入流  
                            }
                        }
                    }

                    // The loop ends when GetNextEntry returns null.
                    zipEntry = zipStream.GetNextEntry();
                    lCount++;//文件已解压一个  
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so the archive stream is closed even when an
                // exception propagates.
                if (zipStream != null)
                    zipStream.Close();//关闭数据流  
            }
        }
    }
}
