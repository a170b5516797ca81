#pragma warning disable 1591

namespace AspNetCore
{
    #line 1 "E:\prirovia\prirovia\xcenter\index.cshtml"
    
    #line default
    #line hidden
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"1229d09ae0f925e0760aa94c217b84f48e524358", @"/Views/xcenter/index.cshtml")]
    public class Views_xcenter_index : Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
            
        #line 1 "E:\prirovia\prirovia\xcenter\index.cshtml"
  
    Layout = "../_all.cshtml";

    #line default
    #line hidden
            DefineSection("head", async() => {
                WriteLiteral("\r\n<script type=\"text/javascript\">\r\n        if ('");
                Write(ViewBag.ToHttps);
                WriteLiteral("' == 'true' && location.protocol == 'http:') location.href = 'https:' + location.href.substring(5);\r\n</script>");
                WriteLiteral("\r\n<style type=\"text/css\">\r\n        #app {top:0;left:0;right:0;bottom:0;position:absolute;}\r\n        #left {user-select:none;top:0;left:0;width:168px;bottom:0;position:absolute;background:#1f2126;overflow:hidden;}\r\n        #left .logo {width:168px;height:60px;min-height:60px;line-height:60px;overflow:hidden;font-size:0px;text-align:center;background:#25282d url(\'/oem/logo-bar.png\') center center no-repeat;background-size:90%;cursor:pointer}\r\n        #center {top:0px;left:168px;right:0;bottom:0;position:absolute;background:#f9f9f9;}\r\n        .icon {width:17px;height:16px;vertical-align:-3px;fill:currentColor;overflow:hidden;}\r\n        .menu {height:100%;overflow-y:auto;overflow-x:hidden;}\r\n        .menu::after {content:\' \';height:70px;display:block;}\r\n        .menu::-webkit-scrollbar {width:3px;}\r\n        .menu::-webkit-scrollbar-track {background-color:#F5F5F5;}\r\n        .menu::-webkit-scrollbar-thumb {background-color:#ff4949;}\r\n        .menu-title {font-size:12px;color:#585858;padding:12px 10px 0 10px;font-w");
                WriteLiteral(@"eight:400;}
        .menu-item {display:block;margin:4px 0px;padding:2px 0px 2px 18px;font-weight:100;color:#9ba3af;cursor:pointer;}
        .menu-item.has-sub {padding-left:0px;}
        .menu-item.router-link-exact-active {background:rgba(89,95,105,0.3);}
        .menu-icon {background:#9ba3af;width:16px;height:16px;display:inline-block;vertical-align:middle;-webkit-mask:url(""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAANSURBVBhXY2BgYGAAAAAFAAGKM+MAAAAAAElFTkSuQmCC"") no-repeat 50% 50% /16px;}
        .menu-switch {height:20px;width:100%;display:block;text-align:center;background:#2b2e38;cursor:pointer;}
        .menu-switch > img {transform:rotate(90deg);width:20px}
        .min #left,.min #left .logo {width:54px}
        .min #center {left:54px}
        .min #left .logo {background-image:url('/oem/logo-min.png')}
        .min #left .menu-switch > img {transform:rotate(0deg);}
        .min #left .menu-grou");
                WriteLiteral(@"p {padding-top:0;}
        .min #left .menu-group:first-child {border-top:none;}
        .min #left .menu-title,.min #left .menu-item > span {display:none}
        .el-tabs__header {user-select:none;}
        .el-tabs__content {top:40px;left:0;right:0;bottom:0;padding:0 !important;position:absolute;}
        .el-tabs--border-card > .el-tabs__header .el-tabs__item.is-active {height:39px;}
        #tab-home .el-icon-close {display:none}
        .usertab {user-select:none;right:0;position:absolute;margin-top:1px;height:38px;line-height:38px;overflow:hidden;vertical-align:middle;padding-left:8px;color:#4f5f6f;z-index:1;box-sizing:border-box;background:#F5F7FA;border:none;}
        .ucenter-name {color:#4f5f6f;float:right;margin-right:15px;text-decoration:none;cursor:pointer;}
        .ucenter-icon {width:16px;height:16px;vertical-align:-3px;fill:currentColor;overflow:hidden;}
        #left .logo {background-image:url('");
#nullable restore
#line 27 "E:\prirovia\prirovia\xcenter\index.cshtml"
                  Write(ViewBag.LogoBar);

#line default
#line hidden
#nullable disable
                WriteLiteral("')}\r\n        .min #left .logo {background-image:url(\'");
#nullable restore
#line 28 "E:\prirovia\prirovia\xcenter\index.cshtml"
                      Write(ViewBag.LogoMin);

#line default
#line hidden
#nullable disable
                WriteLiteral("\')}\r\n</style>\r\n");
            }
            );
            DefineSection("body", async() => {
                WriteLiteral(@"
    <div id=""app"" :class=""{ min: menu === 'min' }"">
        <div id=""left"" onselectstart=""return false;"">
            <div class=""logo""></div>
            <div class=""menu"" id=""menu"">
                <span class=""menu-switch"" @click=""toggle""><img class=""layout-menu-icon"" src=""/svg/menu-lines.svg"" /></span>
                <div class=""menu-group"" v-for=""group in groups"">
                    <h2 class=""menu-title"" v-if=""groups.length > 1"">{{group.title}}</h2>
                    <div v-for=""item in group.items"">
                        <div v-if=""item.sublist && item.sublist.length > 0"">
                            <a class=""menu-item has-sub"" @click=""submenu(group.title, item.name)"">
                                <el-tooltip content=""展开/收拢"" placement=""right"">
                                    <i class=""el-icon-arrow-down"" v-if=""active == group.title + item.name""></i><i class=""el-icon-arrow-right"" v-else></i>
                                </el-tooltip>
                                <el-tooltip :disabled=""menu != 'min'"" :content=""item.name"" placement=""right""><em class=""menu-icon"" :style=");
                WriteLiteral(@"""{'mask-image':'url('+item.icon+')'}""></em></el-tooltip>
                                <span class=""text"">{{item.name}}</span>
                            </a>
                            <div class=""menu-item-container"" v-if=""active == group.title + item.name"">
                                <a class=""menu-item menu-item-sub"" @click=""openTab(sub.name, sub.action)"" v-for=""sub in item.sublist"">
                                    <el-tooltip :disabled=""menu != 'min'"" :content=""sub.name"" placement=""right""><em class=""menu-icon"" :style=""{'mask-image':'url('+sub.icon+')'}""></em></el-tooltip>
                                    <span class=""text"">{{sub.name}}</span>
                                </a>
                            </div>
                        </div>
                        <a class=""menu-item"" @click=""openTab(item.name, item.action)"" v-else>
                            <el-tooltip :disabled=""menu != 'min'"" :content=""item.name"" placement=""right""><em class=""menu-icon"" :style=""{'mask-image':'url('+item.icon+')'}""></em></el-tooltip>
              ");
                WriteLiteral(@"              <span class=""text"">{{item.name}}</span>
                        </a>
                    </div>
                </div>
            </div>
        </div>
        <div id=""center"">
            <div class=""usertab"">
                <span class=""ucenter"">
                    <span class=""ucenter-name"" @click=""openTab('', 'logout')""><img class=""icon"" src=""/svg/logout.svg"" /> <font>注销</font></span>
                    <span class=""ucenter-name"" @click=""openTab('个人档案', '/prirovia/profile')""><img class=""icon"" src=""/svg/ucenter.svg"" /> <font>");
#nullable restore
#line 53 "E:\prirovia\prirovia\xcenter\index.cshtml"
                                                                                 Write(ViewBag.ShowName);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</font></span>
                </span>
            </div>
            <el-tabs v-model=""tab"" type=""border-card"" closable @tab-remove=""closeTab"" @tab-click=""clickTab"">
                <el-tab-pane name=""home"">
                    <span slot=""label""><i class=""el-icon-date""></i> 首页</span>
                    <template id=""app-home"">
                        <div class=""wlogo"" onselectstart=""return false"">
                            <div style=""width:400px;height:75px;display:block;margin:auto;background:url('//static.vendor.example/brand/console.png') center center no-repeat;background-size:100%;""></div>
                            <p>HTTPS://WWW.VENDOR.EXAMPLE&nbsp;服务热线：000-00000000</p>
                        </div>
                    </template>
                </el-tab-pane>
                <el-tab-pane v-for=""item in tabs"" :name=""item.name"">
                    <span slot=""label""><i class=""el-icon-date""></i> {{item.name}}</span>
                    <iframe :src=""item.link"" frameborder=""0"" scrolling=""auto"" style=""position:absolute;width:100%;height:100%;overflow:auto""></iframe>
                ");
                WriteLiteral("</el-tab-pane>\r\n            </el-tabs>\r\n        </div>\r\n    </div>\r\n");
            }
            );
            DefineSection("foot", async() => {
                WriteLiteral(@"
    <script type=""text/javascript"">
        var app = new Vue({
            el: '#app',
            data: function () {
                let tmp = typeof sessionStorage.session != 'undefined' ? JSON.parse(sessionStorage.session) : { tab: 'home', menu: '', active: '', tabs: [], groups: [] };
                return tmp
            },
            methods: {
                updateTab(action, name) {
                    let t = this
                    name = name || t.tab
                    let i = t.tabs.indexOf(t.tabs.filter(tab => tab.name === name)[0])
                    if (i < 0) {
                        i = t.tabs.indexOf(t.tabs.filter(tab => tab.name === t.tab)[0])
                    }
                    if (i >= 0) {
                        t.tab = name
                        t.tabs.splice(i, 1);
                        t.tabs.splice(i, 0, { name: t.tab, link: action });
                        t.save()
                    }
                },
                activeTab(name) {
                    if (this.tabs.indexOf(this.tabs.filter(");
                WriteLiteral(@"tab => tab.name === name)[0]) >= 0) {
                        this.tab = name
                        this.save()
                    }
                },
                openTab(name, action) {
                    if (action == 'logout') {
                        Vue.prototype.$confirm('您正在注销登录, 是否继续?', '提示', {
                            confirmButtonText: '立即退出',
                            cancelButtonText: '取消',
                            type: 'warning'
                        }).then(() => {
                            location.href = '/logout'
                        }).catch(() => { });
                    } else if (name && action) {
                        let t = this
                        let i = t.tabs.indexOf(t.tabs.filter(tab => tab.name === name)[0])
                        if (i < 0) {
                            if (t.tabs.length > 5) {
                                t.tabs.splice(0, 1);
                            }
                            t.tabs.push({ name: name, link: action ");
                WriteLiteral(@"});
                            t.tab = name
                            t.save()
                        } else {
                            t.tabs.splice(i, 1);
                            setTimeout(function () {
                                t.tabs.splice(i, 0, { name: name, link: action });
                                t.tab = name
                                t.save()
                            }, 10)
                        }
                    }
                },
                closeTab(name) {
                    let t = this
                    t.tabs = t.tabs.filter(tab => tab.name !== name);
                    t.tab = t.tabs.length > 0 ? t.tabs[t.tabs.length - 1].name : 'home';
                    t.save()
                },
                clickTab(e) {
                    this.tab = e.name
                    this.save()
                },
                submenu(group, item) {
                    this.active === (group + item) ? (this.active = '') : (this.active = group + item)
                    this.save()
                },
       ");
                WriteLiteral("         toggle() {\r\n                    this.menu === \'min\' ? (this.menu = \'\') : (this.menu = \'min\')\r\n                    this.save()\r\n                },\r\n                save() {\r\n                    sessionStorage.setItem(\'session\', JSON.stringify({ tab: this.tab, menu: this.menu, active: this.active, tabs: this.tabs, groups: this.groups }));\r\n                }\r\n            },\r\n            mounted: function () {\r\n                document.title = \'");
#nullable restore
#line 144 "E:\prirovia\prirovia\xcenter\index.cshtml"
                            Write(Html.Raw(JavaScriptEncoder.Default.Encode(ViewBag.SystemName as string ?? string.Empty)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"'
                typeof sessionStorage.menu != 'undefined' && (this.groups = JSON.parse(sessionStorage.menu))
                get('/menu').then(res => {
                    this.groups = res
                    this.save()
                });
            }
        });
        function activeTab(title) {
            app.activeTab(title)
        }
        function openTab(url, title) {
            app.openTab(title || '新窗口', url)
        }
        function setTab(url, title) {
            app.updateTab(url, title)
        }
    </script>
");
                WriteLiteral("    <script type=\"text/javascript\">\r\n        if ('");
                Write(ViewBag.ShowIDMark);
                WriteLiteral("' == 'true') get('/idmark').then(res => res.success && $('<div>').css({ position: 'fixed', top: 0, right: 0, bottom: 0, left: 0, zIndex: 9999, pointerEvents: 'none', background: 'url(' + res.message + ')' }).appendTo('body'));\r\n    </script>\r\n");
            }
            );
            WriteLiteral("\r\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<object> Html { get; private set; }
    }
}
#pragma warning restore 1591
