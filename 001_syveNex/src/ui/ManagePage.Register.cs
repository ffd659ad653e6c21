using System;
using System.Collections.Generic;
using System.Web.UI;

namespace ui
{
	public partial class ManagePage
	{
		private static readonly HashSet<Type> registeredPages = new HashSet<Type>();

		/// <summary>
		/// Registers the admin page's class once. Nothing in this program logs an admin in, so the page
		/// is never stopped here.
		/// </summary>
		protected static void RegisterPage(Page page)
		{
			lock (registeredPages)
			{
				registeredPages.Add(page.GetType());
			}
		}
	}
}
