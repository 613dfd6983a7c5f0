// Stand-in for the BepInEx mod loader (BepInEx.dll): a small working replacement of the plug-in base
// class, its attributes, the config file and the log that the plug-in uses. The host sets Paths.ConfigPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name;
        /// <summary>
        /// Version is ignored here, while BepInEx keeps it as the plug-in's version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// Both arguments are dropped, so no dependency is checked here; BepInEx uses them to order
        /// loading and to skip plug-ins whose dependency is missing.
        /// </summary>
        public BepInDependency(string DependencyGUID, string MinimumVersion) { }
    }

    public static class Paths
    {
        public static string ConfigPath;
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string self) => string.IsNullOrWhiteSpace(self);
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;
        public ManualLogSource(string sourceName) { this.sourceName = sourceName; }
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        // The file's values by section and key, as last read.
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public ConfigFile(string path)
        {
            this.path = path;
            Reload();
        }

        /// <summary>
        /// Binding the same section and key again adds a second entry here; BepInEx gives back the
        /// entry already bound for them.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            entries.Add(entry);
            if (values.TryGetValue(section + "." + key, out string text))
            {
                entry.Text = text;
            }
            Save();
            return entry;
        }

        public void Reload()
        {
            values = new Dictionary<string, string>();
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                if (line.StartsWith("["))
                {
                    section = line.Trim('[', ']');
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    values[section + "." + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            foreach (ConfigEntryBase entry in entries.Where(e => values.ContainsKey(e.Section + "." + e.Key)))
            {
                entry.Text = values[entry.Section + "." + entry.Key];
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var section in entries.GroupBy(e => e.Section))
            {
                lines.Add($"[{section.Key}]");
                foreach (ConfigEntryBase entry in section)
                {
                    lines.Add("");
                    lines.Add($"## {entry.Description}");
                    lines.Add($"{entry.Key} = {entry.Text}");
                }
                lines.Add("");
            }
            File.WriteAllLines(path, lines);
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section, Key, Description;
        // The value as the file writes it.
        internal abstract string Text { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        internal override string Text
        {
            get => typeof(T) == typeof(bool) ? Value.ToString().ToLowerInvariant() : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            // Text that does not convert throws here; BepInEx logs a warning and keeps the entry's
            // value.
            set => Value = (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
