using System.Web.UI.WebControls;

namespace robots.admin
{
	public partial class index
	{
		protected string filePath;
		protected TextBox txtContent;
		protected Button btnSubmit;
	}
}
