/*
 * Runs Core.CookieAuth on requests built by TempRoot rather than through the site, and CookieAuth
 * reads the request the latest root.Request() set up. LogIn writes three cookies. One holds the
 * user id. One holds the guid and the rights joined by '-', DES-encrypted with Key. The last is
 * the MD5 of guid, user id and Key together, which ties the id to that guid. IsLogin accepts only
 * a matching set.
 */
using System;
using System.Web;
using Common;
using Core;
using Xunit;

namespace SiteTests
{
    /// <summary>Core.CookieAuth on a request made here, with cookies made the way IsLogin checks them.</summary>
    public class CookieAuthTests
    {
        private const string Key = "DES_KEY_PLACEHOLDER";

        /// <summary>The login cookies of user 12 with the given rights.</summary>
        private static void LogIn(HttpContext context, string rights)
        {
            // A fresh guid per call, so no two logins share a token.
            string guid = Guid.NewGuid().ToString("N");
            context.Request.Cookies.Add(new HttpCookie("xxxxxuserid", "12"));
            context.Request.Cookies.Add(new HttpCookie("xxxxxguid", DESEncrypt.Encrypt(guid + "-" + rights, Key)));
            context.Request.Cookies.Add(new HttpCookie("xxxxxtoken", Utils.MD5(guid + "12" + Key)));
        }

        [Fact]
        public void IsLoginChecksTheCookiesAndClearsThemWhenWrong()
        {
            using (TempRoot root = new TempRoot())
            {
                LogIn(root.Request(), "news");
                Assert.True(CookieAuth.IsLogin());

                HttpContext context = root.Request();
                LogIn(context, "news");
                // Changing the id after the token was made breaks the MD5 match. IsLogin then
                // expires four cookies in this order, including xxxxxcookie, which LogIn never
                // set.
                context.Request.Cookies["xxxxxuserid"].Value = "13";
                Assert.False(CookieAuth.IsLogin());
                Assert.Equal(new[] { "xxxxxuserid", "xxxxxcookie", "xxxxxguid", "xxxxxtoken" }, context.Response.Cookies.AllKeys);
                Assert.All(context.Response.Cookies.AllKeys, name => Assert.True(context.Response.Cookies[name].Expires < DateTime.Now));

                // A new request carries no cookies and so is not logged in.
                root.Request();
                Assert.False(CookieAuth.IsLogin());
            }
        }

        [Theory]
        [InlineData("superman", "user", "")]
        [InlineData("news,ad", "ad", "")]
        [InlineData("news,ad", "user", "/ccmsr/cc/login.aspx")]
        [InlineData("12,13", "2", "/ccmsr/cc/login.aspx")]
        public void AuthLetsSupermanAndNamedPagesThroughAndEndsOthers(string rights, string page, string written)
        {
            using (TempRoot root = new TempRoot())
            {
                HttpContext context = root.Request();
                LogIn(context, rights);
                Assert.Equal("", CookieAuth.Auth(page));
                context.Response.Flush();
                Assert.Equal(written, root.Output.ToString());
            }
        }
    }
}
