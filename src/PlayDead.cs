/*
 * When a player's card that HiddenBoggart.IsDisguise recognises dies, and HiddenBoggart.CanFlit
 * allows it, runs HiddenBoggart.Flit on the result of HiddenBoggart.Disguise(); this behaviour
 * keeps no state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
	// When the disguise falls, the hidden card flits away.
	public class PlayDead : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;
		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "PlayDead", typeof(PlayDead)).Id; }

		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			return base.PlayableCard != null && !base.PlayableCard.OpponentCard && HiddenBoggart.IsDisguise(base.PlayableCard.Info) && HiddenBoggart.CanFlit;
		}
		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer) { yield return HiddenBoggart.Flit(HiddenBoggart.Disguise()); }
	}
}
