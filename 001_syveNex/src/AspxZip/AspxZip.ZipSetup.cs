using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace AspxZip
{
    public partial class AspxZip
    {
        /// <summary>
        /// Adds a folder, its files and its subfolders to the open archive s, each entry named by its
        /// path below the parent of the zipped folder, and counts them into the page's totals.
        /// </summary>
        void ZipSetup(string dir)
        {
            totalZippedDirs++;
            foreach (string file in Directory.GetFiles(dir))
            {
                byte[] buffer;
                using (TgtFileStream = File.OpenRead(file))
                {
                    buffer = new byte[TgtFileStream.Length];
                    TgtFileStream.Read(buffer, 0, buffer.Length);
                }
                crc32.Reset();
                crc32.Update(buffer);
                entry = new ZipEntry(ZipEntry.CleanName(file.Substring(basePathLength)));
                entry.DateTime = File.GetLastWriteTime(file);
                entry.Size = buffer.Length;
                entry.Crc = crc32.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
                totalZippedFiles++;
                TotalSourceSize += buffer.Length;
            }
            foreach (string subDir in Directory.GetDirectories(dir))
            {
                ZipSetup(subDir);
            }
        }
    }
}
