/*
 * Lets a card with this ability merge at the duplicate-merge event with any eligible card in the
 * deck. Three Harmony patches work in turn: GetValidDuplicateCards gains host/food pairs,
 * OnSlotSelected shows those pairs sorted in its own selection flow, and MergeCards grafts the
 * food onto the host and removes the food from the deck. A pair whose host lacks the ability, or
 * whose food fails CanFeed, falls through to the game's own merge. Each graft is stored as a
 * duplicate-merge mod, so it counts toward the cap on the next merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
	// Can merge with ANY card in your deck: the deck-side selection UI is rebuilt from plain card pairs,
	// and the merge bypasses the duplicate-only path.
	public class MergeWithAnyCard : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		/// <summary>
		/// Example: a host already carrying three merged abilities can gain at most one more.
		/// </summary>
		internal const int MaxMergedAbilities = 4; // abilities already grafted + the new ones, never past this

		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "MergeWithAnyCard", typeof(MergeWithAnyCard)).Id; }

		internal static bool Has(CardInfo card)
		{
			return card != null && card.SpecialAbilities.Contains(MergeWithAnyCard.ability);
		}

		internal static bool CanFeed(CardInfo host, CardInfo food)
		{
			// CanFeed rejects a card that carries the ability itself, so two hosts are never
			// paired with each other.
			return food != host && !Has(food) && !food.onePerDeck
				&& food.GetExtendedProperty("BannedSigilTransferVictim") == null && !food.name.Contains("DEATHCARD");
		}
	}

	[HarmonyPatch(typeof(DuplicateMergeSequencer), "GetValidDuplicateCards")]
	internal static class MergeWithAnyCard_Pairs
	{
		[HarmonyPostfix]
		static void Postfix(List<CardInfo> __result)
		{
			List<CardInfo> deck = RunState.DeckList;
			foreach (CardInfo host in deck.Where(MergeWithAnyCard.Has))
				foreach (CardInfo food in deck.Where(c => MergeWithAnyCard.CanFeed(host, c)))
				{
					// The list is read as consecutive pairs, so host and food must be added
					// together in this order.
					__result.Add(host);
					__result.Add(food);
				}
		}
	}

	[HarmonyPatch(typeof(DuplicateMergeSequencer), "OnSlotSelected")]
	internal static class MergeWithAnyCard_KeepPairs
	{
		[HarmonyPrefix]
		static bool Prefix(DuplicateMergeSequencer __instance, MainInputInteractable slot)
		{
			SelectCardPairFromDeckSlot pairSlot = Traverse.Create(__instance).Field("selectionSlot").GetValue<SelectCardPairFromDeckSlot>();
			ConfirmStoneButton confirmStone = Traverse.Create(__instance).Field("confirmStone").GetValue<ConfirmStoneButton>();
			pairSlot.SetEnabled(false);
			pairSlot.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.15f);
			confirmStone.Exit();

			// Calls the patched method, so the list already holds the added pairs.
			List<CardInfo> cards = Traverse.Create(__instance).Method("GetValidDuplicateCards").GetValue<List<CardInfo>>();
			// Items 2k and 2k+1 form one pair, sorted by left name and then right name; if the
			// count is odd, integer division drops the last card.
			List<CardInfo> sorted = Enumerable.Range(0, cards.Count / 2).Select(i => new { Left = cards[i * 2], Right = cards[i * 2 + 1] })
				.OrderBy(p => p.Left.name).ThenBy(p => p.Right.name).SelectMany(p => new[] { p.Left, p.Right }).ToList();

			// Binds the private OnSelectionEnded to this sequencer as the completion callback.
			Action onComplete = (Action)Delegate.CreateDelegate(typeof(Action), __instance, AccessTools.Method(typeof(DuplicateMergeSequencer), "OnSelectionEnded"));
			(slot as SelectCardFromDeckSlot).SelectFromCards(sorted, onComplete, false);
			// Returning false skips the game's own handler.
			return false;
		}
	}

	[HarmonyPatch(typeof(DuplicateMergeSequencer), "MergeCards")]
	internal static class MergeWithAnyCard_Merge
	{
		[HarmonyPrefix]
		static bool Prefix(CardInfo card1, CardInfo card2, ref CardInfo __result)
		{
			// If neither card has the ability, card2 becomes the host, the Has check fails and the
			// game's merge runs.
			CardInfo host = MergeWithAnyCard.Has(card1) ? card1 : card2;
			CardInfo food = host == card1 ? card2 : card1;
			if (!MergeWithAnyCard.Has(host) || !MergeWithAnyCard.CanFeed(host, food)) return true;

			// Every merge already grafted on counts toward the host's limit
			int grafted = host.Mods.Where(m => m != null && (m.fromDuplicateMerge || m.fromCardMerge)).Sum(m => m.abilities.Count);
			// The food's stats are added in full; a 2/3 food gives +2 attack and +3 health.
			CardModificationInfo mod = new CardModificationInfo() { fromDuplicateMerge = true, attackAdjustment = food.Attack, healthAdjustment = food.Health };
			foreach (Ability ab in food.Abilities)
			{
				// Example: with 3 abilities grafted, the first new ability brings the total to 4,
				// and the loop stops at the next check.
				if (grafted + mod.abilities.Count >= MergeWithAnyCard.MaxMergedAbilities) break;
				if (ab != Ability.None && !host.HasAbility(ab) && !mod.abilities.Contains(ab)) mod.abilities.Add(ab);
			}
			RunState.Run.playerDeck.ModifyCard(host, mod);
			RunState.Run.playerDeck.RemoveCard(food);
			// The host is returned as the merged card.
			__result = host;
			return false;
		}
	}
}
