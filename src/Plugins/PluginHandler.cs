using System;
using System.Collections.Generic;
using DrateZa.Helpers;

namespace DrateZa.Plugins
{
    public class PluginHandler
    {
        public static string GetPluginPath() { throw new NotImplementedException(); }
        public List<PluginFile> LoadPluginsInUsersChooseSettingsPath() { throw new NotImplementedException(); }
        public List<PluginFile> LoadCreateWordReportActivePreHooksPlugins() { throw new NotImplementedException(); }
        public List<PluginFile> LoadCreateWordReportNotActivePreHookPlugins() { throw new NotImplementedException(); }
        public List<PluginFile> LoadCreateWordReportActivePostHooksPlugins() { throw new NotImplementedException(); }
        public List<PluginFile> LoadCreateWordReportNotActivePostHookPlugins() { throw new NotImplementedException(); }
        public void SaveUserDefaultCreateWordReportActivePreHookIds(List<PluginFile> plugins) { throw new NotImplementedException(); }
        public void SaveUserDefaultCreateWordReportActivePostHookIds(List<PluginFile> plugins) { throw new NotImplementedException(); }
        public List<string> GetUserDefaultCreateWordReportActivePreHookIds() { throw new NotImplementedException(); }
        public List<string> GetUserDefaultCreateWordReportActivePostHookIds() { throw new NotImplementedException(); }
        public bool SavePluginToPath(string path, PluginFile plugin, out string message) { throw new NotImplementedException(); }
        public List<Host> CompileAndRunCode(PluginFile plugin, out string message, List<Host> hosts) { throw new NotImplementedException(); }
    }
}
