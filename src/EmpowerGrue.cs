/*
 * Gives the Grue one more attack on the slot across while an EmpowerGrue card stands on its side.
 * The behaviour itself only marks cards. The GetOpposingSlots postfix finds the Grue by card name
 * and asks Darkens whether its side holds such a card.
 */
using System.Collections.Generic;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // While a living card with this stands on the Grue's side, the Grue strikes the slot
    // across once more.
    public class EmpowerGrue : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        internal const string Grue = "BeastNevernamed Grue";

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "EmpowerGrue", typeof(EmpowerGrue)).Id;
        }

        internal static bool Darkens(PlayableCard grue)
        {
            // Scans the Grue's own side. One living carrier is enough, and several carriers still
            // add only one strike.
            foreach (CardSlot slot in Singleton<BoardManager>.Instance.GetSlots(!grue.OpponentCard))
            {
                if (slot.Card != null && !slot.Card.Dead && slot.Card.GetComponent<EmpowerGrue>() != null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [HarmonyPatch(typeof(PlayableCard), nameof(PlayableCard.GetOpposingSlots))]
    internal static class EmpowerGrue_Grue
    {
        /// <summary>
        /// Runs after other postfixes. Adding the slot across again leaves a second entry for the
        /// same slot, which is the extra strike.
        /// </summary>
        [HarmonyPostfix, HarmonyPriority(Priority.Last)]
        private static void Postfix(PlayableCard __instance, List<CardSlot> __result)
        {
            if (__instance.Info.name == EmpowerGrue.Grue && __instance.Slot != null && EmpowerGrue.Darkens(__instance))
            {
                __result.Add(__instance.Slot.opposingSlot);
            }
        }
    }
}
