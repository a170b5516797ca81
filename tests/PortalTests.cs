/*
 * Covers the install, login, captcha and home pages through AppFixture clients, one host and
 * tenant key per test. Install starts from a plain client on a tenant that setup still accepts.
 * The other tests start from app.Admin, which returns a client already signed in as admin. Checks
 * compare response messages, redirect targets, and rows read back through MyContext and
 * Models.Setting.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    [Collection("app")]
    public class PortalTests
    {
        private readonly AppFixture app;
        public PortalTests(AppFixture app) { this.app = app; }

        [Fact]
        public async Task InstallCreatesTenantOnceAndFinishRedirectsToLogin()
        {
            var client = app.Client("install.test", "t00000002");
            Assert.Contains("install/setup", await client.GetStringAsync("/install"));
            // Setup without organ_name is refused with the missing-name message.
            var missing = await AppFixture.Post(client, "/install/setup", new { super_username = "admin", super_password = AppFixture.Pwd("x") });
            Assert.Equal("使用单位名称未设置，请设置", (string)missing["message"]);
            var ok = await AppFixture.Post(client, "/install/setup", new { organ_name = "单位", super_username = "admin", super_password = AppFixture.Pwd("admin123"), admin_username = "13800000000", admin_password = AppFixture.Pwd("pass") });
            Assert.True((bool)ok["success"]);
            using (var db = new Models.MyContext())
            {
                // A successful setup creates the super and admin accounts, the OrganName setting,
                // 4 roles and 10 authorities for the system app, all counted by tenant key.
                Assert.Equal(new[] { "13800000000", "admin" }, db.Account.Where(a => a.wkey == "t00000002").Select(a => a.account).OrderBy(a => a).ToArray());
                Assert.Equal("单位", Models.Setting.Get("t00000002", "OrganName", db));
                Assert.Equal(4, db.Roles.Count(a => a.wkey == "t00000002"));
                Assert.Equal(10, db.Authority.Count(a => a.wkey == "t00000002" && a.app == "system"));
            }
            var finish = await client.GetAsync("/install/finish");
            Assert.Equal(HttpStatusCode.Redirect, finish.StatusCode);
            Assert.Equal("/login", finish.Headers.Location.ToString());
            // Finish stores InstallTime. From then on setup is refused even with different values.
            Assert.NotEmpty(Models.Setting.Get("t00000002", "InstallTime", null, new Models.MyContext()));
            var again = await AppFixture.Post(client, "/install/setup", new { organ_name = "单位", super_username = "x", super_password = AppFixture.Pwd("x") });
            Assert.Equal("系统已初始化完成，请勿重复执行", (string)again["message"]);
        }

        [Fact]
        public async Task LoginChecksPasswordLocksOutAndLogoutClearsTicket()
        {
            var client = await app.Admin("login.test", "t00000003");
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/login")).StatusCode);
            var wrong = await AppFixture.Post(client, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("bad") });
            Assert.Equal("您输入的密码错误", (string)wrong["message"]);
            // The wrong attempt above plus five here make six failures. The next attempt, with the
            // correct password, is refused by the lockout.
            for (var i = 0; i < 5; i++)
            {
                await AppFixture.Post(client, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("bad") });
            }
            var locked = await AppFixture.Post(client, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("admin123") });
            Assert.Equal("30分钟内密码错误次数已达上限，请稍后再登录", (string)locked["message"]);
            // Logout redirects to /login and drops the ticket, so / then redirects instead of
            // rendering.
            var logout = await client.GetAsync("/logout");
            Assert.Equal("/login", logout.Headers.Location.ToString());
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/")).StatusCode);
        }

        [Fact]
        public async Task CaptchaIsAPngAndRequiredWhenVerifyCodeIsOn()
        {
            var client = await app.Admin("captcha.test", "t00000004");
            var image = await client.GetAsync("/login?do=verifycode");
            Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, (await image.Content.ReadAsByteArrayAsync()).Take(4).ToArray());
            // With VerifyCode on, a code that does not match the captcha is refused.
            Models.Setting.Set("t00000004", "VerifyCode", "true", "");
            var res = await AppFixture.Post(client, "/login?do=login", new { account = "admin", password = AppFixture.Pwd("admin123"), verifycode = "zzzz" });
            Assert.Equal("验证码错误，请重新填写", (string)res["message"]);
            // 一张验证码只用于一次登录：同一 cookie 和验证码再次提交被拒
            var cookie = image.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("verifycode=")).Split(';')[0];
            var code = Welnonex.Encryptor.AesDecrypt(System.Uri.UnescapeDataString(cookie.Substring(11)), Utility.SessionEncryptKey);
            foreach (var expect in new[] { "登录成功", "验证码错误，请重新填写" })
            {
                // Each round uses a new client that sends only this cookie. The first login
                // succeeds, and replaying the same cookie and code is refused.
                var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/login?do=login") { Content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { account = "admin", password = AppFixture.Pwd("admin123"), verifycode = code }), System.Text.Encoding.UTF8, "application/json") };
                req.Headers.Add("Cookie", cookie);
                Assert.Equal(expect, (string)JObject.Parse(await (await app.Client("captcha.test", "t00000004").SendAsync(req)).Content.ReadAsStringAsync())["message"]);
            }
        }

        [Fact]
        public async Task HomeAndMenuFollowTheAccountsRole()
        {
            var anonymous = app.Client("home.test", "t00000005");
            var redirect = await anonymous.GetAsync("/");
            Assert.Equal("/login", redirect.Headers.Location.ToString());
            var client = await app.Admin("home.test", "t00000005");
            // The page HTML-encodes non-ASCII text, so the role name is searched for in encoded
            // form.
            Assert.Contains(System.Text.Encodings.Web.HtmlEncoder.Default.Encode("系统管理员"), await client.GetStringAsync("/"));
            var menu = JArray.Parse(await client.GetStringAsync("/menu"));
            Assert.Equal("系统", (string)menu[0]["title"]);
            var names = menu.SelectTokens("$..name").Select(t => (string)t).ToList();
            Assert.Contains("管理中心", names);
            Assert.Contains("用户账号", (string)menu.SelectToken("$..items[?(@.name == '管理中心')]").ToString());
            using (var db = new Models.MyContext())
            {
                // The Member account is inserted directly, with its password hashed by
                // Md5Encryptor32(…, 2) in the form the login is expected to accept.
                db.Account.Add(new Models.Account { id = db.NewId(), wkey = "t00000005", sid = "member5", account = "member", password = Welnonex.Encryptor.Md5Encryptor32(AppFixture.Pwd("member1"), 2), role = "Member", state = 1 });
                db.SaveChanges();
            }
            // The anonymous client signs in as member. Its menu must show the user centre but not
            // the management centre.
            await AppFixture.Post(anonymous, "/login?do=login", new { account = "member", password = AppFixture.Pwd("member1") });
            var member = JArray.Parse(await anonymous.GetStringAsync("/menu")).SelectTokens("$..name").Select(t => (string)t).ToList();
            Assert.Contains("用户中心", member);
            Assert.DoesNotContain("管理中心", member);
        }
    }
}
