// Stand-in for the pack manager plug-in (library stand-in): its plugin, whose presence the
// chainloader shows, and a registry of card packs, one per mod prefix.
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

namespace Infiniscryption.PackManagement
{
    public class PackInfo
    {
        public enum PackMetacategory { LeshyPack, P03Pack, GrimoraPack, MagnificusPack }
        public string ModPrefix, Title, Description;
        public Texture2D PackArt;
        public List<PackMetacategory> ValidFor = new List<PackMetacategory>();
        public void SetTexture(Texture2D texture) => PackArt = texture;
    }

    public partial class PackManager
    {
        public static readonly Dictionary<string, PackInfo> AllPacks = new Dictionary<string, PackInfo>();

        // The pack of the mod prefix, made on the first ask.
        public static T GetPackInfo<T>(string modPrefix) where T : PackInfo, new()
        {
            if (!AllPacks.TryGetValue(modPrefix, out PackInfo pack))
                AllPacks[modPrefix] = pack = new T { ModPrefix = modPrefix };
            return (T)pack;
        }
    }

    [BepInPlugin("zorro.inscryption.infiniscryption.packmanager", "Infiniscryption Pack Manager", "1.0")]
    public class PackPlugin : BaseUnityPlugin { }
}
