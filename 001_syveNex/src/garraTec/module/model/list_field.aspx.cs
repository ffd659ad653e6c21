/*
 * Page code-behind whose Page_Load copies the query values "model_id", read as an integer, and
 * "name", read as a string, into public fields through KRequest.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;

namespace garraTec.module.model
{
    public partial class list_field : System.Web.UI.Page
    {
        public int model_id;
        public string name;
        protected void Page_Load(object sender, EventArgs e)
        {
            model_id = KRequest.GetQueryInt("model_id");
            name = KRequest.GetQueryString("name");
        }
    }
}
