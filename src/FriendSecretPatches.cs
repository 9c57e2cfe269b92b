/*
 * Harmony patches on Opponent that run only while the shared FriendSecret.FriendBattle flag is set
 * and leave the game unchanged otherwise. The intro prefix hides the usual opponent, the queue
 * postfix places FTN_Friend once using FriendSecret.friendArrived, and the surrender postfix
 * blocks surrender.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using UnityEngine;

namespace FTN
{
    // Friend joins the fight as an opponent. While the friend battle is on,
    // the usual opponent stays hidden and its intro is skipped; once the first
    // cards are queued the friend drops into a random empty opponent slot.

    // The usual opponent's seat stays empty: every visible renderer is
    // switched off and remembered, and the intro does nothing.
    [HarmonyPatch(typeof(Opponent), "IntroSequence")]
    static class FriendSecret_EmptySeat
    {
        [HarmonyPrefix]
        static bool Prefix(ref IEnumerator __result)
        {
            // With the flag off, returning true lets the original intro run unchanged.
            if (!FriendSecret.FriendBattle)
                return true;

            foreach (var renderer in OpponentAnimationController.Instance.GetComponentsInChildren<Renderer>())
            {
                // Only renderers that were on get switched off and recorded, so hiddenLeshy holds
                // just what this prefix hid.
                if (renderer.enabled)
                {
                    renderer.enabled = false;
                    FriendSecret.hiddenLeshy.Add(renderer);
                }
            }
            // Returning false skips the original IntroSequence, so the caller runs the enumerator
            // assigned here instead.
            __result = FriendSecret.Nothing();
            return false;
        }
    }

    [HarmonyPatch(typeof(Opponent), "QueueNewCards")]
    static class FriendSecret_Arrival
    {
        [HarmonyPostfix]
        static IEnumerator Postfix(IEnumerator __result)
        {
            // Running the original queue routine first means the friend appears only after the new
            // cards are queued.
            yield return __result;
            if (!FriendSecret.FriendBattle || FriendSecret.friendArrived)
                yield break;
            // Set before the slot check, so later calls skip this even when no slot was free.
            FriendSecret.friendArrived = true;

            // The friend takes a random empty opponent slot.
            var empty = BoardManager.Instance.OpponentSlotsCopy.FindAll(s => s.Card == null);
            if (empty.Count == 0)
                yield break;

            // Step back to the board, let the queued summons land, then drop in.
            ViewManager.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(1.5f);
            AudioController.Instance.PlaySound2D("FriendArrives", MixerGroup.None, 1f, 0f);
            // Unity's integer Random.Range excludes its upper bound: with 3 empty slots the index
            // is 0, 1 or 2.
            var slot = empty[UnityEngine.Random.Range(0, empty.Count)];
            yield return BoardManager.Instance.CreateCardInSlot(
                CardLoader.GetCardByName("FTN_Friend"), slot);
            yield return new WaitForSeconds(1f);
        }
    }

    // The friend battle can't be surrendered.
    [HarmonyPatch(typeof(Opponent), "CanOfferSurrender")]
    static class FriendSecret_NoSurrender
    {
        [HarmonyPostfix]
        static void Postfix(ref bool __result)
        {
            // Overrides whatever the original returned, but only while the friend battle is on.
            if (FriendSecret.FriendBattle)
                __result = false;
        }
    }
}
