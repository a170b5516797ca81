/*
 * Stores per-wkey key/value settings in a MySQL table through an Entity Framework Core context,
 * with a cache keyed "wkey_setting_key" in front of reads. Set inserts or updates the row and
 * refreshes the cache. The Get overloads check the cache first, then fall back to the database and
 * cache what they find. A missing row is created on read whenever the default is non-null, so a
 * read without a default leaves an empty-valued row behind. A method given a null context creates,
 * uses and disposes its own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace Models
{
    public class MyContext : DbContext
    {
        /// <summary>
        /// Prepended to every table name and to the migrations history table, so the settings table
        /// is "prirovia_setting".
        /// </summary>
        public const string Perfix = "prirovia_";
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Targets a MySQL 5.7 server and puts the migrations history table under the same
            // prefix.
            optionsBuilder.UseMySql(Welnonex.DbConnectInfo.WLN_CONNSTR_MYSQL, new MySqlServerVersion("5.7"), x => x.MigrationsHistoryTable(Perfix + "__efmigrationshistory", null));
        }
        public DbSet<Setting> Setting { get; set; }
        public DbSet<App> App { get; set; }
        public DbSet<AppMenu> AppMenu { get; set; }
        public DbSet<Account> Account { get; set; }
        public DbSet<Enum> Enum { get; set; }
        public DbSet<Organ> Organ { get; set; }
        public DbSet<Label> Label { get; set; }
        public DbSet<Roles> Roles { get; set; }
        public DbSet<Authority> Authority { get; set; }
        public DbSet<Permission> Permission { get; set; }
        public DbSet<OrganRole> OrganRole { get; set; }
        public DbSet<Logs> Logs { get; set; }
        public DbSet<FlowScheme> FlowScheme { get; set; }
        public DbSet<FlowInstance> FlowInstance { get; set; }
        public DbSet<FlowTransition> FlowTransition { get; set; }
        /// <summary>
        /// 依据服务器时间生成一个字符串，后面三位随机
        /// </summary>
        /// <returns></returns>
        public string NewId()
        {
            // Local-time Ticks, a dash, then three characters from CreateRndStr; the suffix lowers
            // the chance of two ids made in the same tick colliding.
            return DateTime.Now.Ticks.ToString() + "-" + Welnonex.Text.StringUtil.CreateRndStr(3);
        }
        public string NewGuid()
        {
            return System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 生成万库唯一ID
        /// </summary>
        /// <returns></returns>
        public string NewNumberId()
        {
            // Adding 8 hours to UTC gives UTC+8 wall time whatever the server's zone. The id is 14
            // timestamp digits, then the millisecond padded to 3 digits (5 becomes "005"), then 7
            // characters from CreateRndStr.
            var now = DateTime.UtcNow.AddHours(8);
            return now.ToString("yyyyMMddHHmmss") + now.Millisecond.ToString().PadLeft(3, '0') + Welnonex.Text.StringUtil.CreateRndStr(7);
        }
    }
    [Table(MyContext.Perfix + "setting")]
    public class Setting
    {
        [Key]
        [StringLength(50)]
        public string id { get; set; }
        [Required]
        [StringLength(15)]
        public string wkey { get; set; }

        [StringLength(50)]
        public string app { get; set; }
        [StringLength(100)]
        public string key { get; set; }
        public string value { get; set; }
        [StringLength(500)]
        public string description { get; set; }
        /// <summary>
        /// Returns the row id in data on success. Without a context it saves itself; with the
        /// caller's context it only stages the add or update and reports success, so the caller
        /// must call SaveChanges. Exceptions are logged and returned as the message.
        /// </summary>
        public static Welnonex.ApiResult<string> Set(string wkey, string key, string value, string description, MyContext db = null)
        {
            var result = new Welnonex.ApiResult<string>();
            try
            {
                var autoSave = false;
                if (db == null)
                {
                    autoSave = true;
                    db = new MyContext();
                }
                // Disposes the context only when this method created it; a caller's context stays
                // open.
                using var own = autoSave ? db : null;
                // The row with the lowest id is updated, the same one Get reads.
                var exist = db.Setting.Where(a => a.wkey == wkey && a.key == key).OrderBy(o => o.id).FirstOrDefault();
                if (exist == null)
                {
                    exist = new Setting { wkey = wkey, id = db.NewId() };
                    exist.key = key;
                    exist.value = value;
                    exist.description = string.IsNullOrEmpty(description) ? "" : description;
                    db.Add(exist);
                }
                else
                {
                    exist.value = value;
                    // On update a null or empty description keeps the stored one, so the value can
                    // change alone.
                    if (!string.IsNullOrEmpty(description))
                    {
                        exist.description = description;
                    }
                    db.Update(exist);
                }
                if (!autoSave || db.SaveChanges() > 0)
                {
                    // Cached only once saved here; with the caller's context it is cached before the
                    // caller saves.
                    Welnonex.Caching.Cache.Set(wkey + "_setting_" + key, value, 300);
                    result.success = true;
                    result.message = "操作成功";
                    result.data = exist.id;
                }
                else
                {
                    result.message = "操作失败";
                }
            }
            catch (Exception ex)
            {
                Welnonex.Log.Loger.Error(ex.Message);
                result.message = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// On a hit it caches the lowest-id row's value and returns it, with null returned as "".
        /// On a miss with a non-null default it caches the default, inserts a row holding it and
        /// saves at once, which also commits anything else pending on a caller's context. With a
        /// null default a miss returns "" and stores nothing.
        /// </summary>
        public static string Get(string wkey, string key, string defaultValue, MyContext db)
        {
            // The using disposes only a context created here.
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            var setting = db.Setting.Where(a => a.wkey == wkey && a.key == key).OrderBy(o => o.id).FirstOrDefault();
            if (setting != null)
            {
                Welnonex.Caching.Cache.Set(wkey + "_setting_" + key, setting.value, 300);
                return setting.value ?? "";
            }
            else if (defaultValue != null)
            {
                Welnonex.Caching.Cache.Set(wkey + "_setting_" + key, defaultValue, 300);
                if (setting == null)
                {
                    db.Add(new Setting { id = db.NewId(), wkey = wkey, key = key, value = defaultValue, description = "" });
                }
                else
                {
                    setting.value = defaultValue;
                    db.Update(setting);
                }
                db.SaveChanges();
                return defaultValue;
            }
            return "";
        }
        public static string Get(string wkey, string key, string defaultValue)
        {
            // A null from the cache sends the read to the database with a new context.
            var result = Welnonex.Caching.Cache.GetAllowNull(wkey + "_setting_" + key);
            if (result == null)
            {
                result = Get(wkey, key, defaultValue, null);
            }
            return result;
        }
        public static string Get(string wkey, string key, MyContext db = null)
        {
            var result = Welnonex.Caching.Cache.GetAllowNull(wkey + "_setting_" + key);
            if (result == null)
            {
                // The empty default makes a missing key insert and cache an empty-valued row, so
                // later reads find it.
                result = Get(wkey, key, "", db);
            }
            return result;
        }
    }
}
