/*
 * When the page loads, it points an iframe at a chat link that is prefixed with an application
 * setting.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace syveNex.qq
{
    public class index : System.Web.UI.Page
    {
        protected HtmlGenericControl Iframe1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string Key = ConfigurationManager.AppSettings["QHHelperKey"];
            // The setting is joined on unchanged; if the key is absent, the null value adds
            // nothing, and the bare link is used.
            Iframe1.Attributes.Add("src", Key + "http://open.qiao.baidu.com/chatlink/uuid/YOUR_CHAT_UUID/site/YOUR_SITE_ID/online/url");
        }
    }
}
