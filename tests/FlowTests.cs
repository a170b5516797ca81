/*
 * Integration tests for the workflow module, each run under its own tenant key so that counts and
 * lists stay separate per test. Scheme list and designer endpoints are driven over HTTP with an
 * admin client from the shared fixture, while instances are driven directly through FlowInstance
 * against the database. Flow builds a linear designer document, and Save posts it and returns the
 * scheme id. Create turns a saved scheme into a stored instance, and Act reloads that instance,
 * runs one verify, reject or cancel call, then stores it with its new transition rows. Get and
 * Rows read back through fresh contexts, so assertions see saved state.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace prirovia.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection share one AppFixture instance and are not run in
    /// parallel with each other.
    /// </summary>
    [Collection("app")]
    public class FlowTests
    {
        /// <summary>
        /// Supplies logged-in admin clients through Admin(account, tenant); the static
        /// AppFixture.Post helper is used alongside it.
        /// </summary>
        private readonly AppFixture app;
        public FlowTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Start and End put the start and end node types into the type slot, which the scheme
        /// check looks for, and leave staff, reject and confluence null.
        /// </summary>
        static readonly (string, string, string, string) Start = ("start round mix", null, null, null), End = ("end round mix", null, null, null);

        // The designer's exported JSON: nodes f_node_0.. in the given order, each linked to the next.
        static JObject Flow(string title, string code, params (string type, string staff, string reject, string confluence)[] steps)
        {
            // Nodes and lines are keyed by id as properties of JSON objects, not stored as arrays.
            var nodes = new JObject();
            var lines = new JObject();
            for (var i = 0; i < steps.Length; i++)
            {
                // Staff is written to both staff and names, and reject and confluence pass through
                // unchanged. Nodes are laid out left to right 130 apart, so the node at i = 2 sits
                // at left 260.
                nodes["f_node_" + i] = JObject.FromObject(new { name = "步骤" + i, type = steps[i].type, mode = "appoint", staff = steps[i].staff, names = steps[i].staff, reject = steps[i].reject, confluence = steps[i].confluence, left = i * 130, top = 20, width = 104, height = 28, alt = true });
                // The first node has no predecessor, so n steps yield n-1 lines, f_line_1 to
                // f_line_(n-1), where line i joins node i-1 to node i.
                if (i > 0)
                {
                    lines["f_line_" + i] = JObject.FromObject(new { type = "sl", from = "f_node_" + (i - 1), to = "f_node_" + i, name = "", dash = false });
                }
            }
            // initNum is one more than the node count, for example 6 for a five-step flow.
            return new JObject { ["title"] = title, ["code"] = code, ["nodes"] = nodes, ["lines"] = lines, ["areas"] = new JObject(), ["initNum"] = steps.Length + 1 };
        }

        /// <summary>
        /// Used only where a save must succeed; tests that expect a refusal post directly instead.
        /// </summary>
        static async Task<string> Save(HttpClient client, JObject flow)
        {
            var res = await AppFixture.Post(client, "/flow/design?do=save", flow);
            // The response text is the assertion message, so a failed save shows the server's
            // reason.
            Assert.True((bool)res["success"], res.ToString());
            return (string)res["data"];
        }

        // Creates an instance from a saved scheme as an app would: CreateInstance, NodeCheck, then save it with its rows.
        static string Create(string schemeId, string tenant, string creator)
        {
            using (var db = new MyContext())
            {
                // Single throws if the scheme id is missing or duplicated. The tenant key is set
                // after creation, so the instance belongs to the test's tenant.
                var fi = FlowInstance.CreateInstance(db.FlowScheme.Single(a => a.id == schemeId), creator);
                fi.wkey = tenant;
                // An empty string means the check passed; any other text is a refusal.
                Assert.Equal("", fi.NodeCheck(""));
                db.Add(fi);
                // The transition rows the instance built are added explicitly next to it, and the
                // single SaveChanges below writes both.
                db.AddRange(fi.AddTransitionRows);
                db.SaveChanges();
                return fi.id;
            }
        }

        // Loads the instance, runs one call and saves the instance with the transition rows it added.
        static string Act(string id, Func<FlowInstance, string> call)
        {
            using (var db = new MyContext())
            {
                // A new context is used for every call, so the instance starts from its stored
                // state, as it would in a separate request.
                var fi = db.FlowInstance.Single(a => a.id == id);
                // The call returns "" on success or a refusal text, which the tests compare.
                var message = call(fi);
                // Rows are added whatever the call returned.
                db.AddRange(fi.AddTransitionRows);
                db.SaveChanges();
                return message;
            }
        }

        /// <summary>
        /// Each call opens a new context, so repeated Get calls reflect the latest saved state.
        /// </summary>
        static FlowInstance Get(string id) => new MyContext().FlowInstance.Single(a => a.id == id);

        // Transition rows as "from>to:state,finish,notice_type,notice_userid", sorted.
        static string[] Rows(string id) => new MyContext().FlowTransition.Where(a => a.instance_id == id).ToList()
            .Select(a => a.from_id + ">" + a.to_id + ":" + a.state + "," + a.finish + "," + a.notice_type + "," + a.notice_userid).OrderBy(a => a, StringComparer.Ordinal).ToArray();

        [Fact]
        public async Task SchemeListSearchesAndDeletes()
        {
            var client = await app.Admin("flowlist.test", "t8flow001");
            Assert.Contains("?do=pager", await client.GetStringAsync("/flow/scheme"));
            // Two schemes are saved and the search key matches only the first title, so the search
            // must return exactly one row.
            var leave = await Save(client, Flow("请假流程", "leave", Start, ("node", "u1", "3", "all"), End));
            await Save(client, Flow("报销流程", "expense", Start, ("node", "u1", "3", "all"), End));
            // The key is escaped because it is non-ASCII text in a query string.
            var found = JObject.Parse(await client.GetStringAsync("/flow/scheme?do=pager&page=1&size=10&key=" + Uri.EscapeDataString("请假")));
            Assert.Equal(1, (int)found["total"]);
            Assert.Equal("leave", (string)found["rows"][0]["code"]);
            Assert.True((bool)(await AppFixture.Post(client, "/flow/scheme?do=del", new { id = leave }))["success"]);
            // Deleting the same id a second time returns a refusal message, which shows the first
            // delete removed it.
            Assert.Equal("要删除的流程无效，请重新选择", (string)(await AppFixture.Post(client, "/flow/scheme?do=del", new { id = leave }))["message"]);
            var all = JObject.Parse(await client.GetStringAsync("/flow/scheme?do=pager&page=1&size=10"));
            Assert.Equal(new[] { "报销流程" }, all["rows"].Select(r => (string)r["title"]).ToArray());
            // Schemes without a code: the edit link (JS 'design?id=' + row.id + '&code=' + row.code) opens and saves the same scheme.
            var first = await Save(client, Flow("无标识一", null, Start, ("node", "u1", "3", "all"), End));
            // Two schemes are saved with a null code so that the id alone has to tell them apart.
            var second = await Save(client, Flow("无标识二", null, Start, ("node", "u1", "3", "all"), End));
            // first is edited again after second, so the test shows that a later code-less save
            // still resolves to its own scheme.
            foreach (var scheme in new[] { first, second, first })
            {
                var row = JObject.Parse(await client.GetStringAsync("/flow/scheme?do=pager&page=1&size=10"))["rows"].Single(r => (string)r["id"] == scheme);
                // A JSON null code becomes the text "null", as JavaScript string concatenation
                // produces in the edit link, and the test sends exactly that.
                var code = row["code"].Type == JTokenType.Null ? "null" : (string)row["code"];
                var loaded = JObject.Parse(await client.GetStringAsync("/flow/design?do=get&id=" + scheme + "&code=" + code));
                Assert.Equal(scheme, (string)loaded["id"]);
                var flow = JObject.Parse((string)loaded["content"]);
                flow["id"] = scheme;
                // The code the link carried, including the text "null", is put into the posted
                // flow as the edit page would send it.
                if (code != "") flow["code"] = code;
                // Getting the same id back shows the save updated the loaded scheme instead of
                // creating a new one.
                Assert.Equal(scheme, await Save(client, flow));
            }
            // No scheme in this tenant ends up stored with the literal text "null" as its code.
            Assert.Equal(0, new MyContext().FlowScheme.Count(a => a.wkey == "t8flow001" && a.code == "null"));
        }

        [Fact]
        public async Task DesignSavesAfterCheckAndLoadsByIdOrCode()
        {
            var client = await app.Admin("flowdesign.test", "t8flow002");
            // The designer page must reference both the diagram script and the contact picker
            // script.
            var page = await client.GetStringAsync("/flow/design");
            Assert.Contains("/flow/GooFlow.js", page);
            Assert.Contains("/js/contact.js", page);
            var id = await Save(client, Flow("采购流程", "buy", Start, ("node", "sid_a", "3", "all"), End));
            // Saving again by code updates the same scheme.
            Assert.Equal(id, await Save(client, Flow("采购审批", "buy", Start, ("node", "sid_a,sid_b", "0", "one"), End)));
            // The scheme is loaded by code alone, without an id.
            var byCode = JObject.Parse(await client.GetStringAsync("/flow/design?do=get&code=buy"));
            Assert.Equal(id, (string)byCode["id"]);
            // The staff comes from the second save, which shows the update replaced the content.
            Assert.Equal("sid_a,sid_b", (string)JObject.Parse((string)byCode["content"])["nodes"]["f_node_1"]["staff"]);
            Assert.Equal("采购审批", (string)JObject.Parse(await client.GetStringAsync("/flow/design?do=get&id=" + id))["title"]);
            // Asking with neither id nor code gets a message instead of a scheme.
            Assert.Equal("请指定id或code", (string)JObject.Parse(await client.GetStringAsync("/flow/design?do=get"))["message"]);
            // Check() refusals: no start node, no end node, fork and join counts that differ.
            foreach (var (flow, message) in new[] {
                (Flow("x", "", ("node", "u1", "3", "all"), End), "流程必须有开始节点"),
                (Flow("x", "", Start, ("node", "u1", "3", "all")), "流程必须有结束节点"),
                (Flow("x", "", Start, ("fork", null, null, null), ("node", "u1", "3", "all"), End), "分支/合并节点数量必须一致") })
            {
                var res = await AppFixture.Post(client, "/flow/design?do=save", flow);
                Assert.False((bool)res["success"]);
                Assert.Equal(message, (string)res["message"]);
            }
            // Refused saves store nothing; only the single "buy" scheme exists for this tenant.
            Assert.Equal(1, new MyContext().FlowScheme.Count(a => a.wkey == "t8flow002"));
        }

        [Fact]
        public async Task DesignerLibrariesAndStaffPickerLoad()
        {
            var client = await app.Admin("flowlib.test", "t8flow005");
            Assert.Contains("$.createGooFlow", await client.GetStringAsync("/flow/GooFlow.js"));
            Assert.Contains(".GooFlow", await client.GetStringAsync("/flow/GooFlow.css"));
            Assert.Contains("GooFunc", await client.GetStringAsync("/flow/GooFunc.js"));
            Assert.Contains("jQuery", await client.GetStringAsync("/js/jquery.min.js"));
            Assert.Contains("ding-contact", await client.GetStringAsync("/js/contact.js"));
            // Seeds one active department and one active account in this tenant for the picker to
            // list.
            using (var db = new MyContext())
            {
                db.Organ.Add(new Organ { key = Guid.NewGuid().ToString(), wkey = "t8flow005", id = "0101", name = "研发部", parent = "", state = 1 });
                db.Account.Add(new Account { id = Guid.NewGuid().ToString(), wkey = "t8flow005", sid = "s8dev01", name = "王五", account = "wangwu", department = "0101", state = 1 });
                db.SaveChanges();
            }
            // The picker's department tree, then the staff of one department and of the root, as {value: "sid_…", label}.
            var tree = JObject.Parse(await client.GetStringAsync("/ajax/contact?do=tree"));
            // The tree's root has value "1", and the seeded department is its first child.
            Assert.Equal("1", (string)tree["depts"][0]["value"]);
            Assert.Equal("研发部", (string)tree["depts"][0]["children"][0]["label"]);
            var dept = JObject.Parse(await client.GetStringAsync("/ajax/contact?dept=0101"));
            // The account's sid is prefixed with "sid_" in the value; the test compares
            // value:label pairs.
            Assert.Equal(new[] { "sid_s8dev01:王五" }, dept["depts"].Select(u => u["value"] + ":" + u["label"]).ToArray());
            // depts=1 asks for the root department's staff.
            var root = JObject.Parse(await client.GetStringAsync("/ajax/contact?depts=1"));
            Assert.NotEmpty(root["depts"][0]["children"]);
            Assert.All(root["depts"][0]["children"], u => Assert.StartsWith("sid_", (string)u["value"]));
        }

        [Fact]
        public async Task InstanceRunsThroughSingleAndCountersignNodesToTheEnd()
        {
            var client = await app.Admin("flowrun.test", "t8flow003");
            // The nodes are start f_node_0, u1 f_node_1, "all" countersign u2,u3 f_node_2, "one"
            // countersign u4,u5 f_node_3, and end f_node_4.
            var scheme = await Save(client, Flow("审批", "run", Start, ("node", "u1", "3", "all"), ("node", "u2,u3", "3", "all"), ("node", "u4,u5", "3", "one"), End));
            var id = Create(scheme, "t8flow003", "boss");
            var fi = Get(id);
            // A new instance sits on the first real node with the start as its previous node and
            // finish 0.
            Assert.Equal(("f_node_0", "f_node_1", "u1", 0), (fi.previous_id, fi.activity_id, fi.activity_uidlist, fi.finish));
            // The notice callback gets this instance's id.
            string noticed = null;
            // An empty return means the approval was accepted.
            Assert.Equal("", Act(id, f => f.NodeVerify("u1", "同意", "甲", n => noticed = n)));
            Assert.Equal(id, noticed);
            Assert.Equal(("f_node_2", "u2,u3"), (Get(id).activity_id, Get(id).activity_uidlist));
            // Only the first waiting handler may act.
            Assert.Equal("您并非此流程当前执行人，无权操作", Act(id, f => f.NodeVerify("u3", "", "")));
            Assert.Equal("", Act(id, f => f.NodeVerify("u2", "", "")));
            fi = Get(id);
            // After u2, the instance stays on f_node_2 with only u3 waiting, and the node's
            // confluence_ok in the stored scheme content counts 1.
            Assert.Equal(("f_node_2", "u3"), (fi.activity_id, fi.activity_uidlist));
            Assert.Equal(1, (int)JObject.Parse(fi.scheme_content)["nodes"]["f_node_2"]["confluence_ok"]);
            Assert.Equal("", Act(id, f => f.NodeVerify("u3", "", "")));
            // Once the last "all" handler approves, the instance moves to the next node.
            Assert.Equal(("f_node_3", "u4,u5"), (Get(id).activity_id, Get(id).activity_uidlist));
            // "one": the first approval moves on, to the end.
            Assert.Equal("", Act(id, f => f.NodeVerify("u4", "", "")));
            fi = Get(id);
            // The instance is finished with 2, and previous_uidlist wraps every handler who acted
            // in commas.
            Assert.Equal(("f_node_4", "", 2, ",u1,u2,u3,u4,", "审批通过"), (fi.activity_id, fi.activity_uidlist, fi.finish, fi.previous_uidlist, fi.GetStatus()));
            // Each row reads from>to:state,finish,notice_type,notice_userid. The first row has an
            // empty target and state -1. The final row has finish 1 and notifies the creator with
            // type 3, while the others notify the next handler with type 1.
            Assert.Equal(new[] { "f_node_1>:-1,0,0,u1", "f_node_1>f_node_2:0,0,1,u2", "f_node_2>f_node_2:0,0,1,u3", "f_node_2>f_node_3:0,0,1,u4", "f_node_3>f_node_4:0,1,3,boss" }, Rows(id));
            Assert.Equal("您并非此流程当前执行人，无权操作", Act(id, f => f.NodeVerify("u5", "", "")));
            // The creator cannot cancel a finished instance.
            Assert.Equal("操作失败，禁止撤销已处理完成的记录", Act(id, f => f.NodeCancel("boss")));
            // start > u1 > fork > (a1 | countersign b1,b2) > join > u6 > end: the fork's handlers each approve, then past the join.
            var forked = Flow("分支", "fork", Start, ("node", "u1", "3", "all"), ("fork", null, null, null), ("node", "a1", "3", "all"), ("node", "b1,b2", "3", "one"), ("join", null, null, null), ("node", "u6", "3", "all"), End);
            // f_line_4 is rewired to start at the fork, so the fork leads to both a1 (f_node_3)
            // and b1,b2 (f_node_4). f_line_8 then joins a1 to the join node f_node_5.
            forked["lines"]["f_line_4"]["from"] = "f_node_2";
            forked["lines"]["f_line_8"] = JObject.FromObject(new { type = "sl", from = "f_node_3", to = "f_node_5", name = "", dash = false });
            id = Create(await Save(client, forked), "t8flow003", "boss");
            Act(id, f => f.NodeVerify("u1", "", ""));
            // While on the fork, the handlers of both branches wait together in one list.
            Assert.Equal(("f_node_2", "a1,b1,b2"), (Get(id).activity_id, Get(id).activity_uidlist));
            Act(id, f => f.NodeVerify("a1", "", ""));
            Act(id, f => f.NodeVerify("b1", "", ""));
            // After a1 and b1 act, b2 still has to act.
            Assert.Equal(("f_node_2", "b2"), (Get(id).activity_id, Get(id).activity_uidlist));
            Assert.Equal("", Act(id, f => f.NodeVerify("b2", "", "")));
            // After b2 acts, the instance passes the join and arrives at u6's node with finish 0.
            Assert.Equal(("f_node_6", "u6", 0), (Get(id).activity_id, Get(id).activity_uidlist, Get(id).finish));
            Assert.Equal("", Act(id, f => f.NodeVerify("u6", "", "")));
            Assert.Equal(("f_node_7", 2, ",u1,a1,b1,b2,u6,"), (Get(id).activity_id, Get(id).finish, Get(id).previous_uidlist));
        }

        [Fact]
        public async Task RejectFollowsTheNodesSettingAndCancelIsTheCreators()
        {
            var client = await app.Admin("flowreject.test", "t8flow004");
            // The first two real nodes send a refusal back a step (reject "0"), and the third
            // refuses outright (reject "3").
            var prev = await Save(client, Flow("驳回", "back", Start, ("node", "u1", "0", "all"), ("node", "u2", "0", "all"), ("node", "u3,u4", "3", "one"), End));
            // reject 0: back to the previous step; then a countersign "one" node refused by every handler ends refused (3).
            var id = Create(prev, "t8flow004", "boss");
            Act(id, f => f.NodeVerify("u1", "", ""));
            // u2's rejection sends the instance back to f_node_1 with finish 1.
            Assert.Equal("", Act(id, f => f.NodeReject("u2", "退回", "")));
            var fi = Get(id);
            Assert.Equal(("f_node_2", "f_node_1", "u1", 1, "驳回复审"), (fi.previous_id, fi.activity_id, fi.activity_uidlist, fi.finish, fi.GetStatus()));
            Act(id, f => f.NodeVerify("u1", "", ""));
            Act(id, f => f.NodeVerify("u2", "", ""));
            Assert.Equal(("f_node_3", "u3,u4", 0), (Get(id).activity_id, Get(id).activity_uidlist, Get(id).finish));
            // One refusal on the "one" node leaves u4 waiting with finish 0.
            Assert.Equal("", Act(id, f => f.NodeReject("u3", "", "")));
            Assert.Equal(("u4", 0), (Get(id).activity_uidlist, Get(id).finish));
            // Once every handler has refused, finish becomes 3.
            Assert.Equal("", Act(id, f => f.NodeReject("u4", "", "")));
            Assert.Equal(3, Get(id).finish);
            // The f_node_1>f_node_2 row appears twice because u1 approved twice, before and after
            // the rejection.
            Assert.Equal(new[] { "f_node_1>:-1,0,0,u1", "f_node_1>f_node_2:0,0,1,u2", "f_node_1>f_node_2:0,0,1,u2", "f_node_2>f_node_1:1,0,2,boss", "f_node_2>f_node_3:0,0,1,u3", "f_node_3>:2,1,2,boss", "f_node_3>f_node_3:1,0,1,u4" }, Rows(id));
            Assert.Equal("此流程已终止，不可审核", Act(id, f => f.NodeVerify("u4", "", "")));
            Assert.Equal("此流程已终止，不可驳回", Act(id, f => f.NodeReject("u4", "", "")));
            Assert.Equal("操作失败，禁止撤销已处理完成的记录", Act(id, f => f.NodeCancel("boss")));
            // reject 0 on the first step (its previous node is the start): back to the start, finish 1; then cancelled by the creator only.
            id = Create(prev, "t8flow004", "boss");
            Assert.Equal("", Act(id, f => f.NodeReject("u1", "", "")));
            Assert.Equal(("f_node_1", "u1", 1), (Get(id).activity_id, Get(id).activity_uidlist, Get(id).finish));
            // Index 1 is the second row in ordinal sort order.
            Assert.Equal("f_node_1>:2,1,2,boss", Rows(id)[1]);
            // Only the creator may cancel the instance.
            Assert.Equal("操作失败，您只能撤销自己发起的流程", Act(id, f => f.NodeCancel("u1")));
            Assert.Equal("", Act(id, f => f.NodeCancel("boss")));
            // A cancel sets state 2 instead of changing finish.
            Assert.Equal((2, "已撤销"), (Get(id).state, Get(id).GetStatus()));
            // reject 1: back to the start and terminated (4); reject 3: refused (3).
            var stop = await Save(client, Flow("终止", "stop", Start, ("node", "u1", "1", "all"), ("node", "u2", "3", "all"), End));
            id = Create(stop, "t8flow004", "boss");
            // With reject "1", u1's rejection ends the instance with finish 4.
            Assert.Equal("", Act(id, f => f.NodeReject("u1", "", "")));
            Assert.Equal((4, "驳回终止"), (Get(id).finish, Get(id).GetStatus()));
            Assert.Equal("此流程已终止，不可审核", Act(id, f => f.NodeVerify("u1", "", "")));
            id = Create(stop, "t8flow004", "boss");
            Act(id, f => f.NodeVerify("u1", "", ""));
            // With reject "3", u2's rejection ends the instance with finish 3.
            Assert.Equal("", Act(id, f => f.NodeReject("u2", "", "")));
            Assert.Equal((3, "审批被拒"), (Get(id).finish, Get(id).GetStatus()));
            // A countersign node with reject 0 right after the start: a refusal sends it back for review (1), as a single handler's does.
            id = Create(await Save(client, Flow("会签退回", "sign", Start, ("node", "u1,u2", "0", "all"), End)), "t8flow004", "boss");
            Assert.Equal("", Act(id, f => f.NodeReject("u1", "", "")));
            Assert.Equal((1, "驳回复审"), (Get(id).finish, Get(id).GetStatus()));
        }

        [Fact]
        public void LineConditionsCompareTextAndNumbers()
        {
            // "!=" and "=" compare the text (a text field too), ">" the numbers; every condition must hold.
            var line = new Welnonex.Flow.FlowLine { Compares = new() { new() { Operation = "!=", FieldName = "days", Value = "3" }, new() { Operation = "=", FieldName = "type", Value = "年假" }, new() { Operation = ">", FieldName = "days", Value = "2" } } };
            // With days 5 and the matching type: 5 differs from 3, the type matches, and 5 > 2, so
            // the line passes.
            Assert.True(line.Compare(JObject.FromObject(new { days = 5, type = "年假" })));
            // With days 3, the "!=" condition fails, so the whole line fails.
            Assert.False(line.Compare(JObject.FromObject(new { days = 3, type = "年假" })));
            // The type differs, so the "=" condition fails.
            Assert.False(line.Compare(JObject.FromObject(new { days = 5, type = "病假" })));
            // A line as the designer saves it, with no conditions, passes.
            Assert.True(new Welnonex.Flow.FlowLine().Compare(new JObject()));
        }
    }
}
