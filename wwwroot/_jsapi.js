// 应用内接口（/jsapi.js）：集成应用的页面引用本脚本，经门户域名下的隐藏页面（/jsapi?do=…）调用控制台
// ehost 由服务端替换为门户域名
var ehost = '';
var jsapi = {
    // 以隐藏 iframe 打开 //ehost/jsapi?do=method&…，页面载入后移除
    call: function (method, params) {
        var q = 'do=' + method;
        for (var k in params || {}) {
            q += '&' + k + '=' + encodeURIComponent(params[k] == null ? '' : params[k]);
        }
        var frame = document.createElement('iframe');
        frame.style.display = 'none';
        frame.onload = function () { setTimeout(function () { frame.parentNode && frame.parentNode.removeChild(frame); }, 100); };
        frame.src = location.protocol + '//' + ehost + '/jsapi?' + q;
        document.body.appendChild(frame);
    },
    // 向门户顶层窗口发送消息
    post: function (data) {
        this.call('post', { data: typeof data === 'string' ? data : JSON.stringify(data) });
    },
    // 在控制台中打开标签页（服务端对 url 再解码一次）
    open: function (url, name) {
        this.call('open', { url: encodeURIComponent(url), name: name });
    },
    // 返回名为 name 的标签页
    back: function (name) {
        this.call('back', { name: name });
    },
    // 关闭名为 name 的标签页
    close: function (name) {
        this.call('close', { name: name });
    },
    // 门户重新登录
    tologin: function () {
        this.call('tologin');
    }
};
