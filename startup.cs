/*
 * Configures the ASP.NET Core pipeline: services for Razor pages, CORS and the route transformer,
 * then static file providers, error handling and one catch-all dynamic route. Any request that no
 * static file answers is matched against up to five optional path segments. CustomTransformer
 * turns the first two segments, app and root, into a controller and action. The static providers
 * are registered before routing, so an existing file wins over an action of the same name.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Welnonex.Log;
using Microsoft.Extensions.FileProviders;

public class Startup
{
    public void ConfigureServices(IServiceCollection services)
	{
		services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(opt =>
		{
			//全局运行同步读取Request.body、这个是为了让旧easyui的json.stringify能跑起来-_- 
			opt.AllowSynchronousIO = true;
		});
		// Registered as a singleton because MapDynamicControllerRoute resolves the transformer
		// from the service container.
		services.AddSingleton<CustomTransformer>();
		services.AddCors();
		services.AddRazorPages().AddRazorRuntimeCompilation();
	}

	//定义根下支持的任意方法
	private static string[] root_methods = new string[10] { "jsapi", "jsapi.js", "menu", "error", "login", "logout", "idmark", "upload", "console", "transfer" };
	//定义根下支持的控制器
	private static string[] root_types = new string[11] { "api", "auth", "ajax", "flow", "work", "system", "install", "prirovia", "draw", "xchange", "qrscan" };
	/// <summary>
	/// Actions of the api controller reachable as /app/{name}; a name missing here opens
	/// prirovia/app instead.
	/// </summary>
	private static string[] apis_methods = new string[20] { "log", "check", "enroll", "permission", "permission_list", "permissionorgan", "wsession", "getaccount", "setting", "getlabel", "getenum", "getenumlist", "setorgan", "getorgan", "getorganname", "getorganids", "getorganlist", "getorgantree", "wxpush", "wxtoken" };
	//请求时的参数{root}替换处理类
	public class CustomTransformer : DynamicRouteValueTransformer
	{
		/// <summary>
		/// Checks are tried in order, and the first match sets both values: no app, app equal to
		/// app, the ajax/area pair, the two OAuth providers, a listed controller, then prirovia
		/// actions. Both segments are lowercased first, so /System/List becomes controller system,
		/// action list.
		/// </summary>
		public override ValueTask<RouteValueDictionary> TransformAsync(HttpContext ctx, RouteValueDictionary values)
		{
			var app = values.ContainsKey("app") ? values["app"].ToString().ToLower() : "";
			var root = values.ContainsKey("root") ? values["root"].ToString().ToLower() : "";
			if (string.IsNullOrEmpty(app))
			{
                // An empty path opens the prirovia index page.
                values.Add("controller", "prirovia");
                values.Add("action", "index");
            }
			else if(app== "app")
			{
                // Under /app, only names listed in apis_methods reach the api controller; any
                // other second segment opens prirovia/app.
                if (apis_methods.Contains(root))
                {
                    values.Add("controller", "api");
                    values.Add("action", root);
                }
                else
				{
                    values.Add("controller", "prirovia");
                    values.Add("action", "app");
                }
			}
			else if (app == "ajax" && root == "area")
			{
                values.Add("controller", "ajaxPublic");
                values.Add("action", "areaAjax");
            }
			else if (app == "dingtalk" || app == "wxwork")
			{
                // Both providers share one OAuth action, whatever root is.
                values.Add("controller", "oauth");
                values.Add("action", "auth2");
            }
			else if (root_types.Contains(app))
            {
                values.Add("controller", app);
                // A bare controller name falls back to index, so /flow maps to flow/index.
                values.Add("action", string.IsNullOrEmpty(root) ? "index" : root);
            }
            else
			{
                values.Add("controller", "prirovia");
                // A dot after the first character, or a name in root_methods, becomes an prirovia
                // action; anything else falls back to prirovia/app.
                if ((app.IndexOf('.') > 0) || root_methods.Contains(app))
				{
					// Both jsapi forms share one action, and a name containing .txt, such as
					// abc.txt, maps to verify. Any other dotted name, like a.js, or a listed name,
					// like logout, is passed as the action itself, while .env has its dot first
					// and gets prirovia/app.
					if(app == "jsapi" || app == "jsapi.js")
					{
                        values.Add("action", "jsapi");
                    }
					else if (app.Contains(".txt"))
					{
						//微信企业认证
                        values.Add("action", "verify");
                    }
					else
					{
						values.Add("action", app);
					}
                }
				else
				{
                    values.Add("action", "app");
                }
            }
            return new ValueTask<RouteValueDictionary>(values);
        }
    }

	public void Configure(IApplicationBuilder app)
	{
		//设置静态资源模块优先级，确保上传目录下的文件（如test.txt）优先于action=txt
		{
			// Registered only if the folder exists at start-up (Program.Main creates it).
			if (Directory.Exists(Welnonex.IO.PathTool.Map("/upload")))
			{
                app.UseStaticFiles(new StaticFileOptions
                {
                    FileProvider = new PhysicalFileProvider(Welnonex.IO.PathTool.Map("/upload")),
                    RequestPath = new PathString("")
                });
            }
        }
        // 流程设计页的库：GooFlow 替身（stubs/flow）与 /js/jquery.min.js（npm 的 jquery）
        if (Directory.Exists(Welnonex.IO.PathTool.Map("stubs/flow"))) app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Welnonex.IO.PathTool.Map("stubs/flow")), RequestPath = "/flow" });
        if (Directory.Exists(Welnonex.IO.PathTool.Map("node_modules/jquery/dist"))) app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Welnonex.IO.PathTool.Map("node_modules/jquery/dist")), RequestPath = "/js" });

        // Wraps the middleware registered after it: CORS, the default static files and routing.
        app.UseMiddleware<Welnonex.Middleware.ErrorHandling>();
        
		//允许跨域访问.  
		app.UseCors(builder => builder.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()).UseStaticFiles(new StaticFileOptions()
		{
			OnPrepareResponse = ctx =>
			{
				// The header is added only to responses from the default static file provider; the
				// other providers above and below do not set it.
				ctx.Context.Response.Headers.Append("Access-Control-Allow-Origin", "*");
			}
		});
		if (Directory.Exists(Welnonex.IO.PathTool.Map("node_modules"))) app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Welnonex.IO.PathTool.Map("node_modules")), RequestPath = "/lib" });
		// 浏览器端外部服务的替身脚本（stubs/js），如钉钉 dd 接口
		if (Directory.Exists(Welnonex.IO.PathTool.Map("stubs", "js"))) app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Welnonex.IO.PathTool.Map("stubs", "js")), RequestPath = "/stubs" });
		app.UseRouting().UseEndpoints(endpoints =>
		{
			// The one route: all five segments are optional, so / and /a/b/c/d/e both reach
			// CustomTransformer; segments past root stay in the route values for the action.
			endpoints.MapDynamicControllerRoute<CustomTransformer>("{app?}/{root?}/{child?}/{page?}/{leaf?}");
        });
	}
}
