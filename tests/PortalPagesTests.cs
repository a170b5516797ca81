/*
 * Drives the portal's signed-in pages through AppFixture HTTP clients, each test under its own
 * host and tenant key. The pages covered are the profile and password forms, the /app redirect
 * that hands a ticket to a registered application, local and cloud upload, sign-in by transfer
 * code or console key, and the jsapi, watermark and small utility pages. Helper methods read or
 * change Account rows, add App rows, and parse redirect query strings. Each helper opens its own
 * MyContext, so the test sees what the running app has committed. Results are checked by message
 * text, status code and redirect location.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    /// <summary>
    /// Profile, password, opening apps, upload, transfer and console sign-in, jsapi, watermark and small pages.
    /// </summary>
    [Collection("app")]
    public class PortalPagesTests
    {
        private readonly AppFixture app;
        public PortalPagesTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// A fresh context on every call means a row read after a request reflects the app's
        /// committed changes rather than a cached entity.
        /// </summary>
        static Models.Account Account(string tenant, string account)
        {
            using (var db = new Models.MyContext())
            {
                return db.Account.First(a => a.wkey == tenant && a.account == account);
            }
        }

        /// <summary>
        /// Loads the tenant's account, applies the callback and saves within one context. First
        /// throws if the account does not exist.
        /// </summary>
        static void Change(string tenant, string account, Action<Models.Account> change)
        {
            using (var db = new Models.MyContext())
            {
                var model = db.Account.First(a => a.wkey == tenant && a.account == account);
                change(model);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Adds an account with state 0, which the transfer and console tests expect to be refused
        /// as stopped.
        /// </summary>
        static void AddStopped(string tenant)
        {
            using (var db = new Models.MyContext())
            {
                db.Account.Add(new Models.Account { id = db.NewId(), wkey = tenant, sid = db.NewId(), account = "stopped", name = "停用账号", role = "", department = "", config = "", state = 0, create = Welnonex.XCore.NowUnix });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The https argument selects the scheme rule checked in HttpsRulesAndBackRenderOrRedirect:
        /// 0, 1 or 2.
        /// </summary>
        static void AddApp(string tenant, string code, string host, int https)
        {
            using (var db = new Models.MyContext())
            {
                db.App.Add(new Models.App { id = db.NewId(), wkey = tenant, app = code, name = code, host = host, https = https, sort = 1 });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the unescaped value of the first parameter named key, or null when no parameter
        /// has that name.
        /// </summary>
        static string Query(Uri url, string key)
        {
            return url.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).Where(p => p[0] == key).Select(p => Uri.UnescapeDataString(p[1])).FirstOrDefault();
        }

        [Fact]
        public async Task ProfileGetsUpdatesAndUnbinds()
        {
            const string t = "t6prof001";
            var client = await app.Admin("profile.h6.test", t);
            Assert.Contains("?do=get", await client.GetStringAsync("/prirovia/profile"));
            // The update goes through the same JSON form endpoint that the get and unbind calls
            // below use.
            var update = await AppFixture.Post(client, "/prirovia/profile?do=update", new { name = "张三", telphone = "13900000000", jobnumber = "A01" });
            Assert.Equal("个人资料更新成功", (string)update["message"]);
            // Setting the mobile platform and a bound user id before the get lets the plfbind and
            // userid fields of the response be checked.
            Models.Setting.Set(t, "MobilePlatform", "dingtalk", "");
            Change(t, "admin", a => a.dinguserid = "zhangsan01");
            var get = await AppFixture.Post(client, "/prirovia/profile?do=get", new { });
            Assert.Equal(new[] { "admin", "张三", "13900000000", "A01", "dingtalk", "zhangsan01" }, new[] { "account", "name", "telphone", "jobnumber", "plfbind", "userid" }.Select(k => (string)get[k]));
            // unionid is hex SM4-ECB text under the session key. The test only requires the plain
            // text to start with the admin's sid followed by '#'.
            Assert.StartsWith(Account(t, "admin").sid + "#", Welnonex.Encryptor.SM4DecryptECBFromHex((string)get["unionid"], Utility.SessionEncryptKey));
            // Unbinding must leave dinguserid as an empty string, not null.
            var unbind = await AppFixture.Post(client, "/prirovia/profile?do=unbind", new { });
            Assert.Equal("账号解绑成功，可重新扫码绑定", (string)unbind["message"]);
            Assert.Equal("", Account(t, "admin").dinguserid);
        }

        [Fact]
        public async Task PasswordChangeChecksOldAndRepeatThenNewPasswordLogsIn()
        {
            var client = await app.Admin("passwd.h6.test", "t6pwd0001");
            Assert.Contains("?do=save", await client.GetStringAsync("/prirovia/passwd"));
            // The three saves differ in one respect each: a wrong old password, then a mismatched
            // repeat, then a valid change.
            var wrong = await AppFixture.Post(client, "/prirovia/passwd?do=save", new { opwd = AppFixture.Pwd("bad"), npwd = AppFixture.Pwd("new123"), rpwd = AppFixture.Pwd("new123") });
            Assert.Equal("您输入的原密码错误", (string)wrong["message"]);
            var differ = await AppFixture.Post(client, "/prirovia/passwd?do=save", new { opwd = AppFixture.Pwd("admin123"), npwd = AppFixture.Pwd("new123"), rpwd = AppFixture.Pwd("new124") });
            Assert.Equal("两次输入的密码不一致", (string)differ["message"]);
            var ok = await AppFixture.Post(client, "/prirovia/passwd?do=save", new { opwd = AppFixture.Pwd("admin123"), npwd = AppFixture.Pwd("new123"), rpwd = AppFixture.Pwd("new123") });
            Assert.True((bool)ok["success"]);
            // A new client carries no session cookie. The two logins therefore show that the old
            // password is refused and the new one accepted.
            var fresh = app.Client("passwd.h6.test", "t6pwd0001");
            Assert.Equal("您输入的密码错误", (string)(await AppFixture.Post(fresh, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("admin123") }))["message"]);
            Assert.True((bool)(await AppFixture.Post(fresh, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("new123") }))["success"]);
        }

        [Fact]
        public async Task OpeningAnAppRedirectsWithTicketForTheAppsKey()
        {
            const string t = "t6app0001";
            var client = await app.Admin("apps.h6.test", t);
            AddApp(t, "crm", "http://crm.h6.test", 0);
            // The part after /app/crm is the path inside the app, and its query string is carried
            // over into the redirect.
            var res = await client.GetAsync("/app/crm/orders/list?q=1");
            Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
            var url = res.Headers.Location;
            Assert.Equal("http://crm.h6.test/orders/list", url.GetLeftPart(UriPartial.Path));
            // Next to the original q=1, the redirect adds ehost (the requesting host) and wsession
            // (the admin's sessionkey).
            Assert.Equal(new[] { "1", "apps.h6.test", Account(t, "admin").sessionkey }, new[] { "q", "ehost", "wsession" }.Select(k => Query(url, k)));
            // The ticket key is the lower-case 16-character MD5 of "crm:token" plus the tenant
            // key. Decoding with that key yields the admin's sid and the app code. Decoding with
            // any other key makes Check return an empty string.
            var ticket = Common.PriroviaTicket.Decode(Query(url, "xsession"), Welnonex.Encryptor.Md5Encryptor16("crm:token" + t).ToLower());
            Assert.Equal(Account(t, "admin").sid, ticket.Check());
            Assert.Equal("crm", ticket.AppCode);
            Assert.Equal("", Common.PriroviaTicket.Decode(Query(url, "xsession"), "otherkey").Check());
            // An app code with no App row renders the invalid-page message instead of redirecting.
            Assert.Contains("您访问的页面无效", await client.GetStringAsync("/app/nope/orders"));
        }

        [Fact]
        public async Task HttpsRulesAndBackRenderOrRedirect()
        {
            const string t = "t6https01";
            var client = await app.Admin("https.h6.test", t);
            AddApp(t, "h0", "http://h0.h6.test", 0);
            AddApp(t, "h1", "http://h1.h6.test", 1);
            AddApp(t, "h2", "http://h2.h6.test", 2);
            // Sends a GET with an optional Referer, which the scheme rules below use to tell
            // whether the portal page was opened over https.
            async Task<HttpResponseMessage> open(string path, string referer)
            {
                var req = new HttpRequestMessage(HttpMethod.Get, path);
                if (referer != null) req.Headers.Referrer = new Uri(referer);
                return await client.SendAsync(req);
            }
            // 0：来自 https 页面时给出在新窗口打开的提示页，iframe 用去掉协议的地址
            var page = await (await open("/app/h0/p", "https://https.h6.test/")).Content.ReadAsStringAsync();
            Assert.Contains("window.open('http://h0.h6.test/p?ehost=", page);
            Assert.Contains("src=\"//h0.h6.test/p?ehost=", page);
            Assert.Contains("element-ui", page);
            // Without an https referrer, rule 0 redirects straight to the plain http address.
            Assert.StartsWith("http://h0.h6.test/p?", (await open("/app/h0/p", null)).Headers.Location.ToString());
            // 1：跟随来源页的协议；2：总是 https
            Assert.StartsWith("https://h1.h6.test/p?", (await open("/app/h1/p", "https://https.h6.test/")).Headers.Location.ToString());
            Assert.StartsWith("http://h1.h6.test/p?", (await open("/app/h1/p", null)).Headers.Location.ToString());
            Assert.StartsWith("https://h2.h6.test/p?", (await open("/app/h2/p", null)).Headers.Location.ToString());
            // back：在 iframe 中打开 back 地址，带同样的参数
            var back = await (await open("/app/h2/p?back=http://h2.h6.test/back", null)).Content.ReadAsStringAsync();
            Assert.Contains("src=\"http://h2.h6.test/back?ehost=https.h6.test", back);
            // 别的站点的 back 不带会话参数打开，照常转到应用
            Assert.StartsWith("https://h2.h6.test/p?", (await open("/app/h2/p?back=http://other.h6.test/back", null)).Headers.Location.ToString());
        }

        /// <summary>
        /// Builds a multipart form from the text fields. When size is above zero it adds a file of
        /// that many 'a' bytes, so stored content can be compared with a string of letters. A size
        /// of 0 leaves the file part out.
        /// </summary>
        static async Task<JObject> Upload(HttpClient client, int size, params (string name, string value)[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var f in fields) form.Add(new StringContent(f.value), f.name);
            if (size > 0) form.Add(new ByteArrayContent(Enumerable.Repeat((byte)'a', size).ToArray()), "file", "a.txt");
            return JObject.Parse(await (await client.PostAsync("/upload", form)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UploadStoresLocallyOrInCloudByLoginOrToken()
        {
            const string t = "t6upl0001";
            var client = await app.Admin("upload.h6.test", t);
            var anonymous = app.Client("upload.h6.test", t);
            // Without a session or a token field, the upload is refused before the file is looked
            // at.
            Assert.Equal("您未登录或已失效，禁止上传", (string)(await Upload(anonymous, 3))["message"]);
            Assert.Equal("未选择要上传的文件，请选择要上传的文件", (string)(await Upload(client, 0, ("folder", "h6test")))["message"]);
            Models.Setting.Set(t, "UploadSaveto", "local", "");
            // 4 × 1024 × 1024 + 1 = 4,194,305 bytes, one byte over the limit in the message.
            Assert.Equal("所选文件大小超限，单个文件必须小于4M", (string)(await Upload(client, 4 * 1024 * 1024 + 1))["message"]);
            var local = await Upload(client, 3, ("folder", "h6test"));
            Assert.Equal("SUCCESS", (string)local["message"]);
            // The returned path is relative to the upload folder under AppFixture.Root, and for
            // local storage the url equals that path.
            var file = Path.Combine(AppFixture.Root, "upload", ((string)local["path"]).TrimStart('/'));
            Assert.Equal("aaa", File.ReadAllText(file));
            Assert.Equal((string)local["path"], (string)local["url"]);
            Directory.Delete(Path.Combine(AppFixture.Root, "upload", "h6test"), true);
            // A folder that climbs out of the upload root with .. is refused.
            Assert.Equal("上传目录无效，请检查folder参数", (string)(await Upload(client, 3, ("folder", "../h6out")))["message"]);
            // 云存储替身写到 WLN_STORAGE_ROOT；匿名上传凭 Token 加密的到期时间或账号 sessionkey
            var storage = Path.Combine(Path.GetTempPath(), "prirovia-h6-storage");
            Environment.SetEnvironmentVariable("WLN_STORAGE_ROOT", storage);
            // All four cloud settings must be present. The bucket value x becomes the folder
            // between the provider name and the path in the assertions below.
            foreach (var s in new[] { "UploadBucket", "UploadDomain", "UploadAccessKeyId", "UploadAccessSecret" }) Models.Setting.Set(t, s, s == "UploadDomain" ? "files.h6.test" : "x", "");
            Models.Setting.Set(t, "UploadSaveto", "aliyun", "");
            // The token is the hex SM4-ECB text of an expiry 600 seconds ahead, keyed with "token"
            // plus the tenant key. The same kind of token one second in the past is refused
            // further down.
            var token = Welnonex.Encryptor.SM4EncryptECBToHex((Welnonex.XCore.NowUnix + 600).ToString(), "token" + t, true);
            var ali = await Upload(anonymous, 4, ("token", token));
            // The cloud url is https plus UploadDomain plus the stored path.
            Assert.Equal("https://files.h6.test" + (string)ali["path"], (string)ali["url"]);
            Assert.Equal("aaaa", File.ReadAllText(Path.Combine(storage, "aliyun", "x", ((string)ali["path"]).TrimStart('/'))));
            Models.Setting.Set(t, "UploadSaveto", "qcloud", "");
            // An account's sessionkey is also accepted as the token.
            var qcl = await Upload(anonymous, 5, ("token", Account(t, "admin").sessionkey));
            Assert.Equal("aaaaa", File.ReadAllText(Path.Combine(storage, "qcloud", "x", ((string)qcl["path"]).TrimStart('/'))));
            var expired = Welnonex.Encryptor.SM4EncryptECBToHex((Welnonex.XCore.NowUnix - 1).ToString(), "token" + t, true);
            Assert.Equal("您未登录或已失效，禁止上传", (string)(await Upload(anonymous, 3, ("token", expired)))["message"]);
            // Removes the temp storage and unsets the variable for later tests.
            Directory.Delete(storage, true);
            Environment.SetEnvironmentVariable("WLN_STORAGE_ROOT", null);
        }

        [Fact]
        public async Task TransferSignsInByTokenCodeAndRefusesBadCodeOrStoppedAccount()
        {
            const string t = "t6tra0001";
            await app.Admin("transfer.h6.test", t);
            AddStopped(t);
            var client = app.Client("transfer.h6.test", t);
            // The transfer code is the lower-case 16-character MD5 of the uid, the target path,
            // "token" and the tenant key. The path that follows the code in the URL is where the
            // signed-in client is redirected.
            string code(string uid, string path) => Welnonex.Encryptor.Md5Encryptor16(uid + path + "token" + t).ToLower();
            var res = await client.GetAsync("/transfer/admin/" + code("admin", "/prirovia/profile") + "/prirovia/profile");
            Assert.Equal("/prirovia/profile", res.Headers.Location.ToString());
            // The transfer set a session on this client, so the profile now opens with 200.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/prirovia/profile")).StatusCode);
            var other = app.Client("transfer.h6.test", t);
            // A code that does not match the computed hash is refused with the token message.
            Assert.Contains("授权验证失败，请检查平台Api Token是否一致", await other.GetStringAsync("/transfer/admin/0123456789abcdef/prirovia/profile"));
            // With no path after the code, the code is computed over an empty path.
            Assert.Contains("当前处于停用状态", await other.GetStringAsync("/transfer/stopped/" + code("stopped", "")));
            Assert.Contains("未获得本系统授权", await other.GetStringAsync("/transfer/nobody/" + code("nobody", "")));
            Assert.Contains("缺少“uid”参数", await other.GetStringAsync("/transfer"));
            Assert.Contains("缺少“code”参数", await other.GetStringAsync("/transfer/admin"));
            // None of the refused transfers signed other in, so the profile still redirects.
            Assert.Equal(HttpStatusCode.Redirect, (await other.GetAsync("/prirovia/profile")).StatusCode);
            // 未设置 Token 时不凭无密钥的 code 登录
            Models.Setting.Set(t, "Token", "", "");
            // The MD5 of the uid alone is what a code built with an empty path and no token text
            // would be, and it must still be refused.
            Assert.Contains("授权验证失败", await other.GetStringAsync("/transfer/admin/" + Welnonex.Encryptor.Md5Encryptor16("admin").ToLower()));
        }

        /// <summary>
        /// The console stand-in is served by a second instance of this app on a loopback port (real HTTP, in this process).
        /// </summary>
        [Fact]
        public async Task ConsoleSignInAsksTheConsoleServerForTheKey()
        {
            const string t = "t6con0001";
            await app.Admin("console.h6.test", t);
            AddStopped(t);
            // A port of 0 lets the second instance take a port chosen at start. The variable is
            // cleared right after StartServer so later instances do not inherit it.
            Environment.SetEnvironmentVariable("WLN_PORT", "0");
            using (var server = new WebApplicationFactory<Program>())
            {
                server.UseKestrel();
                server.StartServer();
                Environment.SetEnvironmentVariable("WLN_PORT", null);
                // The address may use the any-address form "[::]". It is replaced with localhost
                // so it parses as a Uri, and only its port is kept.
                var port = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().Replace("[::]", "localhost")).Port;
                var client = app.Client("console.h6.test", t);
                Assert.Contains("缺少“app”参数", await client.GetStringAsync("/console"));
                // Until ConsoleUrl is set, the console route reports it as unconfigured.
                Assert.Contains("ConsoleUrl参数未配置", await client.GetStringAsync("/console/app/crm?xsession=console-key-admin"));
                // ConsoleUrl points at the /stubs/console route of the second instance, which
                // answers the xsession keys used below.
                Models.Setting.Set(t, "ConsoleUrl", "http://127.0.0.1:" + port + "/stubs/console", "");
                Assert.Contains("授权无效，请通过控制台菜单访问当前页面", await client.GetStringAsync("/console/app/crm?xsession=unknown"));
                Assert.Contains("“stopped”当前处于停用状态", await client.GetStringAsync("/console/app/crm?xsession=console-key-stopped"));
                var res = await client.GetAsync("/console/prirovia/profile?xsession=console-key-admin");
                // A known key signs the client in and redirects to the requested path with
                // platform and point parameters appended.
                Assert.Equal("/prirovia/profile?platform=console&point=p-admin", res.Headers.Location.ToString());
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/prirovia/profile")).StatusCode);
            }
        }

        [Fact]
        public async Task JsapiWatermarkVerifyErrorAndCaPages()
        {
            var client = await app.Admin("misc.h6.test", "t6misc001");
            var js = await client.GetAsync("/jsapi.js");
            Assert.Equal("text/javascript", js.Content.Headers.ContentType.MediaType);
            Assert.Contains("var ehost = 'misc.h6.test';", await js.Content.ReadAsStringAsync());
            Assert.Contains("openTab('http://a.test/x?y=1', '\\u8BA2\\u5355')", await client.GetStringAsync("/jsapi?do=open&name=" + Uri.EscapeDataString("订单") + "&url=" + Uri.EscapeDataString(Uri.EscapeDataString("http://a.test/x?y=1"))));
            Assert.Contains("activeTab('home')", await client.GetStringAsync("/jsapi?do=back&name=home"));
            Assert.Contains("closeTab('home')", await client.GetStringAsync("/jsapi?do=close&name=home"));
            Assert.Contains("top.postMessage('{\\u0022a\\u0022:1}', '*')", await client.GetStringAsync("/jsapi?do=post&data=" + Uri.EscapeDataString("{\"a\":1}")));
            Assert.Contains("top.location.href='/login'", await client.GetStringAsync("/jsapi?do=tologin"));
            var mark = JObject.Parse(await client.GetStringAsync("/idmark"));
            // idmark returns JSON whose message is a PNG data URL. Removing the prefix leaves
            // base64, and the first four decoded bytes are compared.
            var png = Convert.FromBase64String(((string)mark["message"]).Substring("data:image/png;base64,".Length));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4).ToArray());
            // The body is the text between verify_ and .txt in the requested name.
            Assert.Equal("abc", await client.GetStringAsync("/verify_abc.txt"));
            Assert.Equal("x", await client.GetStringAsync("/error?message=x"));
            Assert.Contains("请先安装CA证书", await client.GetStringAsync("/prirovia/ca"));
        }
    }
}
