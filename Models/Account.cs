/*
 * Maps one user row of the prirovia_account table and holds the static operations on it: creating
 * or renaming users, lookups by sid or account name, a paged listing, password login, password
 * reset and session-key renewal. Every query is scoped by wkey, and sid is the per-user key the
 * other methods pass around. Most methods take an optional MyContext and open their own when none
 * is given; in Set, a context supplied by the caller is left unsaved so the caller decides when to
 * commit. Login reads the Logs table to throttle repeated password failures and writes log entries
 * for a wrong password, a disabled account and a success. On success it issues a fresh sessionkey,
 * which SetSession can also renew on its own.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using Welnonex;
using Welnonex.Log;
using Welnonex.Data;
using Welnonex.OpenApi;
using Welnonex.Text;

namespace Models
{
    /// <summary>
	/// EMI系统用户信息
	/// </summary>
    [Table("prirovia_account")]
    public class Account
    {
        /// <summary>
        /// Primary key; Set fills it from db.NewId() when it creates a row.
        /// </summary>
        [Key]
        [Required, StringLength(50)]
        public string id {get;set;}

		/// <summary>
		/// Every query in this class filters on wkey, so the same account name or sid can exist
		/// under different wkey values without clashing.
		/// </summary>
		[Required, StringLength(15)]
        public string wkey {get;set;}

		/// <summary>
		/// Per-user identifier used by Get, SetPwd, SetSession and the ticket. Set takes it from
		/// Sid.Get(account) when StringUtil.IsMobile accepts the account, otherwise from
		/// db.NewId().
		/// </summary>
		[Required, StringLength(50)]
        public string sid {get;set;}

		[StringLength(30)]
        public string name {get;set;}

		[StringLength(150)]
        public string avatar {get;set;}

		[StringLength(30)]
        public string account {get;set;}

		/// <summary>
		/// Login compares this with the hashed input, so whatever SetPwd stores here must already
		/// be in that hashed form; an empty value lets the wkey's DefaultPwd setting log in.
		/// </summary>
		[StringLength(50)]
        public string password {get;set;}

		[DefaultValue("")]
		[StringLength(50)]
        public string role {get;set;}

		[DefaultValue("")]
		[StringLength(30)]
        public string position {get;set;}

		[DefaultValue("")]
		[StringLength(500)]
        public string department {get;set;}

		[StringLength(30)]
        public string telphone {get;set;}

		[StringLength(30)]
        public string jobnumber {get;set;}

		[StringLength(50)]
        public string wxopenid {get;set;}

		[StringLength(50)]
        public string wxuserid {get;set;}

		[StringLength(50)]
        public string dinguserid {get;set;}

		[StringLength(150)]
        public string qrtoken {get;set;}

		/// <summary>
		/// Replaced on every successful Login and every SetSession with 32 lowercase hex characters
		/// from 16 random bytes.
		/// </summary>
		[StringLength(200)]
        public string sessionkey {get;set;}

		/// <summary>
		/// Login clears this to an empty string; SetSession sets it to its to argument, or to an
		/// empty string when that is null or empty.
		/// </summary>
		[StringLength(50)]
        public string sessiontos {get;set;}

		/// <summary>
		/// 配置信息
		/// </summary>
		[DefaultValue("")]
		public string config {get;set;}

		/// <summary>
		/// 用户状态 -1：影子账户，0：禁用，1：在用，9：锁定
		/// </summary>
        public int state {get;set;}

		/// <summary>
		/// 记录创建时间
		/// </summary>
        public long create {get;set;}

		/// <summary>
		/// 生成认证令牌
		/// </summary>
		/// <param name="app"></param>
		/// <param name="token"></param>
		/// <param name="expire"></param>
		/// <returns></returns>
		public string GenTicket(string app = "prirovia", string token = null, int expire = 3600 * 4)
        {
            // Tenant, app code and sid go in the ticket's fixed fields, and the display name and
            // account name go under the ExtData keys n and u. The default expire of 3600 * 4 =
            // 14400 is handed to Encode together with the optional token.
            var TicketData = new Common.PriroviaTicket
            {
                OwnerId = wkey,
                AppCode = app,
                UserSid = sid,
            };
            TicketData.ExtData.Add("n", name);
            TicketData.ExtData.Add("u", account);
            return TicketData.Encode(expire, token);
        }
        
		/// <summary>
		/// 新增
		/// </summary>
		/// <param name="wkey">企业Key</param>
		/// <param name="account">用户账号</param>
		/// <param name="role">用户角色</param>
		/// <param name="name">用户名称</param>
		/// <param name="db"></param>
		/// <returns></returns>
		internal static string Add(string wkey, string account, string role, string name = null, MyContext db = null)
        {
            // Passes an empty sid, so the duplicate check in Set blocks any existing row in this
            // wkey with the same account, and the update branch only matches a row whose sid is
            // empty; a null or empty name is stored as an empty string.
            return Set(wkey, "", account, role, string.IsNullOrEmpty(name) ? "" : name, db);
        }

		/// <summary>
		/// 更新用户信息
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="sid"></param>
		/// <param name="account"></param>
		/// <param name="role"></param>
		/// <param name="name"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		internal static string Set(string wkey, string sid, string account, string role, string name, MyContext db = null)
        {
            // isNew records that this method created the context and must save it itself; with a
            // caller's context, the changes stay pending until the caller calls SaveChanges.
            bool isNew = false;
            if (db == null)
            {
                isNew = true;
                db = new MyContext();
            }
            //检查是否有非本人的相同账号
            if (db.Account.Count(a => a.wkey == wkey && a.sid != sid && a.account == account) == 0)
            {
                // Reached only when no other sid in this wkey uses the account name. An existing
                // row for this wkey and sid is updated in place: account, name and role are
                // overwritten, and its sid is returned unchanged.
                var OldAccount = db.Account.Where(a => a.wkey == wkey && a.sid == sid).FirstOrDefault();
                if (OldAccount != null)
                {
                    OldAccount.account = account;
                    OldAccount.name = name;
                    OldAccount.role = role;
                    if (isNew)
                        db.SaveChanges();
                    return OldAccount.sid;
                }
                // New rows start enabled (state 1) with create set to the current Unix time and
                // with empty department and config; role is overwritten with the argument a few
                // lines below.
                Account NewAccount = new Account()
                {
                    id = db.NewId(),
                    wkey = wkey,
                    state = 1,
                    create = XCore.NowUnix,
					role = "",
                    department = "",
					config = "",
                };
                if (StringUtil.IsMobile(account))
                    NewAccount.sid = Sid.Get(account);
                else
                    NewAccount.sid = db.NewId();
                NewAccount.account = account;
                NewAccount.name = name;
                NewAccount.role = role;
                // The account named super gets a far-future create time from DateTools.GetUnix, so
                // it sorts last under GetPager2's default create ascending order.
                if (NewAccount.account == "super")
                {
                    NewAccount.create = DateTools.GetUnix(new DateTime(9999, 12, 31, 12, 00, 00));
                }
                // db.Add only tracks the entity; nothing is written unless isNew triggers
                // SaveChanges here or the caller saves.
                db.Add(NewAccount);
                if (isNew)
                    db.SaveChanges();
                return NewAccount.sid;
            }
            // An empty string means another user in the same wkey already holds this account name.
            return "";
        }

		/// <summary>
		/// 通过sid获取用户信息
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="sid"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		public static ApiResult<Account> Get(string wkey, string sid, MyContext db = null)
        {
            // A missing sid short-circuits with success left false and no database access.
            ApiResult<Account> rlt = new ApiResult<Account>();
            if (sid.IsNullOrEmpty())
            {
                rlt.message = "用户sid不能为空";
            }
            else
            {
                try
                {
                    if (db == null)
                        db = new MyContext();
                    // SingleOrDefault throws if two rows share wkey and sid; the catch below turns
                    // that into a failed result carrying the exception message.
                    rlt.data = db.Account.Where(a => a.wkey == wkey && a.sid == sid).SingleOrDefault();
                    if (rlt.data != null)
                    {
                        rlt.success = true;
                        rlt.message = "success";
                    }
                    else
                    {
                        rlt.data = null;
                        rlt.message = "Id无效";
                    }
                }
                catch (Exception ex)
                {
                    Loger.Error(ex.Message);
                    rlt.message = ex.Message;
                }
            }
            return rlt;
        }

		/// <summary>
		/// 通过用户名获取用户信息
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="account"></param>
		/// <returns></returns>
		public static ApiResult<Account> GetByAccount(string wkey, string account)
        {
            ApiResult<Account> rlt = new ApiResult<Account>();
            if (string.IsNullOrEmpty(account))
            {
                rlt.message = "用户名不能为空";
            }
            else
            {
                try
                {
                    // Opens a new context on every call. A row whose sid is empty is reported as
                    // an invalid user name, the same as a missing row, and duplicate account names
                    // throw in SingleOrDefault and end in the catch.
                    rlt.data = new MyContext().Account.Where(a => a.wkey == wkey && a.account == account).SingleOrDefault();
                    if (rlt.data != null && rlt.data.sid.IsNotNullAndEmpty())
                    {
                        rlt.success = true;
                        rlt.message = "success";
                    }
                    else
                    {
                        rlt.data = null;
                        rlt.message = "无效的用户名";
                    }
                }
                catch (Exception ex)
                {
                    Loger.Error(ex.Message);
                    rlt.message = ex.Message;
                }
            }
            return rlt;
        }

		/// <summary>
		/// 获取列表，包含搜索分页排序
		/// </summary>
		/// <param name="db"></param>
		/// <param name="page"></param>
		/// <param name="size"></param>
		/// <param name="wkey"></param>
		/// <param name="SearchKey"></param>
		/// <param name="OrderBy"></param>
		/// <param name="OrderSort"></param>
		/// <returns></returns>
		public static Pager<Account> GetPager2(MyContext db, int page, int size, string wkey, string SearchKey = "", string OrderBy = "", string OrderSort = "")
        {
            // Sorting defaults to create ascending; OrderBy and OrderSort are passed as one
            // key/value pair to GetOrderQuery.
            OrderBy = OrderBy.IsNullOrEmpty() ? "create" : OrderBy;
            OrderSort = OrderSort.IsNullOrEmpty() ? "asc" : OrderSort;
            Pager<Account> pager = new Pager<Account>() { page = page, size = size };
            try
            {
                Expression<Func<Account, bool>> wherelambda = a => a.wkey == wkey;
                if (!string.IsNullOrEmpty(SearchKey))
                {
                    // Search is a substring match on either account or name, joined to the wkey
                    // filter with And.
                    wherelambda = wherelambda.And(a => a.account.Contains(SearchKey) || a.name.Contains(SearchKey));
                }
                // total counts the whole filtered set before paging, and the same filter then
                // feeds the sorted Skip/Take query. Errors are logged and put in message instead
                // of being thrown.
                pager.total = db.Account.Count(wherelambda);
                pager.rows = db.Account.Where(wherelambda)
                    .GetOrderQuery(new KeyValuePair<string, string>(OrderBy, OrderSort))
                    .Skip(pager.skip).Take(pager.size).ToList();
            }
            catch (Exception ex)
            {
                Loger.Error(ex.Message);
                pager.message = ex.Message;
            }
            return pager;
        }

		/// <summary>
		/// 获取用户名称
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="sid"></param>
		public static string GetName(string wkey, string sid, MyContext db = null)
        {
            // Any failure from Get, including an empty or unknown sid, yields an empty string
            // rather than null.
            var info = Get(wkey, sid, db);
            if (info.success)
            {
                return info.data.name;
            }
            return "";
        }

        //账号登录逻辑
        public static ApiResult<Account> Login(string wkey, string account, string password, string clientip, MyContext db = null)
        {
            ApiResult<Account> rlt = new ApiResult<Account>();
            if (string.IsNullOrEmpty(account))
            {
                rlt.message = "请填写登录账号";
            }
            else if (string.IsNullOrEmpty(password))
            {
                rlt.message = "请填写账号密码";
            }
            else
            {
                if (db == null)
                {
                    db = new MyContext();
                }
                // The lockout window is the last 1800 seconds, or 30 minutes, of Unix time.
                var min = DateTools.GetUnix() - 1800;
                // When several rows share the account name, the one with the latest create is
                // used.
                rlt.data = db.Account.Where(o => o.wkey == wkey && o.account == account).OrderByDescending(o => o.create).FirstOrDefault();
                if (rlt.data == null)
                {
                    rlt.message = "无效的用户名";
                }
                else if (db.Logs.Where(o => o.create > min && o.sid == rlt.data.sid && o.comments.Contains("登录密码错误")).Count() > 5)
                {
                    // Reached when more than 5 log rows for this sid within the window contain the
                    // wrong-password text written by the branch below. After six recorded failures
                    // in 30 minutes, later attempts are refused before the password is checked.
                    rlt.message = "30分钟内密码错误次数已达上限，请稍后再登录";
                }
                else
                {
                    // A 32-character input is hashed with Md5Encryptor32(password, 2), and input
                    // of any other length with Md5Encryptor32(password, 5); the result is what
                    // gets compared with the stored password.
                    if (password.Length == 32)
                    {
                        password = Encryptor.Md5Encryptor32(password, 2);
                    }
                    else
                    {
                        password = Encryptor.Md5Encryptor32(password, 5);
                    }
                    // Rejected unless the hash equals the stored password, or the stored password
                    // is empty and the hash equals Md5Encryptor32 of the wkey's DefaultPwd setting
                    // with 5. Example: with an empty stored password, typing the default password
                    // (not 32 characters long) makes both sides use 5, so the login is accepted.
                    if (rlt.data.password != password && (password != Encryptor.Md5Encryptor32(Setting.Get(wkey, "DefaultPwd"), 5) || !string.IsNullOrEmpty(rlt.data.password)))
                    {
                        // This log text must keep containing the phrase the lockout query searches
                        // for, or failed attempts stop counting toward the limit.
                        Logs.Add(rlt.data.wkey, rlt.data.sid, "account", "login", rlt.data.sid, "用户【" + account + "】登录密码错误！", clientip);
                        rlt.message = "您输入的密码错误";
                    }
                    else if (rlt.data.state < 1)
                    {
                        // Only a state below 1 is refused here, which covers -1 and 0 from the
                        // state comment; any value of 1 or above goes on to the success branch.
                        Logs.Add(rlt.data.wkey, rlt.data.sid, "account", "login", rlt.data.sid, "用户【" + account + "】账号已禁用！", clientip);
                        rlt.message = "您当前登录的账号已被停用，请与系统管理员联系";
                    }
                    else
                    {
                        Logs.Add(rlt.data.wkey, rlt.data.sid, "account", "login", rlt.data.sid, "用户【" + account + "】登录成功！", clientip, db);
                        // Attach makes sure db tracks the loaded row, and flagging only sessiontos
                        // and sessionkey as modified limits the UPDATE to those two columns.
                        db.Attach(rlt.data);
                        rlt.data.sessiontos = "";
                        // The new session key is 16 random bytes written as 32 lowercase hex
                        // characters, and it replaces any earlier key.
                        rlt.data.sessionkey = System.Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLower();
                        db.Entry(rlt.data).Property(o => o.sessiontos).IsModified = true;
                        db.Entry(rlt.data).Property(o => o.sessionkey).IsModified = true;
                        db.SaveChanges();
                        rlt.success = true;
                        rlt.message = "登录成功";
                    }
                }
            }
            return rlt;
        }

		/// <summary>
		/// 设置用户密码
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="Sid"></param>
		/// <param name="Password"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		public static ApiResult<string> SetPwd(string wkey, string Sid, string Password, MyContext db = null)
        {
            // Stores the given value as it is, with no hashing; null becomes an empty string,
            // which Login treats as permitting the DefaultPwd setting.
            ApiResult<string> rlt = new ApiResult<string>();
            try
            {
                if (db == null)
                {
                    db = new MyContext();
                }
                // SingleOrDefault throws on a duplicate wkey and sid, and the catch turns that
                // into a failed result.
                var info = db.Account.Where(a => a.wkey == wkey && a.sid == Sid).SingleOrDefault();
                if (info == null)
                {
                    rlt.message = "用户Id无效";
                }
                else
                {
                    info.password = string.IsNullOrEmpty(Password) ? "" : Password;
                    db.Account.Update(info);
                    // Saves at once even when the caller passed its own context, which also
                    // commits any other changes pending on it.
                    if (db.SaveChanges() > 0)
                    {
                        rlt.success = true;
                        rlt.message = "密码重置成功";
                    }
                    else
                    {
                        rlt.message = "密码重置失败";
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex.Message);
                rlt.message = ex.Message;
            }
            return rlt;
        }
    
		/// <summary>
		/// 更新用户的客户端认证令牌
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="sid"></param>
		/// <param name="to"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		public static bool SetSession(string wkey, string sid, string to, MyContext db = null)
        {
            if (db == null)
            {
                db = new MyContext();
            }
            // AsEnumerable runs the filtered query and takes the first row in memory; a missing
            // row makes the method return false.
            var account = db.Account.Where(o => o.sid == sid && o.wkey == wkey).AsEnumerable().FirstOrDefault();
            if (account != null)
            {
                account.sessiontos = string.IsNullOrEmpty(to) ? "" : to;
                account.sessionkey = System.Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLower();
                // Update marks every column of the row as modified, so the whole row is written,
                // not just the two session fields.
                db.Update(account);
                // Saves at once, also for a caller-supplied context; the method returns true only
                // if at least one row was written.
                if (db.SaveChanges() > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
