// vue-qriously for pages that load /js/vue-qriously.js: the package is served from node_modules at /lib
document.write('<script src="/lib/vue-qriously/dist/vue-qriously.js"><\/script>');
