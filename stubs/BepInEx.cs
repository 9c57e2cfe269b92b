// Stand-in for BepInEx, the plug-in loader (host stand-in): the plugin base class with its logger,
// config file and location, the plugin attributes, the chainloader's plugin table, a config file
// whose Bind really reads and writes its .cfg file, and a logger that prints.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version stays a plain string here, whereas in BepInEx it is a System.Version parsed from
        /// the text given to the attribute.
        /// </summary>
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public string DependencyGUID;
        public DependencyFlags Flags;
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { this.DependencyGUID = DependencyGUID; this.Flags = Flags; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata;
        public string Location;
        public BaseUnityPlugin Instance;
    }

    // Where the loader keeps its folders; the host sets them before it creates a plugin.
    public static class Paths
    {
        public static string ConfigPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
        public static string PluginPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "plugins");
    }

    // As the loader does: a plugin knows its own metadata and file, gets a logger named after it and
    // a config file named after its GUID, and is entered in the chainloader's table.
    public abstract partial class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin meta = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Metadata = meta, Location = GetType().Assembly.Location, Instance = this };
            Logger = new ManualLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true);
            Bootstrap.Chainloader.PluginInfos[meta.GUID] = Info;
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName;
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        /// <summary>
        /// Writes straight to the console; in BepInEx a log source only raises its LogEvent, and
        /// the registered log listeners do the writing.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        public void LogDebug(object data) => Log("Debug", data);
    }
}

namespace BepInEx.Configuration
{
    public partial class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => (Section + "\n" + Key).GetHashCode();
        public override string ToString() => Section + "." + Key;
    }

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; protected set; }
        public string Description { get; protected set; }
        public abstract object BoxedValue { get; }
        public abstract void SetSerializedValue(string value);
        public string GetSerializedValue() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value here changes only the property, whereas in BepInEx the setter raises
        /// SettingChanged and, when SaveOnConfigSet is on, writes the file again.
        /// </summary>
        public T Value { get; set; }
        public override object BoxedValue => Value;
        internal ConfigEntry(ConfigDefinition definition, T value, string description) { Definition = definition; Value = value; Description = description; }

        // Text that does not parse as T leaves the value as it was.
        public override void SetSerializedValue(string value)
        {
            // A failed parse is dropped silently here, whereas BepInEx logs a warning that the
            // stored value could not be parsed and will be ignored.
            try { Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value.Trim()); }
            catch (Exception) { }
        }
    }

    // A .cfg file of [Section] headers and "Key = Value" lines. Lines that no Bind has claimed are
    // kept as orphaned entries and written back on save.
    public partial class ConfigFile
    {
        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        protected Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public void Reload()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                ConfigDefinition def = new ConfigDefinition(section, line.Substring(0, eq).Trim());
                string value = line.Substring(eq + 1).Trim();
                if (entries.TryGetValue(def, out ConfigEntryBase entry)) entry.SetSerializedValue(value);
                else OrphanedEntries[def] = value;
            }
        }

        // Takes the stored text for the key when the file has one, else the default; then saves.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigDefinition def = new ConfigDefinition(section, key);
            if (entries.TryGetValue(def, out ConfigEntryBase existing)) return (ConfigEntry<T>)existing;
            ConfigEntry<T> entry = new ConfigEntry<T>(def, defaultValue, description);
            entries[def] = entry;
            if (OrphanedEntries.TryGetValue(def, out string stored))
            {
                entry.SetSerializedValue(stored);
                OrphanedEntries.Remove(def);
            }
            if (SaveOnConfigSet) Save();
            return entry;
        }

        public void Save()
        {
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var lines = new List<string>();
            var all = entries.Values.Select(e => (e.Definition, Text: e.GetSerializedValue(), e.Description))
                .Concat(OrphanedEntries.Select(o => (Definition: o.Key, Text: o.Value, Description: (string)null)));
            foreach (var group in all.GroupBy(e => e.Definition.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                lines.Add("[" + group.Key + "]");
                lines.Add("");
                foreach (var e in group)
                {
                    // Only the description line goes above a key here, whereas BepInEx also writes
                    // the setting's type and default value as # lines.
                    if (e.Description != null) lines.Add("## " + e.Description);
                    lines.Add(e.Definition.Key + " = " + e.Text);
                    lines.Add("");
                }
            }
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }
}
