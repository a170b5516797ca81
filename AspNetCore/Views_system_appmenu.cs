#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Rendering;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"b0ec16c5600b8f1914a68fa16b1a9ea708865dad", @"/Views/system/appmenu.cshtml")]
    public class Views_system_appmenu : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden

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
        #pragma warning disable 1998
        public async override Task ExecuteAsync()
        {
            WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <el-table ref=\"table\" :data=\"rows\" empty-text=\"暂无菜单信息\" lazy row-key=\"code\" :load=\"loadChild\">\r\n                <el-table-column width=\"90\" label=\"排序\" align=\"center\" property=\"sort\"></el-table-column>\r\n                <el-table-column width=\"100\" label=\"图标\" align=\"center\">\r\n                    <template slot-scope=\"scope\">\r\n                        <em class=\"menu-icon\" :style=\"{\'mask-image\':\'url(\'+scope.row.icon+\')\'}\"></em>\r\n                    </template>\r\n                </el-table-column>\r\n                <el-table-column width=\"160\" label=\"名称\" align=\"left\" property=\"name\"></el-table-column>\r\n                <el-table-column width=\"180\" label=\"编码\" align=\"left\" property=\"code\"></el-table-column>\r\n                <el-table-column label=\"连接\" align=\"left\" property=\"link\"></el-table-column>\r\n                <el-table-column width=\"180\" align=\"right\" :render-header=\"renderHeader\">\r\n                    <template slot-scope=\"s");
            WriteLiteral(@"cope"">
                        <template v-if=""scope.row.parent.length > 0"">
                            <el-button size=""mini"" type=""success"" v-on:click=""toEdit(scope.row.code)"">编辑</el-button>
                            <el-button size=""mini"" type=""warning"" v-on:click=""toDel(scope.row.code, scope.row.parent)"">删除</el-button>
                        </template>
                        <template v-else>
                            <el-button size=""mini"" type=""primary"" v-on:click=""toAdd(scope.row)"">添加子菜单</el-button>
                            <el-button size=""mini"" type=""success"" v-on:click=""toEdit(scope.row.code)"">编辑</el-button>
                            <el-button size=""mini"" type=""warning"" v-on:click=""toDel(scope.row.code)"">删除</el-button>
                        </template>
                    </template>
                </el-table-column>
            </el-table>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:500px;"">
  ");
            WriteLiteral("              <div class=\"wln-title\">菜单信息</div>\r\n                <el-form label-width=\"120px\">\r\n                    <el-form-item label=\"上级菜单\">\r\n                        <font style=\"color:#FF9800\">{{form.parentName}}</font>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"菜单编码\">\r\n                        <el-input v-model=\"form.code\" placeholder=\"必填(不可修改)\" :disabled=\"form.id.length > 0\" style=\"width:320px\"></el-input><span class=\"tips notnull\"></span>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"菜单名称\">\r\n                        <el-input v-model=\"form.name\" placeholder=\"必填\" style=\"width:320px\"></el-input><span class=\"tips notnull\"></span>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"连接目录\">\r\n                        <el-input v-model=\"form.link\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 2897, "\"", 2911, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:320px\"></el-input><span class=\"tips\"></span>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"图标连接\">\r\n                        <el-input v-model=\"form.icon\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 3111, "\"", 3125, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:320px\"></el-input><em class=\"menu-icon\" :style=\"{\'mask-image\':\'url(\'+form.icon+\')\'}\"></em>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"菜单排序\">\r\n                        <el-input v-model=\"form.sort\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 3371, "\"", 3385, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:80px\"></el-input><span class=\"tips\"></span>\r\n                    </el-form-item>\r\n                    <el-form-item>\r\n                        <el-button size=\"small\" icon=\"el-icon-check\" type=\"primary\" v-on:click=\"doSave\">提交</el-button>\r\n                        <el-button size=\"small\" icon=\"el-icon-close\" v-on:click=\"close\">取消</el-button>\r\n                    </el-form-item>\r\n                </el-form>\r\n            </div>\r\n        </div>\r\n    </template>\r\n</div>\r\n<style>\r\n    .menu-icon {\r\n        background: #9ba3af;\r\n        width: 16px;\r\n        height: 16px;\r\n        display: inline-block;\r\n        vertical-align: middle;\r\n        -webkit-mask: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR…AJcEhZcwAADsMAAA7DAcdvqGQAAAANSURBVBhXY2BgYGAAAAAFAAGKM+MAAAAAAElFTkSuQmCC) no-repeat 50% 50% /16px;\r\n    }\r\n</style>\r\n<script type=\"text/javascript\">\r\n    var map = new Map();\r\n    var form = { id: \'\', code: \'\', name: \'\', link: \'\', icon: \'\', parent: \'\', parentName: \'\', so");
            WriteLiteral("rt: 0 }\r\n    new Vue({\r\n        el: \'#app\',\r\n        router: new VueRouter({ mode: \'history\' }),\r\n        data() {\r\n            ds.form = {}\r\n            ds.mask = false\r\n            for (var i in form) { ds.form[i] = form[i] };\r\n            return ds\r\n        },\r\n        methods: {\r\n            refresh(key) {\r\n                asyncPost(location.pathname + \'?do=list\', { key: key }).then(res => {\r\n                    this.rows = res;\r\n                });\r\n            },\r\n            loadChild(tree, treeNode, resolve) {\r\n                map.set(tree.code, { tree, treeNode, resolve })\r\n                asyncPost(location.pathname + \'?do=list\', { key: tree.code }).then(res => {\r\n                    resolve(res);\r\n                });\r\n            },\r\n            close() {\r\n                this.mask = false\r\n            },\r\n            toAdd(row) {\r\n                let t = this\r\n                for (var i in form) { t.form[i] = form[i] }\r\n                t.form.parentName = row.name\r\n                t.form.parent = ");
            WriteLiteral("row.code\r\n                t.form.sort = 0\r\n                t.mask = true\r\n            },\r\n            toEdit(code) {\r\n                let t = this;\r\n                for (var i in form) { t.form[i] = form[i] };\r\n                post(location.pathname + \'?do=load\', { code: code }).then(res => {\r\n                    if (res.success) {\r\n                        for (var i in res) { t.form[i] = res[i] };\r\n                        t.mask = true\r\n                    } else {\r\n                        Vue.prototype.$message({ type: \'info\', message: res.message });\r\n                    }\r\n                });\r\n            },\r\n            doSave() {\r\n                post(location.pathname + \'?do=save\', this.form).then(res => {\r\n                    Vue.prototype.$message({ type: res.success ? \'success\' : \'error\', message: res.message });\r\n                    if (res.success) {\r\n                        this.mask = false\r\n                        if (this.form.parent) {\r\n                            this.renderChildren(this.for");
            WriteLiteral("m.parent)\r\n                        } else {\r\n                            this.refresh(\'\')\r\n                        }\r\n                    }\r\n                });\r\n            },\r\n            toDel(code, parent) {\r\n                let t = this;\r\n                Vue.prototype.$confirm(\'您正在删除所选班级, 是否继续?\', \'提示\', {\r\n                    confirmButtonText: \'确定\',\r\n                    cancelButtonText: \'取消\',\r\n                    type: \'warning\'\r\n                }).then(() => {\r\n                    post(location.pathname + \'?do=del\', { code: code }).then(res => {\r\n                        if (res.success) {\r\n                            if (parent) {\r\n                                t.renderChildren(parent)\r\n                            } else {\r\n                                t.refresh(\'\')\r\n                            }\r\n                        }\r\n                        Vue.prototype.$message({ type: res.success ? \'success\' : \'error\', message: res.message })\r\n                    })\r\n                }).catch(() => {\r\n   ");
            WriteLiteral("                 Vue.prototype.$message({ type: \'info\', message: \'操作已取消\' })\r\n                })\r\n            },\r\n            renderHeader(h, { column, $index }) {\r\n                let t = this\r\n                return h(\"el-button\", {\r\n                    attrs: {\r\n                        size: \"small\",\r\n                        type: \"primary\",\r\n                        icon: \"el-icon-plus\"\r\n                    }, on: {\r\n                        click() {\r\n                            for (var i in form) { t.form[i] = form[i] };\r\n                            t.form.parentName = \'无\'\r\n                            t.form.parent = \'\'\r\n                            t.form.sort = t.rows.length + 1\r\n                            t.mask = true\r\n                        }\r\n                    }\r\n                }, [\"添加新菜单\"])\r\n            },\r\n            renderChildren(code) {\r\n                if (map.has(code)) {\r\n                    const { tree, treeNode, resolve } = map.get(code);\r\n                    this.$set(this.$refs.tab");
            WriteLiteral("le.store.states.lazyTreeNodeMap, code, []);\r\n                    asyncPost(location.pathname + \'?do=list\', { key: code }).then(res => {\r\n                        resolve(res);\r\n                    });\r\n                }\r\n            }\r\n        },\r\n        created() {\r\n            this.refresh(\'\');\r\n        }\r\n    })\r\n</script>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
