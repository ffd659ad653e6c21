/*
 * Byte-level helpers that write an array to a file and read a stream into an array.
 */
using System.IO;

namespace Common
{
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 把字节写入文件（已存在时覆盖）
        /// </summary>
        public static void SaveFile(byte[] data, string path)
        {
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// 读出流的全部内容（从当前位置到结尾）
        /// </summary>
        public static byte[] ConvertStreamToByteBuffer(Stream stream)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                // CopyTo starts at the stream's current position, so a stream that has already
                // been read to its end yields an empty array.
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
