/*
 * Page code-behind with an empty Page_Load, so loading it reads no request data here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;

namespace garraTec.module.message
{
    public partial class list : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
