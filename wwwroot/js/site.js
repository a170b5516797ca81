// 页面公共对象与方法（布局页加载）：分页数据、JSON 请求、控制台标签页操作

// 分页数据：页面在 data() 中返回并追加自己的字段
var ds = { key: '', page: 1, size: 15, total: 0, rows: [], message: '' };
var emptyPager = { key: '', page: 1, size: 15, total: 0, rows: [], message: '' };

// 请求返回解析后的 JSON；网络或解析失败时返回 { success: false, message }
function request(url, init) {
    init.credentials = 'same-origin';
    return fetch(url, init).then(function (res) {
        if (res.redirected && new URL(res.url).pathname === '/login') {
            top.location.href = '/login';
        }
        return res.json().catch(function () { return { success: false, message: '请求失败（' + res.status + '）' }; });
    }, function () {
        return { success: false, message: '网络连接失败，请稍后重试' };
    });
}

// POST：以 JSON 提交数据
function post(url, data) {
    return request(url, { method: 'POST', headers: { 'Content-Type': 'application/json' }, body: JSON.stringify(data || {}) });
}

// GET：参数追加到查询字符串
function get(url, params) {
    var q = new URLSearchParams();
    for (var k in params || {}) {
        if (params[k] !== undefined && params[k] !== null) q.append(k, params[k]);
    }
    var s = q.toString();
    return request(s ? url + (url.indexOf('?') < 0 ? '?' : '&') + s : url, { method: 'GET' });
}

var asyncPost = post;
var asyncGet = get;

// 在控制台（顶层窗口）中打开标签页，无控制台时直接跳转
function openTab(url, title) {
    try {
        if (top !== window && typeof top.openTab === 'function') return top.openTab(url, title);
    } catch (e) { }
    location.href = url;
}

// 返回控制台中名为 title 的标签页
function backTab(title) {
    try {
        if (top !== window && typeof top.activeTab === 'function') return top.activeTab(title);
    } catch (e) { }
    history.back();
}

// 控制台页关闭标签页（/jsapi?do=close 调用）
function closeTab(name) {
    if (window.app && typeof app.closeTab === 'function') app.closeTab(name);
}

// 重新加载控制台（菜单、标签名称）
function Reload() {
    top.location.reload();
}

function hex_md5(s) { return md5(s); }
