/*
 * Resets a trap card that is killed by a card from the other side: after 0.3 seconds, a card named
 * "Trap" is created in its old slot if that slot is still empty. Two Harmony patches on SteelTrap
 * affect only the card named by TrapName. On the 3D board its damage response is replaced with
 * Snap, which plays sounds and shows the closed portrait. A death with no killer does not trigger
 * SteelTrap's death response. The closed sprite is cached after its first successful load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;

namespace FTN
{
	// A trap that, when killed by an opposing card, is set again as a plain trap in its slot a moment later.
	public class RearmTrap : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		internal const string TrapName = "FTN_RearmingTrap";
		const string PlainTrap = "Trap";
		/// <summary>
		/// Stays null if the image fails to load, so the load is retried on the next call.
		/// </summary>
		static Sprite closed;

		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "RearmTrap", typeof(RearmTrap)).Id; }

		internal static Sprite ClosedPortrait()
		{
			if (closed == null)
			{
				Texture2D tex = Embedded.Texture("RearmingTrapClosed.png");
				if (tex != null) closed = TextureHelper.ConvertTexture(tex, TextureHelper.SpriteType.CardPortrait, FilterMode.Point);
			}
			return closed;
		}

		internal static IEnumerator Snap(PlayableCard card)
		{
			// The three waits add up to 1.5 seconds.
			yield return new WaitForSeconds(0.65f);
			AudioController.Instance.PlaySound3D("sacrifice_default", MixerGroup.TableObjectsSFX, card.transform.position);
			yield return new WaitForSeconds(0.1f);
			card.Anim.LightNegationEffect();
			Sprite portrait = ClosedPortrait();
			if (portrait != null) card.SwitchToPortrait(portrait);
			AudioController.Instance.PlaySound3D("dial_metal", MixerGroup.TableObjectsSFX, card.transform.position);
			yield return new WaitForSeconds(0.75f);
		}

		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			// Sacrifices, deaths with no killer and kills by a same-side card do not reset the
			// trap.
			return !wasSacrifice && killer != null && base.PlayableCard != null && killer.OpponentCard != base.PlayableCard.OpponentCard;
		}

		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			// The slot is read before the wait; the empty check afterwards keeps a card placed
			// there in the meantime.
			CardSlot slot = base.PlayableCard.Slot;
			yield return new WaitForSeconds(0.3f); // the closed trap lingers a moment before it settles back
			CardInfo plain = Util.GetCard(PlainTrap);
			if (slot != null && slot.Card == null && plain != null) yield return Singleton<BoardManager>.Instance.CreateCardInSlot(plain, slot);
		}
	}

	// On the 3D board the rearming trap snaps shut with its closed portrait
	[HarmonyPatch(typeof(SteelTrap), "OnTakeDamage")]
	internal static class RearmTrap_ClosedPortrait
	{
		[HarmonyPrefix]
		static bool Prefix(SteelTrap __instance, ref IEnumerator __result)
		{
			PlayableCard card = __instance.GetComponent<PlayableCard>();
			// Other cards, and the 2D board, run SteelTrap's own OnTakeDamage.
			if (card == null || card.Info.name != RearmTrap.TrapName || !(Singleton<BoardManager>.Instance is BoardManager3D)) return true;
			__result = RearmTrap.Snap(card);
			return false;
		}
	}

	// A card removed from the board - bounced to the hand, stolen, replaced - is not a death: stay set
	[HarmonyPatch(typeof(SteelTrap), "RespondsToDie")]
	internal static class RearmTrap_QuietRemoval
	{
		[HarmonyPrefix]
		static bool Prefix(SteelTrap __instance, PlayableCard __1, ref bool __result)
		{
			PlayableCard card = __instance.GetComponent<PlayableCard>();
			// Setting the result to false and skipping the original stops the response only for
			// this trap when no killer is given.
			if (card != null && card.Info.name == RearmTrap.TrapName && __1 == null)
			{
				__result = false;
				return false;
			}
			return true;
		}
	}
}
