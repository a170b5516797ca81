/*
 * Renders the permission assignment page for the account named by the sid query value. A root Vue
 * instance with a history-mode router switches between two components. One is a permission table
 * for type 0 (system), 1 (business) or 2 (organization). The other lists organizations with their
 * assigned roles. The root and both components return the same ds object from their data
 * functions, so type, organ, rows and filters are shared. Both refresh methods read only ds, which
 * lets the root call them through options.methods without a component instance.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line 2 "\Views\system\permission.cshtml"
    
    #line default
    #line hidden
    #line 3 "\Views\system\permission.cshtml"
    
    #line default
    #line hidden
    #line 1 "\Views\system\permission.cshtml"
    using Microsoft.AspNetCore.Http;
    
    #line default
    #line hidden
    #line 4 "\Views\system\permission.cshtml"
    
    #line default
    #line hidden
    #line 5 "\Views\system\permission.cshtml"
    
    #line default
    #line hidden
    #line 6 "\Views\system\permission.cshtml"
    
    #line default
    #line hidden
    /// <summary>
    /// Links this class to /Views/system/permission.cshtml through its path and a SHA1 checksum of
    /// that source.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"e1a7927b31768a1cb5736af06c60ad7ce255d6db", @"/Views/system/permission.cshtml")]
    public class Views_system_permission : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Writes the markup, the text of ViewBag.MoreOrgans and the script in order, awaiting
        /// nothing.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(@"<div id=""app"" class=""wln-layout"">
    <div class=""wln"">
        <div>
            <el-button-group style=""margin-top: -2px"">
                <el-button ");
            // Each type button is solid only while ds.type equals its number, which marks the
            // current view. Calling toType with an empty organ for type 2 opens the organization
            // list instead of a permission table.
            WriteLiteral(@"@click=""back"">返回</el-button>
                <el-button v-bind:plain=""type!==0"" type=""primary"" ");
            WriteLiteral(@"@click=""toType(0,'')"">系统权限</el-button>
                <el-button v-bind:plain=""type!==1"" type=""primary"" ");
            WriteLiteral(@"@click=""toType(1,'')"">业务权限</el-button>
                <el-button v-bind:plain=""type!==2"" type=""primary"" ");
            WriteLiteral(@"@click=""toType(2,'')"">机构权限</el-button>
            </el-button-group>
            <el-input v-model=""key"" placeholder=""按 名称 进行筛选"" ");
            // Enter in the name filter and the 筛选 button both call the root refresh, which reloads
            // whichever view the current path shows.
            WriteLiteral(@"@keydown.enter.native=""refresh"" style=""width:300px""></el-input>
            <el-button type=""info"" icon=""el-icon-refresh"" ");
            WriteLiteral(@"@click=""refresh"">筛选</el-button>
        </div>
        <div class=""wln-line""></div>
        <div><router-view></router-view></div>
        <el-dialog title=""请选择授权角色"" width=""360px"" :visible.sync=""dialogFormVisible"">
            <el-form :model=""role"">
                <el-select v-model=""role"" placeholder=""请选择"" style=""width:320px"">
                    <el-option v-for=""item in roles"" :label=""item.label"" :value=""item.value""></el-option>
                </el-select>
            </el-form>
            <div slot=""footer"" class=""dialog-footer"">
                <el-button size=""mini"" type=""primary"" ");
            // 切换角色 saves the chosen role, while 移除角色 calls the same setRole but sends an empty
            // role.
            WriteLiteral(@"@click=""setRole('set')"">切换角色</el-button>
                <el-button size=""mini"" type=""gray"" ");
            WriteLiteral(@"@click=""setRole('del')"">移除角色</el-button>
                <el-button size=""mini"" ");
            WriteLiteral(@"@click=""dialogFormVisible = false"">取 消</el-button>
            </div>
        </el-dialog>
    </div>
</div>
<template id=""app-permission"">
    <el-table :data=""rows"" :empty-text=""message"" ");
            // filter-multiple is false, so filterChange reads only the first selected app. The
            // apps list fills in after the asyncGet at the end of the script.
            WriteLiteral(@"@filter-change=""filterChange"">
        <el-table-column width=""120"" align=""center"" label=""所属应用"" property=""appname"" column-key=""app"" :filters=""apps"" :filter-multiple=""false""></el-table-column>
        <el-table-column width=""270"" label=""权限名称"">
            <template scope=""scope"">
                <el-tooltip :content=""'权限点编码：' + scope.row.code"" placement=""right""><font>{{scope.row.name}}</font></el-tooltip>
            </template>
        </el-table-column>
        <el-table-column property=""description"" label=""权限说明""></el-table-column>
        <el-table-column width=""200"" label=""操作"" align=""center"">
            <template scope=""scope"">
                <el-button size=""mini"" icon=""el-icon-check"" type=""success"" ");
            // inlist decides which of the two buttons appears, and both call Change with the
            // permission code. Rows flagged empty get plain buttons and a disabled 重置 (reset).
            WriteLiteral(@"@click=""Change(scope.row.code)"" v-if=""scope.row.inlist"" :plain=""scope.row.empty"">已授权</el-button>
                <el-button size=""mini"" icon=""el-icon-close"" type=""warning"" ");
            WriteLiteral(@"@click=""Change(scope.row.code)"" v-else :plain=""scope.row.empty"">未授权</el-button>
                <el-button size=""mini"" icon=""el-icon-refresh"" type=""danger"" ");
            WriteLiteral(@"@click=""Remove(scope.row.code)"" :plain=""scope.row.empty"" :disabled=""scope.row.empty"">重置</el-button>
            </template>
        </el-table-column>
    </el-table>
</template>
<template id=""app-organs"">
    <el-table :data=""rows"" :empty-text=""message"">
        <el-table-column align=""left"" property=""name"" label=""组织机构（部门）""></el-table-column>
        <el-table-column width=""180"" align=""center"" property=""rolename"" label=""授权角色""></el-table-column>
        <el-table-column width=""210"" align=""center"" property=""create"" label=""授权时间""></el-table-column>
        <el-table-column width=""180"" label=""操作"" align=""center"">
            <template scope=""scope"">
                <el-button size=""mini"" icon=""el-icon-sort"" type=""primary"" ");
            // 角色切换 opens the role dialog for the row's organization; 权限详情 opens that
            // organization's permission table.
            WriteLiteral(@"@click=""setRoles(scope.row.role,scope.row.organ)"">角色切换</el-button>
                <el-button size=""mini"" icon=""el-icon-tickets"" type=""primary"" ");
            WriteLiteral(@"@click=""toPermission(scope.row.organ)"">权限详情</el-button>
            </template>
        </el-table-column>
    </el-table>
</template>
<script type=""text/javascript"">
        var more = '");
#line 100 "\Views\system\permission.cshtml"
              // Write HTML-encodes the value, and a .NET bool prints as True or False, so
              // comparing the text with 'True' yields a JavaScript boolean.
              Write(ViewBag.MoreOrgans);

            // refresh posts sid, organ, app, type and key to ?do=authority on the current path.
            // filterChange clears total, page and rows, then sets the single selected app, or ''
            // once the filter is cleared, before reloading.
            WriteLiteral(@"' === 'True';
        var appPermission = Vue.extend({
            template: '#app-permission',
            data: function () {
                return ds
            },
            methods: {
                refresh() {
                    post(location.pathname + '?do=authority', { sid: ds.sid, organ: ds.organ, app: ds.app, type: ds.type, key: ds.key }).then(res => {
                        ds.message = res.message;
                        ds.rows = res.rows;
                    })
                },
                filterChange(filters) {
                    ds.total = 0;
                    ds.page = 1;
                    ds.rows = [];
                    if (filters.app && filters.app.length > 0) {
                        ds.app = filters.app[0];
                    } else {
                        ds.app = '';
                    }
                    this.refresh();
                },
                Change(code) {
                    post(location.pathname + '?do=change', { si");
            // Change and Remove post the code with sid, type and organ to ?do=change and
            // ?do=remove. They show the result as success or error and reload only on success.
            WriteLiteral(@"d: ds.sid, type: ds.type, organ: ds.organ, code: code }).then(res => {
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                        if (res.success) {
                            this.refresh();
                        }
                    });
                },
                Remove(code) {
                    post(location.pathname + '?do=remove', { sid: ds.sid, type: ds.type, organ: ds.organ, code: code }).then(res => {
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                        if (res.success) {
                            this.refresh();
                        }
                    });
                }
            }
        })
        var appOrgans = Vue.extend({
            template: '#app-organs',
            data: function () {
                return ds
            },
            methods: {
                refresh() {
");
            // An empty or missing response leaves rows unchanged and only sets the message, which
            // is why toType and toPermission clear ds.rows first. toPermission sets type 2 and the
            // organization, then pushes the type2 route with both in the query, so a reload
            // restores them.
            WriteLiteral(@"                    post(location.pathname + '?do=organs', { sid: ds.sid }).then(res => {
                        if (res && res.length > 0) {
                            ds.rows = res;
                        } else {
                            ds.message = '暂无可配置权限的机构';
                        }
                    });
                },
                setRoles(role, organ) {
                    ds.role = role;
                    ds.organ = organ;
                    ds.dialogFormVisible = true;
                },
                toPermission(organ) {
                    ds.rows = [];
                    ds.type = 2;
                    ds.organ = organ;
                    app.$router.push('/system/permission/type' + ds.type + '?sid=' + ds.sid + '&organ=' + organ + '&type=' + ds.type);
                    appPermission.options.methods.refresh();
                }
            }
        })
        var app = new Vue({
            el: '#app',
            data: function () {
        ");
            // sid, type and organ come from the route query, so reloading a URL such as
            // /system/permission/type1?sid=..&organ=&type=1 rebuilds the same view. type falls
            // back to 0, and parseInt makes it a number so the strict type!==n checks match. The
            // three type paths all render appPermission; ds.type decides what is fetched.
            WriteLiteral(@"        ds.app = '';
                ds.apps = [];
                ds.roles = [];
                ds.sid = this.$route.query.sid;
                ds.type = this.$route.query.type ? parseInt(this.$route.query.type) : 0;
                ds.organ = this.$route.query.organ;
                ds.role = '';
                ds.dialogFormVisible = false;
                return ds
            },
            router: new VueRouter({
                mode: 'history', routes: [
                    { path: '/system/permission/type0', component: appPermission },
                    { path: '/system/permission/type1', component: appPermission },
                    { path: '/system/permission/type2', component: appPermission },
                    { path: '/system/permission/organ', component: appOrgans }
                ]
            }),
            methods: {
                back() {
                    if (location.pathname === '/system/permission/type2') {
                        this.$router.back()
  ");
            // On the type2 path, back returns through router history to the organization list and
            // reloads it; elsewhere it calls backTab with the tab title 用户账号 (user accounts).
            // refresh chooses the component to reload by pathname.
            WriteLiteral(@"                      appOrgans.options.methods.refresh()
                    } else {
                        backTab('用户账号')
                    }
                },
                refresh() {
                    if (location.pathname =='/system/permission/organ') {
                        appOrgans.options.methods.refresh()
                    } else {
                        appPermission.options.methods.refresh()
                    }
                },
                toType(to, organ) {
                    ds.rows = [];
                    ds.type = to;
                    ds.organ = organ;
                    if (to === 2 && organ == '') {
                        this.$router.push('/system/permission/organ?sid=' + ds.sid + '&type=' + to);
                        appOrgans.options.methods.refresh();
                    } else {
                        this.$router.push('/system/permission/type' + to + '?sid=' + ds.sid + '&organ=' + organ + '&type=' + to);
                        a");
            // Refresh reads ds rather than the route, so it can run right after push without
            // waiting for navigation. setRole sends role '' for 'del', and on success it closes
            // the dialog and reloads the organization list. Requests follow the current path, for
            // example /system/permission/organ?do=setrole. The apps and roles lists are requested
            // once after the instance is created.
            WriteLiteral(@"ppPermission.options.methods.refresh();
                    }
                },
                setRole(action) {
                    post(location.pathname + '?do=setrole', { sid: ds.sid, role: action == 'del' ? '' : ds.role, organ: ds.organ }).then(res => {
                        if (res.success) {
                            ds.dialogFormVisible = false;
                            appOrgans.options.methods.refresh();
                        }
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    });
                }
            },
            mounted() {
                this.refresh();
            }
    });
    asyncGet('/system/apps?do=filters').then(apps => { ds.apps = apps });
    asyncGet(location.pathname + '?do=roles').then(roles => { ds.roles = roles })
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set through RazorInject when the page is activated, before ExecuteAsync runs; this
        /// page's code uses none of the five.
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
