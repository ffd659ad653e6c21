/*
 * Page code-behind whose Page_Load copies three query values into public fields on every load
 * through KRequest: "name" as a string, and "model_id" and "id" as integers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;

namespace garraTec.module.model
{
    public partial class edit_field : System.Web.UI.Page
    {
        public int model_id;
        public int id;
        public string name;
        protected void Page_Load(object sender, EventArgs e)
        {
            name = KRequest.GetQueryString("name");
            model_id = KRequest.GetQueryInt("model_id");
            id = KRequest.GetQueryInt("id");

        }
    }
}
