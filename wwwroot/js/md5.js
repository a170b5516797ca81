// hex_md5 for pages that load /js/md5.js: blueimp-md5 (md5) is loaded by the layout
window.hex_md5 = function (s) { return md5(s); };
