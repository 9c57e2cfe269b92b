// Does BepInEx's part for the mod and no more: lays out the plugins folder (the built mod with its
// Resources beside it), creates the plugins the way the loader does, dependencies first, calls each
// one's Awake, then each one's Start.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using Infiniscryption.PackManagement;
using UnityEngine;

Paths.PluginPath = AppContext.BaseDirectory;
Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");

BaseUnityPlugin[] plugins = {
    new GameObject("Sigils").AddComponent<NevernamedsSigils.SigilsPlugin>(),
    new GameObject("PackManager").AddComponent<PackPlugin>(),
    new GameObject("FTN").AddComponent<FTN.Plugin>(),
};
foreach (string step in new[] { "Awake", "Start" })
    foreach (BaseUnityPlugin plugin in plugins)
        plugin.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(plugin, null);
plugins[2].Logger.LogInfo("Started");
