#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Rendering;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"6312446b7d108caccbf0e537088df7721fcde38a", @"/Views/system/account.cshtml")]
    public class Views_system_account : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
            WriteLiteral("<div id=\"app\" class=\"wln-layout\">\r\n    <template>\r\n        <div class=\"wln\">\r\n            <div>\r\n                <span style=\"float:right\">\r\n                    <el-button type=\"primary\" onclick=\"openTab(\'/system/sync_dingtalk\',\'通讯录同步\')\">钉钉通讯录同步</el-button>\r\n                    <el-button type=\"primary\" onclick=\"openTab(\'/system/role\',\'角色管理\')\">角色管理</el-button>\r\n                </span>\r\n                <el-input v-model=\"key\" placeholder=\"按 名称、账号 进行筛选\" ");
            WriteLiteral("@keydown.enter.native=\"refresh\" style=\"width:300px\"></el-input>\r\n                <el-button type=\"info\" icon=\"el-icon-refresh\" ");
            WriteLiteral("@click=\"refresh\">筛选</el-button>\r\n                <el-button type=\"primary\" icon=\"el-icon-plus\" ");
            WriteLiteral("@click=\"toAdd\">新增账号</el-button>\r\n            </div>\r\n            <div class=\"wln-line\"></div>\r\n            <el-table :data=\"rows\" :empty-text=\"message\" style=\"width:100%\">\r\n                <el-table-column label=\"#\" property=\"index\" align=\"center\" width=\"50\"></el-table-column>\r\n                <el-table-column width=\"150\" property=\"account\" label=\"帐号\"></el-table-column>\r\n                <el-table-column label=\"姓名\">\r\n                    <template scope=\"scope\">\r\n                        <el-popover trigger=\"hover\" placement=\"right\">\r\n                            <p>姓名: {{ scope.row.name }}</p>\r\n                            <p>职位: {{ scope.row.position }}</p>\r\n                            <p>工号: {{ scope.row.jobnumber }}</p>\r\n                            <p v-if=\"scope.row.dinguserid\">钉钉: {{scope.row.dinguserid}}(userid)</p>\r\n                            <div slot=\"reference\" class=\"name-wrapper\">\r\n                                <font>{{scope.row.name}}</font>\r\n                                <img class=\"icon\" src=\"");
            WriteLiteral(@"/img/dingtalk.svg"" v-if=""scope.row.dinguserid"" />
                            </div>
                        </el-popover>
                    </template>
                </el-table-column>
                <el-table-column property=""department"" align=""left"" label=""所属部门""></el-table-column>
                <el-table-column width=""100"" property=""role"" align=""center"" label=""授权角色""></el-table-column>
                <el-table-column width=""70"" align=""center"" label=""状态"">
                    <template scope=""scope"">
                        <font v-if=""scope.row.state==='1'"">正常</font>
                        <font v-else style=""color:#cccccc"">停用</font>
                    </template>
                </el-table-column>
                <el-table-column width=""150"" align=""center"" property=""create"" label=""添加时间""></el-table-column>
                <el-table-column width=""230"" align=""right"" label=""操作"">
                    <template scope=""scope"">
                        <el-button size=""mini"" icon=""el-icon-ti");
            WriteLiteral("ckets\" type=\"primary\" ");
            WriteLiteral("@click=\"toPermission(scope.row.sid)\">权限管理</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-edit\" type=\"warning\" ");
            WriteLiteral("@click=\"toEdit(scope.row.sid)\">编辑</el-button>\r\n                        <el-button size=\"mini\" icon=\"el-icon-delete\" type=\"info\" ");
            WriteLiteral("@click=\"doDel(scope.row.sid)\">删除</el-button>\r\n                    </template>\r\n                </el-table-column>\r\n            </el-table>\r\n            <el-pagination ");
            WriteLiteral(@"@current-change=""pageset"" layout=""total, prev, pager, next, jumper"" :current-page=""page"" :page-size=""size"" :total=""total""></el-pagination>
        </div>
        <div class=""wln-mask-layout"" v-if=""mask"">
            <div class=""wln-mask-form"" style=""width:500px;"">
                <div class=""wln-title"">账号信息</div>
                <el-form label-width=""120px"">
                    <el-form-item label=""Sid"" v-if=""form.sid"">
                        <el-input v-model=""form.sid"" :disabled=""true"" style=""width:240px""></el-input> <span class=""tips"">用户唯一标识</span>
                    </el-form-item>
                    <el-form-item label=""账号"">
                        <el-input v-model=""form.account"" placeholder=""推荐使用手机号"" style=""width:240px""></el-input> <span class=""tips notnull""></span>
                    </el-form-item>
                    <el-form-item label=""姓名"">
                        <el-input v-model=""form.name"" placeholder=""用户的真实姓名"" style=""width:240px""></el-input> <span class=""tips notnull""></span>");
            WriteLiteral("\r\n                    </el-form-item>\r\n                    <el-form-item label=\"职位\">\r\n                        <el-input v-model=\"form.position\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 4354, "\"", 4368, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:240px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"部门\">\r\n                        <el-cascader v-model=\"form.department\" :options=\"organs\" :props=\"{ multiple:true,checkStrictly:true}\" style=\"width:240px\"></el-cascader>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"工号\">\r\n                        <el-input v-model=\"form.jobnumber\"");
            BeginWriteAttribute("placeholder", " placeholder=\"", 4791, "\"", 4805, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:240px\"></el-input>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"授权角色\">\r\n                        <el-select v-model=\"form.role\" placeholder=\"请选择\" style=\"width:240px\">\r\n                            <el-option v-for=\"item in roles\" :label=\"item.label\" :value=\"item.value\"></el-option>\r\n                        </el-select>\r\n                    </el-form-item>\r\n                    <el-form-item label=\"状态\">\r\n                        <el-switch on-text=\"启用\" off-text=\"停用\" v-model=\"form.state\"></el-switch>\r\n                    </el-form-item>\r\n                    <el-form-item>\r\n                        <el-button size=\"small\" icon=\"el-icon-check\" type=\"primary\" v-on:click=\"onSubmit\">提交</el-button>\r\n                        <el-button size=\"small\" icon=\"el-icon-close\" v-on:click=\"close\">取消</el-button>\r\n                    </el-form-item>\r\n                </el-form>\r\n            </div>\r\n        </div>\r\n    </template>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    var form = {\r");
            WriteLiteral("\n        sid: \'\',\r\n        name: \'\',\r\n        account: \'\',\r\n        position: \'\',\r\n        department: [],\r\n        jobnumber: \'\',\r\n        avatar: \'\',\r\n        role: \'\',\r\n        state: true\r\n    };\r\n    asyncGet(\'/system/organs?do=filters\').then(organs => { ds.organs = organs });\r\n    new Vue({\r\n        el: \'#app\', router: new VueRouter({ mode: \'history\' }),\r\n        data() {\r\n            ds.form = {}\r\n            ds.mask = false\r\n            ds.roles = []\r\n            ds.organs = []\r\n            for (var i in form) { ds.form[i] = form[i] };\r\n            return ds\r\n        },\r\n        methods: {\r\n            pager() {\r\n                asyncPost(location.pathname + \'?do=pager\', { key: this.key, page: this.page, size: 12 }).then(res => {\r\n                    this.rows = res.rows;\r\n                    this.page = res.page;\r\n                    this.size = res.size;\r\n                    this.total = res.total;\r\n                    this.message = res.message;\r\n                })\r\n            },\r\n            refr");
            WriteLiteral("esh() {\r\n                if (this.page > 1) {\r\n                    this.rows = []\r\n                    this.page = 1\r\n                }\r\n                this.pager()\r\n            },\r\n            pageset(val) {\r\n                this.page = val\r\n                this.pager()\r\n            },\r\n            close() {\r\n                this.mask = false\r\n            },\r\n            toAdd() {\r\n                for (var i in form) { this.form[i] = form[i] }\r\n                this.mask = true\r\n            },\r\n            toEdit(sid) {\r\n                let t = this;\r\n                for (var i in form) { t.form[i] = form[i] }\r\n                post(location.pathname + \'?do=get\', { sid: sid }).then(res => {\r\n                    if (res.success) {\r\n                        for (var i in form) { t.form[i] = res[i] }\r\n                        t.mask = true\r\n                    } else {\r\n                        Vue.prototype.$message({ type: \'info\', message: res.message });\r\n                    }\r\n                });\r\n            }");
            WriteLiteral(",\r\n            doDel(sid) {\r\n                let t = this\r\n                Vue.prototype.$confirm(\'此操作将永久删除所选用户, 是否继续?\', \'提示\', {\r\n                    confirmButtonText: \'继续\',\r\n                    cancelButtonText: \'取消\',\r\n                    type: \'warning\'\r\n                }).then(() => {\r\n                    post(location.pathname + \'?do=del\', { sid: sid }).then(res => {\r\n                        t.refresh();\r\n                        Vue.prototype.$message({ type: res.success ? \'success\' : \'error\', message: res.message });\r\n                    })\r\n                }).catch(() => {\r\n                    Vue.prototype.$message({ type: \'info\', message: \'操作已取消\' });\r\n                });\r\n            },\r\n            onSubmit: function () {\r\n                let obj = {}\r\n                for (var i in this.form) { obj[i] = this.form[i] }\r\n                obj.department = this.form.department.map(a => a[a.length - 1]).join()\r\n                post(location.pathname + \'?do=set\', obj).then(res => {\r\n                    Vue");
            WriteLiteral(".prototype.$message({ type: res.success ? \'success\' : \'error\', message: res.message });\r\n                    if (res.success) {\r\n                        this.refresh();\r\n                        this.mask = false;\r\n                    }\r\n                });\r\n            },\r\n            toPermission(sid) {\r\n                openTab(\'/system/permission/type0?sid=\' + sid, \'用户权限明细\')\r\n            }\r\n        },\r\n        created() {\r\n            get(location.pathname + \'?do=roles\').then(res => {\r\n                this.roles = res\r\n                this.refresh()\r\n            })\r\n        }\r\n    })\r\n</script>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
