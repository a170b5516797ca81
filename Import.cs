using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Welnonex.Runtime;
using Newtonsoft.Json;
using Welnonex.IO;
using Microsoft.EntityFrameworkCore;
using FileMode = System.IO.FileMode;
using ICSharpCode.SharpZipLib.Zip;
using System.ComponentModel.Design;
using static System.Collections.Specialized.BitVector32;
using Models;

/// <summary>
///数据导入
/// </summary>
public class Import
{
    /// <summary>
    /// 导入已经处理的表数量
    /// </summary>
    public int table;
    /// <summary>
    /// 导入已经的行数
    /// </summary>
    public int rows;
    private string wkey = "";
    private string path = "";
    private List<string> read = new List<string>();
    /// <summary>
    /// 创建导入任务
    /// </summary>
    /// <param name="path">导出文件路径</param>
    /// <param name="wkey">客户唯一标识</param>
    public Import(string path, string wkey)
    {
        this.path = path;
        this.wkey = wkey;
        this.rows = 0;
        this.table = 0;
    }

    /// <summary>
    /// 自动化处理导入数据
    /// </summary>
    public bool All()
    {
        // Counters restart so each run reports only its own tables and rows.
        rows = 0;
        table = 0;
        // One transaction covers the clear and the inserts, so a failed insert or save rolls the
        // clear back and the tenant's old rows stay.
        using var db = new Models.MyContext();
        using var tx = db.Database.BeginTransaction();
        if (Clear(db) == true)
        {
            try
            {
                Insert<Models.Account>(db);
                Insert<Models.App>(db);
                Insert<Models.AppMenu>(db);
                Insert<Models.Authority>(db);
                Insert<Models.Enum>(db);
                Insert<Models.Label>(db);
                Insert<Models.Logs>(db);
                Insert<Models.Organ>(db);
                Insert<Models.OrganRole>(db);
                Insert<Models.Permission>(db);
                Insert<Models.Roles>(db);
                Insert<Models.Setting>(db);
                // Every table is staged on one context and written by this single save.
                db.SaveChanges();
                tx.Commit();
                read.ForEach(File.Delete);
                Console.WriteLine("Import table:" + table + " rows:" + rows);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Import Exception:" + ex.Message);
            }
        }
        return false;
    }

    /// <summary>
    /// 清理数据
    /// </summary>
    public bool Clear(Models.MyContext db)
    {
        try
        {
            db.RemoveRange(db.Account.Where(a => a.wkey == wkey)); //账号
            db.RemoveRange(db.App.Where(a => a.wkey == wkey)); //应用
            db.RemoveRange(db.AppMenu.Where(a => a.wkey == wkey)); //菜单
            db.RemoveRange(db.Authority.Where(a => a.wkey == wkey)); //组织结构权限
            db.RemoveRange(db.Enum.Where(a => a.wkey == wkey)); //枚举值
            db.RemoveRange(db.Label.Where(a => a.wkey == wkey)); //标签
            db.RemoveRange(db.Logs.Where(a => a.wkey == wkey)); //日志
            db.RemoveRange(db.Organ.Where(a => a.wkey == wkey)); //组织机构
            db.RemoveRange(db.OrganRole.Where(a => a.wkey == wkey)); //组织角色
            db.RemoveRange(db.Permission.Where(a => a.wkey == wkey)); //资源权限定义
            db.RemoveRange(db.Roles.Where(a => a.wkey == wkey)); //角色
            db.RemoveRange(db.Setting.Where(a => a.wkey == wkey)); //系统设置
            // One save removes all twelve tables; any error returns false and nothing is imported.
            // The save joins the caller's transaction, so it is kept only if the import commits.
            db.SaveChanges();
            return true;
        }
        catch { }
        return false;
    }

    /// <summary>
    /// 插入数据，该表原有数据已由Clear清理
    /// </summary>
    public void Insert<T>(Models.MyContext db) where T : class
    {
        // path must end with a separator, which Handle ensures; e.g. Account reads Account.table.
        var file = path + typeof(T).Name + ".table";
        if (File.Exists(file))
        {
            var json = Welnonex.IO.FileEx.Read(file);
            if (!string.IsNullOrEmpty(json))
            {
                // Counts every non-empty file, even one holding an empty list.
                table++;
                var rs = JsonConvert.DeserializeObject<List<T>>(json);
                if (rs.Count > 0)
                {
                    foreach (var o in rs)
                    {
                        // Rows always take the importing tenant's wkey, whatever the archive
                        // holds.
                        Welnonex.Runtime.Reflection.SetPropertyValue(o, "wkey", wkey);
                    }
                    db.AddRange(rs);
                    rows += rs.Count;
                }
            }
            // The file is deleted once the import commits, whether or not it held rows.
            read.Add(file);
        }
    }

    /// <summary>
    /// 解压文件并创建导入任务
    /// </summary>
    /// <param name="path">导出的xchange.zip文件路径</param>
    /// <param name="wkey">客户唯一标识</param>
    public static bool Handle(string path, string wkey)
    {
        // Appends the separator style the path already uses; null or empty stays empty and means
        // the current directory.
        if (string.IsNullOrEmpty(path) || path.EndsWith('\\') || path.EndsWith('/'))
        {
            path = path ?? "";
        }
        else if (path.Contains('\\'))
        {
            path = path + "\\";
        }
        else
        {
            path = path + "/";
        }
        var root = Path.GetFullPath(string.IsNullOrEmpty(path) ? "./" : path);
        // A trailing separator keeps the prefix test from accepting a sibling such as /data2 for
        // /data.
        if (!root.EndsWith(Path.DirectorySeparatorChar) && !root.EndsWith(Path.AltDirectorySeparatorChar) && !root.EndsWith('\\'))
        {
            root += Path.DirectorySeparatorChar;
        }
        using (FileStream fs = new FileStream(path + @"xchange.zip", FileMode.Open, FileAccess.Read))
        {
            ZipInputStream s = new ZipInputStream(fs);
            // The tenant key is the archive password.
            s.Password = wkey;
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                var target = Path.GetFullPath(path + theEntry.Name);
                // Entries resolving outside root, or to root itself, are skipped.
                if (!target.StartsWith(root, StringComparison.Ordinal) || target.Length == root.Length)
                {
                    continue;
                }
                using (FileStream fsw = new FileStream(target, System.IO.FileMode.Create, FileAccess.Write))
                {
                    int size = 2048;
                    byte[] data = new byte[2048];
                    while (true)
                    {
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                            fsw.Write(data, 0, size);
                        else
                            break;
                    }
                }
            }
        }
        var itp = new Import(path, wkey);
        // The folder is deleted only after a successful import, and never when it is the current
        // directory; on failure its files stay.
        if (itp.All())
        {
            if (!string.IsNullOrEmpty(path))
            {
                Directory.Delete(path, true);
            }
            return true;
        }
        return false;
    }
}
