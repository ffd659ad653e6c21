/*
 * Category list page: at Init it reads the page number and category id from the query string,
 * loads that category's row from dtcategory, rewrites its content and title, and may redirect.
 * navigation then builds breadcrumb HTML by walking parent ids up from the current category. Text
 * pieces come from a numbered resource string table.
 */
using System;
using System.Linq;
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
	public class list : BasePage
	{
		protected string channel;
		protected int page;
		protected int id;
		protected int totalcount;
		protected string pagelist;
		protected model.s_category model;

		protected override void ShowPage()
		{
			this.Init += new System.EventHandler(list_Init);
		}

		private void list_Init(object sender, System.EventArgs e)
		{
			string title = "";
			this.page = Common.KRequest.GetQueryInt(GetTextByKey(22470), 1);
			id = Common.KRequest.GetQueryInt(GetTextByKey(1884));
			catid = id;
			topid = Common.label.Gettopid(id, dtcategory);
			// The filter is a resource string followed by the id; matched rows are copied into a
			// standalone table.
			System.Data.DataRow[] rows = dtcategory.Select(GetTextByKey(1898) + id, orderBySql);
			System.Data.DataTable table = ToDataTable(rows);
			// No category has this id.
			if (table == null)
			{
				throw new HttpException(404, "Not Found");
			}
			// The table holds at least one row here, so index 0 exists; only that first match is
			// used.
			System.Collections.Generic.List<model.s_category> categories = new Common.ModelHandler<model.s_category>().FillModel(table);
			this.model = categories[0];
			string content = this.model.content;
			// Replaces one resource string in the content with another that embeds imgurl.
			this.model.content = content.Replace(GetTextByKey(36742), GetTextByKey(36770) + imgurl + GetTextByKey(36784));
			if (string.IsNullOrEmpty(cityname))
			{
				title = this.model.catname;
			}
			else
			{
				title = cityname + GetTextByKey(36734) + this.model.catname;
			}
			// Title is the plain or city-prefixed category name, a separator string, then the
			// site's company name.
			this.model.title = title + GetTextByKey(29414) + site.order_company;
			// Type 3 categories with a non-empty http value send the client there.
			if (!string.IsNullOrEmpty(this.model.http) && this.model.typeid == 3)
			{
				System.Web.HttpContext.Current.Response.Redirect(this.model.http);
			}
		}

		/// <summary>
		/// Result is a leading fragment formatted with cityPath, then the ancestors with the root
		/// first, then the current category.
		/// </summary>
		public string navigation(int _key)
		{
			string html = string.Empty;
			string cityPath = "";
			if (requestCity == GetTextByKey(932))
			{
				cityPath = GetTextByKey(32462);
			}
			html += string.Format(GetTextByKey(36802), cityPath);
			string parentId = string.Empty;
			string parents = string.Empty;
			int categoryId = this.model.id;
			System.Data.DataRow[] current = dtcategory.Select(GetTextByKey(36890) + categoryId + GetTextByKey(1878));
			// With no row for the current id, only the leading fragment is returned.
			if (current == null || current.Length == 0)
			{
				return html;
			}
			parentId = current[0][GetTextByKey(8404)].ToString();
			// Each found ancestor is prepended. Example: current 7 with parent 3, whose parent is
			// 1, gives parents = entry for 1 + entry for 3. The walk stops at the resource-string
			// id or at a missing row.
			while (parentId != GetTextByKey(1892))
			{
				System.Data.DataRow[] parentRows = dtcategory.Select(GetTextByKey(36890) + parentId + GetTextByKey(1878));
				if (parentRows == null || parentRows.Length == 0)
				{
					break;
				}
				System.Data.DataRow row = parentRows[0];
				string name = row[GetTextByKey(8352)].ToString();
				string link = GetTextByKey(1128) + row[GetTextByKey(1932)].ToString() + GetTextByKey(1128);
				parents = string.Format(GetTextByKey(36902), link, name, cityPath) + parents;
				parentId = parentRows[0][GetTextByKey(8404)].ToString();
			}
			// Removes four characters at the last occurrence of a resource string, if present.
			int index = parents.LastIndexOf(GetTextByKey(36986));
			if (index > -1)
			{
				parents = parents.Remove(index, 4);
			}
			html += parents;
			html += string.Format(GetTextByKey(36998), GetTextByKey(1128) + current[0][GetTextByKey(1932)].ToString() + GetTextByKey(1128), current[0][GetTextByKey(8352)].ToString(), cityPath);
			return html;
		}

		private System.Data.DataTable ToDataTable(System.Data.DataRow[] rows)
		{
			if (rows == null || rows.Length == 0)
			{
				return null;
			}
			// Clone copies the schema only; ImportRow then adds each row. Null or empty input
			// returns null, which list_Init turns into a 404.
			System.Data.DataTable table = rows[0].Table.Clone();
			foreach (System.Data.DataRow row in rows)
			{
				table.ImportRow(row);
			}
			return table;
		}

		private static string GetTextByKey(int key)
		{
			return (string)ResourceHost.StringTable.GetString(key);
		}
	}
}
