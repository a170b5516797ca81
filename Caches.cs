/*
 * Returns per-tenant access tokens for the DingTalk and WeChat Work APIs. It reads each token from
 * the shared cache and, on a miss, fetches a new one using the tenant's settings and caches it.
 * Each cache key is wkey plus a fixed suffix, so tenants never share a token. SetWxWorkToken
 * writes the same entry that GetWxWorkToken reads.
 */
using System.Collections.Generic;
using Welnonex.Log;
using Welnonex;
using Welnonex.Dingtalk;
using Welnonex.WxWork;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using Models;

public class Caches
{
	/// <summary>
	/// 获取钉钉Token
	/// </summary>
	public static string GetDingToken(string wkey, Models.MyContext db = null)
	{
		var token = Welnonex.Caching.Cache.Get(wkey + "_ding_access_token");
		if(string.IsNullOrEmpty(token))
		{
			// A context is created only when the caller passes none, and only that one is disposed
			// at the end of the block; a caller's context stays open.
			using var own = db == null ? new Models.MyContext() : null;
			if(db == null)
			{
                db = own;
            }
            var client = new Welnonex.Dingtalk.Context(new Dictionary<string, string>() {
					{ "appKey", Models.Setting.Get(wkey,"DingAppKey",db) },
					{ "appSecret", Models.Setting.Get(wkey,"DingAppSecret",db) }
				});
            client.Webroxy = Models.Setting.Get(wkey, "DingWebroxy", db);
            var result = client.GetAppToken();
			if(result.success)
			{
				token = result.data.Item1;
				// Cached for 600 less than the lifetime the call returns, so a lifetime of 7200 is
				// cached for 6600; on failure nothing is cached and the next call fetches again.
				Welnonex.Caching.Cache.Set(wkey + "_ding_access_token", token, result.data.Item2 - 600);
			}
		}
		return token;
    }

	/// <summary>
	/// 获取微信企业号Token
	/// </summary>
	public static string GetWxWorkToken(string wkey, Models.MyContext db = null)
	{
		var token = Welnonex.Caching.Cache.Get(wkey + "_wxwork_access_token");
		if (string.IsNullOrEmpty(token))
		{
            using var own = db == null ? new Models.MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            string CorpId = Models.Setting.Get(wkey, "WxWorkCorpId", db);
            string AgentId = Models.Setting.Get(wkey, "WxWorkAgentId", db);
			string AppSecret = Models.Setting.Get(wkey, "WxWorkAgentSecret", db);
			var client = new Welnonex.WxWork.Client(CorpId, AgentId, AppSecret);
			if (client.HasAccessToken)
			{
                token = client.AccessToken;
                // Fixed lifetime of 5600, the same one SetWxWorkToken uses; if the client has no
                // token, an empty result is returned and nothing is cached.
                Welnonex.Caching.Cache.Set(wkey + "_wxwork_access_token", token, 5600);
			}
		}
		return token;
    }
	/// <summary>
	/// 设置微信企业号Token
	/// </summary>
	public static void SetWxWorkToken(string wkey, string token)
	{
        Welnonex.Caching.Cache.Set(wkey + "_wxwork_access_token", token, 5600);
    }
}
