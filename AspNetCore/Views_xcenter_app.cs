#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    
    #nullable restore
    #line 1 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 2 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 3 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 4 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 5 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 6 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 7 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 8 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    using System.Security.Cryptography;
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 9 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 10 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    using System.Runtime.CompilerServices;
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 11 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 12 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    using System.Runtime.InteropServices.ComTypes;
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 13 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 14 "E:\米安斯软件\00_综合应用\10_virualx_console\source\prirovia.Views\Views\_ViewImports.cshtml"
    using Newtonsoft.Json;
    
    #line default
    #line hidden
    #nullable disable
    /// <summary>
    /// The checksum belongs to /Views/xcenter/app.cshtml, so editing that file without regenerating
    /// leaves this class stale.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"f75ea363e3520679af118fffb58803a8e72b3a1a", @"/Views/xcenter/app.cshtml")]
    public class Views_xcenter_app : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Warning 1998 is off because the body writes synchronously and never awaits.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<script type=\"text/javascript\">");
            // A null or empty NoHttps embeds the app directly. Any other value makes HTTPS pages
            // ask before opening the app in a new window.
            if (string.IsNullOrEmpty(ViewBag.NoHttps))
            {
                WriteLiteral("\r\n    document.write(\'<iframe");
                BeginWriteAttribute("src", " src=\"", 110, "\"", 141, 1);
                // Uses the same double encoding as ScriptAttributeValue. The numbers are positions
                // in the .cshtml source and must stay in step with it.
                WriteAttributeValue("", 116, Html.Raw(ScriptAttributeValue((object)ViewBag.AppUrl)), 116, 25, false);
                EndWriteAttribute();
                WriteLiteral(" frameborder=\"0\" scrolling=\"auto\" style=\"width:100%;height:100%;overflow:auto;\"></iframe>\');\r\n");
            }
            else
            {
                // Over plain HTTP the else branch below still embeds the iframe. Declining the
                // prompt sends the user back one page.
                WriteLiteral("\r\n    if (location.protocol == \'https:\' || location.protocol == \'https\') {\r\n        Vue.prototype.$confirm(\'当前应用不支持HTTPS访问，如需继续操作请在新窗口中访问!!\', \'风险提示\', {\r\n            confirmButtonText: \'继续访问\',\r\n            cancelButtonText: \'放弃\',\r\n            type: \'warning\'\r\n        }).then(() => {\r\n            window.open(\'");
                // Html.Raw stops Razor from HTML-encoding the already encoded text again, since
                // the script would pass those entities through literally. A NoHttps of "back"
                // opens BackUrl; any other value is itself the URL to open.
                Write(Html.Raw(ScriptStringValue((object)(ViewBag.NoHttps == "back" ? ViewBag.BackUrl : ViewBag.NoHttps))));
                WriteLiteral("\');\r\n        }).catch(() => {\r\n            Vue.prototype.$message({ type: \'info\', message: \'操作已取消，即将返回到上一个页面\' });\r\n            history.back();\r\n        });\r\n    } else {\r\n        document.write(\'<iframe");
                BeginWriteAttribute("src", " src=\"", 792, "\"", 823, 1);
                WriteAttributeValue("", 798, Html.Raw(ScriptAttributeValue((object)ViewBag.AppUrl)), 798, 25, false);
                EndWriteAttribute();
                WriteLiteral(" frameborder=\"0\" scrolling=\"auto\" style=\"width:100%;height:100%;overflow:auto;\"></iframe>\');\r\n    }\r\n");
            }
            WriteLiteral("</script>\r\n");
        }
        #pragma warning restore 1998
        private static string ScriptStringValue(object value)
        {
            // A null value becomes an empty string rather than reaching the encoder.
            return global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(global::System.Convert.ToString(value) ?? string.Empty);
        }
        private static string ScriptAttributeValue(object value)
        {
            return ScriptStringValue(global::System.Text.Encodings.Web.HtmlEncoder.Default.Encode(global::System.Convert.ToString(value) ?? string.Empty));
        }
        /// <summary>
        /// The Razor page activator sets this when the page is created; the private setter keeps
        /// views from replacing it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
