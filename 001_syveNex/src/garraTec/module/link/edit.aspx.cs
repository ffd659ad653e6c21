/*
 * Page code-behind whose Page_Load reads the "id" query value through KRequest.GetQueryInt into
 * the public EditId field on every request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;

namespace garraTec.module.link
{
    public partial class edit : System.Web.UI.Page
    {
        public int EditId;
        protected void Page_Load(object sender, EventArgs e)
        {
            EditId = KRequest.GetQueryInt("id");
        }
    }
}
