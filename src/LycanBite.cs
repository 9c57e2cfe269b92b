/*
 * Marks each living card this card damages and, when a marked card or one it killed dies while
 * this card is still on the board, creates the card named by its "LycanBiteOverride" property in a
 * random empty slot on this card's own side. The damage trigger fills the per-instance set and the
 * death trigger drains it. No card appears when no slot is free or the name finds no card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
	// Prey it has bitten or killed rises again on its side of the board as the card named in its override.
	public class LycanBite : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;
		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "LycanBite", typeof(LycanBite)).Id; }

		/// <summary>
		/// Holds cards hit but not yet dead; entries leave only when that card dies.
		/// </summary>
		private readonly HashSet<PlayableCard> marked = new HashSet<PlayableCard>();

		public override bool RespondsToDealDamage(int amount, PlayableCard target)
		{
			// A blow that leaves the target without health is not marked here; that kill is caught
			// instead by the killer check in RespondsToOtherCardDie.
			return base.PlayableCard != null && base.PlayableCard.OnBoard && target != null && !target.Dead && target.Health > 0 && !marked.Contains(target);
		}

		public override IEnumerator OnDealDamage(int amount, PlayableCard target)
		{
			marked.Add(target);
			yield break;
		}

		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			return base.PlayableCard != null && base.PlayableCard.OnBoard && (killer == base.PlayableCard || marked.Contains(card));
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			marked.Remove(card);
			// GetSlots with the negated OpponentCard flag selects this card's own side, so the
			// risen card joins its side.
			List<CardSlot> empty = Singleton<BoardManager>.Instance.GetSlots(!base.PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
			CardInfo risen = Util.GetCard(Util.Prop(base.PlayableCard.Info, "LycanBiteOverride"));
			if (empty.Count == 0 || risen == null) yield break;
			yield return Singleton<BoardManager>.Instance.CreateCardInSlot(risen, empty[Random.Range(0, empty.Count)]);
		}
	}
}
