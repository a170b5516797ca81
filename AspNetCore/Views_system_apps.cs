#pragma checksum "/Views/system/apps.cshtml" "{ff1816ec-aa5e-4d10-87f7-6f4963833460}" "dbcbb31a3991f84b53cffeca54e130a185e1770a"
namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;

    #line default
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"dbcbb31a3991f84b53cffeca54e130a185e1770a", @"/Views/system/apps.cshtml")]
    public partial class Views_system_apps : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
            // The toolbar: a link to the label management page, a filter box whose Enter key and
            // button both call refresh with the current key, and a button that opens an empty form
            // through toAdd.
            WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <div>\r\n                <span style=\"float:right\"><el-button type=\"primary\" icon=\"el-icon-list\" onclick=\"location.href=\'/system/labels\'\">标签名称管理</el-button></span>\r\n                <el-input v-model=\"key\" placeholder=\"按 名称 进行筛选\" ");
            WriteLiteral("@keydown.enter.native=\"refresh\" style=\"width:300px\"></el-input>\r\n                <el-button type=\"info\" icon=\"el-icon-refresh\" ");
            WriteLiteral("@click=\"refresh\">筛选</el-button>\r\n                <el-button type=\"primary\" icon=\"el-icon-plus\" ");
            // The table binds to rows from the pager response, and message is shown when rows is
            // empty; the first column is a row index.
            WriteLiteral("@click=\"toAdd\">新应用</el-button>\r\n            </div>\r\n            <div class=\"wln-line\"></div>\r\n            <el-table :data=\"rows\" :empty-text=\"message\">\r\n                <el-table-column width=\"50\" align=\"center\" type=\"index\"></el-table-column>\r\n                <el-table-column width=\"100\" align=\"center\"");
            // Opens the label attribute with exactly one value part, so the prefix is held back
            // and is written only together with that value.
            BeginWriteAttribute("label", " label=\"", 846, "\"", 881, 1);
#nullable restore
#line 10 "/Views/system/apps.cshtml"
// Html.Raw wraps ViewBag.LabelApp as HTML content, so it is written into the label attribute
// without HTML encoding.
WriteAttributeValue("", 854, Html.Raw(ViewBag.LabelApp), 854, 27, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote of the label attribute begun above.
            EndWriteAttribute();
            // The app cell shows the app code and reveals its host on hover. The HTTPS column
            // picks its tooltip and button by comparing row.https with the string '0', so a row
            // whose https is 0 shows the button that turns HTTPS on.
            WriteLiteral(">\r\n                    <template scope=\"scope\">\r\n                        <el-popover trigger=\"hover\" placement=\"right\">\r\n                            <p>服务端: {{ scope.row.host }}</p>\r\n                            <div slot=\"reference\" class=\"name-wrapper\">{{ scope.row.app }}</div>\r\n                        </el-popover>\r\n                    </template>\r\n                </el-table-column>\r\n                <el-table-column width=\"150\" property=\"name\" label=\"名称\"></el-table-column>\r\n                <el-table-column></el-table-column>\r\n                <el-table-column width=\"210\" align=\"center\" label=\"HTTPS安全协议\">\r\n                    <template scope=\"scope\">\r\n                        <el-tooltip :content=\"scope.row.https == \'0\' ? \'点击开启HTTPS访问\' : \'点击关闭HTTPS访问\'\" placement=\"bottom\">\r\n                            <el-button size=\"mini\" type=\"info\" ");
            WriteLiteral("@click=\"setHttps(scope.row)\" v-if=\"scope.row.https == \'0\'\">未开启</el-button>\r\n                            <el-button size=\"mini\" type=\"primary\" ");
            WriteLiteral("@click=\"setHttps(scope.row)\" v-else>已开启</el-button>\r\n                        </el-tooltip>\r\n                    </template>\r\n                </el-table-column>\r\n                <el-table-column width=\"200\" align=\"center\" label=\"Api Token\">\r\n                    <template scope=\"scope\">\r\n                        <el-button size=\"mini\" type=\"primary\" ");
            WriteLiteral("@click=\"token(scope.row)\">点击查看/更新</el-button>\r\n                    </template>\r\n                </el-table-column>\r\n                <el-table-column width=\"270\" align=\"center\" label=\"操作\">\r\n                    <template scope=\"scope\">\r\n                        <el-button size=\"mini\" type=\"warning\" ");
            // A negative sort marks an app as not enabled, matching the form hint that a sort
            // below zero disables it; both state buttons call the same setState, so the server
            // decides which way to switch.
            WriteLiteral("@click=\"setState(scope.row.app)\" v-if=\"scope.row.sort < 0\">未启用</el-button>\r\n                        <el-button size=\"mini\" type=\"danger\" ");
            WriteLiteral("@click=\"setState(scope.row.app)\" v-else>已启用</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-menu\" type=\"primary\" ");
            WriteLiteral("@click=\"toMenus(scope.row.app)\">菜单管理</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-edit\" type=\"primary\" ");
            WriteLiteral("@click=\"toEdit(scope.row.app)\">编辑</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-delete\" type=\"info\" ");
            // The overlay form is shown only while mask is true. The app code input is disabled
            // once form.id is non-empty, so an existing app's code cannot be changed while
            // editing.
            WriteLiteral(@"@click=""doDel(scope.row.app)"">删除</el-button>
                    </template>
                </el-table-column>
            </el-table>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:520px;"">
                <div class=""wln-title"">应用信息</div>
                <el-form label-width=""120px"">
                    <el-form-item label=""应用编码"">
                        <el-input v-model=""form.app"" placeholder=""英文，如：demo"" :disabled=""form.id.length > 0"" style=""width:200px""></el-input> <span class=""tips notnull""></span>
                    </el-form-item>
                    <el-form-item label=""应用名称"">
                        <el-input v-model=""form.name""");
            // Opens the placeholder attribute with no value parts, so the prefix is written at
            // once and, with the suffix from EndWriteAttribute, gives an empty placeholder.
            BeginWriteAttribute("placeholder", " placeholder=\"", 3791, "\"", 3805, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:200px\"></el-input> <span class=\"tips notnull\"></span>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"访问地址\">\r\n                        <el-input v-model=\"form.host\"");
            // Same empty placeholder as above, here for the host input.
            BeginWriteAttribute("placeholder", " placeholder=\"", 4014, "\"", 4028, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:270px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"通讯密钥\">\r\n                        <el-input v-model=\"form.token\" placeholder=\"接口通讯密钥\" style=\"width:270px\"></el-input> <el-button size=\"small\" type=\"primary\" ");
            // The https select stores numbers, 0 or 1, unlike the string comparison used in the
            // table.
            WriteLiteral("@click=\"newtoken\">随机生成</el-button>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"https\">\r\n                        <el-select v-model=\"form.https\" style=\"width:100px\">\r\n                            <el-option label=\"不支持\" :value=\"0\"></el-option>\r\n                            <el-option label=\"支持\" :value=\"1\"></el-option>\r\n                        </el-select>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"排序\">\r\n                        <el-input v-model=\"form.sort\"");
            // Same empty placeholder as above, here for the sort input.
            BeginWriteAttribute("placeholder", " placeholder=\"", 4824, "\"", 4838, 0);
            EndWriteAttribute();
            // The form object is the default template: the data function copies its keys into a
            // fresh ds.form and sets mask to false on the shared ds object, and toAdd and toEdit
            // copy it again to clear leftovers from an earlier edit. refresh sends the filter key
            // and replaces rows and message with the reply.
            WriteLiteral(@" style=""width:100px""></el-input> <span class=""tips"">小于零则停用</span>
                    </el-form-item>
                    <el-form-item>
                        <el-button size=""small"" icon=""el-icon-check"" type=""primary"" v-on:click=""onSubmit"">提交</el-button>
                        <el-button size=""small"" icon=""el-icon-close"" v-on:click=""close"">取消</el-button>
                    </el-form-item>
                </el-form>
            </div>
        </div>
    </template>
</div>
<script type=""text/javascript"">
    var form = { id: '', app: '', name: '', host: '', token: '', https: 0, sort: 1 };
    new Vue({
        el: '#app',
        router: new VueRouter({ mode: 'history' }),
        data: function () {
            ds.form = {}
            ds.mask = false
            for (var i in form) { ds.form[i] = form[i] };
            return ds
        },
        methods: {
            refresh() {
                asyncPost(location.pathname + '?do=pager', { key: this.key }).then(res => {");
            // toEdit resets the form before fetching and opens the overlay only on success, so a
            // failed fetch leaves the overlay closed and shows the message. token shows the
            // current token in a prompt whose confirm button posts the edited value back. newtoken
            // only fills the form field; nothing is saved until onSubmit, which closes the overlay
            // and refreshes only on success. setState and doDel refresh and clear the session
            // entry in sessionStorage whether or not the server reports success. doDel and
            // setHttps ask for confirmation first, and cancelling shows an info message. created
            // loads the table on first render.
            WriteLiteral(@"
                    this.rows = res.rows;
                    this.message = res.message;
                })
            },
            close() {
                this.mask = false
            },
            toAdd() {
                for (var i in form) { this.form[i] = form[i] }
                this.mask = true
            },
            toEdit(app) {
                let t = this;
                for (var i in form) { t.form[i] = form[i] }
                post(location.pathname + '?do=get', { app: app }).then(res => {
                    if (res.success) {
                        for (var i in form) { t.form[i] = res[i] }
                        t.mask = true
                    } else {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                });
            },
            toMenus(app) {
                openTab('/system/appmenu/' + app, '应用菜单')
            },
            token(row) {
                let t = this
                post(location.pathname + '?do=token', { app: row.app }).then(res => {
                    if (res.success) {
                        Vue.prototype.$prompt('此应用的API Token为', 'Api Token查看', { inputValue: res.token, confirmButtonText: '更新Token', cancelButtonText: '关闭' }).then(({ value }) => {
                            post(location.pathname + '?do=settoken', { app: row.app, token: value }).then(res => {
                                Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                            })
                        }).catch(() => { });
                    } else {
                        Vue.prototype.$message({ type: 'error', message: res.message });
                    }
                })
            },
            newtoken() {
                let t = this
                post(location.pathname + '?do=newtoken').then(res => {
                    if (res.success) {
                        t.form.token = res.token
                    }
                })
            },
            setHttps(row) {
                let t = this
                Vue.prototype.$confirm((row.https === 0 ? '开启前请确认模块可通过HTTPS地址访问' : '关闭后将可能面临流量劫持等安全问题') + ', 是否继续?', '提示', {
                    confirmButtonText: '确定',
                    cancelButtonText: '取消',
                    type: 'warning'
                }).then(() => {
                    post(location.pathname + '?do=https', { app: row.app }).then(res => {
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                        t.refresh();
                    })
                }).catch(() => {
                    Vue.prototype.$message({ type: 'info', message: '操作已取消' });
                });
            },
            setState(app) {
                post(location.pathname + '?do=state', { app: app }).then(res => {
                    this.refresh();
                    sessionStorage.removeItem('session');
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                })
            },
            onSubmit: function () {
                post(location.pathname + '?do=set', this.form).then(res => {
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    if (res.success) {
                        this.refresh();
                        this.mask = false;
                    }
                });
            },
            doDel(app) {
                let t = this
                Vue.prototype.$confirm('应用移除后相关功能将无法使用，但数据不会删除, 是否继续?', '提示', {
                    confirmButtonText: '继续',
                    cancelButtonText: '取消',
                    type: 'warning'
                }).then(() => {
                    post(location.pathname + '?do=del', { app: app }).then(res => {
                        t.refresh();
                        sessionStorage.removeItem('session');
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    })
                }).catch(() => {
                    Vue.prototype.$message({ type: 'info', message: '操作已取消' });
                });
            }
        },
        created() {
            this.refresh();
        }
    })
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The properties marked RazorInject are filled before ExecuteAsync runs; of these, only
        /// Html is used, for the column label.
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
