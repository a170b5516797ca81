/*
 * Renders a login page inside a shared layout by filling three sections: head, body and foot. The
 * head emits redirect scripts, styles and script references built from ViewBag values. The body
 * emits a Vue template with an account/password tab and a QR-code tab. The foot emits the Vue
 * instance that hashes and posts the password, polls for QR-code login and then navigates. ViewBag
 * values are written into HTML, CSS and JavaScript, some encoded through Write and some unencoded
 * through Html.Raw. The one server-side branch decides whether a verification-code field is
 * rendered.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    /// <summary>
    /// Links this class to the view path /Views/xcenter/login.cshtml together with a SHA1 checksum
    /// of that view's source.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"e3e096be91061908fb4267d4eb0df7e22433d106", @"/Views/xcenter/login.cshtml")]
    public class Views_xcenter_login : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Produces no markup directly: besides setting Layout it only registers three section
        /// delegates, which run when the layout renders each section, so the layout decides where
        /// and in what order their output appears.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
#line 1 "/Views/xcenter/login.cshtml"
    // A relative path, resolved against this view's folder, so it points at _all.cshtml one folder
    // above xcenter.
    Layout = "../_all.cshtml";

#line default
#line hidden
            DefineSection("head", async() => {
                // The ViewBag values land inside single-quoted JavaScript strings and are compared
                // as text, so only a value that prints exactly as true triggers a jump. IsInstall
                // sends the browser to /install before anything else. ToHttps, on an http: page,
                // keeps everything after the first five characters (the "http:" prefix) and puts
                // "https:" in front.
                WriteLiteral("\r\n    <script type=\"text/javascript\">\r\n        if ('");
                Write(ViewBag.IsInstall);
                WriteLiteral("' == 'true') location.href = '/install';\r\n        else if ('");
                Write(ViewBag.ToHttps);
                WriteLiteral("' == 'true' && location.protocol == 'http:') location.href = 'https:' + location.href.substring(5);\r\n    </script>");
                WriteLiteral(@"
    <style type=""text/css"">
        * {margin:0px;padding:0px;user-select:none;}
        html,body {width:100%;height:100%;display:table;}
        body {position:fixed;z-index:-1;top:0;right:0;bottom:0;left:0;background:#909090 url('");
#line 9 "/Views/xcenter/login.cshtml"
                                                                                                                            // LoginBg is placed inside url('...') of the body
                                                                                                                            // rule as the background image, which is centred and
                                                                                                                            // scaled to cover the viewport.
                                                                                                                            Write(ViewBag.LoginBg);

#line default
#line hidden
                WriteLiteral(@"') center center no-repeat;background-size:cover;text-align:center;font-family:""Arial"",""Microsoft YaHei"",""黑体"",""宋体"",sans-serif;}
        .main {width:100%;height:100%;display:table-cell;text-align:center;vertical-align:middle;}
        .container {width:520px;height:300px;display:inline-block;}
        .tabs {width:100%;height:50px;display:table;}
        .tab-item {width:33.3%;height:100%;cursor:pointer;font-size:20px;letter-spacing:3px;display:table-cell;text-align:center;vertical-align:middle;background-color:rgba(76,76,76,0.6);color:rgba(255,255,255,0.85);}
        .tab-item.active {cursor:default;background-color:rgba(255,255,255,0.75);color:#333333;}
        .tab-item.desabled {background-color:rgba(255,255,255,0);}
        .boxs {min-height:120px;padding:15px;background-color:rgba(255,255,255,0.75);}
        .form {margin-left:-70px;}
        .form label {width:70px;color:#8a8a8a;font-size:15px;line-height:24px;display:inline-block;margin-top:12px;margin-bottom:5px;}
        .form input {font-size:16px;font-weight:bolder;line-height:1;width:224px;height:36px;margin:0;padding:0 10px;-webkit-transition:all .25s ease;transition:border .25s ease;text-align:left;color:#3d444f;border:1px solid #ccd1d9;border-radius:2px;outline:0;background-color:#fff;box-shadow:none;}
        .form input::-webkit-input-placeholder {color:#999;font-weight:normal;}
        .submit {width:244px;color:#ffffff;cursor:pointer;letter-spacing:10px;background:#cf712b;margin-top:10px;margin-left:70px;display:inline-block;padding:6px 0px;border:none;}
        .copyright {color:#868686;margin-top:15px;font-size:13px;}
    </style>
    <script type=""text/javascript""");
                // Opens a src attribute assembled from two parts, as the last argument says; the
                // other numbers are positions and lengths in the view source. ViewBag.Assets is
                // written encoded (literal flag false) and the fixed path follows as a literal, so
                // Assets "/static" gives src="/static/js/md5.js".
                BeginWriteAttribute("src", " src=\"", 1979, "\"", 2010, 2);
#line 24 "/Views/xcenter/login.cshtml"
WriteAttributeValue("", 1985, ViewBag.Assets, 1985, 15, false);

#line default
#line hidden
                WriteAttributeValue("", 2000, "/js/md5.js", 2000, 10, true);
                EndWriteAttribute();
                WriteLiteral("></script>\r\n    <script type=\"text/javascript\"");
                // Same two-part pattern, here for the script behind the qriously QR-code tag used
                // in the body.
                BeginWriteAttribute("src", " src=\"", 2057, "\"", 2097, 2);
#line 25 "/Views/xcenter/login.cshtml"
WriteAttributeValue("", 2063, ViewBag.Assets, 2063, 15, false);

#line default
#line hidden
                WriteAttributeValue("", 2078, "/js/vue-qriously.js", 2078, 19, true);
                EndWriteAttribute();
                // Loads an external scan-login script. It then writes a warning banner through
                // document.write for any user agent that mentions msie, firefox or opera or lacks
                // chrome; document.write can insert it because it runs while the page is still
                // being parsed.
                WriteLiteral(@"></script>
    <script src=""//g.alicdn.com/dingding/dinglogin/0.0.5/ddLogin.js""></script>
    <script type=""text/javascript"">
        var _ua = navigator.userAgent.toLowerCase();
        if (_ua.indexOf('msie') >= 0 || _ua.indexOf('firefox') >= 0 || _ua.indexOf('opera') >= 0 || _ua.indexOf('chrome') < 0) {
            document.write('<div style=""font-size:12px;color:#333;width:100%;height:40px;line-height:40px;background:#FFC107;text-align:center;"">您正在使用浏览器未完全支持本系统特性，我们推荐使用以下浏览器： <a href=""http://browser.qq.com"">QQ浏览器</a> / <a href=""http://se.360.cn"">360安全浏览器</a> / <a href=""http://www.google.com/chrome/?hl=zh-CN"">Chrome最新版</a></div>');
        }
    </script>
");
            }
            );
            DefineSection("body", async() => {
                // Tab buttons change tab through setTab: tab 0 shows the account form bound to
                // username and password, and tab 1 shows a 200-pixel QR code of qrtext.
                WriteLiteral(@"
    <div class=""main"" id=""app"">
        <div class=""container"">
            <div class=""tabs"">
                <div class=""tab-item"" v-on:click=""setTab(0)"" v-bind:class=""{active:tab === 0}"">账号登录</div>
                <div class=""tab-item"" v-on:click=""setTab(1)"" v-bind:class=""{active:tab === 1}"">扫码登录</div>
            </div>
            <div class=""boxs"">
                <div class=""form"" v-if=""tab === 0"">
                    <div>
                        <label>用户名：</label><input v-model=""username"" type=""text"" />
                    </div>
                    <div>
                        <label>密　码：</label><input v-model=""password"" type=""password"" ");
                // Any key pressed in the password field calls toSubmit, which logs in only on
                // Enter.
                WriteLiteral(@"@keydown=""toSubmit($event)"" />
                    </div>
");
                // A server-side test on a dynamic value: the captcha row is emitted only when
                // VerifyCode equals the string "true". Otherwise the form has no vcode ref, and
                // verifycode is posted empty.
                if (ViewBag.VerifyCode == "true")
                {
                    // The image loads the captcha from /login?do=verifycode. A click appends the
                    // current time as t, so each request has a new URL and fetches a fresh image
                    // instead of a cached one.
                    WriteLiteral(@"                    <div>
                        <label>验证码：</label><input v-model=""verifycode"" type=""text"" style=""width:112px;"" @keydown=""toSubmit($event)"" /><img ref=""vcode"" src=""/login?do=verifycode"" v-on:click=""$event.target.src = '/login?do=verifycode&t=' + Date.now()"" title=""看不清？点击换一张"" style=""width:100px;height:38px;margin-left:10px;vertical-align:middle;cursor:pointer;"" />
                    </div>
");
                }
                WriteLiteral(@"                    <div>
                        <button class=""submit"" ");
                WriteLiteral(@"@click=""toLogin()"">登录</button>
                    </div>
                </div>
                <div class=""form"" v-else-if=""tab === 1"">
                    <div style=""text-align:center;padding-left:70px;"">
                        <div style=""padding:20px;"">
                            <qriously :value=""qrtext"" :size=""200"" />
                        </div>
                        <div style=""line-height:30px;"">请使用钉钉扫码登录</div>
                    </div>
                </div>
                <div class=""copyright"">版权所有 &copy; ");
#line 51 "/Views/xcenter/login.cshtml"
                                    // OrganName and MiitICP are written unencoded with no
                                    // separator between them, so any spacing or markup must come
                                    // from the values themselves.
                                    Write(Html.Raw(ViewBag.OrganName));

#line default
#line hidden
#line 51 "/Views/xcenter/login.cshtml"
                                                                   Write(Html.Raw(ViewBag.MiitICP));

#line default
#line hidden
                WriteLiteral(@"</div>
            </div>
        </div>
    </div>
");

            }
            );
            DefineSection("foot", async() => {
                // A Vue instance mounted on #app; username starts from localStorage, so a
                // returning user sees the last successful account. setTab builds the QR code only
                // on the first switch to tab 1. It takes 20 random bytes and turns each into two
                // hex digits: byte 10 gives '0' + 'a' = '0a', and byte 255 gives '0ff', sliced to
                // 'ff'. qrcode is therefore 40 characters, and qrtext is rebuilt from it.
                WriteLiteral(@"
    <script type=""text/javascript"">
        new Vue({
            el: '#app',
            data: {
                tab: 0,
                timer: '',
                qrcode: '',
                username: localStorage.username || '',
                password: '',
                verifycode: ''
            },
            computed: {
                qrtext() {
                    return 'http://' + location.hostname + '/dingtalk/qrscan/' + this.qrcode + '?showmenu=false'
                }
            },
            methods: {
                setTab: function (index) {
                    let t = this
                    if (index == 0) {
                        t.tab = index
                    } else if (index == 1) {
                        t.tab = index
                        if (index == 1 && t.qrcode === '') {
                            t.qrcode = Array.from(crypto.getRandomValues(new Uint8Array(20)), b => ('0' + b.toString(16)).slice(-2)).join('');
            ");
                // Only one interval is ever started, guarded by timer. It fires every 1000 ms but
                // posts the code to ?do=qrtoken only while tab is 1, and it clears itself and
                // calls enter on the first success. An index other than 0 or 1 shows an error
                // message instead. toLogin hashes the password three times, upper-casing each MD5
                // hex digest before the next round. It posts the result with account and
                // verifycode to the current path, and on success it saves the username for next
                // time.
                WriteLiteral(@"                if (!t.timer) {
                                t.timer = setInterval(() => {
                                    if (t.tab == 1) {
                                        asyncPost(location.pathname + '?do=qrtoken', { code: this.qrcode }).then(res => {
                                            if (res.success) {
                                                clearInterval(t.timer)
                                                t.enter()
                                            }
                                        })
                                    }
                                }, 1000)
                            }
                        }
                    } else {
                        return Vue.prototype.$message({ message: '暂未支持此登录方式', type: 'error' })
                    }
                },
                toLogin: function () {
                    let pwd = hex_md5(hex_md5(hex_md5(this.password).toUpperCase()).toUpperCase()).toUpperCase()
                    post(location.pathname, { ""account"": this.username, ""password"": pwd, ""verifycode"": this.verifycode }).then(res => {
                        if (res.success) {
                            localStorage.setItem(""username"", this.username);
                            this.enter()
      ");
                // On failure the server's message is shown, and the captcha image, when rendered,
                // is reloaded so the next attempt gets a new code. enter treats the query string
                // as a target: everything after '?' is URL-decoded and resolved against the
                // current page, so ?%2Fhome leads to /home. A target on another origin, or one
                // that cannot be parsed, is not followed; instead the stored 'session' item is
                // removed, the address is replaced by / and the page reloads.
                WriteLiteral(@"                  } else {
                            Vue.prototype.$message({ message: res.message, type: 'error' })
                            if (this.$refs.vcode) this.$refs.vcode.src = '/login?do=verifycode&t=' + Date.now()
                        }
                    })
                },
                toSubmit: function (event) {
                    let t = this
                    if (event.keyCode != 13) {
                        return
                    } else {
                        t.toLogin()
                    }
                },
                enter() {
                    let dest = null
                    if (location.search) {
                        try {
                            dest = new URL(decodeURIComponent(location.search.substring(1)), location.href)
                        } catch (e) {
                            dest = null
                        }
                    }
                    if (dest && dest.origin === location.origin) {
                        location.href = dest.href
                    } else {
                        sessionStorage.removeItem('session');
                        history.replaceState(null, '', '/');
                        //location.href = '/'
                        location.reload();
                    }
                }
            },
            created: function () {
                document.title = '");
#line 121 "/Views/xcenter/login.cshtml"
                             // SystemName is written unencoded into a single-quoted JavaScript
                             // string that becomes the document title.
                             Write(Html.Raw(ViewBag.SystemName));

#line default
#line hidden
                WriteLiteral("'\r\n            }\r\n        })\r\n    </script>\r\n");
            }
            );
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are filled by injection when the page is activated; of them, only Html
        /// is used here, for Html.Raw.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
