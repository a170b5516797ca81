/*
 * Middleware that wraps the rest of the pipeline, logs any exception with the request path, and
 * answers with status 500 and a JSON body built from the exception message.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Welnonex.Log;

namespace Welnonex.Middleware
{
    /// <summary>
    /// 未处理异常：记录日志并返回500 { success:false, message }
    /// </summary>
    public class ErrorHandling
    {
        private readonly RequestDelegate next;

        public ErrorHandling(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await next(context);
            }
            catch (Exception ex)
            {
                Loger.Error(context.Request.Path + " " + ex.Message);
                // Once headers are sent the status and body can no longer be replaced, so the
                // exception is rethrown instead.
                if (context.Response.HasStarted)
                {
                    throw;
                }
                // Drops headers and any buffered body set by later middleware before writing the
                // error.
                context.Response.Clear();
                context.Response.StatusCode = 500;
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { success = false, message = ex.Message }));
            }
        }
    }
}
