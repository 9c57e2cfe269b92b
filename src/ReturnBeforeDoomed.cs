/*
 * Return plays a negation effect, transforms the card into the given CardInfo with Strip passed as
 * a callback, and pauses before and after. Strip clears appearance behaviours, resets the render
 * overrides and sets the seafoam emission colour. The behaviour overrides no triggers; IntoKey
 * only names a property.
 */
using System.Collections;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;

namespace FTN
{
	// Turns the card into another before its doom, clearing the altered look it carried.
	public class ReturnBeforeDoomed : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		internal const string IntoKey = "ReturnBeforeDoomedInto";
		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "ReturnBeforeDoomed", typeof(ReturnBeforeDoomed)).Id; }

		internal static IEnumerator Return(PlayableCard card, CardInfo into)
		{
			card.Anim.StrongNegationEffect();
			yield return new WaitForSeconds(0.25f);
			yield return card.TransformIntoCard(into, null, () => Strip(card));
			yield return new WaitForSeconds(0.3f);
		}

		private static void Strip(PlayableCard card)
		{
			card.ClearAppearanceBehaviours();
			card.RenderInfo.baseTextureOverride = null;
			card.RenderInfo.forceEmissivePortrait = false;
			card.RenderInfo.hiddenAttack = false;
			card.RenderInfo.hiddenHealth = false;
			card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
		}
	}
}
