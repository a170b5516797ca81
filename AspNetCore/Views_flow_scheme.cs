/*
 * Serves the flow scheme list page as fixed markup and a Vue script that pages through schemes by
 * calling the same path with do=pager, sending page, size and keyword. Each row links to the
 * designer with its id and code, and deletes go through do=del after a confirmation, followed by a
 * reload of the list. New opens the designer with no query, so it starts empty.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Razor;
    /// <summary>
    /// Links this class to the scheme.cshtml source by a SHA1 checksum and the view path.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"45d405b26219d338971851f6f269fd589a061baa", @"/Views/flow/scheme.cshtml")]
    public class Views_flow_scheme : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #line hidden
        public Views_flow_scheme()
        {
        }
        #pragma warning disable 1998
        /// <summary>
        /// Writes only literal markup and script, with no server-side values, so the page is the
        /// same on every request.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // Pressing Enter in the keyword box runs refresh, the same as the filter button, so a
            // new keyword always starts from a reset page. The table shows the response message as
            // its empty text.
            WriteLiteral(@"<div id=""app"" class=""wln-layout"">
    <template>
        <div class=""wln-layout"">
            <div class=""wln"">
                <div>
                    关键词：<el-input v-model=""key"" placeholder=""按 标题 筛选"" style=""width:300px"" @keydown.enter.native=""refresh""></el-input>
                    <el-button type=""primary"" v-on:click=""refresh"">筛选</el-button><el-button type=""primary"" v-on:click=""toAdd"" icon=""el-icon-plus"">新建流程</el-button>
                </div>
                <div class=""wln-line""></div>
                <el-table :data=""rows"" :empty-text=""message"">
                    <el-table-column align=""left"" label=""标题"" property=""title""></el-table-column>
                    <el-table-column width=""168"" align=""left"" label=""流程标识"" property=""code""></el-table-column>
                    <el-table-column width=""168"" align=""center"" label=""更新时间"" property=""update""></el-table-column>
                    <el-table-column width=""168"" align=""right"">
             ");
            // The pagination control calls pageset with the chosen page number. pager writes
            // message, total, page and rows straight from the response, so the server's page
            // number replaces the one that was sent.
            WriteLiteral(@"           <template scope=""scope"">
                            <el-button size=""mini"" type=""primary"" @click=""toEdit(scope.row)"">编辑</el-button>
                            <el-button size=""mini"" type=""info"" @click=""toDel(scope.row.id)"">删除</el-button>
                        </template>
                    </el-table-column>
                </el-table>
                <el-pagination @current-change=""pageset"" layout=""total, prev, pager, next, jumper"" :current-page=""page"" :page-size=""size"" :total=""total""></el-pagination>
            </div>
        </div>
    </template>
</div>
<script type=""text/javascript"">
    let id = 0;
    new Vue({
        el: '#app', router: new VueRouter({ mode: 'history' }),
        data: function () {
            return ds
        },
        methods: {
            pager() {
                let t = this;
                asyncGet(location.pathname + '?do=pager', { page: t.page, size: t.size, key: t.key }).then(res => {
     ");
            // refresh sends page 0 and an empty row list and then takes the page the server
            // returns. toAdd opens the designer with no id or code, and the designer's load then
            // fetches nothing. toAddCode puts the typed value into the query unencoded.
            WriteLiteral(@"               t.message = res.message;
                    t.total = res.total;
                    t.page = res.page;
                    t.rows = res.rows;
                });
            },
            refresh() {
                this.total = 0
                this.page = 0
                this.rows = []
                this.pager()
            },
            pageset(val) {
                this.page = val;
                this.pager();
            },
            toAdd() {
                location.href = 'design';
            },
            toAddCode() {
                this.$prompt('请输入流程标识（不可修改）', '', { inputValue: '' }).then(({ value }) => {
                    location.href = 'design?code=' + value;
                }).catch(() => { });
            },
            toDel(id) {
                let t = this;
                Vue.prototype.$confirm('您正在删除所选议题, 是否继续?', '提示', {
                    confirmButtonText: '确定',
                    cancelButtonText: '取消',
                    type: 'warning'
                }).then(() => {
                    post(location.pathname + '?do");
            // After a delete, the list is refreshed whether or not it succeeded, and then the
            // result message is shown. Cancelling the confirmation shows an info message. toEdit
            // passes both id and code, and the designer uses them both to load and to save.
            // created runs the first refresh.
            WriteLiteral(@"=del', { id: id }).then(res => {
                        t.refresh()
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                    })
                }).catch(() => {
                    Vue.prototype.$message({ type: 'info', message: '操作已取消' })
                })
            },
            toEdit(row) {
                location.href = 'design?id=' + row.id + '&code=' + row.code;
            }
        },
        created() {
            this.refresh()
        }
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set through dependency injection when the page is activated, like the other injected
        /// properties below.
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
