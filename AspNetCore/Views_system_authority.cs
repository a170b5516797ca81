/*
 * Builds a page for managing permission points: a table filtered by type and name with paging,
 * plus a modal form for adding and editing points. ViewBag.MoreOrgans is the only server value
 * written into the page, and it decides whether the form offers the third type. All data moves
 * through post calls to the current path, with a do value of list, get, set or del. The Vue
 * methods share one form object and the mask flag: toAdd or toEdit fills the form before mask
 * shows it, and a successful set or del reloads the current page through pager.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Html;

    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/system/authority.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", "2d974cc2b167c96f2e5f19e628c6d645faff9bbd", @"/Views/system/authority.cshtml")]
    public class Views_system_authority : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing in this method awaits, which is why the warning above is disabled. The calls
        /// write in order, and one JavaScript statement can start in one WriteLiteral and end in
        /// the next, as res.page does. Keep the pieces in sequence when editing.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // A type button is plain unless codetype equals its value, so only the active type is
            // drawn solid. The three buttons pass 0, 1 and 2 to toType.
            WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <div>\r\n                <span style=\"float:right\">\r\n                    <el-button type=\"primary\" icon=\"el-icon-plus\" v-on:click=\"toAdd\">新增权限点</el-button>\r\n                </span>\r\n                <el-button-group style=\"margin-top: -2px\">\r\n                    <el-button onclick=\"openTab(\'/system/role\',\'角色管理\')\">返回</el-button>\r\n                    <el-button v-bind:plain=\"codetype!==0\" type=\"primary\" ");
            WriteLiteral("@click=\"toType(0)\">系统权限</el-button>\r\n                    <el-button v-bind:plain=\"codetype!==1\" type=\"primary\" ");
            WriteLiteral("@click=\"toType(1)\">业务权限</el-button>\r\n                    <el-button v-bind:plain=\"codetype!==2\" type=\"primary\" ");
            WriteLiteral("@click=\"toType(2)\">机构权限</el-button>\r\n                </el-button-group>\r\n                <el-input v-model=\"key\" placeholder=\"按 名称 进行筛选\" ");
            WriteLiteral("@keydown.enter.native=\"refresh\" style=\"width:300px\"></el-input>\r\n                <el-button type=\"info\" icon=\"el-icon-refresh\" ");
            // The app column takes its single-choice filter list from apps, which is fetched
            // before Vue starts. Edit and delete send both the row's code and its app to the
            // server.
            WriteLiteral("@click=\"refresh\">筛选</el-button>\r\n            </div>\r\n            <div class=\"wln-line\"></div>\r\n            <el-table :data=\"rows\" :empty-text=\"message\">\r\n                <el-table-column width=\"120\" align=\"center\" label=\"所属应用\" property=\"appname\" column-key=\"app\" :filters=\"apps\" :filter-multiple=\"false\"></el-table-column>\r\n                <el-table-column width=\"200\" property=\"name\" label=\"权限名称\"></el-table-column>\r\n                <el-table-column property=\"description\" label=\"权限说明\"></el-table-column>\r\n                <el-table-column width=\"220\" property=\"code\" label=\"编码\"></el-table-column>\r\n                <el-table-column align=\"right\">\r\n                    <template scope=\"scope\">\r\n                        <el-button size=\"mini\" icon=\"el-icon-edit\" type=\"warning\" ");
            WriteLiteral("@click=\"toEdit(scope.row.code,scope.row.app)\">编辑</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-delete\" type=\"info\" ");
            WriteLiteral("@click=\"doDel(scope.row.code,scope.row.app)\">删除</el-button>\r\n                    </template>\r\n                </el-table-column>\r\n            </el-table>\r\n            <el-pagination ");
            // The code input is disabled whenever form.editcode is non-empty. toEdit sets editcode
            // to the row's code, which locks it. toAdd copies editcode back to '' from the
            // template, so a new point can be given a code.
            WriteLiteral("@current-change=\"pageset\" layout=\"total, prev, pager, next, jumper\" :current-page=\"page\" :page-size=\"size\" :total=\"total\"></el-pagination>\r\n        </div>\r\n        <div class=\"wln-mask-layout\" v-if=\"mask\">\r\n            <div class=\"wln-mask-form\" style=\"width:500px;\">\r\n                <div class=\"wln-title\">权限信息</div>\r\n                <el-form label-width=\"120px\">\r\n                    <el-form-item label=\"权限名称\">\r\n                        <el-input v-model=\"form.name\" placeholder=\"必填\" style=\"width:320px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"权限编码\">\r\n                        <el-input v-model=\"form.code\" placeholder=\"必填\" style=\"width:320px\" :disabled=\"form.editcode.length > 0\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"权限类型\">\r\n                        <el-select v-model=\"form.type\" ");
            WriteLiteral("@change=\"typeChange\" placeholder=\"请选择\" style=\"width:120px\">\r\n                            <el-option v-for=\"item in types\" :label=\"item.label\" :value=\"item.value\"></el-option>\r\n                        </el-select> {{form.text}}\r\n                    </el-form-item>\r\n                    <el-form-item label=\"权限说明\">\r\n                        <el-input v-model=\"form.description\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 3350, "\"", 3364, 0);
            EndWriteAttribute();
            // The Vue instance is created inside the then of the apps request, so the filter list
            // is already loaded when the table mounts. The quote opened here is closed by the
            // literal after MoreOrgans, making more a string comparison.
            WriteLiteral(" style=\"width:320px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item>\r\n                        <el-button size=\"small\" icon=\"el-icon-check\" type=\"primary\" v-on:click=\"onSubmit\">提交</el-button>\r\n                        <el-button size=\"small\" icon=\"el-icon-close\" v-on:click=\"close\">取消</el-button>\r\n                    </el-form-item>\r\n                </el-form>\r\n            </div>\r\n        </div>\r\n    </template>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    get(\'/system/apps?do=filters\').then(apps => {\r\n        var more = \'");
#line 32 "/Views/system/authority.cshtml"
               // Write HTML-encodes the value inside the quoted string. A bool prints True or
               // False, so more is true only for True. A missing value writes nothing, which
               // leaves more false.
               Write(ViewBag.MoreOrgans);

#line default
#line hidden
            // The position of each entry in types must equal its value. toAdd and typeChange look
            // up types[value].text; toAdd starts on the type being viewed when types offers it,
            // else on the template's type. The form template is copied field by field, so
            // resetting the form never shares or changes the template object.
            WriteLiteral("\' === \'True\';\r\n        var form = { editcode: \'\', app: \'\', code: \'\', name: \'\', type: 0, description: \'\', text: \'\' };\r\n        var types = [{ value: 0, label: \'系统权限\', text: \'系统管理功能的操作权限\' }, { value: 1, label: \'业务权限\', text: \'根据业务模块的分配权限\' }];\r\n        more && (types = types.concat([{ value: 2, label: \'机构权限\', text: \'根据组织机构（部门）分配权限\' }]));\r\n        new Vue({\r\n            el: \'#app\',\r\n            data: function () {\r\n                ds.form = {}\r\n                ds.mask = false\r\n                ds.apps = apps\r\n                ds.codetype = 0\r\n                ds.more = more\r\n                ds.types = types\r\n                for (var i in form) { ds.form[i] = form[i] };\r\n                ds.form.text = types[0].text\r\n                return ds\r\n            },\r\n            methods: {\r\n                pager() {\r\n                    post(location.pathname + \'?do=list\', { page: this.page, key: this.key, type: this.codetype }).then(res => {\r\n                        this.rows = res.rows;\r\n                        this.page = r");
            // pager takes page back from the answer as well as rows, total and message, so the
            // shown page follows the server. refresh empties rows and sets page 1 before calling
            // pager, so a new filter or type starts on the first page.
            WriteLiteral(@"es.page;
                        this.total = res.total;
                        this.message = res.message;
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
                toType(to) {
                    this.codetype = to;
                    this.refresh();
                },
                toAdd() {
                    for (var i in form) { this.form[i] = form[i] }
                    types[this.codetype] && (this.form.type = this.codetype)
                    this.form.text = types[this.form.type].text
                    this.mask = true
                },
                toEdit(code, app) {
                    let t = this");
            // The form is reset to the template before the request. Fields the answer lacks, or
            // gives as falsy, fall back through res[i] || form[i], so an empty description stays
            // ''. editcode and app are then set from the row, which locks the code input. On
            // failure only a message appears, and mask stays closed.
            WriteLiteral(@";
                    for (var i in form) { t.form[i] = form[i] }
                    post(location.pathname + '?do=get', { code: code, app: app }).then(res => {
                        if (res.success) {
                            for (var i in form) { t.form[i] = res[i] || form[i] }
                            t.form.editcode = code
                            t.form.app = app
                            t.mask = true
                        } else {
                            Vue.prototype.$message({ type: 'info', message: res.message });
                        }
                    });
                },
                doDel(code, app) {
                    let t = this
                    Vue.prototype.$confirm('此操作将删除该权限点, 是否继续?', '提示', { confirmButtonText: '确定', cancelButtonText: '取消', type: 'warning' }).then(() => {
                        post(location.pathname + '?do=del', { code: code, app: app }).then(res => {
                            if (res.success) {
                   ");
            // After a delete, pager reloads the same page number rather than going back to page 1.
            // In onSubmit the whole form is sent, text and editcode included. mask closes only on
            // success, so a rejected form stays open for correction.
            WriteLiteral(@"             t.pager();
                                Vue.prototype.$message({ type: 'success', message: res.message });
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
                },");
            // created loads the first list with codetype 0, the type drawn solid on load.
            WriteLiteral(@"
                typeChange(val) {
                    this.form.text = this.types[val].text;
                },
            },
            created() {
                this.pager()
            }
        });
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These five properties are marked for injection when the page is activated; nothing in
        /// ExecuteAsync reads them.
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
