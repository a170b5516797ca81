/*
 * Starts the built app as a separate dotnet process against a freshly reset database. It checks
 * that startup creates the schema and that an unlicensed host gets the licence message on both a
 * page and the check API. The process is killed in finally, and the table count is then read
 * directly from information_schema.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace prirovia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Program.Main migrates an empty database, listens, and answers an unlicensed host with the licence message.
        /// </summary>
        [Fact]
        public async Task StartMigratesEmptyDatabaseAndGatesUnlicensedHost()
        {
            const string db = "prirovia_test_start";
            AppFixture.ResetDatabase(db);
            // The parent of the test output folder names the build configuration, so the matching
            // app build is launched.
            var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            // A random port from 6000 to 13999.
            var port = 5000 + new Random().Next(1000, 9000);
            var psi = new ProcessStartInfo("dotnet", Path.Combine(AppFixture.Root, "bin", config, "net10.0", "prirovia.dll")) { WorkingDirectory = AppFixture.Root };
            psi.Environment["WLN_CONNSTR_MYSQL"] = AppFixture.ConnStr(db);
            psi.Environment["WLN_XSAPP_SERVICE"] = "";
            psi.Environment["WLN_PORT"] = port.ToString();
            using (var process = Process.Start(psi))
            using (var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) })
            {
                try
                {
                    string page = null;
                    // Polls up to 120 times, 500 ms apart (about 60 s), until the app answers. If
                    // it never does, page stays null and Contains fails.
                    for (var i = 0; i < 120 && page == null; i++)
                    {
                        try { page = await http.GetStringAsync("/"); } catch (HttpRequestException) { await Task.Delay(500); }
                    }
                    Assert.Contains("当前访问的域名未授权或已过期", page);
                    Assert.Equal("当前访问的域名未授权或已过期", (string)Newtonsoft.Json.Linq.JObject.Parse(await http.GetStringAsync("/api/check?app=x"))["message"]);
                }
                finally
                {
                    // Kill(true) also ends any child processes of the app.
                    process.Kill(true);
                }
            }
            using (var conn = new MySqlConnection(AppFixture.ConnStr(db)))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // The underscore is escaped because LIKE treats _ as a one-character wildcard.
                // Sixteen prirovia_ tables are expected.
                cmd.CommandText = "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = @db AND table_name LIKE 'prirovia\\_%'";
                cmd.Parameters.AddWithValue("@db", db);
                Assert.Equal(16L, Convert.ToInt64(cmd.ExecuteScalar()));
            }
        }
    }
}
