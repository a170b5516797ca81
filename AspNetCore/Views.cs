using Microsoft.AspNetCore.Razor.Hosting;

// 预编译视图注册：每个视图类对应其视图路径
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_organs), "mvc.1.0.view", "/Views/system/organs.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_permission), "mvc.1.0.view", "/Views/system/permission.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_account), "mvc.1.0.view", "/Views/system/account.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_appmenu), "mvc.1.0.view", "/Views/system/appmenu.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_apps), "mvc.1.0.view", "/Views/system/apps.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_authority), "mvc.1.0.view", "/Views/system/authority.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_enums), "mvc.1.0.view", "/Views/system/enums.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_labels), "mvc.1.0.view", "/Views/system/labels.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_role), "mvc.1.0.view", "/Views/system/role.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_setting), "mvc.1.0.view", "/Views/system/setting.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_settings), "mvc.1.0.view", "/Views/system/settings.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_system_sync_dingtalk), "mvc.1.0.view", "/Views/system/sync_dingtalk.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_flow_scheme), "mvc.1.0.view", "/Views/flow/scheme.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_flow_design), "mvc.1.0.view", "/Views/flow/design.cshtml")]
// priroviaController 的 index、login、app 使用 xcenter 的视图
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_xcenter_index), "mvc.1.0.view", "/Views/prirovia/index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_xcenter_login), "mvc.1.0.view", "/Views/prirovia/login.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_xcenter_app), "mvc.1.0.view", "/Views/prirovia/app.cshtml")]
