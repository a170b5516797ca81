/*
 * Appends one row to the system log table; the short Add overload leaves model, method and key
 * empty. The whole body runs inside a try whose exceptions are swallowed, so a failed write is
 * silently dropped. That includes lowercasing a null Model or Method.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// 系统日志
    /// </summary>
    [Table("prirovia_logs")]
    public class Logs
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        [Required]
        [StringLength(15)]
        public string wkey { get; set; }
        [StringLength(50)]
        public string sid { get; set; }
        [StringLength(50)]
        public string organ { get; set; }
        [StringLength(50)]
        public string model { get; set; }
        [StringLength(50)]
        public string method { get; set; }
        [StringLength(50)]
        public string key { get; set; }
        [StringLength(500)]
        public string comments { get; set; }
        [StringLength(50)]
        public string clientip { get; set; }
        public long create { get; set; }

        public static void Add(string wKey, string Sid, string Comments, string ClientIP, MyContext db = null)
        {
            Add(wKey, Sid, "", "", "", Comments, ClientIP, db);
        }
        public static void Add(string wKey, string Sid, string Model, string Method, string Key, string Comments, string ClientIP, MyContext db = null)
        {
            try
            {
                bool defaultDb = false;
                if (db == null)
                {
                    defaultDb = true;
                    db = new MyContext();
                }
                // Only a context opened here is saved and disposed. With a caller's context the
                // row is only added, and is saved when the caller saves.
                using var own = defaultDb ? db : null;
                Logs log = new Logs();
                log.id = db.NewId();
                log.wkey = wKey;
                log.sid = Sid;
                log.key = Key;
                // model and method are stored lowercase, so queries on them must compare in
                // lowercase.
                log.model = Model.ToLower();
                log.method = Method.ToLower();
                log.comments = Comments;
                log.clientip = ClientIP;
                log.create = Welnonex.DateTools.GetUnix();
                db.Add(log);
                if (defaultDb)
                {
                    db.SaveChanges();
                }
            }
            catch
            {
                //不影响后续加载，记录失败忽略
            }
        }
    }
}
