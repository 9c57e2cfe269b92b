/*
 * Creates the mod's cards and, when the PackManager plugin is loaded, a card pack for them. Init
 * registers the cards unconditionally, while InitPack builds the pack only on that plugin's
 * presence.
 */
using BepInEx.Bootstrap;
using System.Runtime.CompilerServices;

namespace FTN
{
    internal static class Cards
    {
        /// <summary>
        /// This is PackManager's BepInEx plugin GUID. It is used as a dictionary key, so it must
        /// match that GUID character for character, including case.
        /// </summary>
        private const string PackManagerGuid = "zorro.inscryption.infiniscryption.packmanager";

        /// <summary>
        /// Calls 49 card classes' Init methods, in alphabetical order of class name.
        /// </summary>
        internal static void Init()
        {
            BlackShuck.Init();
            Boggart.Init();
            Buer.Init();
            Byakko.Init();
            Carbuncle.Init();
            CauldronBeast.Init();
            Cheshire.Init();
            CheshireGrin.Init();
            Chimera.Init();
            DeepOne.Init();
            DustBunny.Init();
            Egg.Init();
            FearDorcha.Init();
            Firedrake.Init();
            Friend.Init();
            Gargoyle.Init();
            GargoyleGold.Init();
            Gaze.Init();
            GiantSpaceClam.Init();
            Gryla.Init();
            Harpie.Init();
            Haze.Init();
            Karkas.Init();
            Kobold.Init();
            Krampus.Init();
            Lycan.Init();
            Machination.Init();
            Mahamba.Init();
            MariLwyd.Init();
            Miasma.Init();
            Minotaur.Init();
            Mycoshroom.Init();
            NorthernLights.Init();
            OldDebt.Init();
            QuestingBeast.Init();
            Raiju.Init();
            Raze.Init();
            RearmingTrap.Init();
            Shoggoth.Init();
            SixHorns.Init();
            StalkingHorse.Init();
            Teumessian.Init();
            TotemPole.Init();
            Tree.Init();
            Umibozu.Init();
            VoidPearl.Init();
            Wall.Init();
            Werepup.Init();
            Wickerthings.Init();
        }

        internal static void InitPack()
        {
            // PluginInfos is the BepInEx chainloader's table of plugins keyed by GUID. If
            // PackManager is absent, nothing is built, and the cards from Init stay registered
            // either way.
            if (Chainloader.PluginInfos.ContainsKey(PackManagerGuid))
            {
                CreatePack();
            }
        }

        /// <summary>PackManager is optional, so the pack is built and the PackManager types only ever load when its guid is present</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreatePack()
        {
            NeverwherePack.Create();
        }
    }
}
