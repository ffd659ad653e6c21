/*
 * Answers one HTTP request by reading a request parameter and, for either of two recognised
 * values, building an XML tree from cached data tables and writing it to the response.
 * ProcessRequest picks Feed or Sitemap. Both walk rows of tables from DataCache.cachetodt and add
 * one element per row. All element names, column names and literal text come from LookupString, so
 * changing output means changing table ids, not literals.
 */
using System;
using System.Web;
using System.Data;
using Common;
using System.Xml.Linq;

namespace syveNex.api
{
    public class OrderXmlHandler : IHttpHandler
    {
        /// <summary>
        /// Loaded in the constructor, so it is loaded again for each request because IsReusable is
        /// false.
        /// </summary>
        public model.basic_order site;
        public DataTable dtConfig;

        public OrderXmlHandler()
        {
            site = new bll.basic_order().loadConfig();
        }

        public void ProcessRequest(HttpContext context)
        {
            // Set before the branch, so a request whose parameter matches neither value still gets
            // this content type, with an empty body.
            context.Response.ContentType = LookupString(30982);
            string type = KRequest.GetString(LookupString(2012));
            if (type == LookupString(31016))
            {
                Feed(context);
            }
            else if (type == LookupString(31026))
            {
                Sitemap(context);

            }
        }
        
        private void Feed(HttpContext context)
        {
            string title = "";
            string host = "";
            string description = "";
            DataTable dt = syveNex.Core.DataCache.cachetodt(LookupString(7894));
            XElement root = new XElement(LookupString(31016), new XAttribute(LookupString(31044), LookupString(31062)),
                new XElement(LookupString(31072),
                new XElement(LookupString(2878), title),
                new XElement(LookupString(1108), title),
                new XElement(LookupString(13170), description),
                new XElement(LookupString(31090), host),
                new XElement(LookupString(31102), LookupString(31122)),
                new XElement(LookupString(31136), ""),
                new XElement(LookupString(31154), ""),
                new XElement(LookupString(31184), LookupString(31206)),
                new XElement(LookupString(31218), LookupString(31228))
                ));
            // One item per row; an empty table yields only the header child.
            foreach(DataRow xf in dt.Rows)
            {
                XElement elelment=new XElement(LookupString(31234),
                    new XElement(LookupString(2878), xf[LookupString(2878)].ToString()),
                    new XElement(LookupString(13170), xf[LookupString(13170)].ToString()),
                    new XElement(LookupString(31090), LookupString(31246) + host + LookupString(1128) + xf[LookupString(11846)].ToString() + LookupString(1128) + xf[LookupString(31264)].ToString() + LookupString(1262)),
                    new XElement(LookupString(31136), xf[LookupString(2592)].ToString()));
                root.Element(LookupString(31072)).Add(elelment);
            }
            // XElement's string form is written after a fixed leading string that Sitemap does not
            // write.
            context.Response.Write(LookupString(31272) + root);

        }        

        private      void Sitemap(HttpContext context)
        {
            string host = "";
            XNamespace xmlns = LookupString(31352);
            // Every child is created in xmlns, so entries share the root's namespace instead of
            // serializing with an empty one.
            XElement root = new XElement(xmlns+ LookupString(31442), new XAttribute(XNamespace.Xmlns + LookupString(31458), LookupString(31468)),
                 new XAttribute(LookupString(31458), LookupString(31468)),"");
            XElement home = new XElement(xmlns + LookupString(1932),
                new XElement(xmlns + LookupString(31554), host),
                new XElement(xmlns + LookupString(31564), DateTime.Now.ToString()),
                new XElement(xmlns + LookupString(31582), LookupString(18230)));
            home.RemoveAttributes();
            root.Add(home);
            DataTable dtMulu = syveNex.Core.DataCache.cachetodt(LookupString(1108));
            foreach (DataRow dr in dtMulu.Rows)
            {
                string url = LookupString(31246) + host + LookupString(1128) + dr[LookupString(1884)].ToString() + LookupString(1128);
                XElement item = new XElement(xmlns + LookupString(1932),
                    new XElement(xmlns + LookupString(31554), url),
                    new XElement(xmlns + LookupString(31564), string.Empty),
                    new XElement(xmlns + LookupString(31582), LookupString(31602)));
                item.RemoveAttributes();
                root.Add(item);
            }
            DataTable dt = syveNex.Core.DataCache.cachetodt(LookupString(7894));
            foreach (DataRow dr in dt.Rows)
            {
                string url = LookupString(31246) + host + LookupString(1128) + dr[LookupString(11846)].ToString() + LookupString(1128) + dr[LookupString(31264)].ToString() + LookupString(1262);
                XElement item = new XElement(xmlns + LookupString(1932),
                    new XElement(xmlns + LookupString(31554), url),
                    new XElement(xmlns + LookupString(31564), dr[LookupString(2592)].ToString()),
                    new XElement(xmlns + LookupString(31582), LookupString(31612)));
                item.RemoveAttributes();
                root.Add(item);
            }
            context.Response.Write(root);
        }

        /// <summary>
        /// Every name and literal in the handler goes through here; an id the string table lacks
        /// breaks the output built from it.
        /// </summary>
        private static string LookupString(int id)
        {
            return (string)ResourceHost.StringTable.GetString(id);
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler for each request, rerunning the
                // constructor.
                return false;
            }
        }
    }
}
