/*
 * Runs one copy of the site for all test classes in the "site" collection and gives them HTTP
 * clients for it. The constructor copies the web root into a new temporary folder, deletes its
 * database file, and starts start-site.sh with the folder and ports in environment variables. It
 * then polls until the site answers. Dispose stops the process and deletes the folder. Because the
 * fixture is shared, the classes in the collection see each other's rows in one database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace SiteTests
{
    /// <summary>
    /// Starts the site the way the README does (start-site.sh), on a fresh copy of the web root with
    /// its own database, and stops it when the tests of the collection are done. Client's requests carry
    /// an admin's login cookies, Anonymous's none.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public readonly string Root;
        public readonly HttpClient Client;
        public readonly HttpClient Anonymous;
        private readonly Process site;

        public SiteFixture()
        {
            string repo = RepoRoot();
            // A new GUID per run keeps separate or leftover runs from sharing a folder.
            Root = Path.Combine(Path.GetTempPath(), "syvenex-site-" + Guid.NewGuid().ToString("N"));
            CopyTree(Path.Combine(repo, "001_syveNex", "web"), Root);
            // The copied database is deleted so that no rows carried in the repository's copy
            // reach the tests.
            File.Delete(Path.Combine(Root, "App_Data", "site.db"));
            // The HTTP port falls in 18080 to 19079 and the FastCGI port is 1000 above it, in
            // 19080 to 20079, so the two ranges never overlap.
            int port = 18080 + new Random().Next(1000);
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "start-site.sh") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["SITE_ROOT"] = Root;
            start.EnvironmentVariables["SITE_PORT"] = port.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = (port + 1000).ToString();
            site = Process.Start(start);
            // Both redirected streams are read and thrown away; without readers the script could
            // block once a pipe fills.
            site.OutputDataReceived += (s, e) => { };
            site.ErrorDataReceived += (s, e) => { };
            site.BeginOutputReadLine();
            site.BeginErrorReadLine();
            Uri address = new Uri("http://127.0.0.1:" + port + "/");
            // Only Client carries the login cookies. The container is bound to this address, so
            // they go with every request to it.
            Client = new HttpClient(new HttpClientHandler { CookieContainer = LogIn(address) }) { BaseAddress = address, Timeout = TimeSpan.FromSeconds(60) };
            Anonymous = new HttpClient { BaseAddress = address, Timeout = TimeSpan.FromSeconds(60) };
            // Up to 120 tries half a second apart, about a minute. A 502 means the web server is
            // up but the FastCGI side is not yet. A refused connection surfaces from Result as
            // AggregateException and is retried too. Any other status, even an error, counts as
            // started.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (Client.GetAsync("api/category.aspx").Result.StatusCode != System.Net.HttpStatusCode.BadGateway)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(500);
            }
            // On time-out the process and folder are cleaned up here, since no instance exists to
            // be disposed once the constructor throws.
            Dispose();
            throw new InvalidOperationException("the site did not start");
        }

        /// <summary>
        /// The cookies of a logged-in admin (user 1, rights "superman"), made the way Core.CookieAuth.IsLogin
        /// checks them: the login page that writes them is not part of this program.
        /// </summary>
        private static CookieContainer LogIn(Uri address)
        {
            const string Key = "DES_KEY_PLACEHOLDER";
            string guid = Guid.NewGuid().ToString("N");
            CookieContainer cookies = new CookieContainer();
            // The three cookies must agree: the userid "1" is the same value hashed into the
            // token, and the guid is both encrypted with the rights and hashed with the same key.
            // A new guid each call gives a fresh set.
            cookies.Add(address, new Cookie("xxxxxuserid", "1"));
            cookies.Add(address, new Cookie("xxxxxguid", Common.Utils.UrlEncode(Common.DESEncrypt.Encrypt(guid + "-superman", Key))));
            cookies.Add(address, new Cookie("xxxxxtoken", Common.Utils.MD5(guid + "1" + Key)));
            return cookies;
        }

        /// <summary>Answers the reply to a request of client (Client when none is given).</summary>
        public string Get(string path, HttpClient client = null)
        {
            // Blocks on Result. A status other than success throws, wrapped in AggregateException,
            // and fails the calling test.
            return (client ?? Client).GetStringAsync(path).Result;
        }

        public string Post(string path, HttpContent body, HttpClient client = null)
        {
            // Unlike Get, the reply body is returned whatever the status, so tests can read error
            // replies.
            return (client ?? Client).PostAsync(path, body).Result.Content.ReadAsStringAsync().Result;
        }

        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder until one holds start-site.sh. The trailing
            // separator is trimmed first, or GetDirectoryName would return the same folder and the
            // loop would not climb.
            while (!File.Exists(Path.Combine(dir, "start-site.sh")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        public static void CopyTree(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Each path keeps its part after from and is appended to to. Folders are made first,
            // empty ones included, so that every File.Copy has its target folder.
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(to + dir.Substring(from.Length));
            }
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, to + file.Substring(from.Length), true);
            }
        }

        public void Dispose()
        {
            Client.Dispose();
            Anonymous.Dispose();
            if (!site.HasExited)
            {
                // A TERM signal lets the script shut down what it started. The wait is capped at
                // 20 seconds before the folder is deleted.
                Process.Start("kill", "-TERM " + site.Id).WaitForExit();
                site.WaitForExit(20000);
            }
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Binds SiteFixture to the "site" collection, so every class marked with it shares one site
    /// and those classes do not run in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
