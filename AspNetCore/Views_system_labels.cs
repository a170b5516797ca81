/*
 * Shows every label key with its display name and lets each name be edited through a prompt. Both
 * loading and saving use $.getJSON on the current path, with do=pager and do=update. Asking for
 * 999 rows puts all labels on one page, so there is no paginator. Saving the app or organ label
 * also clears the cached menu and reloads.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#line 1 "/Views/system/labels.cshtml"
using Newtonsoft.Json;

#line default
#line hidden
    using Microsoft.AspNetCore.Html;

    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/system/labels.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", "786e6a4c5938721040e4ca4e5915c0f89b49ad96", @"/Views/system/labels.cshtml")]
    public class Views_system_labels : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The back button uses history.back(), so it returns to the previous page, whichever
            // that was. The empty third column takes up the remaining width.
            WriteLiteral(@"<div id=""app"">
    <div class=""wln"">
        <div class=""wln-title"">
            <div style=""float:right"">
                <el-button size=""mini"" type=""info"" :plain=""true"" onclick=""history.back()"">返回</el-button>
            </div>
            标签名称管理
        </div>
        <el-table :data=""rows"" :empty-text=""message"">
            <el-table-column width=""150"" align=""left"" label=""标签"" property=""key""></el-table-column>
            <el-table-column width=""270"" property=""label"" label=""名称""></el-table-column>
            <el-table-column></el-table-column>
            <el-table-column width=""150"" align=""center"" label=""操作"">
                <template scope=""scope"">
                    <el-button size=""mini"" icon=""el-icon-edit"" type=""warning"" ");
            // The prompt starts with the current label. Its text warns that the new name takes
            // effect only after a five to ten minute cache delay. Closing the prompt lands in
            // catch and shows a cancel message. app.$message works here because app already holds
            // the Vue instance once the prompt can be used.
            WriteLiteral(@"@click=""handleUpdate(scope.row)"">编辑</el-button>
                </template>
            </el-table-column>
        </el-table>
    </div>
</div>
<script type=""text/javascript"">
    var app = new Vue({
        el: '#app',
        data: function () { return emptyPager },
        methods: {
            refresh() {
                var _self = this;
                $.getJSON(location.pathname, { 'do': 'pager', page: _self.page, rows: 999, key: _self.key }, function (rlt) {
                    _self.message = rlt.message;
                    _self.total = rlt.total;
                    _self.page = rlt.page;
                    _self.size = rlt.size;
                    _self.rows = rlt.rows;
                });
            },
            handleUpdate(row) {
                var _self = this;
                this.$prompt('标签名称有缓存，修改后将在5至10分钟后生效', '请输入标签名称', {
                    confirmButtonText: '确定',
                    cancelButtonText: '取消',
                    inputValue: row.label
 ");
            // $.getJSON runs the callback only when the request succeeds, so a failed request
            // shows no message. The list reloads on any answer. For the 'app' and 'organ' keys, the
            // stored 'menu' entry in sessionStorage is removed before Reload, so the menu is not
            // rebuilt from that copy.
            WriteLiteral(@"               }).then(({ value }) => {
                    $.getJSON(location.pathname, { 'do': 'update', key: row.key, label: value }, function (rlt) {
                        _self.refresh();
                        if (row.key == 'app' || row.key == 'organ') {
                            sessionStorage.removeItem('menu');
                            Reload();
                        }
                        app.$message({ type: rlt.success ? 'success' : 'error', message: rlt.message });
                    });
                }).catch(() => {
                    app.$message({ type: 'info', message: '编辑操作已取消' });
                });
            }
        }, created() {
            this.refresh();
        }
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These five properties are marked for injection when the page is activated; nothing in
        /// this page reads them.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
