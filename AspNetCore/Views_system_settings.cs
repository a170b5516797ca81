/*
 * Renders the system parameter table: a filter box, a key, description and value table with an
 * edit button per row, and the WID from ViewBag at the top right. created() sets the document
 * title and calls refresh, which posts page and key to '?do=pager' on the page's own path and uses
 * the response itself as the row array. handleUpdate prompts for a new value, posts it to
 * '?do=update', then reloads the table before showing the result.
 */
#pragma checksum "/Views/system/settings.cshtml" "{ff1816ec-aa5e-4d10-87f7-6f4963833460}" "8a6831fb3724f986b08bfdff82f45898b068020f"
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
    /// Ties the class to /Views/system/settings.cshtml through a SHA1 checksum of that view's text.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"8a6831fb3724f986b08bfdff82f45898b068020f", @"/Views/system/settings.cshtml")]
    public class Views_system_settings : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the markup and script in order, with ViewBag.Wid as the only inserted value.
        /// </summary>
        public override async Task ExecuteAsync()
        {
WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <div>\r\n                <span style=\"float:right\">\r\n                    <font style=\"color:#999999\">WID:");
            Write(
#nullable restore
#line 9 "/Views/system/settings.cshtml"
                                             ViewBag.Wid

#line default
#line hidden
#nullable disable
            );
            // Pressing Enter in the filter box and clicking the filter button both call refresh;
            // .native is needed because el-input is a component, so the key listener must sit on
            // its root element.
            WriteLiteral(@"</font>
                </span>
                <el-input v-model=""key"" placeholder=""按 名称、账号 进行筛选"" @keydown.enter.native=""refresh"" style=""width:300px""></el-input>
                <el-button type=""info"" icon=""el-icon-refresh"" @click=""refresh"">筛选</el-button>
                <span style=""color:#ff6a00"">此操作有风险请谨慎修改</span>
            </div>
            <div class=""wln-line""></div>
            <el-table :data=""rows"" :height=""height"" :empty-text=""message"">
                <el-table-column width=""210"" label=""参数"" property=""key""></el-table-column>
                <el-table-column property=""description"" label=""描述""></el-table-column>
                <el-table-column width=""400"" property=""value"" label=""值""></el-table-column>
                <el-table-column width=""150"" align=""center"" label=""操作"">
                    <template scope=""scope"">
                        <el-button size=""mini"" icon=""el-icon-edit"" type=""warning"" @click=""handleUpdate(scope.row)"">修改此项</el-button>
                    </template>
         ");
// The table height is fixed once in data() as the body height minus 80, so a 900 px body gives
// 820, and it does not follow later resizes.
WriteLiteral(@"       </el-table-column>
            </el-table>
        </div>
    </template>
</div>
<script type=""text/javascript"">
    new Vue({
        el: '#app', router: new VueRouter({ mode: 'history' }),
        data() {
            ds.height = document.body.clientHeight - 80;
            return ds
        },
        methods: {
            refresh() {
                post(location.pathname + '?do=pager', { page: this.page, key: this.key }).then(res => {
                    this.rows = res;
                })
            },
            handleUpdate(row) {
                let t = this;
                Vue.prototype.$prompt('系统参数有缓存机制，功能不同一般会在5至60分钟后生效', '请输入配置内容', {
                    closeOnClickModal: false,
                    confirmButtonText: '确定',
                    cancelButtonText: '取消',
                    inputValue: row.value
                }).then(({ value }) => {
                    post(location.pathname + '?do=update', { key:");
// The prompt starts from the row's current value and cannot be dismissed by clicking outside.
// After an update the table is reloaded first, then the server's message is shown. catch runs when
// the prompt is cancelled or closed; the update request is not returned from then, so its own
// failures never reach catch.
WriteLiteral(@" row.key, value: value }).then(res => {
                        t.refresh();
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    });
                }).catch(() => {
                    Vue.prototype.$message({ type: 'info', message: '编辑操作已取消' });
                });
            }
        }, created() {
            document.title = '系统参数管理'
            this.refresh();
        }
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the framework before ExecuteAsync runs; this
        /// page uses none of them.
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
