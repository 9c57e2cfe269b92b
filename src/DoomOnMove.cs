/*
 * Stamps opposing cards with DoomMark as this card moves. Only this card's own slot assignment
 * triggers it. lastSlot keeps where the card stood before, so each move compares the old slot with
 * the new one. The code collects the living, unmarked opposing cards the card passed, then gives
 * each one the DoomMark ability before calling its Stamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // The Hound. Whenever it moves, every opposing card along its path is stamped, exactly
    // where it is.
    public class DoomOnMove : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// Stays null until the first assignment, and that assignment only records the slot, so
        /// placing the card on the board stamps nothing.
        /// </summary>
        private CardSlot lastSlot;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "DoomOnMove", typeof(DoomOnMove)).Id;
        }

        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            return otherCard == PlayableCard && PlayableCard.Slot != lastSlot;
        }

        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            CardSlot fromSlot = lastSlot;
            CardSlot toSlot = PlayableCard.Slot;
            lastSlot = toSlot;
            if (fromSlot == null)
            {
                yield break;
            }

            // Walk the card's path back. Sideways it passes each card across the lanes it crosses;
            // moving over to the other side it meets the one across its new slot.
            List<PlayableCard> victims = new List<PlayableCard>();
            if (fromSlot.IsPlayerSlot == toSlot.IsPlayerSlot)
            {
                List<CardSlot> opposingSlots = Singleton<BoardManager>.Instance.GetSlots(!toSlot.IsPlayerSlot);
                // Walks the lanes after the start up to and including the destination: a move from
                // lane 1 to lane 3 gives i = 2, then i = 3.
                int step = toSlot.Index > fromSlot.Index ? 1 : -1;
                for (int i = fromSlot.Index + step; i != toSlot.Index + step; i += step)
                {
                    victims.Add(opposingSlots[i].Card);
                }
            }
            else
            {
                victims.Add(toSlot.opposingSlot.Card);
            }
            // Any card that already carries a DoomMark is left out here, so it is not stamped a
            // second time.
            victims.RemoveAll(v => v == null || v.Dead || v.GetComponent<DoomMark>() != null);
            if (victims.Count == 0)
            {
                yield break;
            }

            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
            PlayableCard.Anim.LightNegationEffect();
            yield return new WaitForSeconds(0.2f);
            foreach (PlayableCard victim in victims)
            {
                // AddAbility attaches the DoomMark behaviour that GetComponent then finds, so
                // these two calls must keep this order.
                victim.TriggerHandler.AddAbility(DoomMark.ability);
                victim.GetComponent<DoomMark>().Stamp();
                yield return new WaitForSeconds(0.15f);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }
}
