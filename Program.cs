/*
 * Starts the web host. Unless the process is a microservice node, Main first creates the assets
 * and upload folders and migrates the database schema. It then builds and runs the Kestrel host. A
 * failure in migration or folder setup is logged or printed, and the host starts anyway.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Pomelo.EntityFrameworkCore.MySql.Storage.Internal;
using System;
using System.IO;
using Welnonex;
using Welnonex.Log;

public class Program
{
	public static string WebAssets = "";
	public static void Main(string[] args)
	{
		try
		{
            //激活默认配置参数
            var mustCheck = Welnonex.DbConnectInfo.WLN_CONNSTR.IsNullOrEmpty();

            WebAssets = Welnonex.IO.PathTool.Map("assets");
            // Microservice nodes skip creating the assets and upload folders and migrating the schema.
            if (!Utility.MicroservicesNode)
            {
                //创建资源目录
                if (!Directory.Exists(WebAssets))
                {
                    Directory.CreateDirectory(WebAssets);
                }
                Directory.CreateDirectory(Welnonex.IO.PathTool.Map("/upload"));
                try
                {
					using (var db = new Models.MyContext())
					{
						Loger.Info("Database migrate start.");
					    db.Database.Migrate();
					}
				}
				catch (Exception ex)
                {
					Loger.Error("Database migrate error:" + ex.Message);
				}
            }
        }
        catch (Exception ex) 
		{
			Console.WriteLine(ex.Message);
        }
        // Runs whether or not the setup above threw, and blocks until the host stops.
        CreateHostBuilder(args).Build().Run();
    }

	public static IHostBuilder CreateHostBuilder(string[] args)
	{
		// The message names the loopback address, while Kestrel below binds the port on every
		// interface.
		Loger.Console("Now listening on: http://127.0.0.1:" + Welnonex.XCore.ListenPort, ConsoleColor.DarkGreen);
		return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(builder =>
		{
			builder.ConfigureLogging(c =>
			{
				// Only Error and Critical messages reach the logging providers.
				c.AddFilter(level => level >= LogLevel.Error); //级别：Trace < Debug < Information < Warning < Error < Critical < None (不能设置为 All
			}).UseKestrel(o =>
			 {
				 o.ListenAnyIP(Welnonex.XCore.ListenPort);
				 // 10 × 1024 × 1024 = 10,485,760 bytes of request buffering per connection.
				 o.Limits.MaxRequestBufferSize = 1024 * 1024 * 10;
			 }).UseContentRoot(Directory.GetCurrentDirectory()).UseStartup<Startup>();
		});
	}


}
