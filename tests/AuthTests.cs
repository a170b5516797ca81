/*
 * Drives the sign-in routes of the shared app for DingTalk, WeChat Work and the plain browser, and
 * the User-Agent header sets which of these the request comes from. Setup installs a tenant
 * through AppFixture.Admin, writes the DingTalk and WeChat Work settings and an app named crm, and
 * binds the admin's dinguserid once, so tests sharing tenant T reuse that state. Check posts an
 * authorization code to a route's do=check handler, and Cookie picks a named Set-Cookie header out
 * of a response. The later tests seed organs, accounts and permissions directly through MyContext,
 * then query the ajax helpers, the password reset and the area lookup.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    /// <summary>
    /// DingTalk and WeChat Work sign-in, QR login, account binding and the ajax helpers, against the stand-in directory.
    /// </summary>
    [Collection("app")]
    public class AuthTests
    {
        private const string T = "t9auth0001";
        private readonly AppFixture app;
        public AuthTests(AppFixture app) { this.app = app; }

        // 安装租户，写入钉钉/企业微信配置与应用 crm，返回已登录的管理员
        private async Task<HttpClient> Setup(string host, string tenant, string dinguserid)
        {
            var admin = await app.Admin(host, tenant);
            foreach (var kv in new[] { ("DingAppKey", "dingexampleappkey"), ("DingAppSecret", "example-ding-secret"), ("DingCorpId", "dingexamplecorpid"),
                ("WxWorkCorpId", "wwexamplecorpid"), ("WxWorkAgentId", "1000002"), ("WxWorkAgentSecret", "example-wxwork-secret") })
            {
                Models.Setting.Set(tenant, kv.Item1, kv.Item2, "");
            }
            using (var db = new Models.MyContext())
            {
                // The crm app and the dinguserid are written only on the first Setup for a tenant;
                // later calls that pass another dinguserid leave the first one in place.
                if (!db.App.Any(a => a.wkey == tenant && a.app == "crm"))
                {
                    db.App.Add(new Models.App { id = Guid.NewGuid().ToString("N"), wkey = tenant, app = "crm", name = "CRM", host = "http://crm.example" });
                    db.Account.Single(a => a.wkey == tenant && a.account == "admin").dinguserid = dinguserid;
                    db.SaveChanges();
                }
            }
            return admin;
        }

        private HttpClient Ding(string host, string tenant)
        {
            var client = app.Client(host, tenant);
            // The DingTalk marker in the user agent is what sets this client apart from a plain
            // client on the same host, as the /dingtalk/crm checks below show.
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (iPhone) AliApp(DingTalk/7.0.10)");
            return client;
        }

        private static Task<JObject> Check(HttpClient client, string url, string code)
        {
            return AppFixture.Post(client, url + "?do=check", new { code });
        }

        private static string Cookie(HttpResponseMessage res, string name)
        {
            // Returns the whole header value with its attributes, or null when no Set-Cookie
            // starts with name=.
            return res.Headers.TryGetValues("Set-Cookie", out var values) ? values.FirstOrDefault(v => v.StartsWith(name + "=")) : null;
        }

        [Fact]
        public async Task DingtalkInAppSignInOpensTheAppAndAnswersUnboundAndNonMembers()
        {
            await Setup("ding.h9.test", T, "zhangsan01");
            // Tenant t9auth0009 never gets settings, so its DingTalk page reports the missing
            // CorpId.
            Assert.Contains("钉钉企业CorpId未配置，请配置", await Ding("nocorp.h9.test", "t9auth0009").GetStringAsync("/dingtalk/crm"));
            var plain = app.Client("ding.h9.test", T);
            // A browser without the DingTalk user agent is sent to /login instead of the in-app
            // page.
            Assert.Equal("/login", (await plain.GetAsync("/dingtalk/crm")).Headers.Location.ToString());
            Assert.Contains("当前二维码仅支持钉钉扫描", await plain.GetStringAsync("/dingtalk/qrscan/abc"));

            var ding = Ding("ding.h9.test", T);
            // The in-app page embeds the configured corpId and loads /stubs/dd.js, which must
            // supply requestAuthCode.
            var page = await ding.GetStringAsync("/dingtalk/crm");
            Assert.Contains("corpId: 'dingexamplecorpid'", page);
            Assert.Contains("<script src=\"/stubs/dd.js\">", page);
            Assert.Contains("requestAuthCode", await ding.GetStringAsync("/stubs/dd.js"));
            // Codes lead to distinct outcomes: an empty code, an unknown code (message containing
            // 40078), a user with no account (nouser) and one outside the organisation (nojoin).
            Assert.Equal("未读取到用户授权信息", (string)(await Check(ding, "/dingtalk/crm", ""))["message"]);
            Assert.Contains("40078", (string)(await Check(ding, "/dingtalk/crm", "dingcode-unknown"))["message"]);
            Assert.Equal("nouser", (string)(await Check(ding, "/dingtalk/crm", "dingcode-lisi"))["message"]);
            Assert.Equal("nojoin", (string)(await Check(ding, "/dingtalk/crm", "dingcode-outsider"))["message"]);
            // nojoin and nouser are also pages, reached through do=.
            Assert.Contains("您还不是当前组织的内部成员", await ding.GetStringAsync("/dingtalk/crm?do=nojoin"));
            Assert.Contains("您暂未开通内部系统账号", await ding.GetStringAsync("/dingtalk/crm?do=nouser"));

            // A code for the bound user signs in, and success and value must both be true.
            var ok = await Check(ding, "/dingtalk/crm", "dingcode-zhangsan");
            Assert.True((bool)ok["success"] && (bool)ok["value"]);
            var open = await ding.GetAsync("/dingtalk/crm/orders/list");
            // The rest of the path after the app code is passed on to the app host, with ehost and
            // a wsession token appended.
            Assert.StartsWith("http://crm.example/orders/list?ehost=ding.h9.test&wsession=", open.Headers.Location.ToString());
            Assert.Contains("暂未找到您访问的应用", await ding.GetStringAsync("/dingtalk/none"));
        }

        [Fact]
        public async Task QrScanConfirmStoresTheCodeAndQrTokenSignsTheBrowserIn()
        {
            await Setup("ding.h9.test", T, "zhangsan01");
            // The phone client scans QR code qr-h9-1, and its check stores the code, after which
            // the same page offers do=confirm.
            var phone = Ding("qr.h9.test", T);
            Assert.Contains("requestAuthCode", await phone.GetStringAsync("/dingtalk/qrscan/qr-h9-1"));
            Assert.True((bool)(await Check(phone, "/dingtalk/qrscan/qr-h9-1", "dingcode-zhangsan"))["success"]);
            Assert.Contains("?do=confirm", await phone.GetStringAsync("/dingtalk/qrscan/qr-h9-1"));
            Assert.True((bool)(await AppFixture.Post(phone, "/dingtalk/qrscan/qr-h9-1?do=confirm", new { }))["success"]);

            var browser = app.Client("qr.h9.test", T);
            // A code nobody confirmed is refused, and the browser stays logged out, as the
            // redirect from / shows.
            Assert.False((bool)(await AppFixture.Post(browser, "/login?do=qrtoken", new { code = "qr-h9-2" }))["success"]);
            Assert.Equal(HttpStatusCode.Redirect, (await browser.GetAsync("/")).StatusCode);
            Assert.True((bool)(await AppFixture.Post(browser, "/login?do=qrtoken", new { code = "qr-h9-1" }))["success"]);
            // The confirmed code works once: another client using it again is refused, and only
            // one QR-login log row is written.
            Assert.False((bool)(await AppFixture.Post(app.Client("qr.h9.test", T), "/login?do=qrtoken", new { code = "qr-h9-1" }))["success"]);
            using (var db = new Models.MyContext())
            {
                Assert.Equal(1, db.Logs.Count(a => a.wkey == T && a.comments.Contains("扫码登录")));
            }
            Assert.Equal(HttpStatusCode.OK, (await browser.GetAsync("/")).StatusCode);
        }

        [Fact]
        public async Task OAuthBindsByQrThenSignsInByDingtalkUser()
        {
            const string tenant = "t9auth0002";
            // An empty dinguserid leaves the admin unbound, so /wxwork/crm first answers nouser.
            var admin = await Setup("oauth.h9.test", tenant, "");
            var ding = Ding("oauth.h9.test", tenant);
            Assert.Contains("corpId: 'dingexamplecorpid'", await ding.GetStringAsync("/wxwork/crm"));
            Assert.Equal("nouser", (string)(await Check(ding, "/wxwork/crm", "dingcode-zhangsan"))["message"]);
            Assert.Contains("40078", (string)(await Check(ding, "/wxwork/crm", "dingcode-unknown"))["message"]);
            Assert.Contains("账号暂未绑定，请在Web端个人档案中绑定", await ding.GetStringAsync("/wxwork/crm?msg=nouser"));

            // profile?do=get returns the admin's sid and a unionid value, which serves as the bind
            // token below.
            var sid = (string)(await AppFixture.Post(admin, "/prirovia/profile?do=get", new { }))["sid"];
            // An SM4 token of sid#time whose time is 700 seconds in the past is expected to be
            // rejected as an expired QR code.
            var expired = Welnonex.Encryptor.SM4EncryptECBToHex(sid + "#" + (Welnonex.XCore.NowUnix - 700), Utility.SessionEncryptKey);
            Assert.Contains("二维码已过期，请刷新后重新扫码", await ding.GetStringAsync("/wxwork/bind/" + expired));
            // The bind URL uses the unionid from profile; checking the bound user's code on it
            // stores that user's dinguserid on the admin account.
            var bind = "/wxwork/bind/" + (string)(await AppFixture.Post(admin, "/prirovia/profile?do=get", new { }))["unionid"];
            Assert.Contains("requestAuthCode", await ding.GetStringAsync(bind));
            Assert.True((bool)(await Check(ding, bind, "dingcode-zhangsan"))["success"]);
            Assert.Contains("账号绑定成功", await ding.GetStringAsync(bind));
            using (var db = new Models.MyContext())
            {
                Assert.Equal("zhangsan01", db.Account.Single(a => a.wkey == tenant && a.sid == sid).dinguserid);
            }

            var phone = Ding("oauth.h9.test", tenant);
            // Once bound, the check sets a ticket cookie and the app opens.
            var res = await phone.PostAsync("/wxwork/crm?do=check", new StringContent("{\"code\":\"dingcode-zhangsan\"}", System.Text.Encoding.UTF8, "application/json"));
            Assert.NotNull(Cookie(res, "ticket"));
            // Unlike the /dingtalk route above, this route is expected to keep the app code in the
            // forwarded path (/crm/orders).
            Assert.StartsWith("http://crm.example/crm/orders?ehost=oauth.h9.test&wsession=", (await phone.GetAsync("/wxwork/crm/orders")).Headers.Location.ToString());
            using (var db = new Models.MyContext())
            {
                // A disabled account (state 0) answers idstop even with a valid code.
                db.Account.Single(a => a.wkey == tenant && a.sid == sid).state = 0;
                db.SaveChanges();
            }
            Assert.Equal("idstop", (string)(await Check(Ding("oauth.h9.test", tenant), "/wxwork/crm", "dingcode-zhangsan"))["message"]);
        }

        [Fact]
        public async Task WxWorkAuthSetsCookiesAndRedirectsOrSendsToAuthorisation()
        {
            await Setup("ding.h9.test", T, "zhangsan01");
            // A WeChat Work token is expected to be available from the settings that Setup wrote.
            Assert.NotEmpty(Caches.GetWxWorkToken(T));
            var web = app.Client("work.h9.test", T);
            // A browser with no client marker is sent to the WeChat Work QR login, with
            // redirect_uri pointing back at /work_webauth plus the original path.
            var qr = await web.GetAsync("/work/redirecttositelogin?from=menu");
            Assert.StartsWith("https://open.work.weixin.qq.com/wwopen/sso/qrConnect?appid=wwexamplecorpid&agentid=1000002&redirect_uri=http%3A%2F%2Fwork.h9.test%2Fwork_webauth%2Fwork%2Fredirecttositelogin", qr.Headers.Location.ToString());
            // Any other do value answers noauth.
            Assert.Equal("noauth", await web.GetStringAsync("/work/redirecttositelogin?do=x"));
            Assert.Contains("微信授权获取失败", await web.GetStringAsync("/work_webauth/home?code=bad"));
            // The callback with a good code sets openid and userid cookies and returns to the URL
            // first requested, query included.
            var back = await web.GetAsync("/work_webauth/work/redirecttositelogin?code=wwcode-zhangsan");
            Assert.Equal("/work/redirecttositelogin?from=menu", back.Headers.Location.ToString());
            Assert.NotNull(Cookie(back, "openid"));
            Assert.NotNull(Cookie(back, "userid"));
            Assert.Equal("https://kod.example/", (await web.GetAsync("/work/redirecttositelogin")).Headers.Location.ToString());

            var wx = app.Client("work.h9.test", T);
            // A WeChat Work user agent goes through the OAuth2 authorize flow instead.
            wx.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 wxwork/4.0 MicroMessenger/8.0");
            Assert.StartsWith("https://open.weixin.qq.com/connect/oauth2/authorize?appid=wwexamplecorpid&redirect_uri=", (await wx.GetAsync("/work/redirecttositelogin")).Headers.Location.ToString());
            Assert.Contains("微信授权获取失败", await wx.GetStringAsync("/work_auth/home?code=bad"));
            // A guest code still lands on /home, with openid set and userid set to empty.
            var guest = await wx.GetAsync("/work_auth/home?code=wwcode-guest");
            Assert.Equal("/home", guest.Headers.Location.ToString());
            Assert.NotNull(Cookie(guest, "openid"));
            Assert.StartsWith("userid=;", Cookie(guest, "userid"));
        }

        [Fact]
        public async Task AjaxHelpersAnswerFromTheTenantsOrgansAndAccounts()
        {
            var admin = await Setup("ding.h9.test", T, "zhangsan01");
            // A client that is not logged in is told that its login has expired.
            Assert.Equal("登录已失效，请重新登录", (string)(await AppFixture.Post(app.Client("ajax.h9.test", T), "/ajax/departments?do=x", new { }))["message"]);
            using (var db = new Models.MyContext())
            {
                // Seeding is guarded by the tenant having no organs, since tests share tenant T.
                // o2 sits under o1, staff9 is in o2, and the admin holds Organ_Edit on o1 only.
                if (!db.Organ.Any(o => o.wkey == T))
                {
                    db.Organ.Add(new Models.Organ { key = Guid.NewGuid().ToString("N"), wkey = T, id = "o9", name = "其他", parent = "", state = 1 });
                    db.Organ.Add(new Models.Organ { key = Guid.NewGuid().ToString("N"), wkey = T, id = "o1", name = "研发部", parent = "", state = 1 });
                    db.Organ.Add(new Models.Organ { key = Guid.NewGuid().ToString("N"), wkey = T, id = "o2", name = "前端组", parent = "o1", state = 1 });
                    db.Account.Add(new Models.Account { id = Guid.NewGuid().ToString("N"), wkey = T, sid = "s9staff", account = "staff9", name = "员工", department = "o2", state = 1 });
                    db.Permission.Add(new Models.Permission { id = Guid.NewGuid().ToString("N"), wkey = T, sid = db.Account.Single(a => a.wkey == T && a.account == "admin").sid, organ = "o1", code = "Organ_Edit", state = 1 });
                    db.SaveChanges();
                }
            }
            var tree = await AppFixture.Post(admin, "/ajax/contact?do=tree", new { depts = "o2" });
            // For depts o2 the tree nests o1 under the first root, then o2 under o1, then the
            // staff member under o2.
            Assert.Equal("员工", (string)tree.SelectToken("depts[0].children[?(@.value=='o1')].children[0].children[0].label"));
            var staff = await AppFixture.Post(admin, "/ajax/contact", new { dept = "o2" });
            Assert.Equal("员工", (string)staff["depts"][0]["label"]);
            Assert.False((bool)(await AppFixture.Post(admin, "/ajax/contact", new { dept = "o404" }))["success"]);
            var depts = JArray.Parse(await (await admin.PostAsync("/ajax/departments", null)).Content.ReadAsStringAsync());
            // The first two departments may come in either order, so they are sorted ordinally,
            // while 其他 must come last.
            Assert.Equal(new[] { "前端组", "研发部", "其他" }, depts.Take(2).Select(d => (string)d["name"]).OrderBy(n => n, StringComparer.Ordinal).Append((string)depts.Last()["name"]));
            var users = JArray.Parse(await (await admin.PostAsync("/ajax/departmentusers?dept=o2", null)).Content.ReadAsStringAsync());
            Assert.Equal("s9staff", (string)users.Single()["sid"]);
            // Several codes are joined with |, and each comes back as its own boolean field.
            var perm = await AppFixture.Post(admin, "/ajax/permission", new { code = "System_Account|Nothing_Here" });
            Assert.True((bool)perm["success"] && (bool)perm["System_Account"] && !(bool)perm["Nothing_Here"]);
            var organPerm = await AppFixture.Post(admin, "/ajax/permission", new { code = "Organ_Edit", organ = "o1" });
            // A permission on o1 does not extend to its child o2.
            Assert.True((bool)organPerm["Organ_Edit"] && !(bool)(await AppFixture.Post(admin, "/ajax/permission", new { code = "Organ_Edit", organ = "o2" }))["Organ_Edit"]);
        }

        [Fact]
        public void SetPwdResetsTheSidOfItsOwnTenantOnly()
        {
            using (var db = new Models.MyContext())
            {
                foreach (var t in new[] { "t9auth0011", "t9auth0012" })
                {
                    // The same sid and account exist in two tenants, so the test can show that
                    // SetPwd is scoped by tenant key.
                    db.Account.Add(new Models.Account { id = Guid.NewGuid().ToString("N"), wkey = t, sid = "s9mobile", account = "m9", password = "old", state = 1 });
                }
                db.SaveChanges();
            }
            Assert.True(Models.Account.SetPwd("t9auth0011", "s9mobile", "new").success);
            using (var db = new Models.MyContext())
            {
                // Ordered by tenant key, so new belongs to t9auth0011 and old to t9auth0012.
                Assert.Equal("new,old", string.Join(",", db.Account.Where(a => a.sid == "s9mobile").OrderBy(a => a.wkey).Select(a => a.password)));
            }
        }

        [Fact]
        public async Task AreaAnswersByParentDepthIdNameAndTree()
        {
            var client = app.Client("area.h9.test", T);
            // Posts the object as JSON to /ajax/area and parses the whole reply.
            Func<object, Task<JToken>> area = async body => JToken.Parse(await (await client.PostAsync("/ajax/area", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            // With no filter the top level has 31 entries, the first being 北京市.
            var top = (JArray)await area(new { });
            Assert.Equal(31, top.Count);
            Assert.Equal("北京市", (string)top[0]["label"]);
            Assert.Equal("1101", (string)(await area(new { parent = "11" }))[0]["value"]);
            // A six-digit code has no children at the default depth; depth 4 reaches the next
            // level.
            Assert.Empty((JArray)await area(new { parent = "110101" }));
            Assert.Equal("东华门街道", (string)(await area(new { parent = "110101", depth = 4 }))[0]["label"]);
            // An id returns its path as nested children from the top level down.
            var path = await area(new { id = "110101" });
            Assert.Equal("东城区", (string)path[0]["children"][0]["children"][0]["label"]);
            Assert.Equal("3301", (string)(await area(new { name = "杭州市" }))["id"]);
            // A name search scoped by parent 11 finds the entry of that name under it.
            Assert.Equal("110101", (string)(await area(new { name = "东城区", parent = "11" }))["id"]);
            Assert.Equal("not found area", (string)(await area(new { name = "无此地名" }))["message"]);
            Assert.Equal(31, ((JArray)await area(new { tree = "true" })).Count);
        }
    }
}
