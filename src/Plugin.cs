/*
 * The BepInEx entry point. Awake stores the logger and finds the mod root folder. It then applies
 * the Harmony patches, registers each ability and the Firedrake appearance through their Init
 * methods, and loads sounds. Every audio file under the root becomes a clip named after its file
 * name without the extension, kept in CustomClips. The GetAudioClip prefix adds those clips to the
 * game's SFX list so they can be found there. ModRoot has to be set before LoadSounds and before
 * any texture is read from it.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using InscryptionAPI.Sound;
using UnityEngine;

namespace FTN
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("cyantist.inscryption.api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("nevernamed.inscryption.sigils", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "FTN";
        public const string PluginName = "From the Neverwhere";
        public const string PluginVersion = "0.1.3";

        internal static ManualLogSource Log;
        internal static string ModRoot;   // the folder containing Cards/ and Resources/

        internal static readonly List<AudioClip> CustomClips = new List<AudioClip>();

        private void Awake()
        {
            Log = Logger;
            // Info.Location is the plugin DLL's path, so the search starts in the DLL's own
            // folder.
            ModRoot = FindModRoot(Path.GetDirectoryName(Info.Location));

            // PatchAll applies every Harmony-attributed class in this assembly, including
            // AudioControllerPatch below.
            new Harmony(PluginGuid).PatchAll();

            AuroraBehaviour.Init();
            LycanBiteBehaviour.Init();
            GrowUpBehaviour.Init();
            ChiGathererBehaviour.Init();
            DeadEndBehaviour.Init();
            EscapeBehaviour.Init();
            InfernoBehaviour.Init();
            StoneborneBehaviour.Init();
            HollowHuntBehaviour.Init();
            MiasmaBehaviour.Init();
            MomentumBehaviour.Init();
            PearlSpewerBehaviour.Init();
            PlunderBehaviour.Init();
            PowerSurgeBehaviour.Init();
            LightningBoltBehaviour.Init();
            ReprisalBehaviour.Init();
            SecondLifeBehaviour.Init();
            WitnessBehaviour.Init();
            FiredrakeAppearance.Init();

            // Runs after ModRoot is set, because the file scan starts there.
            LoadSounds();
        }

        // The assets may sit above the DLL's folder: search up a few levels.
        private static string FindModRoot(string startDir)
        {
            string dir = startDir;
            // Checks at most 8 folders, moving up one level each time. It stops early when
            // GetDirectoryName runs out at the drive root. A DLL in root/plugins/x checks x, then
            // plugins, then root.
            for (int i = 0; i < 8 && !string.IsNullOrEmpty(dir); i++)
            {
                if (Directory.Exists(Path.Combine(dir, "Cards")))
                    return dir;
                dir = Path.GetDirectoryName(dir);
            }

            // If no Cards folder is found, the DLL's own folder is used.
            return startDir;
        }

        // -------------------------------------------------------------- sounds

        private static void LoadSounds()
        {
            // The scan covers every subfolder of the root, not only Resources.
            foreach (string path in Directory.GetFiles(ModRoot, "*.*", SearchOption.AllDirectories))
            {
                string extension = Path.GetExtension(path).ToLowerInvariant();
                // The extension is lower-cased, so ".WAV" is also accepted.
                if (extension != ".wav" && extension != ".ogg" && extension != ".mp3")
                    continue;

                // "Boom.ogg" becomes a clip named "Boom".
                LoadSound(Path.GetFileName(path), Path.GetFileNameWithoutExtension(path));
            }
        }

        private static void LoadSound(string fileName, string soundName)
        {
            AudioClip clip = SoundManager.LoadAudioClip(PluginGuid, fileName);
            if (clip == null)
            {
                // A clip that fails to load is logged and left out, and loading goes on with the
                // next file.
                Log.LogError("Could not load " + fileName);
                return;
            }

            clip.name = soundName;
            CustomClips.Add(clip);
        }
    }

    [HarmonyPatch(typeof(AudioController), "GetAudioClip")]
    internal static class AudioControllerPatch
    {
        [HarmonyPrefix]
        private static void AddCustomClips(ref List<AudioClip> ___SFX)
        {
            foreach (AudioClip clip in Plugin.CustomClips)
                if (!___SFX.Contains(clip))
                    ___SFX.Add(clip);
        }
    }
}
