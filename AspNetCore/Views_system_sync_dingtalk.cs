/*
 * Renders a single-page screen for lining up departments and user accounts between the local
 * organisation system and the external ding directory. It emits fixed HTML, CSS and a Vue script,
 * and the same URL serves the data through `?do=` queries. On load the script marks `root` as the
 * stored pick and fetches the department tree and the user rows. Checking tree nodes gathers each
 * node's `ding`, `work` and `organ` keys and reloads the user table for them. Buttons then create
 * a missing department or account on one side and reload the tree or table.
 */
namespace AspNetCore {
    #line 1 "/Views/system/sync_dingtalk.cshtml"
    using Microsoft.AspNetCore.Http;

    #line default
    #line hidden
    #line 2 "/Views/system/sync_dingtalk.cshtml"
    using Microsoft.AspNetCore.Mvc;

    #line default
    #line hidden
    #line 3 "/Views/system/sync_dingtalk.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    #line hidden
    #line 4 "/Views/system/sync_dingtalk.cshtml"
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    #line hidden
    #line 5 "/Views/system/sync_dingtalk.cshtml"
    using Newtonsoft.Json;

    #line default
    #line hidden
#line 6 "/Views/system/sync_dingtalk.cshtml"
    using Newtonsoft.Json.Linq;

#line default
#line hidden
    /// <summary>
    /// Links the class to its Razor source by path and SHA1 checksum, so the Razor hosting layer
    /// can tell which source text this page was built from.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"f6e2f8ce7d18116bcb85688f5515319d0d7b446a", @"/Views/system/sync_dingtalk.cshtml")]
    public class Views_system_sync_dingtalk : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Only writes literal text and awaits nothing, which is why warning 1998 (async method
        /// without await) is turned off around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The `el-tree` overrides remove hover and focus highlights and set the default
            // cursor, so nodes read as checkbox rows rather than clickable links; the tree keys
            // its nodes by their `value` field.
            WriteLiteral("<style>\r\n    .el-tree { background: transparent; }\r\n    .el-tree-node__expand-icon { color: #607d8b; }\r\n    .el-tree-node__content:hover { background-color: transparent; cursor: default; }\r\n    .el-tree-node:focus > .el-tree-node__content { background-color: transparent; }\r\n    .el-aside { background: #e2e2e2; }\r\n    .el-container { height: 100%; }\r\n    .el-main { padding: 0; overflow: hidden;}\r\n    .el-tree-node-custom {\r\n        width: 100%\r\n    }\r\n    .el-tree-node-custom > span {\r\n        float: right;\r\n        padding-right: 8px;\r\n    }\r\n    .el-tree-node-custom > span > button {\r\n        font-size: 12px;\r\n        padding: 3px 5px !important;\r\n    }\r\n    .el-tree-node-custom > span > button > i{\r\n        font-size: 15px !important;\r\n        margin: -1px !important;\r\n        vertical-align: bottom;\r\n    }\r\n</style>\r\n<div id=\"app\" class=\"wln-layout\">\r\n    <el-container>\r\n        <el-aside>\r\n            <el-tree ref=\"tree\" node-key=\"value\" :data=\"tree\" :empty-text=\"message\" ");
            // `check-strictly` keeps each checkbox separate from its parent and children, so
            // checking a department never checks its sub-departments for it.
            WriteLiteral("@check-change=\"checkDept\" show-checkbox check-strictly :default-expand-all=\"true\" default-expanded-keys=\"[\'root\']\">\r\n                <span class=\"el-tree-node-custom\" slot-scope=\"{ node, data }\">\r\n                    <font>{{data.label}}</font>\r\n                    <span>\r\n                        <el-button type=\"more\" size=\"mini\" icon=\"el-icon-question\" ");
            WriteLiteral("@click.stop=\"desc(\'dept\')\" v-if=\"data.value == \'root\'\">说明</el-button>\r\n                        <el-button type=\"gray\" size=\"mini\" icon=\"el-icon-info\" ");
            // A node's `ding` or `organ` equal to `NONE` means the department exists only on the
            // other side; each button appears only for the side that lacks it.
            WriteLiteral("@click.stop=\"regDingDept(data)\" v-if=\"data.ding == \'NONE\'\">钉钉</el-button>\r\n                        <el-button type=\"gray\" size=\"mini\" icon=\"el-icon-info\" ");
            // Each table row carries `mobile`, `name`, `userid`, `id` and truthy `ding`/`organ`
            // flags that choose between the "added" and "not added" buttons.
            WriteLiteral("@click.stop=\"regLocalDept(data)\" v-if=\"data.organ == \'NONE\'\">本地</el-button>\r\n                    </span>\r\n                </span>\r\n            </el-tree>\r\n        </el-aside>\r\n        <el-main>\r\n            <div class=\"wln\">\r\n                <el-table :data=\"rows\" :height=\"height\" :empty-text=\"message\" style=\"width:100%\">\r\n                    <el-table-column label=\"#\" type=\"index\" align=\"center\" width=\"50\"></el-table-column>\r\n                    <el-table-column width=\"150\" property=\"mobile\" label=\"手机账号\" align=\"center\"></el-table-column>\r\n                    <el-table-column width=\"150\" property=\"name\" label=\"姓名\" align=\"center\"></el-table-column>\r\n                    <el-table-column align=\"right\">\r\n                        <template slot=\"header\">\r\n                            <el-button type=\"more\" icon=\"el-icon-question\" ");
            WriteLiteral("@click.stop=\"desc(\'user\')\">账号同步说明</el-button>\r\n                        </template>\r\n                        <template scope=\"scope\">\r\n                            <el-button type=\"primary\" size=\"mini\" ");
            WriteLiteral("@click.stop=\"desc(\'ding\',scope.row.userid)\" v-if=\"scope.row.ding\">已添加钉钉账号</el-button>\r\n                            <el-button type=\"gray\" size=\"mini\" ");
            WriteLiteral("@click.stop=\"addMobile(scope.row)\" v-else>未添加钉钉账号</el-button>\r\n                            <el-button type=\"warning\" size=\"mini\" ");
            WriteLiteral("@click.stop=\"desc(\'organ\')\" v-if=\"scope.row.organ\">已添加内部账号</el-button>\r\n                            <el-button type=\"gray\" size=\"mini\" ");
            // `data()` sets its fields on the shared `ds` object and returns that same object. The
            // table height is taken once from the body height minus 50 pixels. `loadTree` fetches
            // the tree with a GET to this same path and re-checks the keys held in
            // `sessionStorage.accountOrgan`.
            WriteLiteral("@click.stop=\"addLocal(scope.row)\" v-else>未添加内部账号</el-button>\r\n                        </template>\r\n                    </el-table-column>\r\n                </el-table>\r\n            </div>\r\n        </el-main>\r\n    </el-container>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    var app = new Vue({\r\n        el: \'#app\', router: new VueRouter({ mode: \'history\' }),\r\n        data() {\r\n            ds.lock = false\r\n            ds.tree = []\r\n            ds.dingKeys = []\r\n            ds.workKeys = []\r\n            ds.organKeys = []\r\n            ds.height = document.body.clientHeight - 50;\r\n            return ds\r\n        },\r\n        methods: {\r\n            loadTree() {\r\n                asyncGet(location.pathname + \'?do=tree\').then(res => {\r\n                    this.tree = res.tree\r\n                    if (res.message) {\r\n                        Vue.prototype.$message({ type: \'info\', message: res.message });\r\n                    }\r\n                    if (sessionStorage.accountOrgan) {\r\n                        this.$refs.tree");
            // Picking a new department replaces the previous pick. When one was stored in
            // sessionStorage.accountOrgan and more than one node is now checked, only nodes whose
            // value is not one of the stored keys stay checked. These become the new stored
            // selection, so the effect is close to single-select despite show-checkbox.
            WriteLiteral(".setCheckedKeys(sessionStorage.accountOrgan.split(\',\'))                       \r\n                    }\r\n                });\r\n            },\r\n            loadUser() {\r\n                var t = this;\r\n                asyncPost(location.pathname + \'?do=user\', { key: t.key, organ: t.organKeys.join(), ding: t.dingKeys.join(), work: t.workKeys.join() }).then(res => {\r\n                    t.rows = res;\r\n                });\r\n            },\r\n            checkDept: function () {\r\n                var t = this;\r\n                var nodes = t.$refs.tree.getCheckedNodes()\r\n                if (sessionStorage.accountOrgan && nodes.length > 1) {\r\n                    let tmp = nodes.filter(a => sessionStorage.accountOrgan.split(\',\').indexOf(a.value) < 0)\r\n                    if (tmp.length > 0) {\r\n                        nodes = tmp\r\n                        let keys = nodes.map(a => a.value)\r\n                        sessionStorage.setItem(\'accountOrgan\', keys.join())\r\n                        t.$refs.tree.setCheckedKeys(keys)\r\n             ");
            // If there was no stored pick or only one node is checked, every checked node becomes
            // the stored pick. Each change event sets `lock` and starts a 250 ms timer. The first
            // timer to fire clears `lock` and loads users with the node list from its own call,
            // and timers started before that one fire see `lock` false and do nothing. With
            // nothing checked, the arrays are empty and the user query is sent with empty strings.
            WriteLiteral(@"       }
                } else if (nodes.length > 0) {
                    sessionStorage.setItem('accountOrgan', nodes.map(a => a.value).join())
                }
                t.lock = true
                setTimeout(function () {
                    if (t.lock) {
                        t.lock = false
                        t.dingKeys = nodes.map(a => a.ding)
                        t.workKeys = nodes.map(a => a.work)
                        t.organKeys = nodes.map(a => a.organ)
                        t.loadUser()
                    }
                }, 250);
            },
            addLocal(row) {
                let obj = { id: row.userid, name: row.name, mobile: row.mobile, department: this.organKeys.join() }
                post(location.pathname + '?do=addlocal', obj).then(res => {
                    if (res.success) {
                        this.loadUser()
                        Vue.prototype.$message({ type: 'success', message: res.message });
                    } e");
            // `addMobile` sends `row.id`, while `addLocal` sends `row.userid`. Its department list
            // is the checked nodes' `ding` keys joined by commas, for example `"12,34"` for two
            // nodes.
            WriteLiteral(@"lse {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                })
            },
            addMobile(row) {
                let obj = { id: row.id, name: row.name, mobile: row.mobile, department: this.dingKeys.join() }
                post(location.pathname + '?do=addmobile', obj).then(res => {
                    if (res.success) {
                        this.loadUser()
                        Vue.prototype.$message({ type: 'success', message: res.message });
                    } else {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                })
            },
            regDingDept(obj) {
                Vue.prototype.$confirm(obj.label + ' 尚未添加到钉钉通讯录, 是否立即添加?', '', {
                    confirmButtonText: '添加',
                    cancelButtonText: '取消'
                }).then(() => {
                    if (obj.parentDing == 'TOP') {
         ");
            // A parent of `TOP` marks a top-level node, which may not be created, and `NONE` means
            // the parent is missing on the ding side too. Either case stops with a message and no
            // request. Otherwise `setdept` gets the label, the parent's ding key and the local
            // key, or an empty string when the local key is `NONE`. On success the tree is
            // reloaded so the new key shows. The trailing empty `catch` swallows the rejection
            // raised when the dialog is cancelled.
            WriteLiteral(@"               Vue.prototype.$message({ type: 'info', message: '不可添加顶级组织机构' });
                    } else if (obj.parentDing == 'NONE') {
                        Vue.prototype.$message({ type: 'info', message: '上级组织机构未添加，请先添加' });
                    } else {
                        post(location.pathname + '?do=setdept', { name: obj.label, parent: obj.parentDing, organ: obj.organ == 'NONE' ? '' : obj.organ }).then(res => {
                            if (res.success) {
                                this.loadTree()
                                Vue.prototype.$message({ type: 'success', message: res.message });
                            } else {
                                Vue.prototype.$message({ type: 'info', message: res.message });
                            }
                        })
                    }
                }).catch(() => { })
            },
            regLocalDept(obj) {
                Vue.prototype.$confirm(obj.label + ' 尚未添加到本地系统, 是否立即添加?', '', {
         ");
            // Applies the same `TOP`/`NONE` parent checks against `parentOrgan`. The request goes
            // to the relative URL `organs?do=set`, which resolves against the current path rather
            // than this page's query, and it always sends `state: true`.
            WriteLiteral(@"           confirmButtonText: '添加',
                    cancelButtonText: '取消'
                }).then(() => {
                    if (obj.parentOrgan == 'TOP') {
                        Vue.prototype.$message({ type: 'info', message: '不可添加顶级组织机构' });
                    } else if (obj.parentOrgan == 'NONE') {
                        Vue.prototype.$message({ type: 'info', message: '上级组织机构未添加，请先添加' });
                    } else {
                        post('organs?do=set', { name: obj.label, parent: obj.parentOrgan, state: true }).then(res => {
                            if (res.success) {
                                this.loadTree()
                                Vue.prototype.$message({ type: 'success', message: res.message });
                            } else {
                                Vue.prototype.$message({ type: 'info', message: res.message });
                            }
                        })
                    }
                }).catch(() => { })
           ");
            // `desc` only shows fixed alerts. Departments are matched by name, so the two trees
            // must match, and users are matched by mobile number. `created` resets the stored pick
            // to `root` on every load, so `loadTree` checks the root node. `loadUser` runs at once
            // with the key arrays still empty, because no check event has fired yet.
            WriteLiteral(@" },
            desc(type,code) {
                if (type == 'dept') {
                    Vue.prototype.$alert('组织机构信息通过名称与第三方应用平台进行数据比对，请确保两端结构和名称处于一致！')
                } else if (type == 'user') {
                    Vue.prototype.$alert('用户账号信息通过手机号与第三方应用平台进行对比，会自动添加或绑定账号！')
                } else if (type == 'ding') {
                    Vue.prototype.$alert('此用户已添加了钉钉账号，userid：' + code)
                } else if (type == 'organ') {
                    Vue.prototype.$alert('此用户已添加了内部账号！')
                }
            }
        }, created() {
            sessionStorage.setItem('accountOrgan', 'root')
            this.loadTree()
            this.loadUser()
        }
    })
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor page activator fills the properties marked with this attribute when the page
        /// is activated, which is why their setters are private.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// This page's script does not use the JSON helper. It calls its own `asyncGet`,
        /// `asyncPost` and `post` functions, which are defined elsewhere on the client side.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// The helper is typed to `dynamic` because the page inherits `RazorPage&lt;dynamic&gt;`
        /// and declares no model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
