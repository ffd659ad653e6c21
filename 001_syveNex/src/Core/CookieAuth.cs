/*
 * Checks request cookies to decide whether a user is logged in and which nodes the user may reach.
 * IsLogin rebuilds a token from the decrypted guid cookie and the user id, and compares it with
 * the token cookie. On a mismatch it clears the login cookies. CheckLogin and Auth answer failure
 * by writing the login page path into the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Common;
using DataAccess;
using model;
namespace Core
{
    public class CookieAuth
    {
        /// <summary>
        /// 登录页地址：未登录或无权限时写出
        /// </summary>
        private const string LoginPage = "/ccmsr/cc/login.aspx";

        /// <summary>
        /// 是否已经登录
        /// </summary>
        public static bool IsLogin()
        {
            HttpContext.Current.Response.Expires = 0;
            HttpContext.Current.Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.AddHeader("Cache-Control", "no-cache");
            HttpContext.Current.Response.AddHeader("Cache-Control", "no-store");


            // All three cookies must be non-empty. If any one is missing, control falls through to
            // clearing them all.
            if (Utils.GetCookie("xxxxxuserid", "") != "" && Utils.GetCookie("xxxxxguid", "") != "" && Utils.GetCookie("xxxxxtoken", "") != "")
            {
                string guid = DESEncrypt.Decrypt(Utils.GetCookie("xxxxxguid", ""), "DES_KEY_PLACEHOLDER").Split('-')[0];
                string userid = Utils.GetCookie("xxxxxuserid", "");

                // Example: a guid part "a1" and a userid "7" give MD5 of "a17" plus the key, which
                // must equal the token cookie exactly.
                if (Utils.MD5(guid + userid + "DES_KEY_PLACEHOLDER") == Utils.GetCookie("xxxxxtoken", ""))
                {

                    return true;
                }
            }

            Utils.WriteCookie("xxxxxuserid", "", -14400);
            Utils.WriteCookie("xxxxxcookie", "", -14400);
            Utils.WriteCookie("xxxxxguid", "", -14400);
            Utils.WriteCookie("xxxxxtoken", "", -14400);

            return false;
        }

        /// <summary>
        /// 是否已经登录；未登录时写出登录页地址（同Auth），调用者随即返回
        /// </summary>
        public static bool CheckLogin()
        {
            if (IsLogin())
            {
                return true;
            }
            HttpContext.Current.Response.Write(LoginPage);
            return false;
        }

        /// <summary>
        /// 权限验证
        /// </summary>
        public static string Auth(string jiedian)
        {
            string s = null;

            #region

            //验证cookies
            s = DESEncrypt.Decrypt(Utils.GetCookie("xxxxxguid", ""), "DES_KEY_PLACEHOLDER").Split('-')[1];


            // The decrypted text after the first dash is either "superman", which grants every
            // node, or a comma list of nodes.
            if (s == "superman")
            {

                return "";
            }
            else if (!s.Split(',').Contains(jiedian))
            {
                // Ending the response here stops the caller's own code from running for a node
                // that is not in the list.
                HttpContext.Current.Response.Write(LoginPage);
                HttpContext.Current.Response.End();
            }
            return "";
            #endregion
        }


    }






}
