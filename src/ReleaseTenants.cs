/*
 * Puts cards chosen at random from the "FTN_Tenants" list into random empty slots on its own side.
 * While on the board it releases one at the end of each of its owner's turns, and on a
 * non-sacrifice death it releases as many as free slots allow. One released counter, shared by
 * both paths, caps each instance at three.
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
	// Lets out its tenants, one at a time, while it still stands; whatever is left spills when it dies.
	public class ReleaseTenants : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		const int MaxTenants = 3;

		int released;

		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "ReleaseTenants", typeof(ReleaseTenants)).Id; }

		List<CardSlot> FreeSlots()
		{
			return Singleton<BoardManager>.Instance.GetSlots(!base.PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
		}

		List<CardInfo> Tenants()
		{
			return Util.CardsFromNames(Util.Prop(base.PlayableCard.Info, "FTN_Tenants"));
		}

		IEnumerator Release(CardSlot slot, List<CardInfo> tenants)
		{
			released++;
			// Picks are made with replacement, so the same tenant can come out more than once.
			CardInfo pick = tenants[Random.Range(0, tenants.Count)];
			// Creates the card from a fresh lookup by name rather than the listed CardInfo.
			yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName(pick.name), slot);
		}

		// Let a tenant out at the end of each of its owner's turns, up to the limit
		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// A player's card answers the player's turn end and an opponent's card answers the
			// opponent's.
			return base.PlayableCard != null && base.PlayableCard.OnBoard && playerTurnEnd == !base.PlayableCard.OpponentCard && released < MaxTenants && FreeSlots().Count > 0;
		}
		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			List<CardInfo> tenants = Tenants();
			List<CardSlot> free = FreeSlots();
			if (tenants.Count > 0 && free.Count > 0) yield return Release(free[Random.Range(0, free.Count)], tenants);
		}

		// A death spills the tenants still held into free slots, up to the limit
		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) { return !wasSacrifice && base.PlayableCard != null && base.PlayableCard.OnBoard; }
		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			List<CardInfo> tenants = Tenants();
			List<CardSlot> free = FreeSlots();
			while (tenants.Count > 0 && released < MaxTenants && free.Count > 0)
			{
				CardSlot slot = free[Random.Range(0, free.Count)];
				// Removing the chosen slot stops it being picked twice; example: with one released
				// and four slots free, two more come out.
				free.Remove(slot);
				yield return Release(slot, tenants);
			}
		}
	}
}
