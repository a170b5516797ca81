/*
 * Exercises the /system management pages as a signed-in admin, one host and tenant key per test.
 * Areas covered are accounts, rights refusals and logs, the organ tree, roles and authorities,
 * apps and their menus, enums and labels, settings with the DingTalk check, and directory sync.
 * Most calls go through Call, which posts a JSON body and parses whatever JSON comes back, and
 * through Page, which requires status 200 before returning the HTML. Steps within a test run in
 * order because later calls use the sids, ids and codes created by earlier ones. Some checks read
 * rows back through MyContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    [Collection("app")]
    public class SystemTests
    {
        private readonly AppFixture app;
        public SystemTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// A null body is sent as {}. The result is a JToken because endpoints answer with an
        /// object, an array or a bare string, as the pinyin helper does.
        /// </summary>
        private static async Task<JToken> Call(HttpClient client, string url, object body = null)
        {
            var res = await client.PostAsync(url, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body ?? new { }), Encoding.UTF8, "application/json"));
            return JToken.Parse(await res.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Fails on any status other than 200, including a redirect to login, before reading the
        /// body.
        /// </summary>
        private static async Task<string> Page(HttpClient client, string url)
        {
            var res = await client.GetAsync(url);
            Assert.Equal(System.Net.HttpStatusCode.OK, res.StatusCode);
            return await res.Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task AccountsPagerGetSetDelAndDuplicateName()
        {
            var client = await app.Admin("sys-account.test", "t00000051");
            Assert.Contains("?do=pager", await Page(client, "/system/account"));
            // do=roles returns options whose value fields hold role codes.
            Assert.Contains((await Call(client, "/system/account?do=roles")).Select(r => (string)r["value"]), v => v == "Member");
            // state accepts a boolean here and the string "false" further down. get reports it
            // back as a boolean.
            var created = await Call(client, "/system/account?do=set", new { account = "zhang", name = "张三", department = "", role = "Member", state = true });
            Assert.True((bool)created["success"], (string)created["message"]);
            var dup = await Call(client, "/system/account?do=set", new { account = "zhang", name = "李四", state = true });
            Assert.Equal("账号【zhang】已存在，请更换", (string)dup["message"]);
            // The pager filters by key, reports state as "1" and shows the role by its display
            // name.
            var pager = await Call(client, "/system/account?do=pager", new { key = "zhang", page = 1, size = 12 });
            Assert.Equal(1, (int)pager["total"]);
            Assert.Equal("1", (string)pager["rows"][0]["state"]);
            Assert.Equal("普通用户", (string)pager["rows"][0]["role"]);
            var sid = (string)pager["rows"][0]["sid"];
            var updated = await Call(client, "/system/account?do=set", new { sid, account = "zhang", name = "张三丰", role = "Member", state = "false" });
            Assert.True((bool)updated["success"]);
            var got = await Call(client, "/system/account?do=get", new { sid });
            Assert.Equal("张三丰", (string)got["name"]);
            Assert.False((bool)got["state"]);
            using (var db = new Models.MyContext())
            {
                Assert.Equal(1, db.Account.Count(a => a.wkey == "t00000051" && a.account == "zhang"));
                // The SuperSid setting names the super account, which cannot be deleted.
                var super = Models.Setting.Get("t00000051", "SuperSid", db);
                Assert.Equal("系统管理员及当前登录账号不可删除", (string)(await Call(client, "/system/account?do=del", new { sid = super }))["message"]);
            }
            Assert.True((bool)(await Call(client, "/system/account?do=del", new { sid }))["success"]);
        }

        [Fact]
        public async Task NoRightAnswersAndOwnLogs()
        {
            var admin = await app.Admin("sys-right.test", "t00000052");
            // No password is sent. The member's login below relies on the default password that
            // the set endpoint is expected to assign.
            await Call(admin, "/system/account?do=set", new { account = "member1", name = "成员", role = "Member", state = true });
            var member = app.Client("sys-right.test", "t00000052");
            var login = await AppFixture.Post(member, "/login?do=login", new { account = "member1", password = AppFixture.Pwd("111111") });
            Assert.True((bool)login["success"], (string)login["message"]);
            // The page HTML-encodes the message, so it is decoded before searching.
            Assert.Contains("您没有访问当前页面的权限", System.Net.WebUtility.HtmlDecode(await (await member.GetAsync("/system/account")).Content.ReadAsStringAsync()));
            // Each management endpoint answers a Member with the no-right JSON message rather than
            // performing the operation.
            foreach (var url in new[] { "/system/apps?do=pager", "/system/organs?do=set", "/system/settings?do=update", "/system/logs?do=pager" })
            {
                Assert.Equal("您没有执行当前操作的权限", (string)(await Call(member, url))["message"]);
            }
            // sid=my limits the pager to the caller's own logs. The member's login is its single
            // entry and names the account.
            var own = await Call(member, "/system/logs?do=pager&sid=my", new { page = 1 });
            Assert.Equal(1, (int)own["total"]);
            Assert.Contains("member1", (string)own["rows"][0]["comments"]);
            Assert.Contains("?do=pager", await Page(admin, "/system/logs"));
            // The admin's pager counts the tenant's logs as a whole, at least two by this point.
            Assert.True((int)(await Call(admin, "/system/logs?do=pager", new { page = 1 }))["total"] >= 2);
            // 安装的管理员角色带有组织机构权限
            Assert.Contains(",System_Organs,", new Models.MyContext().Roles.First(a => a.wkey == "t00000052" && a.code == "Manager").permission);
        }

        [Fact]
        public async Task OrgansTreeChildIdsAndRules()
        {
            var client = await app.Admin("sys-organs.test", "t00000053");
            // Adding an OrganType enum entry makes the organs page list it as a type, with the
            // label used as the value.
            await Call(client, "/system/enums?do=set", new { parent = "OrganType", key = "dept", label = "部门", state = true });
            Assert.Contains("var types = [{\"label\":\"部门\",\"value\":\"部门\"}];", await Page(client, "/system/organs"));
            async Task<string> Add(string name, string parent) => (string)(await Call(client, "/system/organs?do=set", new { name, parent, state = true }))["data"];
            // Top-level ids are 01 and 02. Children of 01 append two digits (0101, 0102), as does
            // the child of 0101 (010101). The child of that six-character id appends three digits,
            // giving 010101001.
            Assert.Equal("01", await Add("总部", ""));
            Assert.Equal("02", await Add("分部", ""));
            Assert.Equal("0101", await Add("研发", "01"));
            Assert.Equal("0102", await Add("市场", "01"));
            Assert.Equal("010101", await Add("一组", "0101"));
            Assert.Equal("010101001", await Add("小组", "010101"));
            // A parent id that has no organ row is refused.
            Assert.Equal("上级组织机构无效", (string)(await Call(client, "/system/organs?do=set", new { name = "x", parent = "09" }))["message"]);
            var tree = await Call(client, "/system/organs?do=pager", new { key = "" });
            // The pager returns a nested tree, and 0101 is the first child of the first root.
            Assert.Equal("0101", (string)tree["rows"][0]["children"][0]["id"]);
            var got = await Call(client, "/system/organs?do=get", new { id = "0101" });
            Assert.Equal("总部", (string)got["parentName"]);
            Assert.True((bool)got["state"]);
            // Deleting is refused while children or accounts remain under the organ. The leaf
            // 010101001 can be deleted.
            Assert.Equal("请先删除下级组织机构", (string)(await Call(client, "/system/organs?do=del", new { id = "01" }))["message"]);
            await Call(client, "/system/account?do=set", new { account = "w1", name = "王", department = "0102", state = true });
            Assert.Equal("该组织机构下还有用户账号，不能删除", (string)(await Call(client, "/system/organs?do=del", new { id = "0102" }))["message"]);
            Assert.True((bool)(await Call(client, "/system/organs?do=del", new { id = "010101001" }))["success"]);
            var filters = await Call(client, "/system/organs?do=filters");
            // filters returns label/children nodes in the same nesting as the tree.
            Assert.Equal("研发", (string)filters[0]["children"][0]["label"]);
            var sid = new Models.MyContext().Account.First(a => a.wkey == "t00000053" && a.account == "w1").sid;
            // An account's department comes back as a list of paths from the root, here 01 then
            // 0102.
            Assert.Equal("[[\"01\",\"0102\"]]", (await Call(client, "/system/account?do=get", new { sid }))["department"].ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public async Task RolesAuthoritiesAndPermissions()
        {
            var client = await app.Admin("sys-roles.test", "t00000054");
            // The role page writes a server boolean into its script as the text 'True'.
            Assert.Contains("var more = 'True' === 'True'", await Page(client, "/system/role"));
            await Page(client, "/system/authority");
            Assert.True((bool)(await Call(client, "/system/role?do=set", new { code = "Editor", name = "编辑", type = 0 }))["success"]);
            Assert.Equal("角色编码【Editor】已存在，请更换", (string)(await Call(client, "/system/role?do=set", new { code = "Editor", name = "x" }))["message"]);
            Assert.True((bool)(await Call(client, "/system/authority?do=set", new { code = "Doc_Edit", name = "文档编辑", type = 1, description = "编辑文档" }))["success"]);
            var list = await Call(client, "/system/authority?do=list", new { page = 1, type = 1 });
            Assert.Equal("系统", (string)list["rows"].Single(r => (string)r["code"] == "Doc_Edit")["appname"]);
            // Doc_Edit starts outside Editor's list and is inside it after setauthority.
            Assert.False((bool)(await Call(client, "/system/role?do=authority", new { code = "Editor", type = 1 }))["rows"][0]["inlist"]);
            Assert.True((bool)(await Call(client, "/system/role?do=setauthority", new { code = "Editor", authority = "Doc_Edit" }))["success"]);
            Assert.True((bool)(await Call(client, "/system/role?do=authority", new { code = "Editor", type = 1 }))["rows"][0]["inlist"]);
            await Call(client, "/system/account?do=set", new { account = "ed", name = "编辑员", role = "Editor", state = true });
            await Call(client, "/system/organs?do=set", new { name = "总部", state = true });
            var sid = new Models.MyContext().Account.First(a => a.wkey == "t00000054" && a.account == "ed").sid;
            Assert.Contains("type0", await Page(client, "/system/permission/type0?sid=" + sid));
            // Reads the Doc_Edit row of the account's type-1 authorities. The test expects inlist
            // and empty both true at first, both false after change, and inlist true again after
            // remove.
            async Task<JToken> Row() => (await Call(client, "/system/permission/type1?do=authority", new { sid, type = 1 }))["rows"].Single(r => (string)r["code"] == "Doc_Edit");
            Assert.True((bool)(await Row())["inlist"] && (bool)(await Row())["empty"]);
            Assert.True((bool)(await Call(client, "/system/permission/type1?do=change", new { sid, type = 1, code = "Doc_Edit" }))["success"]);
            Assert.False((bool)(await Row())["inlist"] || (bool)(await Row())["empty"]);
            await Call(client, "/system/permission/type1?do=remove", new { sid, type = 1, code = "Doc_Edit" });
            Assert.True((bool)(await Row())["inlist"]);
            // Editor is held by ed, so the role cannot be deleted.
            Assert.Equal("该角色已授权给用户，不能删除", (string)(await Call(client, "/system/role?do=del", new { code = "Editor" }))["message"]);
            // setrole gives ed the Principal role on organ 01, and do=organs lists it back with
            // its role name.
            Assert.True((bool)(await Call(client, "/system/permission/organ?do=setrole", new { sid, role = "Principal", organ = "01" }))["success"]);
            var organs = await Call(client, "/system/permission/organ?do=organs", new { sid });
            Assert.Equal("负责人", (string)organs.Single()["rolename"]);
            Assert.Contains((await Call(client, "/system/permission/organ?do=roles")).Select(r => (string)r["value"]), v => v == "Principal");
            // Chinese characters become capital initials, the space is dropped, and Latin letters
            // and digits are kept, so "管理员 admin2" becomes "GLYadmin2".
            Assert.Equal("GLYadmin2", (string)await Call(client, "/system/helper?do=pinyin", new { str = "管理员 admin2" }));
            Assert.True((bool)(await Call(client, "/system/authority?do=del", new { code = "Doc_Edit", app = "system" }))["success"]);
        }

        [Fact]
        public async Task AppsMenusAndReservedNames()
        {
            var client = await app.Admin("sys-apps.test", "t00000055");
            Assert.Contains("label=\"应用\"", await Page(client, "/system/apps"));
            // System is reserved as an app code.
            Assert.Equal("应用编码【System】为系统保留字，请更换", (string)(await Call(client, "/system/apps?do=set", new { app = "System", name = "x" }))["message"]);
            Assert.True((bool)(await Call(client, "/system/apps?do=set", new { app = "demo", name = "演示", host = "demo.local", token = "t1", https = 0, sort = 1 }))["success"]);
            Assert.Equal("应用编码【demo】已存在，请更换", (string)(await Call(client, "/system/apps?do=set", new { app = "demo", name = "x" }))["message"]);
            Assert.Equal("demo", (string)(await Call(client, "/system/apps?do=pager", new { key = "" }))["rows"][0]["app"]);
            Assert.Equal("t1", (string)(await Call(client, "/system/apps?do=token", new { app = "demo" }))["token"]);
            await Call(client, "/system/apps?do=settoken", new { app = "demo", token = "t2" });
            // newtoken returns a 32-character token.
            Assert.Equal(32, ((string)(await Call(client, "/system/apps?do=newtoken"))["token"]).Length);
            // After the https and state calls, get reports token t2, https 1 and sort -1.
            await Call(client, "/system/apps?do=https", new { app = "demo" });
            await Call(client, "/system/apps?do=state", new { app = "demo" });
            var got = await Call(client, "/system/apps?do=get", new { app = "demo" });
            Assert.Equal(new[] { "t2", "1", "-1" }, new[] { (string)got["token"], (string)got["https"], (string)got["sort"] });
            // In the filters array, index 0 holds another entry and demo comes at index 1.
            Assert.Equal("demo", (string)(await Call(client, "/system/apps?do=filters"))[1]["value"]);
            await Page(client, "/system/appmenu/demo");
            Assert.True((bool)(await Call(client, "/system/appmenu/demo?do=save", new { code = "m1", name = "菜单1", parent = "", sort = 1 }))["success"]);
            await Call(client, "/system/appmenu/demo?do=save", new { code = "m11", name = "子菜单", parent = "m1", link = "/a" });
            var top = (await Call(client, "/system/appmenu/demo?do=list", new { key = "" })).Single();
            // The list reports a top menu's parent as "", while the stored row keeps null.
            Assert.True((bool)top["hasChildren"] && (string)top["parent"] == "");
            Assert.Null(new Models.MyContext().AppMenu.First(a => a.wkey == "t00000055" && a.code == "m1").parent);
            // key names the parent whose children are listed.
            Assert.Equal("m11", (string)(await Call(client, "/system/appmenu/demo?do=list", new { key = "m1" }))[0]["code"]);
            Assert.Equal("菜单1", (string)(await Call(client, "/system/appmenu/demo?do=load", new { code = "m11" }))["parentName"]);
            Assert.Equal("请先删除子菜单", (string)(await Call(client, "/system/appmenu/demo?do=del", new { code = "m1" }))["message"]);
            Assert.True((bool)(await Call(client, "/system/appmenu/demo?do=del", new { code = "m11" }))["success"]);
            Assert.True((bool)(await Call(client, "/system/apps?do=del", new { app = "demo" }))["success"]);
        }

        [Fact]
        public async Task EnumsAndLabels()
        {
            var client = await app.Admin("sys-enums.test", "t00000056");
            await Page(client, "/system/enums");
            // The enum tree starts from a single _empty root whose children include Position.
            Assert.Equal("_empty", (string)(await Call(client, "/system/enums?do=tree", new { app = "", parent = "" }))[0]["key"]);
            Assert.Contains((await Call(client, "/system/enums?do=tree", new { app = "", parent = "_empty" })).Select(e => (string)e["key"]), k => k == "Position");
            var set = await Call(client, "/system/enums?do=set", new { parent = "Position", key = "pm", label = "经理", sort = "2", state = "1" });
            var got = await Call(client, "/system/enums?do=get", new { id = (string)set["data"] });
            Assert.Equal(new[] { "pm", "Position", "1" }, new[] { (string)got["key"], (string)got["parent"], (string)got["state"] });
            // Keys are stored as parent-key, so pm under Position becomes Position-pm, and the
            // duplicate check compares that combined key.
            Assert.Equal("Position-pm", (string)(await Call(client, "/system/enums?do=tree", new { app = "", parent = "Position" }))[0]["key"]);
            Assert.Equal("Key值【Position-pm】已存在，请更换", (string)(await Call(client, "/system/enums?do=set", new { parent = "Position", key = "pm", label = "x" }))["message"]);
            var position = (string)(await Call(client, "/system/enums?do=tree", new { app = "", parent = "_empty" })).First(e => (string)e["key"] == "Position")["id"];
            Assert.Equal("请先删除子字段", (string)(await Call(client, "/system/enums?do=del", new { id = position }))["message"]);
            Assert.True((bool)(await Call(client, "/system/enums?do=del", new { id = (string)set["data"] }))["success"]);
            await Page(client, "/system/labels");
            // The labels endpoints take their arguments as query parameters on GET.
            var labels = JObject.Parse(await client.GetStringAsync("/system/labels?do=pager&page=1&rows=999&key="));
            Assert.Contains(labels["rows"].Select(r => (string)r["key"]), k => k == "organ");
            Assert.True((bool)JObject.Parse(await client.GetStringAsync("/system/labels?do=update&key=organ&label=" + Uri.EscapeDataString("部门")))["success"]);
            // Label.GetName reads the updated label back for the tenant.
            Assert.Equal("部门", Models.Label.GetName("t00000056", "organ", "机构"));
        }

        [Fact]
        public async Task SettingAndSettingsWithDingtalkCheck()
        {
            var client = await app.Admin("sys-setting.test", "t00000057");
            // DingWebroxy points at a local address where the page's lookup fails, so the setting
            // page shows its failure text. finally clears the variable for later tests.
            Environment.SetEnvironmentVariable("DingWebroxy", "http://127.0.0.1:9");
            try
            {
                Assert.Contains(System.Text.Encodings.Web.HtmlEncoder.Default.Encode("获取失败"), await Page(client, "/system/setting"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("DingWebroxy", null);
            }
            // The expected system name before any save.
            Assert.Equal("测试系统", (string)(await Call(client, "/system/setting?do=load"))["cfg"]["system_name"]);
            Assert.Equal("请填写系统名称和组织名称", (string)(await Call(client, "/system/setting?do=save", new { system_name = "", system_organ = "x" }))["message"]);
            Assert.True((bool)(await Call(client, "/system/setting?do=save", new { system_name = "新系统", system_organ = "新单位", mobile_platform = "dingtalk" }))["success"]);
            Assert.True((bool)(await Call(client, "/system/setting?do=other_save", new { token = "tok", miiticp = "ICP" }))["success"]);
            Assert.True((bool)(await Call(client, "/system/setting?do=set", new { key = "WxWorkCorpId", value = "ww1" }))["success"]);
            // set takes only certain keys, and SuperSid is refused.
            Assert.Equal("参数无效", (string)(await Call(client, "/system/setting?do=set", new { key = "SuperSid", value = "x" }))["message"]);
            var load = await Call(client, "/system/setting?do=load");
            // load returns separate cfg, other and wxwork sections, each showing the values saved
            // above.
            Assert.Equal(new[] { "新系统", "dingtalk", "tok", "ww1" }, new[] { (string)load["cfg"]["system_name"], (string)load["cfg"]["mobile_platform"], (string)load["other"]["token"], (string)load["wxwork"][0]["value"] });
            // Bad credentials fail the check. The credential set below passes it and is then
            // saved, and DingAppKey is read back from the database.
            var bad = await Call(client, "/system/setting?do=dingtalk_check", new { ding_corpid = "c", ding_appkey = "bad", ding_secret = "bad" });
            Assert.Equal("您填写的AppKey或AppSecret无效，请检查输入是否正确", (string)bad["message"]);
            var ding = new { ding_corpid = "dingexamplecorpid", ding_appkey = "dingexampleappkey", ding_secret = "example-ding-secret" };
            Assert.True((bool)(await Call(client, "/system/setting?do=dingtalk_check", ding))["success"]);
            Assert.True((bool)(await Call(client, "/system/setting?do=dingtalk_save", ding))["success"]);
            Assert.Equal("dingexampleappkey", Models.Setting.Get("t00000057", "DingAppKey", new Models.MyContext()));
            // The settings page includes the tenant key. Its update refuses keys it does not know.
            Assert.Contains("t00000057", await Page(client, "/system/settings"));
            Assert.Contains((await Call(client, "/system/settings?do=pager", new { key = "Token" })).Select(s => (string)s["key"]), k => k == "Token");
            Assert.True((bool)(await Call(client, "/system/settings?do=update", new { key = "MinMenu", value = "true" }))["success"]);
            Assert.Equal("参数无效", (string)(await Call(client, "/system/settings?do=update", new { key = "NoSuchKey", value = "1" }))["message"]);
        }

        [Fact]
        public async Task SyncDingtalkTreeUsersAndCreates()
        {
            // directory.json is copied to a temp file because addmobile writes into it. The
            // previous WLN_STUB_DIRECTORY value is restored and the copy deleted in finally.
            var file = Path.Combine(Path.GetTempPath(), "h5-directory-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(AppFixture.Root, "tests", "data", "directory.json"), file);
            var saved = Environment.GetEnvironmentVariable("WLN_STUB_DIRECTORY");
            Environment.SetEnvironmentVariable("WLN_STUB_DIRECTORY", file);
            try
            {
                var client = await app.Admin("sys-sync.test", "t00000058");
                await Call(client, "/system/setting?do=dingtalk_save", new { ding_corpid = "dingexamplecorpid", ding_appkey = "dingexampleappkey", ding_secret = "example-ding-secret" });
                await Call(client, "/system/organs?do=set", new { name = "研发部", parent = "", state = true });
                await Page(client, "/system/sync_dingtalk");
                var root = (await Call(client, "/system/sync_dingtalk?do=tree"))["tree"][0];
                // The root department has ding "1". Its 研发部 child (ding 2) is matched by name to
                // local organ 01, with parents "1" and "".
                Assert.Equal("1", (string)root["ding"]);
                var dev = root["children"].Single(c => (string)c["label"] == "研发部");
                Assert.Equal(new[] { "2", "01", "1", "" }, new[] { (string)dev["ding"], (string)dev["organ"], (string)dev["parentDing"], (string)dev["parentOrgan"] });
                // A directory department with no matching organ reports organ "NONE".
                Assert.Equal("NONE", (string)root["children"].Single(c => (string)c["label"] == "市场部")["organ"]);
                // Lists directory department 2 against organ 01 and picks the user by mobile.
                async Task<JToken> Zhang() => (await Call(client, "/system/sync_dingtalk?do=user", new { key = "", ding = "2", organ = "01", work = "" })).Single(u => (string)u["mobile"] == "13800000001");
                Assert.False((bool)(await Zhang())["organ"]);
                // addlocal creates a local account in organ 01, after which the same user reports
                // organ true.
                Assert.True((bool)(await Call(client, "/system/sync_dingtalk?do=addlocal", new { id = "zhangsan01", name = "张三", mobile = "13800000001", department = "01" }))["success"]);
                Assert.True((bool)(await Zhang())["organ"]);
                // setdept creates a directory department under ding 1 that has no local organ.
                Assert.True((bool)(await Call(client, "/system/sync_dingtalk?do=setdept", new { name = "测试部", parent = "1", organ = "" }))["success"]);
                Assert.Equal("NONE", (string)(await Call(client, "/system/sync_dingtalk?do=tree"))["tree"][0]["children"].Single(c => (string)c["label"] == "测试部")["organ"]);
                await Call(client, "/system/account?do=set", new { account = "13900000009", name = "王五", department = "01", state = true });
                // An account that exists only locally reports ding false.
                var wang = (await Call(client, "/system/sync_dingtalk?do=user", new { ding = "2", organ = "01" })).Single(u => (string)u["mobile"] == "13900000009");
                Assert.False((bool)wang["ding"]);
                // addmobile adds the local account to directory department 2. The account gets a
                // dinguserid, and the mobile appears in the directory file.
                Assert.True((bool)(await Call(client, "/system/sync_dingtalk?do=addmobile", new { id = (string)wang["id"], name = "王五", mobile = "13900000009", department = "2" }))["success"]);
                Assert.NotEmpty(new Models.MyContext().Account.First(a => a.wkey == "t00000058" && a.account == "13900000009").dinguserid);
                Assert.Contains("13900000009", File.ReadAllText(file));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WLN_STUB_DIRECTORY", saved);
                File.Delete(file);
            }
        }
    }
}
