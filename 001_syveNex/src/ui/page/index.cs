/*
 * Home page that, at Init, sets the SEO title to the site title, or to the city name, a looked-up
 * string and the site title when a city name is present.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI.HtmlControls;
using ui;

namespace ui.page
{
	public class index : BasePage
	{
		protected override void ShowPage()
		{
			this.Init += new System.EventHandler(index_Init);
		}

		private void index_Init(object sender, System.EventArgs e)
		{
			string cityName = cityhanziname();
			string title = site.title;
			// Plain title is the default when no city name is found.
			site.seotitle = title;
			if (!string.IsNullOrEmpty(cityName))
			{
				site.seotitle = cityName + GetTextById(36734) + title;
			}
		}

		private static string GetTextById(int id)
		{
			return (string)ResourceHost.StringTable.GetString(id);
		}
	}
}
