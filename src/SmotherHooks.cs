/*
 * Three Harmony patches enforce the fog during combat and triggers. A covered card's attack
 * sequence is replaced with an empty one. Any strike into a fogged slot is dropped unless the
 * attacker passes IgnoreSmother.Has. A covered card's AbilityBehaviour receivers are removed from
 * its trigger list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;

namespace FTN;

[HarmonyPatch(typeof(CombatPhaseManager), "SlotAttackSequence")]
internal static class SmotherNoAttack
{
    [HarmonyPrefix]
    static bool Prefix(CardSlot slot, ref IEnumerator __result)
    {
        if (slot == null || !Smother.Covers(slot.Card))
        {
            return true;
        }
        // Returning false skips the original; the caller still runs __result, so an empty
        // enumerator makes the sequence end at once.
        __result = Enumerable.Empty<object>().GetEnumerator();
        return false;
    }
}

[HarmonyPatch(typeof(CombatPhaseManager), "SlotAttackSlot")]
internal static class SmotherNoTarget
{
    [HarmonyPrefix, HarmonyPriority(Priority.Low)]
    static bool Prefix(CardSlot attackingSlot, CardSlot opposingSlot, ref IEnumerator __result)
    {
        bool immuneAttacker = attackingSlot != null && attackingSlot.Card != null && IgnoreSmother.Has(attackingSlot.Card);
        // Checks the slot rather than its card, so an empty fogged slot also stops a strike from
        // passing through it.
        if (!Smother.IsFogged(opposingSlot) || immuneAttacker)
        {
            return true;
        }
        __result = Enumerable.Empty<object>().GetEnumerator();
        return false;
    }
}

[HarmonyPatch(typeof(CardTriggerHandler), "GetAllReceivers")]
internal static class SmotherSilence
{
    [HarmonyPostfix]
    static void Postfix(CardTriggerHandler __instance, List<TriggerReceiver> __result)
    {
        if (Smother.Fog.Count > 0 && Smother.Covers(__instance.GetComponent<PlayableCard>()))
        {
            __result.RemoveAll(r => r is AbilityBehaviour);
        }
    }
}
