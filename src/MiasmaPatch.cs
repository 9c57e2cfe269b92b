/*
 * A Harmony postfix on PlayableCard.GetPassiveAttackBuffs that lowers a board card's attack by one
 * for each face-up Miasma card on the other side.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;

namespace FTN;

[HarmonyPatch(typeof(PlayableCard), "GetPassiveAttackBuffs")]
internal static class MiasmaPatch
{
    [HarmonyPostfix]
    private static void Postfix(PlayableCard __instance, ref int __result)
    {
        // Cards that are off the board, or that have MadTinkerer, keep their buff unchanged.
        if (!__instance.OnBoard || __instance.HasAbility(Ability.MadTinkerer))
            return;

        BoardManager board = Singleton<BoardManager>.Instance;
        if (board == null)
            return;

        int count = 0;
        foreach (PlayableCard card in board.CardsOnBoard)
        {
            if (card == null || card.OpponentCard == __instance.OpponentCard || card.FaceDown)
                continue;

            if (!MiasmaBehaviour.Has(card))
                continue;

            // A Miasma card with SkeletonStrafe does not weaken the card directly across from it.
            if (card.HasAbility(Ability.SkeletonStrafe) && __instance.Slot != null && __instance.Slot.opposingSlot == card.Slot)
                continue;

            count++;
        }

        // Example: two qualifying Miasma cards turn a passive buff of 1 into -1.
        __result -= count;
    }
}
