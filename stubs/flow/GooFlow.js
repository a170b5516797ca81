// Stand-in for GooFlow, the flow designer library (served by no package registry), with only the members
// /flow/design calls: $.createGooFlow(el, options) returning a panel with exportData, loadData, clearData,
// setTitle, reinitSize, setNodeRemarks and the handlers the page sets (onItemFocus, onItemRightClick,
// onBtnBackClick, onBtnNewClick, onRenameClick, onFreshClick, onBtnSaveClick).
// It holds the flow data it loads and exports: { title, nodes: { id: { name, type, left, top, width, height, alt, ... } },
// lines: { id: { type: "sl", from, to, name, dash } }, areas, initNum }. A tool button adds a node of its type;
// with the line tool ("direct") a click on one node then on another adds a line; nodes are dragged to move;
// a click focuses a node or line (onItemFocus) and the Delete key removes the focused one.
(function ($) {
    $.createGooFlow = function ($el, opts) {
        var pid = $el.attr('id'), remarks = {}, focus = '', from = '', tool = 'cursor', drag = null;
        var data = { title: 'newFlow_1', nodes: {}, lines: {}, areas: {}, initNum: 1 };
        var $head = $('<div class="GooFlow_head"><label></label></div>'), $tool = $('<div class="GooFlow_tool"></div>');
        var $work = $('<div class="GooFlow_work"><svg class="GooFlow_lines"></svg></div>');
        var heads = { rename: ['重命名', 'onRenameClick'], new: ['新建', 'onBtnNewClick'], reload: ['刷新', 'onFreshClick'], back: ['返回', 'onBtnBackClick'], save: ['保存', 'onBtnSaveClick'] };
        var flow = {
            exportData: function () { return JSON.parse(JSON.stringify(data)); },
            loadData: function (d) { data = $.extend({ title: data.title, nodes: {}, lines: {}, areas: {}, initNum: 1 }, d); draw(); },
            clearData: function () { data = { title: data.title, nodes: {}, lines: {}, areas: {}, initNum: 1 }; focus = from = ''; draw(); },
            setTitle: function (title) { data.title = title; draw(); },
            reinitSize: function (width, height) { $el.css({ width: width, height: height }); },
            setNodeRemarks: function (r) { remarks = r; tools(); }
        };
        function call(name, a, b) { return typeof flow[name] == 'function' && flow[name](a, b); }
        function tools() {
            $tool.empty();
            $.each(['cursor', 'direct'].concat(opts.toolBtns || []), function (i, type) {
                $('<button type="button"></button>').text(remarks[type.split(' ')[0]] || type).toggleClass('on', type == tool).appendTo($tool).on('click', function () {
                    if (type == 'cursor' || type == 'direct') {
                        tool = type;
                        from = '';
                        tools();
                        return draw();
                    }
                    var n = data.initNum++, round = type.indexOf('round') >= 0;
                    data.nodes[pid + '_node_' + n] = { name: (remarks[type.split(' ')[0]] || type) + '_' + n, left: 20 + (n - 1) % 6 * 130, top: 20 + Math.floor((n - 1) / 6) * 90, type: type, width: round ? 32 : 104, height: round ? 32 : 28, alt: true };
                    draw();
                });
            });
        }
        // 连线画到目标节点边框上：从节点中心朝另一节点中心方向，截到框边
        function edge(n, m) {
            var cx = n.left + n.width / 2, cy = n.top + n.height / 2, dx = m.left + m.width / 2 - cx, dy = m.top + m.height / 2 - cy;
            var k = Math.min(n.width / 2 / (Math.abs(dx) || 1e-6), n.height / 2 / (Math.abs(dy) || 1e-6), 1);
            return [cx + dx * k, cy + dy * k];
        }
        function draw() {
            $head.find('label').text(data.title);
            $work.find('.GooFlow_item').remove();
            var svg = '<defs><marker id="' + pid + '_arrow" viewBox="0 0 10 10" refX="10" refY="5" markerWidth="5" markerHeight="5" orient="auto"><path d="M0,0L10,5L0,10z"/></marker></defs>';
            $.each(data.lines, function (id, l) {
                var a = data.nodes[l.from], b = data.nodes[l.to];
                if (a && b) {
                    var p = edge(a, b), q = edge(b, a);
                    svg += '<line data-id="' + id + '" class="' + (id == focus ? 'focus' : '') + '" x1="' + p[0] + '" y1="' + p[1] + '" x2="' + q[0] + '" y2="' + q[1] + '"' + (l.dash ? ' stroke-dasharray="5,4"' : '') + ' marker-end="url(#' + pid + '_arrow)"/>';
                }
            });
            $work.find('svg').html(svg);
            $.each(data.nodes, function (id, n) {
                $('<div class="GooFlow_item"><div class="span"></div></div>').attr('data-id', id).addClass(n.type.indexOf('round') >= 0 ? 'item_round item_mix' : 'item_' + n.type)
                    .toggleClass('item_focus', id == focus).toggleClass('item_from', id == from)
                    .css({ left: n.left, top: n.top, width: n.width, height: n.height }).appendTo($work).find('.span').text(n.name);
            });
        }
        function select(id, type) {
            focus = id;
            draw();
            call('onItemFocus', id, type);
        }
        $work.on('mousedown', '.GooFlow_item', function (e) {
            var id = $(this).attr('data-id');
            drag = { id: id, x: e.pageX, y: e.pageY, left: data.nodes[id].left, top: data.nodes[id].top, moved: false };
            e.preventDefault();
        }).on('click', 'line', function () {
            select($(this).attr('data-id'), 'line');
        }).on('contextmenu', '.GooFlow_item, line', function (e) {
            e.preventDefault();
            call('onItemRightClick', $(this).attr('data-id'), this.tagName == 'line' ? 'line' : 'node');
        });
        $(document).on('mousemove', function (e) {
            if (drag && tool == 'cursor' && (drag.moved || Math.abs(e.pageX - drag.x) + Math.abs(e.pageY - drag.y) > 3)) {
                drag.moved = true;
                data.nodes[drag.id].left = Math.max(0, Math.round(drag.left + e.pageX - drag.x));
                data.nodes[drag.id].top = Math.max(0, Math.round(drag.top + e.pageY - drag.y));
                draw();
            }
        }).on('mouseup', function () {
            var d = drag;
            drag = null;
            if (!d || d.moved) {
                return;
            }
            if (tool != 'direct') {
                return select(d.id, 'node');
            }
            if (from && from != d.id) {
                data.lines[pid + '_line_' + data.initNum++] = { type: 'sl', from: from, to: d.id, name: '', dash: false };
                from = '';
            } else {
                from = d.id;
            }
            draw();
        }).on('keydown', function (e) {
            if (e.key != 'Delete' || !focus || $(e.target).is('input, textarea')) {
                return;
            }
            delete data.nodes[focus];
            delete data.lines[focus];
            $.each(data.lines, function (id, l) {
                if (l.from == focus || l.to == focus) {
                    delete data.lines[id];
                }
            });
            focus = '';
            draw();
        });
        $el.addClass('GooFlow').empty().append(opts.haveHead ? $head : null, opts.haveTool ? $tool : null, $work);
        $.each(opts.headBtns || [], function (i, b) {
            $('<button type="button"></button>').text(heads[b] ? heads[b][0] : b).appendTo($head).on('click', function () { heads[b] && call(heads[b][1]); });
        });
        if (!opts.headLabel) {
            $head.find('label').hide();
        }
        flow.reinitSize(opts.width, opts.height);
        tools();
        draw();
        return flow;
    };
})(jQuery);
