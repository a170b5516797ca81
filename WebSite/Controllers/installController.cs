/*
 * Performs first-run setup for the current wkey. index shows the install form only while the wkey
 * has no accounts and no "InstallTime" setting. setup validates the form and repeats that check,
 * then creates the super account and an optional admin. It also writes default settings, enums,
 * labels, roles and system rights, then calls SaveChanges. setup never writes "InstallTime".
 * finish records it once accounts exist, and from then on index and setup refuse to run again.
 */
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using Models;
using Welnonex;
using Welnonex.Mvc;
using Welnonex.OpenApi;
using Welnonex.Text;

namespace WebSite.Controllers
{
    public class installController : BaseController
    {
        [Logout]
        public IActionResult finish()
        {
            // A "check" call only returns the text "none" and changes nothing.
            if (method == "check")
                return Content("none");
            else if (db.Account.Where(a => a.wkey == wkey.wkey).Count() > 0)
            {
                // Recording the install time closes the installer, because index and setup test
                // for it.
                Setting.Set(wkey.wkey, "InstallTime", DateTools.Format("yyyy-MM-dd HH:mm:ss"), "系统初始化安装时间", db);
                db.SaveChanges();
                return Redirect("/login");
            }
            else
            {
                // Reached when finish is called before setup has created any account.
                return ErrorMsg("系统暂未初始化，请先执行初始化");
            }
        }
        [Logout]
        public IActionResult index()
        {
            // Both conditions must hold, so an existing account or a recorded install time blocks
            // the form.
            if (db.Account.Where(a => a.wkey == wkey.wkey).Count() == 0 && string.IsNullOrEmpty(Setting.Get(wkey.wkey, "InstallTime", db)))
            {
                return View("~/Views/prirovia/install.cshtml");
            }
            else
            {
                return ErrorMsg("系统已初始化完成，请勿重复执行");
            }
        }
        [Logout]
        public IActionResult setup()
        {
            var organName = PostRequest("organ_name", "");
            var systemName = PostRequest("systemname", "");
            var systemToken = PostRequest("systemtoken", "");
            var username = PostRequest("super_username", "");
            var password = PostRequest("super_password", "");
            var admin_username = PostRequest("admin_username", "");
            var admin_password = PostRequest("admin_password", "");
            // The organization name and the super account's username and password are required.
            // Admin fields are optional, but a username needs a password.
            if (string.IsNullOrEmpty(organName))
            {
                return Json(new { message = "使用单位名称未设置，请设置" });
            }
            if (string.IsNullOrEmpty(username))
            {
                return Json(new { message = "系统管理员账号未设置，请设置" });
            }
            if (string.IsNullOrEmpty(password))
            {
                return Json(new { message = "系统管理员密码未设置，请设置" });
            }
            if (!string.IsNullOrEmpty(admin_username))
            {
                if (string.IsNullOrEmpty(admin_password))
                {
                    return Json(new { message = "管理员密码未设置，请设置" });
                }
            }
            // Repeats the index guard, so a resubmitted or direct POST cannot install twice.
            if (db.Account.Where(a => a.wkey == wkey.wkey).Count() > 0 || !string.IsNullOrEmpty(Setting.Get(wkey.wkey, "InstallTime", db)))
            {
                return Json(new { message = "系统已初始化完成，请勿重复执行" });
            }
            // The order is super account, optional admin, then settings, roles and rights.
            initSuper(username, password);
            initAdmin(admin_username, admin_password);
            initBaseSetting(organName, systemName, systemToken);
            db.SaveChanges();
            return Json(new { success = true, message = "install success" });
        }
        private void initSuper(string username, string password)
        {
            var account = new Account
            {
                id = db.NewId(),
                wkey = wkey.wkey,
                state = 1,
                create = XCore.NowUnix,
                role = "",
                department = "",
                config = "",
            };
            // A username recognized as a mobile number gets its sid from Sid.Get. Any other
            // username gets a fresh id.
            account.sid = StringUtil.IsMobile(username) ? Sid.Get(username) : db.NewId();
            account.account = username;
            // Passwords are stored as the Md5Encryptor32 result with argument 2, not as plain
            // text.
            account.password = Encryptor.Md5Encryptor32(password, 2);
            account.name = "系统管理员";
            // The super account is assigned the "Manager" role, which is created in
            // initBaseSetting.
            account.role = "Manager";
            db.Add(account);
            // Records which account is the super administrator.
            Setting.Set(wkey.wkey, "SuperSid", account.sid, "超级管理员（仅拥有全部系统权限）用户Id", db);
        }
        private void initAdmin(string username, string password)
        {
            // With an empty username no admin account is created.
            if (!string.IsNullOrEmpty(username))
            {
                var account = new Account
                {
                    id = db.NewId(),
                    wkey = wkey.wkey,
                    state = 1,
                    create = XCore.NowUnix + 1,
                    role = "",
                    department = "",
                    config = "",
                };
                account.sid = StringUtil.IsMobile(username) ? Sid.Get(username) : db.NewId();
                account.account = username;
                account.password = Encryptor.Md5Encryptor32(password, 2);
                account.name = "管理员";
                account.role = "Manager";
                db.Add(account);
            }
        }
        private void initBaseSetting(string organName, string systemName, string token)
        {
            if (string.IsNullOrEmpty(organName))
            {
                organName = "示例科技";
            }
            if (string.IsNullOrEmpty(systemName))
            {
                systemName = "EMI业务管理系统";
            }
            if (string.IsNullOrEmpty(token))
            {
                // Without a supplied token, a random 32-character one is generated.
                token = StringUtil.CreateRndStrE(32);
            }
            Setting.Set(wkey.wkey, "Token", token, "Api Token通讯密钥", db);
            Setting.Set(wkey.wkey, "EMain", "", "控制台首页地址", db);
            Setting.Set(wkey.wkey, "CheckCA", "false", "是否检查CA证书安装状态", db);
            Setting.Set(wkey.wkey, "OrganName", organName, "使用单位名称", db);
            Setting.Set(wkey.wkey, "SystemName", systemName, "业务系统名称", db);
            Setting.Set(wkey.wkey, "CdnAssets", "", "CDN前缀，如：https://cdn.example/vue-ctrl", db);
            // Sets a fixed default password for new users.
            Setting.Set(wkey.wkey, "DefaultPwd", "111111", "用户默认密码", db);
            Setting.Set(wkey.wkey, "ShowBiz", "false", "是否使用运营模块", db);
            Setting.Set(wkey.wkey, "GroupMenu", "true", "菜单栏是否按不同应用分组", db);
            Setting.Set(wkey.wkey, "ControlMenus", "", "需要合并到控制面板中的菜单项", db);
            Setting.Set(wkey.wkey, "MinMenu", "", "是否默认收起菜单栏", db);
            Setting.Set(wkey.wkey, "ToHttps", "false", "是否强制使用HTTPS访问", db);
            Setting.Set(wkey.wkey, "ShowIDMark", "false", "界面是否显示用户名水印", db);
            Setting.Set(wkey.wkey, "VerifyCode", "false", "是否启用登录验证码", db);
            Setting.Set(wkey.wkey, "DingApiServer", "https://oapi.dingtalk.com", "钉钉API服务器地址", db);
            Enum.Add(wkey.wkey, "OrganType", "组织架构类型", db);
            Enum.Add(wkey.wkey, "Position", "人员职位", db);
            Label.Add(wkey.wkey, "app", "应用", db);
            Label.Add(wkey.wkey, "organ", "机构", db);
            // The Manager role's rights are a comma-delimited list with leading and trailing
            // commas.
            Roles.Add(wkey.wkey, "Manager", "管理员", 0, ",System_Account,System_AccountPwd,System_Organs,System_Enums,", db);
            Roles.Add(wkey.wkey, "Member", "普通用户", 0, "", db);
            Roles.Add(wkey.wkey, "Principal", "负责人", 1, "", db);
            Roles.Add(wkey.wkey, "Ordinary", "普通职员", 1, "", db);
            initSystemRights();
        }
        private void initSystemRights()
        {
            // Registers ten rights in the "system" group. System_Apps is the right that
            // flowController checks.
            Authority.Add(wkey.wkey, "system", "System", "系统管理权限", "是否允许使用系统管理模块", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Setting", "系统设置管理", "是否允许用户修改系统设置", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Enums", "基础数据管理", "是否允许用户管理基础数据", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Organs", "组织架构管理", "是否允许用户进行组织架构（部门）管理", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Account", "用户管理权限", "是否允许用户管理账号、角色及权限", db, 0);
            Authority.Add(wkey.wkey, "system", "System_AccountLog", "用户日志管理", "是否允许查看用户操作日志", db, 0);
            Authority.Add(wkey.wkey, "system", "System_AccountPwd", "用户密码重置", "是否允许重置用户密码（系统管理员除外）", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Apps", "应用集成管理", "是否允许用户添加、删除、启用自建应用", db, 0);
            Authority.Add(wkey.wkey, "system", "System_AppControl", "应用设置功能", "是否允许用户访问应用控制面板", db, 0);
            Authority.Add(wkey.wkey, "system", "System_Flow", "流程设计管理", "是否允许用户添加、删除、修改业务流程", db, 0);
        }
    }
}
