/*
 * Exercises Import.Handle against zip archives built during the test. Export writes each table as
 * a JSON entry into a password-protected xchange.zip inside a new temp folder. Seed puts one
 * account and one setting under a tenant key, and Rows reads a tenant's accounts, settings and
 * organs back as sorted, tagged strings. Each test uses its own tenant keys and id prefixes, so
 * its rows stay apart from other tests that share the database. It then checks Handle's result or
 * exception, the tenant's rows, and whether the folder still exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Xunit;

namespace prirovia.Tests
{
    [Collection("app")]
    public class ImportTests
    {
        /// <summary>
        /// Taking AppFixture ties the class to the shared "app" collection fixture, even though no
        /// member uses it.
        /// </summary>
        public ImportTests(AppFixture app) { }

        // 测试自建的导出包：xchange.zip（ZipCrypto，密码 = password；Stored 使错误密码必定抛 ZipException），每个表一个 <Type>.table
        private static string Export(string password, params (string name, object rows)[] tables)
        {
            // A GUID-named folder keeps repeated runs apart. The caller must delete it unless
            // Handle removes it.
            var dir = Path.Combine(Path.GetTempPath(), "prirovia-import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(dir, "xchange.zip"))) { Password = password })
            {
                foreach (var t in tables)
                {
                    zip.PutNextEntry(new ZipEntry(t.name + ".table") { CompressionMethod = CompressionMethod.Stored });
                    var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(t.rows));
                    zip.Write(data, 0, data.Length);
                }
            }
            return dir;
        }

        /// <summary>
        /// The seeded account id (prefix + "a1") equals an archived account id in the first test,
        /// so that test also covers replacing a row whose id comes back in the archive.
        /// </summary>
        private static void Seed(string wkey, string prefix)
        {
            using (var db = new Models.MyContext())
            {
                db.Account.Add(new Models.Account { id = prefix + "a1", wkey = wkey, sid = prefix + "s1", account = "old" });
                db.Setting.Add(new Models.Setting { id = prefix + "g1", wkey = wkey, key = "OrganName", value = "old" });
                db.SaveChanges();
            }
        }

        private static string[] Rows(string wkey)
        {
            using (var db = new Models.MyContext())
            {
                // The a:, g: and o: tags plus an ordinal sort make the array independent of
                // database order and culture. For example, "o:001001=…" sorts before "o:001=…"
                // because '0' comes before '=' ordinally. ToArray runs inside the using block, and
                // that is where the Setting and Organ queries concatenated after ToList execute.
                return db.Account.Where(a => a.wkey == wkey).Select(a => "a:" + a.account).ToList()
                    .Concat(db.Setting.Where(a => a.wkey == wkey).Select(a => "g:" + a.key + "=" + a.value))
                    .Concat(db.Organ.Where(a => a.wkey == wkey).Select(a => "o:" + a.id + "=" + a.name))
                    .OrderBy(a => a, StringComparer.Ordinal).ToArray();
            }
        }

        /// <summary>
        /// Handle opens the zip with the tenant key, replaces that tenant's rows (other tenants untouched),
        /// counts the files' tables and rows, and removes the folder.
        /// </summary>
        [Fact]
        public void HandleReplacesTenantRowsAndRemovesFolder()
        {
            Seed("t10imp01", "t10imp01");
            Seed("t10imp02", "t10imp02");
            // The zip password equals the tenant key. One archived account carries wkey "other"
            // and the rest carry none, yet the assertions expect every row under t10imp01 after
            // the import.
            var dir = Export("t10imp01",
                ("Account", new[] { new Models.Account { id = "t10imp01a1", wkey = "other", sid = "s1", account = "admin" }, new Models.Account { id = "t10imp01a2", sid = "s2", account = "user" } }),
                ("Setting", new[] { new Models.Setting { id = "t10imp01g2", key = "OrganName", value = "新单位" } }),
                ("Organ", new[] { new Models.Organ { key = "t10imp01o1", id = "001", name = "总部" }, new Models.Organ { key = "t10imp01o2", id = "001001", name = "研发部" } }));
            var log = new StringWriter();
            var console = Console.Out;
            // Handle writes its summary to Console.Out. Restoring the original writer in finally
            // stops later tests from writing into this StringWriter, even if Handle throws.
            Console.SetOut(log);
            try { Assert.True(Import.Handle(dir, "t10imp01")); }
            finally { Console.SetOut(console); }
            // Three tables holding five rows: two accounts, one setting and two organs.
            Assert.Contains("Import table:3 rows:5", log.ToString());
            Assert.Equal(new[] { "a:admin", "a:user", "g:OrganName=新单位", "o:001001=研发部", "o:001=总部" }, Rows("t10imp01"));
            // The other tenant's seeded rows must come through unchanged.
            Assert.Equal(new[] { "a:old", "g:OrganName=old" }, Rows("t10imp02"));
            Assert.False(Directory.Exists(dir));
        }

        /// <summary>
        /// A zip under another password and a folder without a zip throw out of Handle; the tenant's rows stay.
        /// </summary>
        [Fact]
        public void WrongPasswordOrMissingZipThrowsAndKeepsRows()
        {
            Seed("t10imp03", "t10imp03");
            // The archive is locked with another tenant's key, so opening it as t10imp03 fails.
            var wrong = Export("t10imp04", ("Account", new[] { new Models.Account { id = "t10imp03x", sid = "x", account = "x" } }));
            Assert.Throws<ZipException>(() => Import.Handle(wrong, "t10imp03"));
            var empty = Path.Combine(Path.GetTempPath(), "prirovia-import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            Assert.Throws<FileNotFoundException>(() => Import.Handle(empty, "t10imp03"));
            Assert.Equal(new[] { "a:old", "g:OrganName=old" }, Rows("t10imp03"));
            // Handle threw before removing anything, so the test deletes both folders itself.
            Directory.Delete(wrong, true);
            Directory.Delete(empty, true);
        }

        /// <summary>
        /// An archive row that the save refuses (an account without sid) fails the import; the tenant's old rows
        /// and the read table files stay.
        /// </summary>
        [Fact]
        public void FailedSaveKeepsOldRowsAndFiles()
        {
            Seed("t10imp05", "t10imp05");
            var dir = Export("t10imp05", ("Account", new[] { new Models.Account { id = "t10imp05a2", account = "nosid" } }));
            // A refused save makes Handle return false instead of throwing, and the folder is left
            // in place.
            Assert.False(Import.Handle(dir, "t10imp05"));
            Assert.Equal(new[] { "a:old", "g:OrganName=old" }, Rows("t10imp05"));
            Assert.True(File.Exists(Path.Combine(dir, "Account.table")));
            Directory.Delete(dir, true);
        }
    }
}
