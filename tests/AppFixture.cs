/*
 * Builds the one shared test environment: it finds the project root and points configuration at a
 * freshly dropped and migrated MariaDB database and a temp copy of the directory data, then
 * creates the WebApplicationFactory over Program. Tests call Licence or Client to put a host into
 * wKey's private cache before any request, since the tests expect requests on unlicensed hosts to
 * be refused. Admin and Post add installation, login and JSON posting on top. xUnit makes one
 * fixture for the "app" collection and disposes the factory at the end, and parallel runs are off
 * so tests never overlap on this shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace prirovia.Tests
{
    /// <summary>
    /// Starts the real Program/Startup on an empty MariaDB database (WLN_TEST_DB, default prirovia_test).
    /// Tests begin behind the licence check: each test tenant's host gets a wKey put into wKey's cache here.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string Db = Environment.GetEnvironmentVariable("WLN_TEST_DB") ?? "prirovia_test";
        public static string ConnStr(string db) => "Server=127.0.0.1;Port=3306;Database=" + db + ";User=prirovia;Password=prirovia;";
        public WebApplicationFactory<Program> Factory { get; }

        public AppFixture()
        {
            // The working directory and environment are set before the database is touched and the
            // factory is built, so code reading them at startup sees the test values.
            Directory.SetCurrentDirectory(Root);
            Environment.SetEnvironmentVariable("WLN_CONNSTR_MYSQL", ConnStr(Db));
            Environment.SetEnvironmentVariable("WLN_XSAPP_SERVICE", "");
            Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_PRIROVIA", Root);
            // The directory data is copied to a temp file named after the database, so tests work
            // on a copy and tests/data/directory.json stays as it is.
            var directory = Path.Combine(Path.GetTempPath(), "prirovia-directory-" + Db + ".json");
            File.Copy(Path.Combine(Root, "tests", "data", "directory.json"), directory, true);
            Environment.SetEnvironmentVariable("WLN_STUB_DIRECTORY", directory);
            ResetDatabase(Db);
            using (var db = new Models.MyContext())
            {
                Microsoft.EntityFrameworkCore.RelationalDatabaseFacadeExtensions.Migrate(db.Database);
            }
            Factory = new WebApplicationFactory<Program>();
        }

        public static void ResetDatabase(string db)
        {
            // ConnStr("") connects without selecting a database, so the test database can be
            // dropped and recreated.
            using (var conn = new MySqlConnection(ConnStr("")))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // Drops and recreates the whole database with utf8mb4, so every run starts with no
                // tables before migration.
                cmd.CommandText = "DROP DATABASE IF EXISTS `" + db + "`; CREATE DATABASE `" + db + "` CHARACTER SET utf8mb4;";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The test's own call: licenses one host for one tenant in wKey's cache.
        /// </summary>
        public static void Licence(string host, string tenant, string wepay = null)
        {
            // Reaches wKey's non-public static Cache through reflection. The dictionary is keyed
            // by host name, so setting an entry overwrites whatever licence the host had before.
            var cache = (Dictionary<string, wKey>)typeof(wKey).GetProperty("Cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // past and CacheTime are both set 86400 seconds (one day) ahead, which keeps the entry
            // valid for the run.
            var past = Welnonex.XCore.NowUnix + 86400;
            cache[host] = new wKey { wkey = tenant, domains = host, Domain = host, past = past, CacheTime = past, wepay = wepay };
        }

        /// <summary>
        /// A client for a licensed tenant host; cookies are kept, redirects are not followed.
        /// </summary>
        public HttpClient Client(string host, string tenant)
        {
            Licence(host, tenant);
            // AllowAutoRedirect is off so that tests can read the Location header of each redirect
            // themselves.
            return Factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://" + host), AllowAutoRedirect = false });
        }

        /// <summary>
        /// The browser's password form: upper-case triple hex md5, as the login page sends it.
        /// </summary>
        public static string Pwd(string plain)
        {
            string md5(string s) => System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));
            // Each round hashes the upper-case hex string of the previous one: Pwd("pass") is MD5
            // of MD5 of MD5("pass").
            return md5(md5(md5(plain)));
        }

        public static async Task<JObject> Post(HttpClient client, string url, object body)
        {
            var res = await client.PostAsync(url, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            // The body is parsed as a JSON object whatever the status code, and a reply that is
            // not an object throws.
            return JObject.Parse(await res.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Installs a tenant (super admin "admin" / "admin123") and logs the client in.
        /// </summary>
        public async Task<HttpClient> Admin(string host, string tenant)
        {
            var client = Client(host, tenant);
            using (var db = new Models.MyContext())
            {
                // Installation runs only while the tenant has no accounts, so several tests can
                // share a tenant and each still gets a logged-in admin.
                if (!db.Account.Any(a => a.wkey == tenant))
                {
                    var r = await Post(client, "/install/setup", new { organ_name = "测试单位", systemname = "测试系统", systemtoken = "token" + tenant, super_username = "admin", super_password = Pwd("admin123") });
                    Assert.True(r.Value<bool?>("success") == true, r.ToString());
                    await client.GetAsync("/install/finish");
                }
            }
            var login = await Post(client, "/login?do=login", new { account = "admin", password = Pwd("admin123") });
            Assert.True(login.Value<bool?>("success") == true, login.ToString());
            return client;
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            // Walks up from the output directory to the first folder that holds prirovia.csproj;
            // if none does, the result is null.
            while (dir != null && !File.Exists(Path.Combine(dir, "prirovia.csproj")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        public void Dispose()
        {
            Factory.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
