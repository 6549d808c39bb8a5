// Stand-in for the plug-in loader: the plug-in interface, the saved prefs and the list of loaded plug-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IllusionPlugin
{
    public interface IPlugin
    {
        string Name { get; }
        string Version { get; }
        void OnApplicationStart();
        void OnApplicationQuit();
        void OnLevelWasLoaded(int level);
        void OnLevelWasInitialized(int level);
        void OnUpdate();
        void OnFixedUpdate();
    }

    /// <summary>Prefs kept as "name=value" lines under "[section]" in an INI file in the current folder.</summary>
    public static class ModPrefs
    {
        const string path = "modprefs.ini";

        public static string GetString(string section, string name, string defaultValue = "")
        {
            var lines = Read();
            int i = Find(lines, section, name);
            return i < 0 ? defaultValue : lines[i].Trim().Substring(name.Length + 1);
        }

        public static bool GetBool(string section, string name, bool defaultValue = false) =>
            bool.TryParse(GetString(section, name), out var value) ? value : defaultValue;

        public static void SetString(string section, string name, string value)
        {
            var lines = Read();
            int i = Find(lines, section, name);
            if (i >= 0) lines[i] = name + "=" + value;
            else
            {
                int head = lines.FindIndex(l => l.Trim() == "[" + section + "]");
                if (head < 0) lines.Add("[" + section + "]");
                lines.Insert(head < 0 ? lines.Count : head + 1, name + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        static List<string> Read() => File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();

        /// <summary>The index of the name's line in the section, or -1.</summary>
        static int Find(List<string> lines, string section, string name)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[")) inSection = line == "[" + section + "]";
                else if (inSection && line.StartsWith(name + "=")) return i;
            }
            return -1;
        }
    }
}

namespace IllusionInjector
{
    using IllusionPlugin;

    public static class PluginManager
    {
        static List<IPlugin> plugins;

        /// <summary>One of each plug-in type in the DLLs of the Plugins folder, loaded on first use.</summary>
        public static IEnumerable<IPlugin> Plugins => plugins ??= Load();

        static List<IPlugin> Load()
        {
            var loaded = new List<IPlugin>();
            if (!Directory.Exists("Plugins")) return loaded;
            foreach (string dll in Directory.GetFiles("Plugins", "*.dll"))
                foreach (Type type in Assembly.LoadFrom(Path.GetFullPath(dll)).GetTypes())
                    if (typeof(IPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                        loaded.Add((IPlugin)Activator.CreateInstance(type));
            return loaded;
        }
    }
}
