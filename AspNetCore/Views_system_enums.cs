/*
 * Builds a data dictionary page: a lazily loaded tree of entries with a text filter, plus a modal
 * form for adding and editing entries. Each expanded node fetches its children from the current
 * path with do=tree, and get, set and del serve the form and the delete button. The node keyed
 * '_empty' is expanded by default and shows its description instead of a key. The globals ctxData
 * and ctxStore record the node a form or delete was opened from, and onSubmit reads them to patch
 * the tree in place instead of reloading it. No server value is written into the page.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#line 1 "/Views/system/enums.cshtml"
using Newtonsoft.Json;

#line default
#line hidden
    using Microsoft.AspNetCore.Html;

    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/system/enums.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", "a2b08b988edb6aa5b170715f4daa10559da79645", @"/Views/system/enums.cshtml")]
    public class Views_system_enums : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Typing in the filter box runs tree.filter through the key watcher. node-key 'key'
            // makes the full key each node's identity, and the same key opens '_empty' at start.
            // The grey text at left 300px is the description for '_empty' and the key for every
            // other node.
            WriteLiteral(@"<div id=""app"" class=""wln-layout"">
    <template>
        <div class=""wln"">
            <div>
                <span><el-input v-model=""key"" placeholder=""按 名称、Key值 进行筛选"" style=""width:100%""></el-input></span>
            </div>
            <div class=""wln-line""></div>
            <el-tree class=""filter-tree"" :data=""tree"" :props=""defaultProps"" :load=""loadNode"" :filter-node-method=""filterNode"" node-key=""key"" :default-expanded-keys=""['_empty']"" ref=""tree"" lazy>
                <span class=""el-tree-node-custom"" slot-scope=""{ node, data }"">
                    <font>{{data.label}}</font>
                    <font style=""font-size:0.8em;position:absolute;left: 300px;color: rgb(51, 51, 51);"" :style=""{color: data.key == '_empty' ? '#333333' : '#20a0ff' }"">{{data.key == '_empty' ? data.description : data.key}}</font>
                    <span>
                        <el-button type=""info"" size=""mini"" icon=""el-icon-delete"" ");
            // .stop keeps a button click from also acting on the tree node. Delete and edit are
            // hidden on '_empty'.
            WriteLiteral("@click.stop=\"doDel(data, node)\" v-if=\"data.key != \'_empty\'\">删除</el-button>\r\n                        <el-button type=\"success\" size=\"mini\" icon=\"el-icon-edit\" ");
            WriteLiteral("@click.stop=\"toEdit(data, node)\" v-if=\"data.key != \'_empty\'\">编辑</el-button>\r\n                        <el-button type=\"primary\" size=\"mini\" icon=\"el-icon-plus\" ");
            // Adding child fields stays available on every node, '_empty' included. When
            // form.parent is set, it is shown in front of the Key input, so only the last segment
            // of the key is typed.
            WriteLiteral(@"@click.stop=""toAdd(data, node)"">增加子字段</el-button>
                    </span>
                </span>
            </el-tree>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:500px;"">
                <div class=""wln-title"">数据管理</div>
                <el-form label-width=""120px"">
                    <el-form-item label=""Label名称"">
                        <el-input v-model=""form.label"" placeholder=""必填"" style=""width:300px""></el-input>
                    </el-form-item>
                    <el-form-item label=""Key值"">
                        <el-input placeholder=""必填"" v-model=""form.key"" style=""width:300px"">
                            <template slot=""prepend"" v-if=""form.parent"">
                                {{form.parent}}
                            </template>
                        </el-input>
                    </el-form-item>
                    <el-form-item label=""字段说明"">
                        <el-input v-model=""for");
            // sort is bound as text with no numeric check.
            WriteLiteral("m.description\" placeholder=\"选填\" style=\"width:300px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"排序\">\r\n                        <el-input v-model=\"form.sort\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 2483, "\"", 2497, 0);
            EndWriteAttribute();
            // The switch stores the strings '1' and '0', which matches the template's default
            // state of '1'. New entries therefore start enabled.
            WriteLiteral(@" style=""width:60px""></el-input>&nbsp;<span class=""tips"">数值越小越靠前</span>
                    </el-form-item>
                    <el-form-item label=""状态"">
                        <el-switch on-text=""启用"" off-text=""停用"" active-value=""1"" inactive-value=""0"" v-model=""form.state""></el-switch>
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
<style>
    .el-tree-node-custom {
        width: 100%
    }
    .el-tree-node-custom > span {
        float: right;
        padding-right: 8px;
    }
    .el-tree-node-custom > span > button {
        font-size: 12px;
        padding: 3px 5px !important;
    }
    .el-tree-node-custom > span > button > i{");
            // ctxData and ctxStore live outside Vue and are overwritten by each toAdd, toEdit and
            // doDel. Whichever of these ran last decides where onSubmit puts its result.
            WriteLiteral(@"
        font-size: 13px !important;
        vertical-align: bottom;
    }
    .el-button--mini.el-button--info, .el-button--mini.el-button--default {
        padding: 2px 5px !important;
    }
</style>
<script type=""text/javascript"">
    var ctxData;
    var ctxStore;
    var form = { id: '', app: '', key: '', label: '', description: '', parent: '', sort: '', state: '1' };
    new Vue({
        el: '#app',
        data: function () {
            ds.form = {}
            ds.tree = []
            ds.defaultProps = { children: 'children', label: 'label' }
            ds.mask = false
            for (var i in form) { ds.form[i] = form[i] };
            return ds
        },
        watch: {
            key() {
                this.$refs.tree.filter(this.key);
            }
        },
        methods: {
            loadNode(node, resolve) {
                asyncPost(location.pathname + '?do=tree', { app: node.data.app ? node.data.app : '', parent: node.data.key ? node.data.key : '' }).");
            // The root call has no app or key on node.data, so it sends two empty strings. Keeping
            // res on node.data.children leaves the loaded list on the data object. filterNode
            // matches case-sensitive substrings of label or key, so value 'se' keeps 'sex-m'. An
            // empty value keeps every node. Because the tree is lazy, only nodes already loaded
            // can be filtered. toEdit, below, fills the form with i in res ? res[i] : form[i],
            // which unlike || keeps '' or 0 from the server.
            WriteLiteral(@"then(res => {
                    resolve(res);
                    node.data.children = res;
                });
            },
            filterNode(value, data) {
                if (value) {
                    return data.label.indexOf(value) !== -1 || data.key.indexOf(value) !== -1;
                } else {
                    return true
                }
            },
            toAdd(data, node) {
                let t = this;
                ctxData = data
                ctxStore = node.store
                console.log(node.store)
                for (var i in form) { t.form[i] = form[i] }
                if (data.app && data.app != '_empty') {
                    t.form.app = data.app
                    if (data.key && data.key != data.app) {
                        t.form.parent = data.key
                    }
                } else if (data.key && data.key != '_empty') {
                    t.form.parent = data.key
                }
                t.mask = true
");
            // Adding under '_empty' or an app's root node leaves parent empty, as both stand for the
            // top level. Otherwise a real key becomes the parent and is shown as a prefix in the
            // Key input. App is copied only when it is set and is not '_empty'.
            WriteLiteral(@"            },
            toEdit(data, node) {
                let t = this;
                ctxData = data
                ctxStore = node.store
                for (var i in form) { t.form[i] = form[i] }
                post(location.pathname + '?do=get', { id: data.id }).then(res => {
                    if (res.success) {
                        for (var i in form) { t.form[i] = i in res ? res[i] : form[i] }
                        t.mask = true
                    } else {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                });
            },
            doDel(data, node) {
                ctxData = data
                ctxStore = node.store
                Vue.prototype.$confirm('此操作将永久删除该记录, 是否继续?', '提示', {
                    confirmButtonText: '删除',
                    cancelButtonText: '取消',
                    type: 'warning'
                }).then(() => {
                    post(location.pathname + '?do=del',");
            // A node leaves the tree only when the server reports success; a failure is shown as
            // an error message. Cancelling the confirm is caught silently, with no message.
            WriteLiteral(@" { id: data.id }).then(res => {
                        if (res.success) {
                            node.store.remove(data);
                        }
                        Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message });
                    });
                }).catch(() => { });
            },
            close() {
                this.mask = false
            },
            onSubmit: function () {
                let t = this;
                post(location.pathname + '?do=set', t.form).then(res => {
                    if (res.success) {
                        if (!ctxData) {
                            ctxData = t.form;
                        } else if (t.form.id) {
                            ctxData.key = (t.form.parent ? t.form.parent + '-' : '') + t.form.key;
                            ctxData.label = t.form.label;
                        } else if (ctxStore) {
                            t.$refs.tree.append({ id: res.data, app: t.form.app, key: (t.form.parent ? t.form.parent + '-' : '') + t.form.");
            // A saved key is parent + '-' + key, so parent 'sex' and key 'm' give 'sex-m', and a
            // top-level key has no prefix. An edit (form.id set) renames the node in place. A new
            // entry is appended under the node it was added from, '_empty' included, with the id
            // the server returned in res.data.
            WriteLiteral(@"key, label: t.form.label }, ctxData);
                        }
                        t.mask = false;
                        Vue.prototype.$message({ type: 'success', message: res.message });
                    } else {
                        Vue.prototype.$message({ type: 'info', message: res.message });
                    }
                })
            }
        },
        created() {
            document.title = '基础数据字典'
        }
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These five properties are marked for injection when the page is activated; the page's
        /// script does not use them.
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
