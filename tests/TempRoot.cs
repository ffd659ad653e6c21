using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace SiteTests
{
    /// <summary>
    /// A fresh folder that stands for the site root of library calls made outside a site: it is the
    /// current directory while the test runs (Common.Utils.GetMapPath resolves against it there), and
    /// Request() makes HttpContext.Current a request of an application rooted in it (Mono reads the
    /// application's paths from the AppDomain's data).
    /// </summary>
    public sealed class TempRoot : IDisposable
    {
        public readonly string Dir;
        public readonly StringWriter Output = new StringWriter();
        private readonly string previous = Directory.GetCurrentDirectory();

        public TempRoot()
        {
            Dir = Path.Combine(Path.GetTempPath(), "syvenex-lib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
        }

        public HttpContext Request()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Dir + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("index.aspx", "", Output));
            return HttpContext.Current;
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Dir, true);
        }
    }
}
