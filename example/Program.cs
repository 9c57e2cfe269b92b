// Does BepInEx's part for the mod and no more: lays out the plugins folder (the built mod with its
// Resources beside it), creates the plugins the way the loader does, calls Awake, then Start.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using Infiniscryption.PackManagement;
using UnityEngine;

Paths.PluginPath = AppContext.BaseDirectory;
Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");

new GameObject("PackManager").AddComponent<PackPlugin>();
FTN.Plugin plugin = new GameObject("FTN").AddComponent<FTN.Plugin>();
foreach (string step in new[] { "Awake", "Start" })
    typeof(FTN.Plugin).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
plugin.Logger.LogInfo("Started");
