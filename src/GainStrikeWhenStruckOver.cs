/*
 * Counts the strikes a face-down card earns and spends them as extra attacks. A prefix on
 * SlotAttackSlot runs at high priority before the attack resolves. It finds each attack from the
 * other side on a face-down defender in a slot that is not fogged, and calls that defender's Grow.
 * When the card attacks, a GetOpposingSlots postfix reads ExtraStrikes back.
 */
using System.Collections.Generic;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // A Black Pudding gains a tentacle each time an opposing card attacks it while it lies
    // face-down: every such attack earns it one more strike.
    // An attack into a slot fogged by Smother earns nothing.
    public class GainStrikeWhenStruckOver : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// Only ever incremented here, so the earned strikes last as long as the behaviour.
        /// </summary>
        internal int ExtraStrikes;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "GainStrikeWhenStruckOver", typeof(GainStrikeWhenStruckOver)).Id;
        }

        internal void Grow()
        {
            ExtraStrikes++;
            Transform root = PlayableCard.transform;
            // Shakes the card by 0.06 along x and z for 0.3 seconds to show the gain.
            Pixelplacement.Tween.Shake(root, root.localPosition, new Vector3(0.06f, 0f, 0.06f), 0.3f, 0f, Pixelplacement.Tween.LoopType.None);
        }
    }

    [HarmonyPatch(typeof(CombatPhaseManager), nameof(CombatPhaseManager.SlotAttackSlot))]
    internal static class GainStrikeWhenStruckOver_StruckOver
    {
        [HarmonyPrefix, HarmonyPriority(Priority.High)]
        private static void Prefix(CardSlot attackingSlot, CardSlot opposingSlot)
        {
            PlayableCard attacker = attackingSlot != null ? attackingSlot.Card : null;
            PlayableCard defender = opposingSlot != null ? opposingSlot.Card : null;
            // Attacks between cards on the same side, and attacks on a face-up card, earn nothing.
            if (attacker == null || defender == null || attacker.OpponentCard == defender.OpponentCard || !defender.FaceDown)
            {
                return;
            }
            if (Smother.IsFogged(opposingSlot))
            {
                return;
            }
            GainStrikeWhenStruckOver pudding = defender.GetComponent<GainStrikeWhenStruckOver>();
            if (pudding != null)
            {
                pudding.Grow();
            }
        }
    }

    // The pudding's own strikes: one more at the slot across for each tentacle it has earned.
    [HarmonyPatch(typeof(PlayableCard), nameof(PlayableCard.GetOpposingSlots))]
    internal static class GainStrikeWhenStruckOver_Strikes
    {
        [HarmonyPostfix, HarmonyPriority(Priority.Last)]
        private static void Postfix(PlayableCard __instance, List<CardSlot> __result)
        {
            GainStrikeWhenStruckOver pudding = __instance.GetComponent<GainStrikeWhenStruckOver>();
            if (pudding == null || __instance.Slot == null)
            {
                return;
            }
            // Each earned strike adds the slot across once more, so two earned strikes add two
            // more entries.
            for (int i = 0; i < pudding.ExtraStrikes; i++)
            {
                __result.Add(__instance.Slot.opposingSlot);
            }
        }
    }
}
