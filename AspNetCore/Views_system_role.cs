/*
 * Renders the role-management page as one HTML document: a Vue app with a filterable, paged table
 * of roles, a modal that lists a role's permissions, and a modal form for adding or editing a
 * role. ExecuteAsync writes the markup and script in order. Server values are spliced in at three
 * points: the organ label, written raw twice, and the MoreOrgans flag, which switches on the
 * second role type. All data after that comes from the script, which posts to the current path
 * with a `do` query value, and also calls the apps and helper endpoints. The #line directives tie
 * errors and debugging back to lines of /Views/system/role.cshtml.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line 2 "/Views/system/role.cshtml"
    using AspNetCore;

    #line default
    #line hidden
    #line 1 "/Views/system/role.cshtml"

    #line default
    #line hidden

    /// <summary>
    /// Pairs this page class with its view path and records a SHA1 checksum of that source; the
    /// model type is dynamic, so no typed model is read here.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"9d0a391c5b6cc53f052a37c433b06a9d682d24e3", @"/Views/system/role.cshtml")]
    public class Views_system_role : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole response by writing literals and values one after another, so the
        /// output order is exactly the call order below. There is no await, which is why warning
        /// 1998 is silenced around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#line 2 "/Views/system/role.cshtml"
            
            // The title set here feeds the shared layout chosen on the next line; the script later
            // sets document.title again on the client.
            ViewData["Title"] = "角色管理";
            // The content written below becomes the body rendered inside this layout.
            Layout = "~/Views/Shared/_Layout.cshtml";

#line default
#line hidden
            // The root div with id app is the element the Vue instance mounts on, so the id must
            // match el: '#app' in the script. Literal text is split across several WriteLiteral
            // calls. The pieces join in order, so a split inside an attribute or a word still
            // produces continuous text.
            WriteLiteral(@"<div id=""app"" class=""wln-layout"">
    <template>
        <div class=""wln"">
            <div>
                <span style=""float:right"">
                    <el-button icon=""el-icon-news"" type=""more"" onclick=""openTab('/system/authority','权限点管理')"">权限点管理</el-button>
                </span>
                <span><el-input v-model=""key"" placeholder=""按 名称 进行筛选"" ");
            // Pressing Enter in the filter box and the filter button both call refresh, which
            // resets to page 1. In the row style, rows with type 0 (base roles) are drawn bold on
            // a tinted background, and all other rows get no extra style.
            WriteLiteral(@"@keydown.enter.native=""refresh"" style=""width:300px""></el-input></span>
                <el-button type=""info"" icon=""el-icon-refresh"" v-on:click=""refresh"">筛选</el-button>
                <el-button type=""primary"" icon=""el-icon-plus"" v-on:click=""toAdd"">新增角色</el-button>
            </div>
            <div class=""wln-line""></div>
            <el-table :data=""rows"" :empty-text=""message"" :row-style=""scope => { return scope.row.type === 0 ? { fontWeight: 'bold', background: '#f4feff'} : {} }"">
                <el-table-column width=""150"" property=""name"" label=""名称""></el-table-column>
                <el-table-column width=""90"" label=""类型"" v-if=""more"">
                    <template scope=""scope"">
                        <font v-if=""scope.row.type===1"">");
#line 16 "/Views/system/role.cshtml"
                                                  // Writes the organ label unencoded into the type
                                                  // column, so rows with type 1 show that label
                                                  // followed by the word for role.
                                                  Write(Html.Raw(ViewBag.LabelOrgan));

#line default
#line hidden
            // The type column and the type field in the form only appear when more is true.
            // Without it every role is shown as a base role.
            WriteLiteral(@"角色</font>
                        <font v-else>基础角色</font>
                    </template>
                </el-table-column>
                <el-table-column width=""100"" property=""code"" label=""编码""></el-table-column>
                <el-table-column width=""80"" property=""count"" label=""用户数"" align=""center""></el-table-column>
                <el-table-column align=""right"">
                    <template scope=""scope"">
                        <el-button size=""mini"" icon=""el-icon-tickets"" type=""primary"" ");
            // The permission button passes both code and type. The type later decides whether the
            // system/business switch appears in the permission modal, which only shows it for
            // roletype 0.
            WriteLiteral("@click=\"toPermission(scope.row.code,scope.row.type)\">角色权限</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-edit\" type=\"warning\" ");
            WriteLiteral("@click=\"toEdit(scope.row.code)\">编辑</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-delete\" type=\"danger\" ");
            WriteLiteral(@"@click=""doDel(scope.row.code)"">删除</el-button>
                    </template>
                </el-table-column>
            </el-table>
            <el-pagination ");
            // The pager's current-change event passes the new page number to pageset. The
            // permission modal below is shown while body is true, and close clears both body and
            // mask.
            WriteLiteral("@current-change=\"pageset\" layout=\"total, prev, pager, next, jumper\" :total=\"total\" :current-page=\"page\" :page-size=\"size\"></el-pagination>\r\n        </div>\r\n        <div class=\"wln-mask-layout\" v-if=\"body\">\r\n            <div class=\"wln-mask-body\" style=\"width:800px;height:700px;margin-top:5%;\">\r\n                <div class=\"wln-mask-head\">\r\n                    角色权限明细<el-button size=\"none\" ");
            WriteLiteral(@"@click=""close"" style=""position:absolute;right:0;color:#607D8B;font-size:20px;padding:5px;margin-left:0px;""><i class=""el-icon-close""></i></el-button>
                </div>
                <div style=""text-align:center"" v-if=""roletype==0"">
                    <el-button-group>
                        <el-button size=""mini"" v-bind:plain=""codetype!==0"" type=""primary"" ");
            // The two buttons set codetype to 0 (system) or 1 (business) and reload the list. The
            // button matching the current codetype is the only one not drawn plain.
            WriteLiteral("@click=\"toType(0)\">系统权限</el-button>\r\n                        <el-button size=\"mini\" v-bind:plain=\"codetype!==1\" type=\"primary\" ");
            WriteLiteral(@"@click=""toType(1)"">业务权限</el-button>
                    </el-button-group>
                    <div class=""wln-line""></div>
                </div>
                <el-table :data=""coderows"" :empty-text=""codemessage"" v-loading=""loading"" ");
            // The app column filter lets only one app be chosen at a time, and searchCode takes
            // the first selected value. The two buttons in each row differ only by the inlist
            // flag, and both call the same toggle.
            WriteLiteral("@filter-change=\"searchCode\">\r\n                    <el-table-column width=\"180\" align=\"center\" label=\"所属应用\" property=\"app\" column-key=\"app\" :filters=\"apps\" :filter-multiple=\"false\"></el-table-column>\r\n                    <el-table-column width=\"210\" property=\"name\" label=\"权限名称\"></el-table-column>\r\n                    <el-table-column property=\"description\" label=\"权限说明\"></el-table-column>\r\n                    <el-table-column width=\"180\" label=\"操作\" align=\"center\">\r\n                        <template scope=\"scope\">\r\n                            <el-button size=\"mini\" plain type=\"success\" ");
            WriteLiteral("@click=\"setAuthority(scope.row)\" v-if=\"scope.row.inlist\">已授权</el-button>\r\n                            <el-button size=\"mini\" plain type=\"warning\" ");
            WriteLiteral(@"@click=""setAuthority(scope.row)"" v-else>未授权</el-button>
                        </template>
                    </el-table-column>
                </el-table>
            </div>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:500px;"">
                <div class=""wln-title"">角色信息</div>
                <el-form label-width=""120px"">
                    <el-form-item label=""角色名称"">
                        <el-input v-model=""form.name"" placeholder=""必填"" style=""width:320px"" ");
            // Typing a name fills the code with its pinyin, but only while adding. Once editcode
            // is set, the code input is disabled and pinyin does nothing.
            WriteLiteral(@"@change=""pinyin""></el-input><span class=""tips notnull""></span>
                    </el-form-item>
                    <el-form-item label=""角色编码"">
                        <el-input v-model=""form.code"" placeholder=""必填"" style=""width:320px"" :disabled=""form.editcode.length > 0""></el-input><span class=""tips notnull""></span>
                    </el-form-item>
                    <el-form-item label=""角色类型"" v-if=""more"">
                        <el-select v-model=""form.type"" ");
            // The option values 0 and 1 are also their positions in types, which typeChange relies
            // on when it indexes types[val].
            WriteLiteral(@"@change=""typeChange"" placeholder=""请选择"" style=""width:120px"">
                            <el-option v-for=""item in types"" :label=""item.label"" :value=""item.value""></el-option>
                        </el-select> {{form.text}}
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
    get('/system/apps?do=filters').then(apps => {
        var more = '");
#line 84 "/Views/system/role.cshtml"
               // The flag is written inside a JS string and compared with 'True'. For example, if
               // it renders as True, then more is true and types gains a second entry; any other
               // text leaves only the base role type.
               Write(ViewBag.MoreOrgans);

#line default
#line hidden
            // form is the blank template. Both toAdd and toEdit copy it over this.form before
            // filling in values, so fields from a previous edit do not carry over.
            WriteLiteral(@"' === 'True';
        var form = { editcode: '', code: '', name: '', type: 0, text: '' };
        var types = [{ value: 0, label: '基础角色', text: '用户账号的基础角色及权限' }];
        more && (types = types.concat([{ value: 1, label: '");
#line 87 "/Views/system/role.cshtml"
                                                      // The same label is written raw a second time,
                                                      // inside a single-quoted JS string, to name the
                                                      // organ role type.
                                                      Write(Html.Raw(ViewBag.LabelOrgan));

#line default
#line hidden
            // The data function fills the shared ds object and returns it. Fields copied from form
            // are set one by one, so the template object itself stays unchanged. Starting with
            // roletype and codetype at 0 means the permission modal opens on system permissions.
            WriteLiteral(@"角色', text: '用户在各组织机构中的角色及权限' }]));
        new Vue({
            el: '#app',
            data: function () {
                ds.form = {}
                ds.mask = false
                ds.body = false
                ds.apps = apps
                ds.more = more
                ds.types = types
                for (var i in form) { ds.form[i] = form[i] };
                ds.form.text = types[0].text

                ds.app = ''
                ds.code = ''
                ds.roletype = 0
                ds.codetype = 0
                ds.coderows = []
                ds.codemessage = ''
                ds.loading = false
                return ds
            },
            methods: {
                pager() {
                    post(location.pathname + '?do=list', { page: this.page, key: this.key }).then(res => {
                        this.rows = res.rows;
                        this.page = res.page;
                        this.total = res.total;
                        this.");
            // refresh clears the rows and goes back to page 1. After the list call, the server's
            // page, total and message replace the local values.
            WriteLiteral(@"message = res.message;
                    })
                },
                refresh() {
                    this.rows = []
                    this.page = 1
                    this.pager()
                },
                pageset(val) {
                    this.page = val
                    this.pager()
                },
                close() {
                    this.mask = false
                    this.body = false
                },
                toAdd() {
                    for (var i in form) { this.form[i] = form[i] }
                    this.form.type = types[0].value
                    this.form.text = types[0].text
                    this.mask = true
                },
                toEdit(code) {
                    let t = this;
                    for (var i in form) { t.form[i] = form[i] }
                    post(location.pathname + '?do=get', { code: code }).then(res => {
                        if (res.success) {
                            for (");
            // Each field takes the server value or falls back to the blank default. For example, a
            // returned type of 0 is falsy and falls back to form's 0, and a missing name becomes
            // ''. editcode is set after this copy so the copy does not reset it to ''.
            WriteLiteral(@"var i in form) { t.form[i] = res[i] || form[i] }
                            t.form.editcode = code
                            t.mask = true
                        } else {
                            Vue.prototype.$message({ type: 'info', message: res.message });
                        }
                    });
                },
                toPermission(code, type) {
                    this.code = code
                    this.roletype = type
                    this.loadCode()
                },
                doDel(code) {
                    let t = this
                    Vue.prototype.$confirm('此操作将永久删除此用户角色, 是否继续?', '提示', { confirmButtonText: '确定', cancelButtonText: '取消', type: 'warning' }).then(() => {
                        post(location.pathname + '?do=del', { code: code }).then(res => {
                            if (res.success) {
                                t.refresh();
                                Vue.prototype.$message({ type: 'success', message: res.messa");
            // Deletion happens only after the confirm dialog resolves. Cancelling goes to catch
            // and shows a cancelled message, and a successful delete reloads from page 1 through
            // refresh.
            WriteLiteral(@"ge });
                            } else {
                                Vue.prototype.$message({ type: 'info', message: res.message });
                            }
                        })
                    }).catch(() => { return Vue.prototype.$message({ type: 'info', message: '操作已取消' }); });
                },
                onSubmit: function () {
                    let t = this;
                    post(location.pathname + '?do=set', t.form).then(res => {
                        if (res.success) {
                            t.pager();
                            t.mask = false;
                            Vue.prototype.$message({ type: 'success', message: res.message });
                        } else {
                            Vue.prototype.$message({ type: 'info', message: res.message });
                        }
                    })
                },
                pinyin() {
                    if (!this.form.editcode) {
                        post('/system/h");
            // The reply text is used directly as the code, overwriting anything typed there.
            // typeChange only updates the description shown next to the select.
            WriteLiteral(@"elper?do=pinyin', { str: this.form.name }).then(str => { this.form.code = str })
                    }
                },
                typeChange(val) {
                    this.form.text = this.types[val].text;
                },
                toType(to) {
                    this.codetype = to;
                    this.loadCode();
                },
                loadCode() {
                    let t = this
                    t.coderows = []
                    t.codemessage = '权限明细正在加载中'
                    t.body = true
                    t.loading = true
                    post(location.pathname + '?do=authority', { code: t.code, app: t.app, type: t.codetype }).then(res => {
                        t.loading = false
                        t.coderows = res.rows;
                        t.codemessage = res.message
                    });
                },
                searchCode(filters) {
                    if (filters.app && filters.app.length > 0) {
             ");
            // Clearing the filter sets app to '', so the next load asks for all apps. loadCode
            // sends the current code, app and codetype together, so all three must be set before
            // it is called.
            WriteLiteral(@"           this.app = filters.app[0];
                    } else {
                        this.app = '';
                    }
                    this.loadCode()
                },
                setAuthority(row) {
                    let t = this
                    post(location.pathname + '?do=setauthority', { code: t.code, authority: row.code }).then(res => {
                        res.success && (row.inlist = !row.inlist)
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    });
                }
            },
            created() {
                document.title = '角色管理'
                this.pager()
            }
        });
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view engine sets these injected helpers before ExecuteAsync runs, and the private
        /// setters keep outside code from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html provides the Raw calls used twice above.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
