// Stand-in for DingTalk's browser JS API (`dd`), served at /stubs/dd.js: outside the DingTalk client there is no
// signed-in DingTalk user, so requestAuthCode hands over the one-time sign-in code given in the `ddcode` query
// parameter, or typed in by the user (the server checks it against the stub directory). Without a corpId it
// fails, as the real API does; navigation.close closes the window.
window.dd = {
    ready: function (fn) { fn(); },
    runtime: {
        permission: {
            requestAuthCode: function (opt) {
                if (!opt.corpId) {
                    return opt.onFail && opt.onFail({ errorCode: '3', errorMessage: 'corpId无效' });
                }
                var code = new URLSearchParams(location.search).get('ddcode') || window.prompt('钉钉免登授权码');
                return code ? opt.onSuccess({ code: code }) : opt.onFail && opt.onFail({ errorCode: '-1', errorMessage: '用户取消' });
            }
        }
    },
    biz: { navigation: { close: function () { window.close(); } } }
};
