/*
 * Serves the flow designer page as fixed markup and script: a GooFlow canvas inside a Vue app,
 * with one modal dialog for task nodes and one for start and end round nodes. On mount the script
 * builds the canvas and wires its toolbar and focus callbacks. It then loads a diagram from the
 * same path with do=get when the query carries an id or code. Focusing a node opens a dialog, and
 * confirming it validates the fields and writes them onto the node by exporting, patching and
 * reloading the whole diagram. The save button posts the exported diagram back with do=save.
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
    /// Records a SHA1 checksum of the design.cshtml source together with its path, so the runtime
    /// can tie this class to that view.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"7afff1ae4879aa402969fe95a39fc45969903dbe", @"/Views/flow/design.cshtml")]
    public class Views_flow_design : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #line hidden
        public Views_flow_design()
        {
        }
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page as literal chunks in order and emits no model data, so the output
        /// is the same on every request. Only the client script reads the query string.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // The node dialog is rendered only while node.mask is true. Clicking the dark backdrop
            // runs close, while the inner form stops the click with the no-op empty handler, so
            // clicks inside the form keep it open. Reject values are the strings 3, 1, 0 and 2,
            // and 2 is disabled in the list.
            WriteLiteral(@"<div id=""app"" class=""wln-layout"">
    <template id=""app-main"">
        <div class=""wln-layout"">
            <div id=""flowPanel""></div>
            <div class=""wln-mask-layout"" v-if=""node.mask"" v-on:click=""close"">
                <div class=""wln-mask-form"" style=""width:500px;"" v-on:click.stop=""empty"">
                    <div class=""wln-title"">流程设置</div>
                    <el-form label-width=""120px"">
                        <el-form-item label=""流程名称"">
                            <el-input v-model=""node.name"" placeholder=""必填"" style=""width:250px""></el-input>
                        </el-form-item>
                        <el-form-item label=""回调地址"">
                            <el-input v-model=""node.notify"" placeholder=""节点完成时发送消息通知的地址"" style=""width:250px""></el-input>
                        </el-form-item>
                        <el-form-item label=""驳回方式"">
                            <el-select v-model=""node.reject"" v-on:change=""changeMode"" style=""width:250px"">
                                <el-option value=""3"" label=""不通过（直接终止审批）""></el-option>
                                <el-option value=""1"" label=""开始处（编辑后");
            // Both selects call changeMode on change, so switching the approval mode rebuilds that
            // mode's state at once. Role is disabled here, and director can be picked but setNode
            // rejects it.
            WriteLiteral(@"再提交）""></el-option>
                                <el-option value=""0"" label=""前一步""></el-option>
                                <el-option value=""2"" label=""某一步"" disabled></el-option>
                            </el-select>
                        </el-form-item>
                        <el-form-item label=""审批方式"">
                            <el-select v-model=""node.mode"" v-on:change=""changeMode"" style=""width:140px"">
                                <el-option value=""appoint"" label=""指定成员""></el-option>
                                <el-option value=""director"" label=""主管""></el-option>
                                <el-option value=""role"" label=""角色"" disabled></el-option>
                                <el-option value=""select"" label=""发起人自选""></el-option>
                                <el-option value=""self"" label=""发起人自己""></el-option>
                            </el-select>
");
            // The contact picker sets appoint.select and keeps appoint.staff and appoint.names in
            // step with it. node.staff and node.names are filled from it later in setNode.
            WriteLiteral(@"                            <el-button icon=""el-icon-thumb"" type=""primary"" v-on:click=""dingSelectShow"" v-if=""node.mode == 'appoint'"">选择人员</el-button>
                        </el-form-item>
                        <el-form-item label="" "" v-loading=""loading"">
                            <div v-if=""node.mode == 'appoint'"" style=""width:270px"">
                                <ding-contact ref=""contact"" :data=""appoint.select"" v-on:change=""dingSelectChange"" v-if=""node.mode == 'appoint'""></ding-contact>
                            </div>
                            <div v-if=""node.mode == 'select'"">
                                <el-select v-model=""select.type"" style=""width:140px"">
                                    <el-option value=""one"" label=""自选一个人""></el-option>
                                    <el-option value=""more"" label=""自选多个人""></el-option>
                                </el-select>
                            </div>
                            <div v-if=""(node.mode == 'a");
            // The all/one choice is shown only when more than one person is picked, or when the
            // initiator may pick several. A single approver never sees it and keeps whatever
            // confluence changeMode set. The round dialog below reuses the backdrop pattern, and
            // its title comes from onItemFocus.
            WriteLiteral(@"ppoint' && appoint.select.length > 1) || (node.mode == 'select' && select.type == 'more')"">
                                <el-radio v-model=""node.confluence"" label=""all"">会签</el-radio>
                                <el-radio v-model=""node.confluence"" label=""one"">或签</el-radio>
                            </div>
                            <div v-if=""node.mode == 'self'"" style=""color:#9E9E9E;line-height:20px;margin-top:-8px;"">
                                发起人自己将作为审批人处理此流程
                            </div>
                        </el-form-item>
                        <el-form-item>
                            <el-button size=""small"" icon=""el-icon-check"" type=""primary"" v-on:click=""setNode"">确定</el-button>
                            <el-button size=""small"" icon=""el-icon-close"" v-on:click=""close"">取消</el-button>
                        </el-form-item>
                    </el-form>
                </div>
            </div>
            <div class=""wln-mask-layout"" v-if=""round.ma");
            // Script order matters: jQuery has to load before GooFunc.js and GooFlow.js, because
            // mounted calls $.createGooFlow.
            WriteLiteral(@"sk"" v-on:click=""close"">
                <div class=""wln-mask-form"" style=""width:500px;"" v-on:click.stop=""empty"">
                    <div class=""wln-title"">{{round.title}}</div>
                    <el-form label-width=""120px"">
                        <el-form-item label=""节点名称"">
                            <el-input v-model=""round.name"" placeholder=""必填"" style=""width:250px""></el-input>
                        </el-form-item>
                        <el-form-item>
                            <el-button size=""small"" icon=""el-icon-check"" type=""primary"" v-on:click=""setRound"">确定</el-button>
                            <el-button size=""small"" icon=""el-icon-close"" v-on:click=""close"">取消</el-button>
                        </el-form-item>
                    </el-form>
                </div>
            </div>
        </div>
    </template>
</div>
<link href=""/flow/GooFlow.css"" rel=""stylesheet"" />
<script src=""/js/jquery.min.js""></script>
<script src=""/js/contact.js""></script>
<scri");
            // The styles size the round start and end icons to 32px and move their focus label
            // under them. data() fills the node and round dialog state and the per-mode appoint
            // and select buckets. showNode copies a node into these and setNode copies them back.
            WriteLiteral(@"pt src=""/flow/GooFunc.js""></script>
<script src=""/flow/GooFlow.js""></script>
<style>
    .GooFlow .item_mix {
        color: #000000;
    }

    .GooFlow .item_round {
        width: 32px;
        height: 32px;
        border-radius: 5px;
    }

    .GooFlow .item_focus.item_round .span {
        top: 35px;
        left: -29px;
        width: 88px;
    }

    .GooFlow .ico i {
        width: 24px;
        height: 24px;
        font-size: 22px;
        line-height: 24px;
    }
</style>
<script type=""text/javascript"">
    var form = { id: '', title: '', content: '', files: '', duration: '', participant: '', participantnames: '' }
    var appMain = Vue.extend({
        template: '#app-main'
    })
    new Vue({
        el: '#app', router: new VueRouter({ mode: 'history' }),
        data() {
            ds.tree = []
            ds.node = { id: 0, mask: false, name: '', notify: '', reject: '', mode: '', staff: '', names: '', confluence: '' }
            ds.round = { id: 0, mask: false, name: '', title: '流程设置' }
            ds.loading = false;
            //指定成员属性
            ds.appoint = {
                select: [],
                staff: '',
                names: '',
                notify: '',
                c");
            // load always clears the canvas first. It fetches only when id or code is in the
            // query, and loads the content only on success. It shows a message only when an id is
            // present, so design?code=x loads without a toast and a plain design URL just gives an
            // empty canvas.
            WriteLiteral(@"onfluence: 'all'
            }
            //自选成员属性
            ds.select = {
                type: 'one',
                range: '',   //自选范围
                staff: '',
                names: '',
                notify: '',
                confluence: 'all'
            }
            return ds
        },
        methods: {
            empty() { },
            close() {
                this.node.mask = false
                this.round.mask = false
            },
            load() {
                flowPanel.clearData()
                if (this.$route.query.id || this.$route.query.code) {
                    get(location.pathname + '?do=get', this.$route.query).then(res => {
                        if (res.success) {
                            flowPanel.loadData(JSON.parse(res.content))
                        }
                        if (this.$route.query.id) {
                            Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                        }
                    })
                }
            },
            save() {
                let t =");
            // save copies id and code from the query onto the exported diagram, so a save from a
            // URL with neither posts no id. setData exports the whole diagram and copies every key
            // of json onto nodes[key], including helper keys such as mask and id. It round-trips
            // the result through JSON and reloads it. Both callers pass only two arguments, so the
            // nodes branch is the one taken. An unknown key leaves the data unchanged but still
            // reloads it.
            WriteLiteral(@" this
                let obj = flowPanel.exportData()
                if (t.$route.query.id) {
                    obj.id = t.$route.query.id
                }
                if (t.$route.query.code) {
                    obj.code = t.$route.query.code
                }
                post(location.pathname + '?do=save', obj).then(res => {
                    Vue.prototype.$message({ type: res.success ? 'success' : 'error', message: res.message })
                })
            },
            setData(key, json, type) {
                let obj = flowPanel.exportData();
                if (type == 'line' && obj.lines[key]) {

                } else if (obj.nodes[key]) {
                    for (var i in json) {
                        obj.nodes[key][i] = json[i]
                    }
                }
                let str = JSON.stringify(obj)
                flowPanel.clearData()
                flowPanel.loadData(JSON.parse(str))
            },
            setNode() {
                let t = this
     ");
            // The name is required first. For appoint, picks
            // [{value:'a',label:'A'},{value:'b',label:'B'}] become staff 'a,b' and names 'A,B',
            // and an empty pick stops with an alert. For select, staff is the type, a colon and
            // the range, so 'more:' when the range is empty. Self clears staff, and any other
            // mode, such as director, is refused. The dialog stays open on every refusal.
            WriteLiteral(@"           if (!t.node.name) {
                    return Vue.prototype.$alert('流程名称未填写，请填写')
                }
                if (t.node.mode == 'appoint') {
                    if (t.appoint.select.length > 0) {
                        t.node.staff = t.appoint.select.map(i => i.value).join();
                        t.node.names = t.appoint.select.map(i => i.label).join();
                    } else {
                        return Vue.prototype.$alert('所选节点未指定处理人员，请指定')
                    }
                } else if (t.node.mode == 'select') {
                    t.node.staff = t.select.type + ':' + t.select.range
                    t.node.names = t.select.type == 'more' ? '自选多个人' : '自选一个人';
                } else if (t.node.mode == 'self') {
                    t.node.staff = ''
                    t.node.names = '发起人自己';
                } else {
                    return Vue.prototype.$alert('所选审批方式暂未支持，请重新选择')
                }
                t.setData(t.node.id, t.node);
             ");
            // setRound needs a name and then writes the round fields onto the node. showNode fills
            // missing node fields with defaults: reject '3', mode 'appoint', confluence 'all'. It
            // then clears both per-mode buckets before refilling the bucket of the node's own
            // mode, so nothing is left over from the previously opened node.
            WriteLiteral(@"   t.close()
            },
            setRound() {
                let t = this
                if (!t.round.name) {
                    return Vue.prototype.$alert('节点名称未填写，请填写')
                }
                t.setData(t.round.id, t.round);
                t.close()
            },
            showNode(id, node) {
                let t = this
                t.node.id = id;
                t.node.mask = true
                t.node.name = node.name || ''
                t.node.reject = node.reject || '3'
                t.node.mode = node.mode || 'appoint'
                t.node.confluence = node.confluence || 'all'
                t.node.staff = node.staff || ''
                t.node.names = node.names || ''
                t.node.notify = node.notify || ''

                t.appoint.staff = ''
                t.appoint.names = ''
                t.appoint.notify = ''
                t.appoint.confluence = ''

                t.select.staff = ''
                t.select.names = ''
                t.select.notify = '");
            // changeMode also runs when the reject option changes. Each run rebuilds
            // appoint.select from appoint.staff and appoint.names, which showNode fills from the
            // node and the contact picker from its pick, so people picked since the dialog opened
            // are kept.
            WriteLiteral(@"'
                t.select.confluence = ''

                if (t.node.mode == 'appoint') {
                    t.appoint.staff = t.node.staff
                    t.appoint.names = t.node.names
                    t.appoint.notify = t.node.names
                    t.appoint.confluence = t.node.confluence
                } else if (t.node.mode == 'select') {
                    t.select.staff = t.node.staff
                    t.select.names = t.node.names
                    t.select.notify = t.node.notify
                    t.select.confluence = t.node.confluence
                }
                t.changeMode()
            },
            changeMode() {
                let t = this
                if (t.node.mode == 'appoint') {
                    t.appoint.select = []
                    t.node.confluence = t.appoint.confluence || 'all'
                    let names = t.appoint.names.split(',');
                    let values = t.appoint.staff.split(',');
                    if (values.length == names.length && t.appoint.staff.length > 0 && t.appoint.names.length > 0) {
                        for (var i = 0; i < val");
            // The pairs are rebuilt only when the counts match and both strings are non-empty.
            // Staff 'a,b' with names 'A,B' gives two entries, but 'a,b' with 'A' gives none. In
            // select mode the type is 'more' only if the staff contains 'more:'. dingSelectShow
            // needs the contact ref, which exists only while the mode is appoint. The canvas is
            // sized to the document body at mount time.
            WriteLiteral(@"ues.length; i++) {
                            t.appoint.select.push({ value: values[i], label: names[i] })
                        }
                    }
                } else if (t.node.mode == 'select') {
                    t.node.confluence = t.select.confluence || 'all'
                    t.select.type = t.select.staff.indexOf('more:') < 0 ? 'one' : 'more'
                    t.select.range = t.select.staff.substring(t.node.staff.indexOf(':') + 1);
                } else {
                    t.loading = false;
                }
            },
            dingSelectShow() {
                this.$refs.contact.show()
            },
            dingSelectChange(val) {
                this.appoint.select = val
                this.appoint.staff = val.map(i => i.value).join()
                this.appoint.names = val.map(i => i.label).join()
            }
        },
        mounted() {
            let t = this
            flowPanel = $.createGooFlow($('#flowPanel'), {
                width: document.body.clientWidth,
                height: document.body.clientHeight,
                haveHead: true,
                haveTool: true,
                headLabel: true,
 ");
            // The toolbar types 'start round mix' and 'end round mix' contain 'round', which
            // onItemFocus uses to send them to the round dialog instead of the node dialog.
            // useOperStack turns on the canvas's undo stack. The remarks are the tooltip labels
            // for the tool types.
            WriteLiteral(@"               headBtns: [""rename"", ""new"", ""reload"", ""back"", ""save""],
                toolBtns: [""start round mix"", ""node"", ""join"", ""fork"", ""end round mix""],
                haveGroup: false,
                dragAddOper: true,  //使用拖拽添加
                useOperStack: true
            });
            flowPanel.setNodeRemarks({
                cursor: ""选择指针"",
                direct: ""转换连线"",
                dashed: ""关联虚线"",
                start: ""开始结点"",
                end: ""结束结点"",
                task: ""任务结点"",
                node: ""任务结点"",
                chat: ""决策结点"",
                state: ""状态结点"",
                plug: ""附加插件"",
                fork: ""分支结点"",
                join: ""联合结点"",
                complex: ""复合结点"",
                group: ""组织划分框编辑开""
            });
            flowPanel.onItemFocus = (id, type) => {
                let obj = flowPanel.exportData()
                let node = obj.nodes[id]
                if (type ===");
            // Only focused nodes open a dialog, and lines are ignored. Round items whose type has
            // no 'end' are titled as the flow start, and the rest as the flow end. The handler
            // returns true. Back goes to the scheme list, New only clears the canvas without
            // saving, and Rename sets the title only for a non-empty value and ignores a cancel.
            // Refresh reruns load, which drops any unsaved edits. Right-click does nothing, and a
            // window resize resizes the canvas.
            WriteLiteral(@" 'node' && node) {
                    if (node.type.indexOf('round') >= 0) {
                        t.round.id = id;
                        t.round.mask = true
                        t.round.name = node.name || ''
                        t.round.title = node.type.indexOf('end') < 0 ? ""流程开始"" : ""流程结束""
                    } else {
                        this.showNode(id, node);
                    }
                }
                return true
            }
            flowPanel.onBtnBackClick = (() => { location.href = 'scheme' })
            flowPanel.onBtnNewClick = (() => { flowPanel.clearData() })
            flowPanel.onRenameClick = (() => {
                t.$prompt('请输入流程名称', '', { inputValue: flowPanel.exportData().title }).then(({ value }) => {
                    value && flowPanel.setTitle(value);
                }).catch(() => { });
            })
            flowPanel.onFreshClick = this.load
            flowPanel.onBtnSaveClick = this.save
            flowPanel.onItemRightClick = this.empty
            $(window).resize(() => { flowPanel.reinitSize(document.body.clientWidth, document.body.clientHeight)");
            // load runs last in mounted, after flowPanel and its callbacks exist, because it calls
            // flowPanel.clearData and loadData.
            WriteLiteral(" })\r\n            this.load()\r\n        }\r\n    });\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set through dependency injection when the page is activated, not in the constructor,
        /// like the other injected properties below.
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
