/// <summary>
/// 摘    要：RSS阅读导出类
///构造方法：public RssBuilder(){}
///
///方    法：
///  BuildRSS  输出RSS阅读器
/// 
/// 调用示例：
/// try
///    {
 /// RssBuilder rssbuilder = new RssBuilder();
///
///    运行成功则提示：成功！
///   } 
///  catch (Exception ex)
///  {
///      Response.Write(ex.ToString());
///      Response.End();  
///  }
///                
/// 
/// </summary>
using System;
using System.Text;
using System.Web;
using System.Data;
using System.IO;
using System.Xml;

namespace Common
{
    public class RssBuilder
    {
        #region construction

        /// <summary>
        /// construction
        /// </summary>
        public RssBuilder()
        {

        }
        #endregion

        #region 生成RSS阅读器  public  bool BuildRSS(string domain, string XmlName, string XmlTitle, string XmlDescription, DataTable dt)

        /// <summary>
        /// 
        /// </summary>
        /// <param name="domain">域名</param>
        /// <param name="XmlName">xml文件名</param>
        /// <param name="XmlTitle">频道标题</param>
        /// <param name="XmlDescription">频道简介</param>
        /// <param name="dt">绑定数据集DataTable</param>
        /// <returns>是否成功</returns>
        public bool BuildRSS(string domain, string XmlName, string XmlTitle, string XmlDescription, DataTable dt)
        {
            // MapPath("/") resolves the web root, which normally exists already, so the feed file
            // always lands in the site root whatever page calls this.
            string path = HttpContext.Current.Server.MapPath("/");   //存储xml文件的目录
            if (!Directory.Exists(path))
            {
                //如果目录不存在
                Directory.CreateDirectory(path);  // 创建目录
            }

            // The file is written in gb2312 and the XML declaration states it, so titles and
            // descriptions must use characters that encoding can hold. An existing file of the
            // same name is overwritten.
            using (XmlTextWriter xml_text = new XmlTextWriter(HttpContext.Current.Server.MapPath("/" + XmlName), System.Text.Encoding.GetEncoding("gb2312")))
            {
                xml_text.Formatting = Formatting.Indented;
                xml_text.WriteStartDocument(); //写配置信息
                xml_text.WriteStartElement("rss");     //根节点

                //通用频道
                xml_text.WriteAttributeString("version", "2.0");   //属性版本
                xml_text.WriteStartElement("channel");
                xml_text.WriteElementString("title", XmlTitle);
                xml_text.WriteElementString("link", domain);     //域名
                xml_text.WriteElementString("description", XmlDescription);
                // Format "r" gives an RFC 1123 date as RSS expects, for example "Mon, 01 Jan 2024
                // 08:00:00 GMT", so the time is taken in UTC.
                xml_text.WriteElementString("lastBuildDate", DateTime.UtcNow.ToString("r"));

                // The table must have columns link, title, id, description and AddTime. A missing
                // column throws; the writer is closed all the same. An empty table gives a channel
                // with no items.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    xml_text.WriteStartElement("item");
                    xml_text.WriteElementString("title", dt.Rows[j]["title"].ToString());
                    xml_text.WriteElementString("link", domain + "/" + dt.Rows[j]["id"].ToString() + "/" + dt.Rows[j]["link"].ToString());   //项目内容
                    xml_text.WriteElementString("description", dt.Rows[j]["description"].ToString());   //项目简介
                    // AddTime is written in the same "r" form as above.
                    xml_text.WriteElementString("pubDate", Convert.ToDateTime(dt.Rows[j]["AddTime"]).ToUniversalTime().ToString("r"));
                    xml_text.WriteElementString("guid", dt.Rows[j]["link"].ToString());
                    xml_text.WriteEndElement();
                }
                // The first end closes channel and the second closes rss.
                xml_text.WriteEndElement();
                xml_text.WriteEndElement();

                // Ends the document.
                xml_text.WriteEndDocument();

                // write the XML to file and close the writer
                xml_text.Flush();
                xml_text.Close();
            }
            // Returns true only when everything succeeded. Any failure throws instead of returning
            // false.
            return true;
        }
        #endregion
    }
}
