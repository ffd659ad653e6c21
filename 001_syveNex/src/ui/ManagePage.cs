/*
 * Page base class whose constructor passes each new instance to RegisterPage.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Common;

namespace ui
{
	public partial class ManagePage : System.Web.UI.Page
	{
		public ManagePage()
		{
			RegisterPage(this);
		}
	}
}
