/*
 * Renders the system settings screen as fixed HTML plus a Vue app that loads and saves
 * configuration through '?do=' actions on the page's own path. ExecuteAsync writes the markup in
 * order, inserting ViewBag.SystemName into the setup instructions and ViewBag.ServerIP into the
 * script's data. In the browser, created() calls refresh, which fetches '?do=load' and copies each
 * returned key onto the instance, replacing the default cfg, other, dingtalk and wxwork objects.
 * Each tab then posts its own object to its own action, while wxwork fields are saved one at a
 * time through '?do=set' as they change.
 */
#pragma checksum "/Views/system/setting.cshtml" "{ff1816ec-aa5e-4d10-87f7-6f4963833460}" "fa6a2e3c43776cdfed99442ee9b4d3cd87bfc3bb"
namespace AspNetCore
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.IO;
    using global::System.Net;
    using global::System.Net.Http;
    using global::System.Net.Http.Headers;
    using global::System.Security.Claims;
    using global::System.Text;
    using global::System.Text.Encodings.Web;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Authentication;
    using global::Microsoft.AspNetCore.Authentication.Cookies;
    using global::Microsoft.AspNetCore.Cors.Infrastructure;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Http.Features;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.Razor;
    using global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Routing;
    using global::prirovia;
    #line hidden
    /// <summary>
    /// Ties the class to /Views/system/setting.cshtml through a SHA1 checksum of that view's text.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"fa6a2e3c43776cdfed99442ee9b4d3cd87bfc3bb", @"/Views/system/setting.cshtml")]
    public class Views_system_setting : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole response top to bottom: literal text through WriteLiteral and two
        /// ViewBag values through Write. The literal pieces join into one stream, so a piece may
        /// end mid-tag or mid-word without harm; only the order of the calls matters. Nothing is
        /// awaited.
        /// </summary>
        public override async Task ExecuteAsync()
        {
// The first style rule also matches the inner text input of el-select, so the second rule strips
// its border again. v-loading keeps a spinner over the tabs while loading is true, which data()
// sets until refresh clears it.
WriteLiteral(@"<style>
    input[type=text],input[type=tel],input[type=password],select,textarea{line-height:36px;box-sizing:border-box;border:1px solid #d8dce5;padding:0 2px;vertical-align:middle;}.el-select__input[type=text]{border:none;}
</style>
<div id=""app"" class=""wln"">
    <el-tabs v-loading=""loading"">
        <el-tab-pane label=""基础设置"">
            <el-form label-width=""180px"">
                <el-form-item label=""系统名称"">
                    <input type=""text"" v-model=""cfg.system_name"" style=""width:240px"" /><span class=""tips notnull"">必填</span>
                </el-form-item>
                <el-form-item label=""组织名称"">
                    <input type=""text"" v-model=""cfg.system_organ"" style=""width:240px"" /><span class=""tips notnull"">必填</span>
                </el-form-item>
                <el-form-item label=""移动办公平台"">
                    <el-select v-model=""cfg.mobile_platform"" style=""width:240px"">
                        <el-option key=""default"" label=""不启用"" value=""""></el-option>
                        <el-option key=""dingtalk"" label=""钉钉"" value=""dingtalk""></el-option>
     ");
// The 'wxwork' option is disabled, so it cannot be picked here, but its tab still shows when the
// loaded cfg already holds that value. Tab visibility follows cfg.mobile_platform as soon as the
// select changes, before save is pressed; the empty value shows neither platform tab.
WriteLiteral(@"                   <el-option key=""wxwork"" label=""企业微信"" value=""wxwork"" disabled></el-option>
                    </el-select><span class=""tips notnull"">必填</span>
                </el-form-item>
                <el-form-item>
                    <el-button size=""mini"" icon=""el-icon-edit"" type=""primary"" @click=""save"">保存配置</el-button>
                    <el-button size=""mini"" icon=""el-icon-refresh"" type=""info"" @click=""refresh"">重新加载</el-button>
                </el-form-item>
            </el-form>
        </el-tab-pane>
        <el-tab-pane label=""企业微信"" v-if=""cfg.mobile_platform === 'wxwork'"">
            <el-form label-width=""180px"">
                <el-form-item :label=""item.text"" v-for=""item in wxwork"">
                    <input type=""text"" v-on:change=""change(item)"" v-model=""item.value"" style=""width:500px"" /><span class=""tips"" v-html=""item.message""></span>
                </el-form-item>
     ");
// The three fields bind to the dingtalk object, which dingtalk_check and dingtalk_save post as a
// whole.
WriteLiteral(@"       </el-form>
        </el-tab-pane>
        <el-tab-pane label=""阿里钉钉"" v-if=""cfg.mobile_platform === 'dingtalk'"">
            <el-form label-width=""180px"">
                <el-form-item label=""企业CorpId"">
                    <el-input v-model=""dingtalk.ding_corpid"" placeholder=""必填"" style=""width:240px""></el-input>
                </el-form-item>
                <el-form-item label=""应用AppKey"">
                    <el-input v-model=""dingtalk.ding_appkey"" placeholder=""必填"" style=""width:240px""></el-input>
                </el-form-item>
                <el-form-item label=""应用Secret"">
                    <el-input v-model=""dingtalk.ding_secret"" placeholder=""必填"" style=""width:540px""></el-input>
                    <div style=""line-height:20px;color:#9c9c9c;margin-top:10px;font-family:serif;position:relative;width:545px"">
                        <div><b>配置说明</b></div>
        ");
WriteLiteral(@"                <div>打开<a href=""https://open-dev.dingtalk.com/#/corph5"" target=""_blank"" style=""color:#2196F3;text-decoration:underline"">钉钉开发者平台</a>依次进入应用开发>>企业内部开发>>H5微应用>>创建应用，在应用信息中填写以下信息：</div>
                        <div>应用名称&nbsp;");
            // Puts the system name from ViewBag into the instructions as the application name to
            // register.
            Write(
#nullable restore
#line 45 "/Views/system/setting.cshtml"
                           Html.Raw(ViewBag.SystemName)

#line default
#line hidden
#nullable disable
            );
            // {{hostname}} and {{ipaddress}} are Vue interpolations filled in the browser, from
            // location.hostname and from the server IP written into data(), so the address lines
            // name the host the page was opened on.
            WriteLiteral(@"</div>
                        <div>应用简介&nbsp;提供议题申报、审批，会议管理、资料查看等功能</div>
                        <div>开发方式&nbsp;<b>企业内部自主开发</b></div>
                        <div>应用首页地址&nbsp;http://{{hostname}}/dingtalk</div>
                        <div>PC端首页地址&nbsp;http://{{hostname}}/dingtalk</div>
                        <div>服务器出口IP&nbsp;{{ipaddress}}</div>
                        <div style=""position:absolute;top:60px;right:10px""><img src=""/oem/avatar.jpg"" style=""width:120px"" /></div>
                    </div>
                </el-form-item>
                <el-form-item>
                    <el-button size=""mini"" icon=""el-icon-check"" type=""primary"" @click=""dingtalk_check"">检查配置是否正确</el-button>
                    <el-button size=""mini"" icon=""el-icon-edit"" type=""primary"" @click=""dingtalk_save"">保存配置</el-button>
                    <el-button size=""mini"" icon=""el-icon-news"" type=""info"" onclick=""openTab('/system/sync_dingtalk','通讯录同步')"">通讯录同步</el-button>
                </el-form-item>
            </el-form>
        </el-tab-pane>
        <el-tab-pane label=""其它"">
            <el-form label-width=""180px"">
                <el-form-item label=""Api Token"">
                    <input type=""text"" v-model=""other.token"" style=""width:360px"" /><span class=""tips notnull"">必填</span>
                </el-for");
// The backup button opens '/export' in a new window; the more-settings button opens the parameter
// table at '/system/settings'.
WriteLiteral(@"m-item>
                <el-form-item label=""ICP备案号"">
                    <input type=""text"" v-model=""other.miiticp"" style=""width:360px"" /><span class=""tips"">选填</span>
                </el-form-item>
                <el-form-item>
                    <el-button size=""mini"" icon=""el-icon-edit"" type=""primary"" @click=""other_save"">保存配置</el-button>
                    <el-button size=""mini"" icon=""el-icon-news"" type=""info"" onclick=""window.open('/export')"">导出备份数据</el-button>
                    <el-button size=""mini"" icon=""el-icon-more-outline"" type=""info"" onclick=""openTab('/system/settings','系统参数管理')"">更多配置</el-button>
                </el-form-item>
            </el-form>
        </el-tab-pane>
    </el-tabs>
</div>
<script type=""text/javascript"">
    var app = new Vue({
        el: '#app', router: new VueRouter({ mode: 'history' }),
        data() {
            ds.loading = true
            ds.cfg = {
                system_name: '',
     ");
// The defaults list every field the template binds, so the inputs work before the load returns;
// refresh later replaces each object whole.
WriteLiteral(@"           system_organ: '',
                mobile_platform: ''
            }
            ds.other = {
                token: '',
                miiticp: ''
            }
            ds.dingtalk = {
                ding_corpid: '',
                ding_appkey: '',
                ding_secret: ''
            }
            ds.wxwork = { }
            ds.hostname = location.hostname
            ds.ipaddress = '");
            // ViewBag.ServerIP lands inside a single-quoted JavaScript string and becomes the
            // ipaddress data property shown in the dingtalk instructions.
            Write(
#nullable restore
#line 102 "/Views/system/setting.cshtml"
                       ViewBag.ServerIP

#line default
#line hidden
#nullable disable
            );
            // refresh copies each top-level key of the load response onto the instance, so a
            // response holding only cfg and dingtalk replaces those two and leaves other and
            // wxwork as they were; loading is cleared only inside then. change posts one wxwork
            // field when its value is non-empty or the item is not required, otherwise it only
            // shows a required note; on success the status clears after 2000 ms and a
            // 'MobilePlatform' key is also copied to this.MobilePlatform, on failure the server's
            // message stays shown.
            WriteLiteral(@"';
            return ds
        },
        methods: {
            refresh() {
                asyncGet(location.pathname + '?do=load').then(res => {
                    for (var i in res) { this[i] = res[i] }
                    this.loading = false
                });
            },
            change(item) {
                if (item.value || !item.required) {
                    item.message = '<font style=""color:#2196F3"">保存中...</font>'
                    post(location.pathname + '?do=set', { key: item.key, value: item.value }).then(res => {
                        if (res.success) {
                            item.message = '<font style=""color:#4CAF50"">已保存</font>'
                            setTimeout(() => { item.message = '' }, 2000)
                            if (item.key === 'MobilePlatform') { this.MobilePlatform = item.value }
                        } else {
                            item.message = '<font style=""color:#F44336"">' + res.message + '</font>'
                 ");
// dingtalk_check posts the credentials to '?do=dingtalk_check' and, only when the server reports
// success, calls dingtalk_save, so a passing check also stores them and a second message appears;
// dingtalk_save alone stores them unchecked.
WriteLiteral(@"       }
                    });
                } else {
                    item.message = '<font style=""color:#F44336"">必填项</font>'
                }
            },
            dingtalk_check() {
                post(location.pathname + '?do=dingtalk_check', this.dingtalk).then(res => {
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                    if (res.success) {
                        this.dingtalk_save()
                    }
                })
            },
            dingtalk_save() {
                post(location.pathname + '?do=dingtalk_save', this.dingtalk).then(res => {
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                })
            },
            other_save() {
                post(location.pathname + '?do=other_save', this.other).then(res => {
        ");
// other_save and save post the whole other or cfg object and show the server's message as a
// success or error toast by res.success; neither reloads, so the form keeps what was typed.
WriteLiteral(@"            Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                })
            },
            save() {
                post(location.pathname + '?do=save', this.cfg).then(res => {
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                })
            }
        },
        created() {
            this.refresh()
        }
    })
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the framework before ExecuteAsync runs; Html is
        /// the one this page uses, for Html.Raw.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
