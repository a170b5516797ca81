// 人员选择器 <ding-contact :data="已选" v-on:change="..." ref>：show() 打开对话框，左侧部门树（/ajax/contact?do=tree），
// 点部门列出其人员（根部门 "1" 取 depts=1 平铺列表首项的 children，其余部门取 dept=部门id），
// 勾选后确定，以 change 返回 [{ value: 'sid_…', label: 姓名 }]；组件本身显示已选人员
Vue.component('ding-contact', {
    props: { data: { type: Array, default: function () { return [] } } },
    data: function () {
        return { visible: false, loading: false, depts: [], users: [], selected: [] }
    },
    // 已选人员放在自己的 div 中：对话框挂到 body 后，Vue 无法在它之前插入新标签
    template: '<div>' +
        '<div><el-tag v-for="u in data" :key="u.value" size="small" style="margin:0 4px 4px 0">{{u.label}}</el-tag></div>' +
        '<el-dialog title="选择人员" :visible.sync="visible" width="640px" append-to-body>' +
        '<div v-loading="loading" style="display:flex;height:320px">' +
        '<el-tree :data="depts" node-key="value" default-expand-all highlight-current :expand-on-click-node="false" v-on:node-click="dept" style="width:260px;overflow:auto"></el-tree>' +
        '<div style="flex:1;overflow:auto;padding-left:12px">' +
        '<el-checkbox v-for="u in users" :key="u.value" :value="has(u)" v-on:change="toggle(u)" style="display:block">{{u.label}}</el-checkbox>' +
        '</div></div>' +
        '<div style="margin-top:10px"><el-tag v-for="u in selected" :key="u.value" size="small" closable v-on:close="toggle(u)" style="margin:0 4px 4px 0">{{u.label}}</el-tag></div>' +
        '<span slot="footer"><el-button size="small" v-on:click="visible = false">取消</el-button><el-button size="small" type="primary" v-on:click="ok">确定</el-button></span>' +
        '</el-dialog></div>',
    methods: {
        show() {
            let t = this
            t.selected = t.data.map(u => ({ value: u.value, label: u.label }))
            t.visible = true
            if (t.depts.length == 0) {
                t.loading = true
                get('/ajax/contact?do=tree').then(res => {
                    t.loading = false
                    t.depts = res.depts || []
                    if (!res.success) {
                        Vue.prototype.$message({ type: 'error', message: res.message })
                    }
                })
            }
        },
        dept(d) {
            let t = this
            t.loading = true
            get('/ajax/contact', d.value == '1' ? { depts: '1' } : { dept: d.value }).then(res => {
                t.loading = false
                let list = res.depts || []
                t.users = d.value == '1' ? (list.length > 0 ? list[0].children : []) : list
            })
        },
        has(u) {
            return this.selected.some(i => i.value == u.value)
        },
        toggle(u) {
            this.selected = this.has(u) ? this.selected.filter(i => i.value != u.value) : this.selected.concat([{ value: u.value, label: u.label }])
        },
        ok() {
            this.visible = false
            this.$emit('change', this.selected.slice())
        }
    }
})
