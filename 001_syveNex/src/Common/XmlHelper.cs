using System.Xml;


namespace Common
{
    /// <summary>
    /// Xml辅助操作类
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// 创建节点
        /// </summary>
        /// <param name="filePath">XML文件路径</param>
        /// <param name="xPath">要添加节点的XPath</param>
        /// <param name="xmlNode">要添加的节点</param>
        /// <example>
        /// string xmlNodeFormat = @"<categories module=""member"" title=""{0}"" area=""inner"">{1}</categories>";
        /// string xmlNode = string.Format(xmlNodeFormat, "title", "article#aid=" + id);
        /// XmlHelper.AppendChild(serverFile, "/categorys", xmlNode);
        /// </example>
        public static bool AppendChild(string filePath, string xPath, XmlNode xmlNode) 
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the file
                // loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);

                XmlNode node = xmlDoc.SelectSingleNode(xPath);
                // A node from another document must be imported before it can be appended here,
                // otherwise AppendChild throws. The import is deep, so all descendants are copied
                // too.
                XmlNode xmlNode1 = xmlDoc.ImportNode(xmlNode, true);
                // If xPath matches nothing, node is null. The resulting exception is caught, the
                // method returns false, and the file is not saved.
                node.AppendChild(xmlNode1);

                xmlDoc.Save(filePath);
                return true;
            }
            catch { 
                return false;
            }
        }
        
        /// <summary>
        /// 添加（移动）节点
        /// </summary>
        /// <param name="filePath">XML文件路径</param>
        /// <param name="xPath">要添加节点的XPath</param>
        /// <param name="toFilePath">OXML文件路径</param>
        /// <param name="toXPath">目标XPath</param>
        /// <example>
        /// XmlHelper.AppendChild(serverFile, "/categorys", "module", "member");
        /// </example>
        public static bool AppendChild(string filePath, string xPath, string toFilePath, string toXPath)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(toFilePath);
                XmlNode xmlNode = xmlDoc.SelectSingleNode(toXPath);

                // The source file is only read and never saved, so its nodes are copied into the
                // target, not removed from the source.
                XmlNodeList xmlNodeList = XmlHelper.ReadNodes(filePath, xPath);
                // A null list means the source file or its xPath could not be read. In that case
                // nothing is written and the method returns false.
                if (xmlNodeList != null)
                {
                    // The loop casts each child to XmlElement, so a text or comment child throws
                    // and the method returns false.
                    foreach (XmlElement xmlNode1 in xmlNodeList)
                    {
                        XmlNode xmlNode2 = xmlDoc.ImportNode(xmlNode1, true);
                        xmlNode.AppendChild(xmlNode2);
                    }
                    // The target file is saved once, after all children have been appended.
                    xmlDoc.Save(toFilePath);
                }
                return xmlNodeList != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 更新存储在xml文档中指定节点的内容
        /// </summary>
        /// <param name="filePath">xml文档路径</param>
        /// <param name="xPath">指定节点</param>
        /// <param name="value">要更新的内容</param>
        /// <example>
        /// XmlHelper.UpdateNodeInnerText(filePath, "/categorys/category[@title='title']//article[@aid=1000]", "updatevalue");
        /// </example>
        public static bool UpdateNodeInnerText(string filePath, string xPath, string value) 
        {
            try 
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);

                // The cast throws if the match is not an element, and a missing match gives null.
                // Both cases end in false.
                XmlElement element = (XmlElement)xmlDoc.SelectSingleNode(xPath); 
                // Setting InnerText replaces all existing children with a single text node, and
                // the value is escaped as plain text.
                element.InnerText = value;

                xmlDoc.Save(filePath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 载入xml文档
        /// </summary>
        /// <param name="filePath">xml文档路径</param>
        /// <returns>xml文档对象</returns>
        public static XmlDocument LoadXmlDoc(string filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);
                return doc;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 读取指定xml文档中指定xPath节点
        /// </summary>
        /// <param name="filePath">xml文档路径</param>
        /// <param name="xPath">要读取的节点，xpath</param>
        /// <returns>节点</returns> 
        public static XmlNodeList ReadNodes(string filePath, string xPath)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);

                // The method returns the children of the first match only. A missing match, or a
                // load failure, returns null.
                return xmlDoc.SelectSingleNode(xPath).ChildNodes;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 将数据转换为DataCell格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetCData(string data)
        {
            // The result is a plain string. When it is assigned through InnerText, it is escaped
            // rather than parsed as CDATA.
            return string.Format("<![CDATA[{0}]]>", data);
        }

    }
}
