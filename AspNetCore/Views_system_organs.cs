/*
 * Renders the organization management page: a Vue table of organization entries and a modal form
 * for adding a top-level entry, adding one under a parent, or editing one. ExecuteAsync writes the
 * markup as literal text, puts the organization types from ViewBag.OrganType into the script, and
 * ends with a Vue instance. That instance loads the rows and sends every change to the current
 * path with a do= query action. The table, the mask dialog and the methods all read and write the
 * object returned from the Vue data function.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line 2 "\Views\system\organs.cshtml"
    
    #line default
    #line hidden
    #line 3 "\Views\system\organs.cshtml"
    
    #line default
    #line hidden
    #line 1 "\Views\system\organs.cshtml"
    using Microsoft.AspNetCore.Http;
    
    #line default
    #line hidden
    #line 4 "\Views\system\organs.cshtml"
    
    #line default
    #line hidden
    #line 5 "\Views\system\organs.cshtml"
    
    #line default
    #line hidden
    #line 6 "\Views\system\organs.cshtml"
    
    #line default
    #line hidden
    /// <summary>
    /// Links this class to /Views/system/organs.cshtml through its path and a SHA1 checksum of that
    /// source.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"124de2397296b29455a8ca399d189beacbf77945", @"/Views/system/organs.cshtml")]
    public class Views_system_organs : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole response in one pass and awaits nothing, which is why warning 1998
        /// (async without await) is turned off around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The table takes rows and message from the Vue state and shows message when rows is
            // empty. row-key id keys each row, and default-expand-all opens every expandable row
            // on first render.
            WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <el-table :data=\"rows\" :empty-text=\"message\" row-key=\"id\" :default-expand-all=\"true\">\r\n");
            // Hovering a name shows its id, full name and weight. The state column compares a
            // number, so a value above 0 shows 正常 (active), and 0 or below shows a gray 停用
            // (disabled).
            WriteLiteral(@"                <el-table-column align=""left"" label=""组织机构名称"">
                    <template scope=""scope"">
                        <el-popover trigger=""hover"" placement=""right"">
                            <p>编号: {{ scope.row.id }}</p>
                            <p>全称: {{ scope.row.fullname }}</p>
                            <p>权重: {{ scope.row.sort }}</p>
                            <div slot=""reference"" class=""name-wrapper"">{{ scope.row.name }}</div>
                        </el-popover>
                    </template>
                </el-table-column>
                <el-table-column width=""160"" label=""分类"" property=""type""></el-table-column>
                <el-table-column width=""60"" align=""left"" label=""状态"">
                    <template scope=""scope"">
                        <font v-if=""scope.row.state > 0"">正常</font>
                        <font v-else style=""color:#cccccc"">停用</font>
                    </template>
                </el-table-column>
                <el-table-column width=""250"" align=""right"">
                    <template slot=""header"">
                        <el-button size=""small"" type=""danger"" icon=""el-icon-plus"" v-on:click=""toAdd"">新增一级组织机构(部门)</el-button>
                    </template>
                    <template scope=""scope"">
                        <el-button size=""mini"" icon=""el-icon-plus"" type=""primary"" ");
            // The markup runs across several WriteLiteral calls and is written out joined, so
            // splits before @click or inside a label have no effect. The row name is passed so the
            // read-only parent field can display it.
            WriteLiteral(@"@click=""toChild(scope.row.id,scope.row.name)"">添加下级</el-button>
                        <el-button size=""mini"" icon=""el-icon-edit"" type=""warning"" ");
            WriteLiteral(@"@click=""toEdit(scope.row.id)"">编辑</el-button>
                        <el-button size=""mini"" icon=""el-icon-delete"" ");
            // The mask dialog exists in the page only while mask is true. Its title reads as
            // editing when form.id is non-empty and as adding otherwise.
            WriteLiteral(@"@click=""doDel(scope.row.id)"">删除</el-button>
                    </template>
                </el-table-column>
            </el-table>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:500px;"">
                <div class=""wln-title"">{{form.id ? '编辑组织机构' : '新增组织机构'}}</div>
                <el-form label-width=""120px"">
                    <el-form-item label=""上级"">
                        <el-input v-model=""form.parentName"" :disabled=""true"" style=""width:320px""></el-input>
                    </el-form-item>
                    <el-form-item label=""名称"">
                        <el-input v-model=""form.name"" placeholder=""（必填）"" style=""width:320px""></el-input>
                    </el-form-item>
                    <el-form-item label=""全称"">
                        <el-input v-model=""form.fullname"" placeholder=""部门、子公司等子机构全称"" style=""width:320px""></el-input>
                    </el-form-item>
                    <el-form-item label=""分类");
            // Options come from the types array written into the script below. The switch binds
            // state as a boolean, and the on-page hint tells users that a larger weight sorts
            // earlier.
            WriteLiteral(@""">
                        <el-select v-model=""form.type"" clearable placeholder=""请选择"">
                            <el-option v-for=""item in types"" :label=""item.label"" :value=""item.value""></el-option>
                        </el-select>
                    </el-form-item>
                    <el-form-item label=""权重"">
                        <el-input v-model=""form.sort"" style=""width:60px""></el-input> <span style=""color:#808080"">数值越大越靠前</span>
                    </el-form-item>
                    <el-form-item label=""状态"">
                        <el-switch on-text=""启用"" off-text=""停用"" v-model=""form.state""></el-switch>
                    </el-form-item>
                    <el-form-item>
                        <el-button size=""small"" icon=""el-icon-check"" type=""primary"" v-on:click=""onSubmit"">提交</el-button>
                        <el-button size=""small"" icon=""el-icon-close"" v-on:click=""close"">取消</el-button>
                    </el-form-item>
                </el-form>
            </div>
    ");
            WriteLiteral("    </div>\r\n    </template>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    var types = ");
#line 106 "\Views\system\organs.cshtml"
            // Html.Raw writes ViewBag.OrganType without HTML encoding, so the value lands in the
            // script as a JavaScript expression. The el-option loop reads label and value from
            // each of its items.
            Write(Html.Raw(ViewBag.OrganType));

            // form is the blank template each dialog starts from: empty id and parent, parent name
            // 无 (none), state on. The data function copies its keys into a new ds.form, so typing
            // in the dialog never alters the template. pager sends only the filter key to
            // ?do=pager and replaces rows and message. refresh empties rows and sets page to 1
            // before reloading.
            WriteLiteral(";\r\n    var form = { id: \'\', name: \'\', fullname: \'\', type: \'\', sort: \'\', parent: \'\', parentName: \'无\', state: true };\r\n    new Vue({\r\n        el: \'#app\', router: new VueRouter({ mode: \'history\' }),\r\n        data: function () {\r\n            ds.form = {}\r\n            ds.mask = false\r\n            ds.types = types\r\n            for (var i in form) { ds.form[i] = form[i] };\r\n            return ds\r\n        },\r\n        methods: {\r\n            pager() {\r\n                post(location.pathname + \'?do=pager\', { key: this.key }).then(res => {\r\n                    this.rows = res.rows;\r\n                    this.message = res.message;\r\n                })\r\n            },\r\n            refresh() {\r\n                this.rows = []\r\n                this.page = 1\r\n                this.pager()\r\n            },\r\n            pageset(val) {\r\n                this.page = val\r\n                this.pager()\r\n            },\r\n            close() {\r\n                this.mask = false\r\n            },\r\n            toAdd() {\r\n                for (v");
            // toAdd leaves parent empty, which makes the new entry top level. toEdit resets first
            // and then overlays the fetched record. Only a field the response lacks keeps the
            // template value, so a disabled state or a weight of 0 is shown as stored, and the
            // dialog stays shut if the lookup fails.
            WriteLiteral(@"ar i in form) { this.form[i] = form[i] }
                this.mask = true
            },
            toChild(id, name) {
                for (var i in form) { this.form[i] = form[i] }
                this.form.parent = id
                this.form.parentName = name
                this.mask = true
            },
            toEdit(id) {
                let t = this;
                for (var i in form) { t.form[i] = form[i] };
                post(location.pathname + '?do=get', { id: id }).then(res => {
                    if (res.success) {
                        for (var i in form) { t.form[i] = i in res ? res[i] : form[i] };
                        t.mask = true;
                    } else {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                });
            },
            doDel(id) {
                let t = this
                Vue.prototype.$confirm('此操作将永久删除此组织机构, 是否继续?', '提示', { confirmButtonText: '确定', cancelButtonT");
            // The inner post promise is not returned to the chain, so its outcome never reaches
            // the catch. Dismissing the confirm box is what shows 操作已取消 (cancelled). A successful
            // delete reloads through refresh, which empties the table first; a failure shows only
            // the server's message.
            WriteLiteral(@"ext: '取消', type: 'warning' }).then(() => {
                    post(location.pathname + '?do=del', { id: id }).then(res => {
                        if (res.success) {
                            t.refresh();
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
                        Vue.protot");
            // onSubmit posts the whole form, including parentName and an empty id for new entries,
            // to ?do=set. On failure the dialog stays open with the entered values. On success
            // pager reloads rows without emptying them and the mask closes. mounted calls pager
            // once to fill the table.
            WriteLiteral("ype.$message({ type: \'info\', message: res.message });\r\n                    }\r\n                })\r\n            },\r\n        }, mounted() {\r\n            this.pager()\r\n        }\r\n    })\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set through RazorInject when the page is activated, before ExecuteAsync runs; of these
        /// five, only Html is used here.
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
