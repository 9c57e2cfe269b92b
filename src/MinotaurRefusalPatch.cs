/*
 * Adds to the game's check for blocked attacks: an attack the game would allow counts as blocked
 * when the attacker carries DeadEnd and DeadEnd.IsWall accepts the defender.
 */
using HarmonyLib;

namespace FTN
{
    // A card with the dead-end ability refuses to attack into a card it counts as a wall.
    [HarmonyPatch(typeof(DiskCardGame.PlayableCard), nameof(DiskCardGame.PlayableCard.AttackIsBlocked))]
    internal static class MinotaurRefusalPatch
    {
        [HarmonyPostfix]
        private static void Postfix(DiskCardGame.PlayableCard __instance, DiskCardGame.CardSlot opposingSlot, ref bool __result)
        {
            // An attack that is already blocked, or one into an empty slot, is left as the game
            // decided.
            if (__result || opposingSlot == null || opposingSlot.Card == null)
            {
                return;
            }
            if (__instance.Info.SpecialAbilities.Contains(DeadEnd.ability) && DeadEnd.IsWall(__instance, opposingSlot.Card))
            {
                __result = true;
            }
        }
    }
}
