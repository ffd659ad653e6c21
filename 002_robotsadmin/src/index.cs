/*
 * Lets an admin edit the site's robots.txt: the file is read into a text box on first load, and
 * submitting overwrites it with the box's text as UTF-8.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using Common;
using ui;




namespace robots.admin
{
	public partial class index : ui.ManagePage
	{
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every request, postbacks included, so the click handler has the path.
            filePath = Utils.GetMapPath("/robots.txt");
            if (File.Exists(filePath))
            {
                // Skipped on postback so the user's edits aren't replaced by the file.
                if (!this.Page.IsPostBack)
                {
                    using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.UTF8))
                    {
                        txtContent.Text = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
        }


        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Create truncates an existing file or makes a new one, so the text fully replaces the
            // old content.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                string content = txtContent.Text;
                byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
        }
    }
}
