/*
 * Steals up to two abilities. Each time it damages a living card that has an ability this card
 * lacks, it picks one at random, negates it on the target and adds it to itself, both as temporary
 * mods. When it dies on the board with loot, a random other card on its own side gets each looted
 * ability it does not already have.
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
	// Robs each card it damages of an ability, up to a limit, then gifts what was taken to an ally when it dies.
	public class Plunder : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		const int MaxLoot = 2;

		readonly List<Ability> loot = new List<Ability>();

		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "Plunder", typeof(Plunder)).Id; }
		List<Ability> Stealable(PlayableCard target)
		{
			// Distinct keeps an ability listed twice from weighing more in the random pick.
			return target.Info.Abilities.Where(a => a != Ability.None && !base.PlayableCard.HasAbility(a)).Distinct().ToList();
		}

		public override bool RespondsToDealDamage(int amount, PlayableCard target)
		{
			// Requiring at least one stealable ability guarantees OnDealDamage a non-empty list to
			// pick from.
			return base.PlayableCard != null && base.PlayableCard.OnBoard && target != null && !target.Dead && loot.Count < MaxLoot && Stealable(target).Count > 0;
		}
		public override IEnumerator OnDealDamage(int amount, PlayableCard target)
		{
			List<Ability> options = Stealable(target);
			Ability stolen = options[Random.Range(0, options.Count)];
			loot.Add(stolen);
			target.AddTemporaryMod(new CardModificationInfo() { negateAbilities = new List<Ability>() { stolen } });
			base.PlayableCard.AddTemporaryMod(new CardModificationInfo(stolen));
			base.PlayableCard.Anim.PlayTransformAnimation();
			yield return new WaitForSeconds(0.2f);
		}

		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) { return base.PlayableCard != null && base.PlayableCard.OnBoard && loot.Count > 0; }
		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			// The negated OpponentCard flag selects this card's own side; the dying card is
			// excluded.
			List<PlayableCard> pickList = Singleton<BoardManager>.Instance.GetSlots(!base.PlayableCard.OpponentCard).Select(s => s.Card)
				.Where(c => c != null && c != base.PlayableCard && c.OnBoard).ToList();
			if (pickList.Count == 0) yield break;

			PlayableCard lucky = pickList[Random.Range(0, pickList.Count)];
			foreach (Ability ab in loot)
				if (!lucky.HasAbility(ab)) lucky.AddTemporaryMod(new CardModificationInfo(ab));
			lucky.Anim.PlayTransformAnimation();
			yield return new WaitForSeconds(0.2f);
		}
	}
}
