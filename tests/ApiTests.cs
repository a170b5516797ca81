/*
 * Exercises the tenant-facing signed API end to end through the shared AppFixture. Each test
 * licenses and installs its own tenant on a distinct host, then sends GET requests whose query is
 * signed by Signed and reads the JSON reply. Tenant returns a closure that fixes the host client,
 * the tenant token and app=a7, so tests pass only the extra name/value pairs. Several tests also
 * write rows straight into MyContext between calls, to set up organs, permissions or WeChat
 * bindings, and then check what the API reports about them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    /// <summary>
    /// The signed app API (/api/{action}, /app/{name}) as an integrated app calls it.
    /// </summary>
    [Collection("app")]
    public class ApiTests
    {
        /// <summary>
        /// One fixture instance is shared by every test class in the "app" collection, so database
        /// rows and licence cache entries outlive a single test; each test uses its own tenant key
        /// and host to keep apart.
        /// </summary>
        private readonly AppFixture app;
        public ApiTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Gives upper-case hex MD5 of the UTF-8 bytes; Signed lower-cases only the inner app-key
        /// digest, so the outer signature stays upper-case.
        /// </summary>
        static string Md5(string s) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));

        /// <summary>
        /// A signed URL: query values sorted by name, the non-empty ones joined, + the tenant Token (or + the app key).
        /// </summary>
        static string Signed(string path, string token, params string[] kv)
        {
            // timespan is always added first with the current Unix time; a caller's own timespan
            // pair replaces it, which is how the expiry test sends a time 3700 seconds old.
            var ps = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("timespan", Welnonex.DateTools.GetUnix().ToString()) };
            // kv is read as name, value pairs, and an odd length throws IndexOutOfRangeException
            // on the last name. A later pair with the same name removes the earlier one, so pairs
            // given after Tenant's app=a7 override it.
            for (var i = 0; i < kv.Length; i += 2)
            {
                ps.RemoveAll(p => p.Key == kv[i]);
                ps.Add(new KeyValuePair<string, string>(kv[i], kv[i + 1]));
            }
            // Names are sorted before both the signed string and the query are built, so the order
            // in which callers pass pairs does not matter.
            ps.Sort((a, b) => a.Key.CompareTo(b.Key));
            // Empty values are left out of the signed string but still appear in the query.
            // Example: app=a7 and timespan=T give check "a7"+T, and with token tkt7api0001 the sig
            // is Md5("a7"+T+"tkt7api0001").
            var check = string.Concat(ps.Where(p => p.Value != "").Select(p => p.Value));
            // Every signed URL needs an app pair; without one, First throws
            // InvalidOperationException.
            var iapp = ps.First(p => p.Key == "app").Value;
            // A token starting "appkey:" signs with a derived key: the 16 characters from index 8
            // of Md5(app + ":" + rest), lower-cased, appended to check and hashed again. For app
            // a7 that is Md5(check + lower(Md5("a7:tkt7api0001").Substring(8, 16))).
            var sig = token.StartsWith("appkey:") ? Md5(check + Md5(iapp + ":" + token.Substring(7)).Substring(8, 16).ToLower()) : Md5(check + token);
            // Values are URI-escaped in the query but signed unescaped; sig goes last, outside the
            // sorted list.
            return path + "?" + string.Join("&", ps.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))) + "&sig=" + sig;
        }

        /// <summary>
        /// Installs a tenant with token "tk"+tenant, super admin "admin" and manager "13800000007" (password "pass").
        /// </summary>
        async Task<Func<string, string[], Task<JToken>>> Tenant(string host, string tenant, string wepay = null)
        {
            // Client already licenses the host with no wepay list; the Licence call after it
            // overwrites that cache entry, so the whitelist is in place when one is given.
            var client = app.Client(host, tenant);
            AppFixture.Licence(host, tenant, wepay);
            // The token stored at install is what every later signature for this tenant is built
            // from; the manager password goes in the browser's triple-MD5 form.
            var r = await AppFixture.Post(client, "/install/setup", new { organ_name = "单位", systemtoken = "tk" + tenant, super_username = "admin", super_password = AppFixture.Pwd("admin123"), admin_username = "13800000007", admin_password = AppFixture.Pwd("pass") });
            Assert.True((bool)r["success"], r.ToString());
            // Each call puts app=a7 ahead of the caller's pairs and parses the whole body as JSON,
            // so bare-string replies such as login's still come back as a JToken.
            return async (path, kv) => JToken.Parse(await client.GetStringAsync(Signed(path, "tk" + tenant, new[] { "app", "a7" }.Concat(kv).ToArray())));
        }

        static string Msg(JToken t) => (string)t["message"];

        [Fact]
        public async Task SignatureRulesAndLicenceGate()
        {
            // This client comes straight from the factory, so its host was never put in the
            // licence cache, and the request is expected to be refused before any signature check.
            var unlicensed = app.Factory.CreateClient(new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://api7-nolicence.test") });
            Assert.Equal("当前访问的域名未授权或已过期", Msg(JObject.Parse(await unlicensed.GetStringAsync("/api/check?app=x"))));
            await Tenant("api7-sig.test", "t7api0001");
            var client = app.Client("api7-sig.test", "t7api0001");
            async Task<string> Get(string url) => Msg(JObject.Parse(await client.GetStringAsync(url)));
            // An empty app value drops out of the signed string, so the signature itself is valid,
            // yet the reply is the invalid-app-identifier message.
            Assert.Equal("应用标识无效，请确认eApp参数配置是否正确", await Get(Signed("/api/check", "tkt7api0001", "app", "")));
            // A timespan 3700 seconds old is expected to be refused as expired even though the
            // signature is correct.
            Assert.Equal("request is expired", await Get(Signed("/api/check", "tkt7api0001", "app", "a7", "timespan", (Welnonex.DateTools.GetUnix() - 3700).ToString())));
            // With no timespan at all, the test expects the same expiry answer rather than a
            // signature error.
            Assert.Equal("request is expired", await Get("/api/check?app=a7&sig=" + Md5("a7tkt7api0001")));
            // Fresh timestamp, wrong token: only the signature check should fail.
            Assert.Equal("api token error", await Get(Signed("/api/check", "wrong", "app", "a7")));
            // A valid signature for app a7, which has not been enrolled yet, answers "uninstall".
            Assert.Equal("uninstall", await Get(Signed("/api/check", "tkt7api0001", "app", "a7")));
            // The /app/ path accepts the app-key form of signature as well; the extra x=1 pair is
            // part of what is signed.
            Assert.Equal("uninstall", await Get(Signed("/app/check", "appkey:tkt7api0001", "app", "a7", "x", "1")));
            // This host is licensed for a tenant that was never installed, so no token exists, and
            // signing with an empty token gets the token-empty message.
            var empty = app.Client("api7-notoken.test", "t7api0002");
            Assert.Equal("prirovia token empty", Msg(JObject.Parse(await empty.GetStringAsync(Signed("/api/check", "", "app", "a7")))));
        }

        [Fact]
        public async Task CheckEnrollRegistersAppEnumsMenusAuthorities()
        {
            // api is the signed caller; client is a second client on the same host, used for
            // enrollment posts that sign only the query and carry the app description as the JSON
            // body.
            var api = await Tenant("api7-enroll.test", "t7api0003");
            var client = app.Client("api7-enroll.test", "t7api0003");
            // The app code "system" is refused at enrollment.
            Assert.Equal("“system”为保留字段，不允许注册第三方应用", Msg(await AppFixture.Post(client, Signed("/api/enroll", "tkt7api0003", "app", "system"), new { })));
            // The body holds the cases the assertions below check: a menu with an empty name, an
            // authority with an empty code, and menus nested by parent code.
            var body = new
            {
                name = "应用七", host = "a7.example", sort = 2,
                enums = new[] { new { key = "a7-1", label = "甲", description = "d1" }, new { key = "a7-2", label = "乙", description = "d2" } },
                menus = new[] { new { code = "m1", name = "菜单", link = "/", parent = "", authority = "A7_View", sort = 1 }, new { code = "m2", name = "", link = "/list", parent = "", authority = "", sort = 2 },
                    new { code = "m1a", name = "子一", link = "/a", parent = "m1", authority = "", sort = 3 }, new { code = "m2a", name = "子二", link = "/b", parent = "m2", authority = "A7_View", sort = 4 } },
                authoritys = new[] { new { type = 2, code = "A7_View", name = "查看" }, new { type = 1, code = "", name = "skip" } },
            };
            // Enrolling the same app twice must still succeed, and the Single lookups below show
            // that the second run added no duplicate App or Authority rows.
            for (var i = 0; i < 2; i++)
            {
                Assert.Equal("应用注册成功", Msg(await AppFixture.Post(client, Signed("/api/enroll", "tkt7api0003", "app", "a7"), body)));
            }
            // After enrollment the app answers "install", and node carries the tenant key.
            var check = await api("/app/check", new string[0]);
            Assert.Equal("install", Msg(check));
            Assert.Equal("t7api0003", (string)check["node"]);
            using (var db = new Models.MyContext())
            {
                var a = db.App.Single(o => o.wkey == "t7api0003" && o.app == "a7");
                Assert.Equal(new object[] { "应用七", "a7.example", 2 }, new object[] { a.name, a.host, a.sort });
                // Rows are ordered by the menus' own sort values: m1's link "/" is stored empty,
                // and m2's empty name is replaced by "xApp菜单".
                Assert.Equal(new[] { "m1:菜单:", "m2:xApp菜单:/list", "m1a:子一:/a", "m2a:子二:/b" }, db.AppMenu.Where(o => o.wkey == "t7api0003").OrderBy(o => o.sort).Select(o => o.code + ":" + o.name + ":" + o.link).ToArray());
                // The authority with an empty code is skipped, leaving only A7_View.
                Assert.Equal("A7_View:查看:2", db.Authority.Where(o => o.wkey == "t7api0003" && o.app == "a7").Select(o => o.code + ":" + o.name + ":" + o.type).Single());
                // The role's permission is a comma-terminated code list, so appending "A7_View,"
                // grants the Manager role the enrolled authority that guards m1 and m2a.
                db.Roles.Single(o => o.wkey == "t7api0003" && o.code == "Manager").permission += "A7_View,";
                db.SaveChanges();
            }
            // The client keeps cookies, so this login makes the /menu request below run as the
            // manager.
            await AppFixture.Post(client, "/login?do=login", new { account = "13800000007", password = AppFixture.Pwd("pass") });
            var menu = JArray.Parse(await client.GetStringAsync("/menu")).Single(g => (string)g["title"] == "应用七");
            // Menu links are expected under /app/a7, so m1's empty link becomes /app/a7, and each
            // child appears in the sublist of its parent item.
            Assert.Equal(new[] { "菜单:/app/a7:子一:/app/a7/a", "xApp菜单:/app/a7/list:子二:/app/a7/b" }, menu["items"].Select(i => i["name"] + ":" + i["action"] + ":" + string.Join(",", i["sublist"].Select(s => s["name"] + ":" + s["action"]))).ToArray());
            var e = await api("/api/getenum", new[] { "key", "a7-2" });
            // The enum lookup returns its app, label and description, and a sort of "2" for the
            // second enrolled enum, which carried no sort of its own.
            Assert.Equal(new[] { "a7", "乙", "d2", "2" }, new[] { (string)e["data"]["app"], (string)e["data"]["label"], (string)e["data"]["description"], (string)e["data"]["sort"] });
            Assert.Equal("key is not found", Msg(await api("/api/getenum", new[] { "key", "nokey" })));
            Assert.Equal("key is missing", Msg(await api("/api/getenum", new string[0])));
            Assert.Equal(new[] { "甲", "乙" }, (await api("/app/getenumlist", new[] { "parent", "a7" }))["data"].Select(o => (string)o["label"]).ToArray());
            Assert.Equal("parent is missing", Msg(await api("/api/getenumlist", new string[0])));
            // appcode "A7" still finds app a7, so the lookup is expected to ignore case; the reply
            // is the app host with ihost set to the tenant's domain.
            var host = await api("/api/apphost", new[] { "appcode", "A7" });
            Assert.Equal("http://a7.example?ihost=api7-enroll.test", (string)host["data"]);
            Assert.Equal("app not found", Msg(await api("/api/apphost", new[] { "appcode", "zz" })));
        }

        [Fact]
        public async Task LogStoresRowAndChecksInput()
        {
            var api = await Tenant("api7-log.test", "t7api0004");
            Assert.Equal("未指定用户Sid", Msg(await api("/api/log", new[] { "comments", "x" })));
            Assert.Equal("日志内容不能为空", Msg(await api("/api/log", new[] { "sid", "s1" })));
            // 301 ASCII characters are 301 bytes, one over the 300-byte limit the message names.
            Assert.Equal("日志内容过长，请控制在300字节以内", Msg(await api("/api/log", new[] { "sid", "s1", "comments", new string('x', 301) })));
            Assert.Equal("日志记录成功", Msg(await api("/app/log", new[] { "sid", "s1", "comments", "导出报表" })));
            using (var db = new Models.MyContext())
            {
                // A stored log row is expected to carry model app, method log, the app code as key
                // and the given sid.
                Assert.Equal("app/log/a7/s1", db.Logs.Where(o => o.wkey == "t7api0004" && o.comments == "导出报表").Select(o => o.model + "/" + o.method + "/" + o.key + "/" + o.sid).Single());
            }
        }

        [Fact]
        public async Task PermissionsAnswerFromRolesPermissionsAndOrgans()
        {
            const string t = "t7api0005";
            var api = await Tenant("api7-perm.test", t);
            // The manager's sid is derived from the account name with Welnonex.Sid.Get, matching
            // the account created at install.
            var sid = Welnonex.Sid.Get("13800000007");
            using (var db = new Models.MyContext())
            {
                // Two top-level organs and one System_Setting grant bound to organ o7a; the
                // manager gets System_Account from the Manager role alone.
                db.Add(new Models.Organ { key = "k1", wkey = t, id = "o7a", name = "甲部", type = "", parent = "", state = 1 });
                db.Add(new Models.Organ { key = "k2", wkey = t, id = "o7b", name = "乙部", type = "", parent = "", state = 1 });
                db.Add(new Models.Permission { id = "p7a", wkey = t, sid = sid, code = "System_Setting", organ = "o7a", state = 1 });
                db.SaveChanges();
            }
            // No Permission row is needed for System_Account, because the role grant is enough.
            Assert.True((bool)(await api("/api/permission", new[] { "sid", sid, "code", "System_Account" }))["data"]);
            // The organ-bound System_Setting grant does not count when no organ is asked for, and
            // the refusal names the permission by its display name; uid is accepted in place of
            // sid.
            var no = await api("/app/permission", new[] { "uid", "13800000007", "code", "System_Setting" });
            Assert.Equal(new object[] { false, "您暂未获取“系统设置管理”权限，如需获取请联系管理员" }, new object[] { (bool)no["data"], Msg(no) });
            Assert.Equal("未指定要校验权限的账号", Msg(await api("/api/permission", new[] { "code", "x" })));
            Assert.Equal("未指定要校验的权限代码", Msg(await api("/api/permission", new[] { "sid", sid })));
            var list = await api("/app/permission_list", new[] { "sid", sid, "codes", "System_Account,System_Setting" });
            // Only granted codes appear in the list, so System_Setting is left out rather than set
            // to false.
            Assert.Equal("{\"System_Account\":true}", list["data"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.True((bool)(await api("/api/permissionorgan", new[] { "sid", sid, "code", "System_Setting", "organ", "o7a" }))["data"]);
            // Asking about an organ without a code is refused while the user holds nothing on o7b.
            var organOnly = await api("/app/permissionorgan", new[] { "uid", "13800000007", "organ", "o7b" });
            Assert.Equal(new object[] { false, "您暂未获取乙部相关操作权限，如需获取请联系管理员" }, new object[] { (bool)organOnly["data"], Msg(organOnly) });
            using (var db = new Models.MyContext())
            {
                // A Principal OrganRole on o7b is enough to make the organ-only check true.
                db.Add(new Models.OrganRole { id = "r7", wkey = t, organ = "o7b", sid = sid, role = "Principal" });
                db.SaveChanges();
            }
            Assert.True((bool)(await api("/api/permissionorgan", new[] { "sid", sid, "organ", "o7b" }))["data"]);
            Assert.Equal("未指定要校验的机构", Msg(await api("/api/permissionorgan", new[] { "sid", sid })));
        }

        [Fact]
        public async Task LoginSessionAndAccounts()
        {
            var api = await Tenant("api7-acc.test", "t7api0006");
            // A wrong password gives an empty-string body, not an error object.
            Assert.Equal("", (string)await api("/api/login", new[] { "account", "13800000007", "pwdcode", AppFixture.Pwd("bad") }));
            // A good login returns the sid as a bare JSON string and is expected to store a
            // session key on the account, which is read next.
            var sid = (string)await api("/api/login", new[] { "account", "13800000007", "pwdcode", AppFixture.Pwd("pass") });
            Assert.Equal(Welnonex.Sid.Get("13800000007"), sid);
            string key;
            using (var db = new Models.MyContext())
            {
                key = db.Account.Where(o => o.sid == sid && o.wkey == "t7api0006").Select(o => o.sessionkey).Single();
            }
            // wsession turns that stored key back into the session's sid, user name and tenant
            // key.
            var session = await api("/app/wsession", new[] { "key", key });
            Assert.Equal(new[] { sid, "13800000007", "t7api0006" }, new[] { (string)session["sid"], (string)session["user"], (string)session["wkey"] });
            Assert.Equal("key is missing", Msg(await api("/api/wsession", new string[0])));
            Assert.Equal("key is invalid", Msg(await api("/api/wsession", new[] { "key", "nokey" })));
            // n is the display name; getaccount looks up by sid or by mobile.
            Assert.Equal("管理员", (string)(await api("/app/getaccount", new[] { "sid", sid }))["data"]["n"]);
            Assert.Equal(sid, (string)(await api("/api/getaccount", new[] { "mobile", "13800000007" }))["data"]["sid"]);
            Assert.Equal("账号信息获取失败", Msg(await api("/api/getaccount", new[] { "sid", "nosid" })));
            // Both install accounts hold the Manager role and come back in this order.
            Assert.Equal(new[] { "admin", "13800000007" }, (await api("/api/getaccountlist", new[] { "role", "Manager" }))["data"].Select(o => (string)o["a"]).ToArray());
            // key filters on part of the account text, and size caps the page at one row.
            Assert.Equal(new[] { "13800000007" }, (await api("/api/getaccountlist", new[] { "key", "1380", "size", "1" }))["data"].Select(o => (string)o["a"]).ToArray());
        }

        [Fact]
        public async Task SettingWithWepayListAndLabels()
        {
            // The third argument licenses merchant numbers 1900000001 and 1900000002 as the wepay
            // whitelist.
            var api = await Tenant("api7-set.test", "t7api0007", "1900000001,1900000002");
            Assert.Equal("key is missing", Msg(await api("/api/setting", new string[0])));
            // With a value, the setting is created and returned; a second value for the same key
            // is ignored, and the stored v1 comes back.
            Assert.Equal("v1", (string)(await api("/app/setting", new[] { "key", "K7", "value", "v1" }))["data"]);
            Assert.Equal("v1", (string)(await api("/api/setting", new[] { "key", "K7", "value", "v2" }))["data"]);
            // The key Token is refused outright.
            Assert.Equal("key is not allowed", Msg(await api("/api/setting", new[] { "key", "Token" })));
            // Payment merchant settings are checked against the whitelist: WxPayId 1900000002 is
            // listed and passes, while an AliPayFor value not in the list is refused.
            Assert.True((bool)(await api("/api/setting", new[] { "key", "WxPayId", "value", "1900000002" }))["success"]);
            var refused = await api("/api/setting", new[] { "key", "AliPayFor", "value", "2088000000" });
            Assert.Equal(new object[] { false, "商户号白名单验证失败，请检查（AliPayFor）参数配置是否正确!" }, new object[] { (bool)refused["success"], Msg(refused) });
            // Built-in label keys such as organ have a default. An unknown key is created on first
            // use from the given label, and a later label does not replace it.
            Assert.Equal("机构", (string)(await api("/app/getlabel", new[] { "key", "organ" }))["data"]);
            Assert.Equal("not found key", Msg(await api("/api/getlabel", new[] { "key", "L7" })));
            Assert.Equal("标签", (string)(await api("/api/getlabel", new[] { "key", "L7", "label", "标签" }))["data"]);
            Assert.Equal("标签", (string)(await api("/api/getlabel", new[] { "key", "L7", "label", "别的" }))["data"]);
            Assert.Equal("key is missing", Msg(await api("/api/getlabel", new string[0])));
        }

        [Fact]
        public async Task OrgansSetAndRead()
        {
            const string t = "t7api0008";
            var api = await Tenant("api7-organ.test", t);
            var sid = Welnonex.Sid.Get("13800000007");
            Assert.Equal("organ id is missing", Msg(await api("/api/setorgan", new[] { "name", "x" })));
            Assert.Equal("organ name is missing", Msg(await api("/api/setorgan", new[] { "id", "o1" })));
            // o1 is set twice: the second call renames it and sets the fullname that is read back
            // as title, while the other organs get an empty fullname.
            foreach (var o in new[] { "o1:总部", "o2:分部", "o3:三部", "o1:总部2" })
            {
                Assert.True((bool)(await api("/app/setorgan", new[] { "id", o.Split(':')[0], "name", o.Split(':')[1], "fullname", o == "o1:总部2" ? "集团总部" : "" }))["success"]);
            }
            using (var db = new Models.MyContext())
            {
                // These direct edits make o3 a child of o1, put the manager in department o2 and
                // grant a permission on o1, so the account relates to o1 and o2.
                db.Organ.Single(o => o.wkey == t && o.id == "o3").parent = "o1";
                db.Account.Single(o => o.wkey == t && o.sid == sid).department = "o2";
                db.Add(new Models.Permission { id = "p7o", wkey = t, sid = sid, code = "X", organ = "o1", state = 1 });
                db.SaveChanges();
            }
            var organ = (await api("/app/getorgan", new[] { "id", "o1" }))["data"];
            Assert.Equal(new[] { "总部2", "集团总部" }, new[] { (string)organ["name"], (string)organ["title"] });
            Assert.Equal("organ is not found", Msg(await api("/api/getorgan", new[] { "id", "o9" })));
            // Names come back comma-joined in no order the test relies on, so they are sorted
            // first.
            Assert.Equal("分部,总部2", string.Join(",", ((string)(await api("/app/getorganname", new[] { "ids", "o1,o2" }))["data"]).Split(',').OrderBy(o => o)));
            // The organ ids for the sid are its department plus its permission organs.
            Assert.Equal("o1,o2", (string)(await api("/app/getorganids", new[] { "sid", sid }))["data"]);
            // With no parameters only top-level organs are listed, so o3, now under o1, drops out.
            Assert.Equal(new[] { "o1", "o2" }, (await api("/app/getorganlist", new string[0]))["data"].Select(o => (string)o["id"]).OrderBy(o => o).ToArray());
            Assert.Equal(new[] { "o3" }, (await api("/api/getorganlist", new[] { "parent", "o1" }))["data"].Select(o => (string)o["id"]).ToArray());
            // parent=all with a sid lists the organs that sid is tied to, instead of one level of
            // the tree.
            Assert.Equal(new[] { "o1", "o2" }, (await api("/api/getorganlist", new[] { "parent", "all", "sid", sid }))["data"].Select(o => (string)o["id"]).OrderBy(o => o).ToArray());
            // Tree nodes carry their id as v and their children as c; o3 sits under o1.
            var tree = (await api("/app/getorgantree", new string[0]))["data"];
            Assert.Equal("o3", (string)tree.Single(o => (string)o["v"] == "o1")["c"][0]["v"]);
        }

        [Fact]
        public async Task WxTokenAndPushThroughTheStandIn()
        {
            const string t = "t7api0009";
            var api = await Tenant("api7-wx.test", t);
            var manager = Welnonex.Sid.Get("13800000007");
            // SuperSid holds the super admin's sid written at install; the test later gives it an
            // openid that the push flow turns down.
            var super = Models.Setting.Get(t, "SuperSid");
            // Before WxAppId is set, token and push each fail with their own message.
            Assert.Equal("微信公众号AppId未设置", Msg(await api("/api/wxtoken", new string[0])));
            Assert.Equal("消息接收人未指定", Msg(await api("/api/wxpush", new string[0])));
            // Writing the app id and secret directly into settings is enough for wxtoken to
            // succeed here.
            Models.Setting.Set(t, "WxAppId", "wxexampleappid", "");
            Models.Setting.Set(t, "WxAppSecret", "example-wx-secret", "");
            var token = await api("/app/wxtoken", new string[0]);
            Assert.True((bool)token["success"]);
            Assert.Equal("消息标题未提供", Msg(await api("/api/wxpush", new[] { "sid", manager, "template", "tpl" })));
            Assert.Equal("消息模板未指定", Msg(await api("/api/wxpush", new[] { "sid", manager, "first", "标题" })));
            // In these pairs "@@" splits a value from its colour, and a missing leading # is
            // added, so ff0000 becomes #ff0000. "@@@" splits contents into keyword1, keyword2 and
            // so on, and url is Base64 so that the test can expect it decoded in the message.
            var push = new[] { "sid", manager, "template", "tpl7", "first", "标题@@ff0000", "remark", "备注", "contents", "一@@@二@@#00ff00", "url", Welnonex.Encryptor.Base64Encrypt("https://a7.example/x") };
            // The manager has no openid yet, so the push answers data "1" with the unbound
            // message.
            var unbound = await api("/api/wxpush", push);
            Assert.Equal(new[] { "1", "用户未绑定微信账号" }, new[] { (string)unbound["data"], Msg(unbound) });
            using (var db = new Models.MyContext())
            {
                // Binds the manager to an openid that is accepted and the super admin to one that
                // is not.
                db.Account.Single(o => o.wkey == t && o.sid == manager).wxopenid = "oWX-zhangsan01";
                db.Account.Single(o => o.wkey == t && o.sid == super).wxopenid = "oWX-unknown";
                db.SaveChanges();
            }
            // The app itself, listening on a local port, serves the WeChat stand-in endpoint that WLN_WX_API points at.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS pick a free port; the listener is stopped at once so that the
            // second host started below can bind that port through WLN_PORT.
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("WLN_PORT", port.ToString());
            using (var host = Program.CreateHostBuilder(new string[0]).Build())
            {
                await host.StartAsync();
                // WLN_PORT is cleared once the host is listening, so later hosts do not pick it
                // up, and WLN_WX_API is pointed at it for the push calls.
                Environment.SetEnvironmentVariable("WLN_PORT", null);
                Environment.SetEnvironmentVariable("WLN_WX_API", "http://127.0.0.1:" + port);
                try
                {
                    var sent = await api("/app/wxpush", push);
                    // With the bound openid the push answers data "3" and ok; the last entry of
                    // Wx.Sent is read as the JSON message that was sent.
                    Assert.Equal(new[] { "3", "ok" }, new[] { (string)sent["data"], Msg(sent) });
                    var body = JObject.Parse(Welnonex.OpenApi.Wx.Sent.Last());
                    // Expected template body: colours come from the @@ suffixes, keyword2 from the
                    // second @@@ part, and the remark gets #999999 because it gave no colour.
                    Assert.Equal(new[] { "oWX-zhangsan01", "tpl7", "https://a7.example/x", "标题", "#ff0000", "二", "#00ff00", "备注", "#999999" },
                        new[] { "touser", "template_id", "url", "data.first.value", "data.first.color", "data.keyword2.value", "data.keyword2.color", "data.remark.value", "data.remark.color" }.Select(p => (string)body.SelectToken(p)).ToArray());
                    // Swaps the sid value at index 1 for the super admin, whose openid is turned
                    // down.
                    push[1] = super;
                    var gone = await api("/api/wxpush", push);
                    Assert.Equal(new[] { "1", "用户未绑定微信账号" }, new[] { (string)gone["data"], Msg(gone) });
                }
                finally
                {
                    // Reset in finally, so a failed assertion does not leave later tests pointed
                    // at the stopped host.
                    Environment.SetEnvironmentVariable("WLN_WX_API", null);
                    await host.StopAsync();
                }
            }
            using (var db = new Models.MyContext())
            {
                // After the refused push, the super admin's openid is expected to be cleared to
                // empty.
                Assert.Equal("", db.Account.Single(o => o.wkey == t && o.sid == super).wxopenid);
            }
        }
    }
}
