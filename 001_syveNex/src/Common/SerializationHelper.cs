/*
 * Reads and writes objects as files: XML through XmlSerializer for any given type, JSON through
 * Newtonsoft.Json always as model.basic_order. The XML methods close their FileStream in finally,
 * so the file is released whether serialization succeeds or throws, and errors pass on to the
 * caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Common
{
    public class SerializationHelper
    {
        public SerializationHelper()
        { 
        }

        #region 加载XML文件
        public static object Load(Type type,string filename)
        {
            FileStream myFileStream=null;
            try
            {
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                myFileStream = new FileStream(filename,
                      FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                return new XmlSerializer(type).Deserialize(myFileStream);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myFileStream != null) myFileStream.Close();
            }
        }

        /// <summary>
        /// 加载Json文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static object Loadjson(string filename)
        {
            try{
                // The JSON text is always bound to model.basic_order, whatever it holds; callers
                // get it as object and must cast.
                return JsonConvert.DeserializeObject(File.ReadAllText(filename), typeof(model.basic_order));
            }
            catch (Exception ex)
            {
                throw ex;
            }           
        }

        /// <summary>
        /// 加载Json内容
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static object Loadjsonk(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, typeof(model.basic_order));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        public static void Save(object obj, string filename)
        {
            FileStream myFileStream=null;
            try
            {
                // FileMode.Create makes a new file or overwrites an existing one.
                myFileStream = new FileStream(filename,
                  FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                // The serializer is built from the runtime type of obj, so Load must be given that
                // same type to read the file back.
                new XmlSerializer(obj.GetType()).Serialize(myFileStream, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myFileStream != null) myFileStream.Close();
            }
        }
    }
}
