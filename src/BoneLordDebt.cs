/*
 * Carries the sacrificed card from the removal altar's selection step to its boon step through
 * BoneLordDebt.PendingSacrifice, a static shared by three patches. When the stored card is Old
 * Debt, the boon card built for display is swapped for Buer. Choosing it then adds Buer to the
 * deck and skips the game's boon handling. A fourth patch wraps battle cleanup to award Old Debt
 * once per run, with the award recorded in modded run state.
 */
using System.Collections;
using System.Reflection;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Saves;
using UnityEngine;

namespace FTN
{
    internal static class BoneLordDebt
    {
        // The card last sacrificed at the removal altar, until its boon step is done.
        internal static CardInfo PendingSacrifice;
    }

    // The card sacrificed at the card removal altar is remembered. Sacrificing Old Debt there
    // grants Buer in place of the boon.
    [HarmonyPatch(typeof(CardRemoveSequencer), "OnSelectionEnded")]
    internal static class BoneLordDebt_CaptureSacrifice
    {
        [HarmonyPostfix]
        private static void Postfix(CardRemoveSequencer __instance)
        {
            // When Buer is switched off, the stored card is cleared, so an earlier sacrifice
            // cannot swap a later boon.
            if (!FTNConfig.EnableBuer.Value) { BoneLordDebt.PendingSacrifice = null; return; }

            // sacrificeSlot is a private field, reached by reflection.
            SelectCardFromDeckSlot slot = (SelectCardFromDeckSlot)AccessTools.Field(typeof(CardRemoveSequencer), "sacrificeSlot").GetValue(__instance);
            BoneLordDebt.PendingSacrifice = slot != null && slot.Card != null ? slot.Card.Info : null;
        }
    }

    // The boon card shown for an Old Debt sacrifice is Buer.
    [HarmonyPatch(typeof(BoonsUtil), "CreateCardForBoon", new System.Type[] { typeof(BoonData.Type) })]
    internal static class BoneLordDebt_SwapBoonCard
    {
        [HarmonyPostfix]
        private static void Postfix(ref CardInfo __result)
        {
            // Matches by internal name, so other sacrifices keep the game's boon card.
            if (BoneLordDebt.PendingSacrifice != null && BoneLordDebt.PendingSacrifice.name == "FTN_OldDebt")
                __result = CardLoader.GetCardByName("FTN_Buer");
        }
    }

    [HarmonyPatch(typeof(CardRemoveSequencer), "OnBoonSelected")]
    internal static class BoneLordDebt_GrantBuer
    {
        [HarmonyPrefix]
        private static bool Prefix(CardRemoveSequencer __instance, MainInputInteractable boonCard)
        {
            // Returning true lets the game's own boon handling run for any other sacrifice.
            if (BoneLordDebt.PendingSacrifice == null || BoneLordDebt.PendingSacrifice.name != "FTN_OldDebt")
                return true;

            // Buer is added directly, and the original method is skipped, so no boon is applied.
            RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_Buer"));
            // Disabled so the revealed card cannot be chosen again.
            boonCard.SetEnabled(false);
            ((SelectableCard)boonCard).SetInteractionEnabled(false);
            __instance.StartCoroutine(Reveal(__instance, (SelectableCard)boonCard));
            // Cleared so the next altar visit starts without the old sacrifice.
            BoneLordDebt.PendingSacrifice = null;
            return false;
        }

        private static IEnumerator Reveal(CardRemoveSequencer instance, SelectableCard boonCard)
        {
            MethodInfo examine = AccessTools.Method(typeof(CardChoicesSequencer), "ExamineCardWithDialogue");
            // The private examine routine is invoked by reflection and awaited before the boon is
            // marked taken.
            yield return (IEnumerator)examine.Invoke(instance, new object[] { boonCard, "[c:bR]A debt remembered is a door unlocked.[c:]" });
            // Set after the dialogue, so the boon step counts as done only once the reveal ends.
            AccessTools.Field(typeof(CardRemoveSequencer), "boonTaken").SetValue(instance, true);
        }
    }

    // Winning a battle on the fifth turn with five Bones and five cards in hand: Old Debt joins the deck, once per run.
    [HarmonyPatch(typeof(TurnManager), "CleanupPhase")]
    internal static class BoneLordDebt_Fives
    {
        [HarmonyPostfix]
        private static IEnumerator Postfix(IEnumerator __result, TurnManager __instance)
        {
            // The run-state flag blocks a second award even after Old Debt has left the deck, for
            // example by being traded for Buer.
            if (FTNConfig.EnableBuer.Value && !ModdedSaveManager.RunState.GetValueAsBoolean("FTN", "OldDebtGiven"))
            {
                bool hasDebt = RunState.Run.playerDeck.Cards.Exists(c => c.name == "FTN_OldDebt" || c.name == "FTN_Buer");
                // All four fives must hold at this moment. A deck holding Old Debt or Buer never
                // qualifies.
                if (!hasDebt && __instance.TurnNumber == 5 &&
                    ResourcesManager.Instance.PlayerBones == 5 &&
                    PlayerHand.Instance.CardsInHand.Count == 5 &&
                    SecretBattle.PlayerWon(__instance))
                {
                    ModdedSaveManager.RunState.SetValue("FTN", "OldDebtGiven", true);
                    RunState.Run.playerDeck.AddCard(CardLoader.GetCardByName("FTN_OldDebt"));
                    yield return TextDisplayer.Instance.ShowThenClear("[c:R]Five. Five. Five.[c:]", 2f);
                }
            }
            // The original cleanup is yielded last, so the checks above see the state before the
            // game's cleanup runs.
            yield return __result;
        }
    }
}
