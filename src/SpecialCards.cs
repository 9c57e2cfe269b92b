/*
 * Six special triggered abilities for enemy cards, each registered by a static Init that stores
 * the returned Id in its class's static field. Each class pairs a RespondsTo check with the
 * coroutine that runs when the check passes, and acts through PlayableCard, BoardManager.Instance
 * and the Util helpers. Aurora, HollowHunt and Witness read named card properties through
 * Util.Prop. State between triggers lives in per-instance fields (lastSlot, released, striking),
 * except the Witness counter, which sits in the run state under one key shared by every Witness
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using UnityEngine;

namespace FTN
{
    // Special behaviours for the enemy cards.

    // Inferno: ignites every card on the other side when it resolves, on its
    // side's upkeep, and ignites each card the other side plays.
    public class Inferno : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// Init has to run before the static field is read; until then the field holds its default
        /// value.
        /// </summary>
        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "Inferno", typeof(Inferno)).Id;

        public override bool RespondsToResolveOnBoard() => PlayableCard != null;

        public override IEnumerator OnResolveOnBoard() { yield return IgniteAll(); }

        /// <summary>
        /// A player-side card fires on the player's upkeep and an opponent card on the opponent's,
        /// because playerUpkeep must equal !OpponentCard.
        /// </summary>
        public override bool RespondsToUpkeep(bool playerUpkeep) =>
            PlayableCard != null && PlayableCard.OnBoard && (playerUpkeep == !PlayableCard.OpponentCard);

        public override IEnumerator OnUpkeep(bool playerUpkeep) { yield return IgniteAll(); }

        public override bool RespondsToOtherCardResolve(PlayableCard otherCard) =>
            PlayableCard != null && PlayableCard.OnBoard && otherCard != null && otherCard.OpponentCard != PlayableCard.OpponentCard;

        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard) { yield return Util.Ignite(otherCard); }

        IEnumerator IgniteAll()
        {
            // Loops over a copy, so changes to CardsOnBoard during an ignite don't disturb the
            // iteration.
            var cards = BoardManager.Instance.CardsOnBoard.ToList();
            foreach (var card in cards)
            {
                if (card != null && card.OpponentCard != PlayableCard.OpponentCard)
                    yield return Util.Ignite(card);
            }
        }
    }

    // Omen: when it moves, it marks the opposing cards of every slot it
    // passed on the way to its new one.
    public class Omen : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "Omen", typeof(Omen)).Id;

        /// <summary>
        /// Slot recorded at the previous assignment; it is null until the first one, so the first
        /// placement only seeds it and marks nothing.
        /// </summary>
        CardSlot lastSlot;

        /// <summary>
        /// Fires only for this card's own assignments, and only when the slot differs from the
        /// recorded one.
        /// </summary>
        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard) =>
            otherCard == PlayableCard && PlayableCard.Slot != lastSlot;

        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            var from = lastSlot;
            var to = PlayableCard.Slot;
            // Recorded before the early exit so the first assignment still sets it.
            lastSlot = to;
            if (from == null) yield break;

            List<PlayableCard> victims = new List<PlayableCard>();
            if (from.IsPlayerSlot == to.IsPlayerSlot)
            {
                // Same side: mark everyone opposing it crossed past.
                var opposing = BoardManager.Instance.GetSlots(!to.IsPlayerSlot);
                // Trace: from index 1 to 3, dir is 1 and i takes 2 and 3, stopping at 4; from 3 to
                // 0, i takes 2, 1 and 0. The start slot is left out and the destination is
                // included.
                int dir = to.Index > from.Index ? 1 : -1;
                for (int i = from.Index + dir; i != to.Index + dir; i += dir)
                    victims.Add(opposing[i].Card);
            }
            else
            {
                // Crossed over: mark what's directly opposing now.
                victims.Add(to.opposingSlot.Card);
            }
            // Empty slots, dead cards and cards already holding DoomMark are dropped, so no card
            // gets stamped twice; the same-side loop visits each index once.
            victims.RemoveAll(v => v == null || v.Dead || v.GetComponent<DoomMark>() != null);
            if (victims.Count == 0) yield break;

            ViewManager.Instance.SwitchToView(View.Board);
            PlayableCard.Anim.LightNegationEffect();
            yield return new WaitForSeconds(0.2f);
            foreach (var victim in victims)
            {
                // The next line reads the DoomMark component, so the ability is added first.
                victim.TriggerHandler.AddAbility(DoomMark.ability);
                victim.GetComponent<DoomMark>().Stamp();
                yield return new WaitForSeconds(0.15f);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    // Aurora: swaps itself for one of its celestials on draw.
    public class Aurora : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "Aurora", typeof(Aurora)).Id;

        public override bool RespondsToDrawn() => PlayableCard != null;

        public override IEnumerator OnDrawn()
        {
            // With no celestials listed, the card stays as drawn.
            var pool = Util.CardsFromNames(Util.Prop(PlayableCard.Info, "FTN_Celestials"));
            if (pool.Count == 0) yield break;
            // The random pick is looked up again by name, and that result is what SetInfo
            // receives.
            var chosen = CardLoader.GetCardByName(pool[UnityEngine.Random.Range(0, pool.Count)].name);
            yield return new WaitForSeconds(0.4f);
            Util.PlaySound(PlayableCard.Info, "FTN_AuroraSound");
            PlayableCard.Anim.PlayTransformAnimation();
            // The data swap comes after the transform animation starts, so the card changes during
            // it.
            PlayableCard.SetInfo(chosen);
        }
    }

    // Hollow Hunt: releases its tenants into free slots on the other side at
    // the end of its side's turn and when it dies. Hard cap of 3.
    public class HollowHunt : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        const int MaxTenants = 3;
        /// <summary>
        /// Counts releases for this card across both triggers; both checks compare it to
        /// MaxTenants.
        /// </summary>
        int released = 0;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "HollowHunt", typeof(HollowHunt)).Id;

        /// <summary>
        /// Rebuilt on each call, so slots filled by earlier releases drop out.
        /// </summary>
        List<CardSlot> FreeSlots() =>
            BoardManager.Instance.GetSlots(PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();

        List<CardInfo> Tenants() => Util.CardsFromNames(Util.Prop(PlayableCard.Info, "FTN_Tenants"));

        IEnumerator Release(CardSlot slot, List<CardInfo> tenants)
        {
            // Counted before the summon, so a release counts toward the cap as soon as it starts.
            released++;
            var chosen = tenants[UnityEngine.Random.Range(0, tenants.Count)];
            yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName(chosen.name), slot, 0.15f);
        }

        /// <summary>
        /// Once three tenants are out, or no slot is free, turn end stops responding.
        /// </summary>
        public override bool RespondsToTurnEnd(bool playerTurnEnd) =>
            PlayableCard != null && PlayableCard.OnBoard &&
            (playerTurnEnd == !PlayableCard.OpponentCard) &&
            released < MaxTenants && FreeSlots().Count > 0;

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            var tenants = Tenants();
            var free = FreeSlots();
            // Tenants are checked only here, so with an empty list the trigger still fires but
            // places nothing.
            if (tenants.Count > 0 && free.Count > 0)
                yield return Release(free[UnityEngine.Random.Range(0, free.Count)], tenants);
        }

        /// <summary>
        /// A sacrificed card releases nothing.
        /// </summary>
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) =>
            !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard;

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            var tenants = Tenants();
            var free = FreeSlots();
            // Trace: with 1 released and 4 free slots, the loop runs twice to reach 3; each chosen
            // slot is removed, so no slot is used twice.
            while (tenants.Count > 0 && released < MaxTenants && free.Count > 0)
            {
                var slot = free[UnityEngine.Random.Range(0, free.Count)];
                free.Remove(slot);
                yield return Release(slot, tenants);
            }
        }
    }

    // Reprisal: whenever it deals damage to a card outside its own opposing
    // slot, it strikes that card again for the same amount.
    public class Reprisal : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "Reprisal", typeof(Reprisal)).Id;

        /// <summary>
        /// Stops the follow-up hit from starting another: while the flag is set,
        /// RespondsToDealDamage returns false.
        /// </summary>
        bool striking = false;

        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            if (striking || PlayableCard == null || !PlayableCard.OnBoard || PlayableCard.Slot == null) return false;
            if (target == null || target.Dead || target.Slot == null) return false;
            // Damage to the card directly across gets no second strike; only hits landing
            // elsewhere do.
            return target.Slot != PlayableCard.Slot.opposingSlot;
        }

        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            striking = true;
            yield return new WaitForSeconds(0.15f);
            // Checked again after the delay in case the first hit already killed the target.
            if (target != null && !target.Dead)
            {
                PlayableCard.Anim.PlayTransformAnimation();
                yield return target.TakeDamage(amount, PlayableCard);
            }
            striking = false;
        }
    }

    // Witness: evolves into its override form, in the deck too, after a set
    // number of its allies have died outside combat during the run.
    public class Witness : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// The key is shared by every Witness card in the run, so deaths seen by one count toward
        /// another.
        /// </summary>
        const string CountKey = "SixHorns_Witnessed";
        const int Needed = 6;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("FTN", "Witness", typeof(Witness)).Id;

        /// <summary>
        /// Counts only allies on the same side that die outside combat, never the Witness itself.
        /// </summary>
        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) =>
            PlayableCard != null && PlayableCard.OnBoard &&
            card != PlayableCard &&
            !fromCombat &&
            card.OpponentCard == PlayableCard.OpponentCard;

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            int count = ModdedSaveManager.RunState.GetValueAsInt("FTN", CountKey) + 1;
            ModdedSaveManager.RunState.SetValue("FTN", CountKey, count);
            // The sixth qualifying death raises count to 6 and goes past this check; deaths one to
            // five stop here.
            if (count < Needed) yield break;

            var form = Util.GetCard(Util.Prop(PlayableCard.Info, "WitnessOverride"));
            // Without an override form the counter isn't reset, so it keeps climbing and each
            // later death tries again.
            if (form == null) yield break;

            ModdedSaveManager.RunState.SetValue("FTN", CountKey, 0);

            var deck = SaveManager.SaveFile.CurrentDeck;
            // Only the first deck card with this name is replaced; with none in the deck, the
            // battle card still transforms.
            var inDeck = deck.Cards.FirstOrDefault(c => c.name == PlayableCard.Info.name);
            if (inDeck != null)
            {
                deck.RemoveCard(inDeck);
                deck.AddCard(CardLoader.GetCardByName(form.name));
            }

            Util.PlaySound(PlayableCard.Info, "Witness.wav");
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("The six horn have seen enough.");
            // The battle card transforms only after the deck is updated and the text has been
            // dismissed.
            yield return PlayableCard.TransformIntoCard(form);
        }
    }
}
