using DiskCardGame;
using HarmonyLib;
using UnityEngine;

namespace FTN
{
    // The Minotaur never attacks its own Wall: an attack on a card that is its Wall counts as blocked.
    [HarmonyPatch(typeof(PlayableCard), "AttackIsBlocked")]
    internal static class MinotaurRefusalPatch
    {
        [HarmonyPostfix]
        private static void Postfix(PlayableCard __instance, CardSlot opposingSlot, ref bool __result)
        {
            // Attacks that are already blocked, and empty slots, are left as the game decided.
            if (__result || opposingSlot == null || opposingSlot.Card == null)
                return;

            // Because __result is false here, this can only turn an attack into a blocked one, and
            // only for a card with DeadEnd.
            if (__instance.Info.SpecialAbilities.Contains(DeadEndBehaviour.ability))
                __result = DeadEndBehaviour.IsWall(__instance, opposingSlot.Card);
        }
    }
}
