/*
 * Styles the Friend card: FriendAppearance sets a cardback, white portrait and text colours, and a
 * white glow. A Harmony postfix on CardDisplayer.SetTextColors then re-colours the name, attack
 * and health of any card carrying that appearance, calling the displayer's private setters by
 * reflection. FriendBloodCost patches the community patch's cost-texture builder, only if that
 * method is found at runtime, and replaces the blood entry for FTN_Friend. Its Init must be given
 * the Harmony instance.
 */
using BepInEx;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.TextureLoading;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FTN;

public class FriendAppearance : CardAppearanceBehaviour {
	public static Appearance appearance;
	private static Texture2D texture;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "FriendAppearance", typeof(FriendAppearance)).Id;
	}
	public override void ApplyAppearance() {
		if (texture == null) texture = Embedded.Texture("FriendCardback.png");
		Card.RenderInfo.baseTextureOverride = texture;
		Card.RenderInfo.portraitColor = Color.white;
		Card.RenderInfo.nameTextColor = Color.white;
		Card.RenderInfo.attackTextColor = Color.white;
		Card.RenderInfo.healthTextColor = Color.white;
		Card.RenderInfo.defaultAbilityColor = Color.white;
		Card.RenderInfo.forceEmissivePortrait = true;
		Card.StatsLayer.SetEmissionColor(Color.white);
	}

	/// <summary>
	/// Restores only the glow; the white colours and cardback are set again on each apply.
	/// </summary>
	public override void ResetAppearance() {
		Card.RenderInfo.forceEmissivePortrait = false;
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
	}
}

[HarmonyPatch(typeof(CardDisplayer), "SetTextColors")]
internal static class FriendAppearance_WhiteText {
	// Keeps the text white, except for boosted attack and lowered health
	private static readonly MethodInfo SetName = AccessTools.Method(typeof(CardDisplayer), "SetNameTextColor");
	private static readonly MethodInfo SetAttack = AccessTools.Method(typeof(CardDisplayer), "SetAttackTextColor");
	private static readonly MethodInfo SetHealth = AccessTools.Method(typeof(CardDisplayer), "SetHealthTextColor");

	[HarmonyPostfix]
	private static void Postfix(CardDisplayer __instance, CardRenderInfo renderInfo) {
		// Matches on the base CardInfo's appearance list, so every card with FriendAppearance is
		// affected and all others pass through unchanged.
		if (renderInfo.baseInfo == null || !renderInfo.baseInfo.appearanceBehaviour.Contains(FriendAppearance.appearance)) return;
		// Attack text that arrived dark blue is shown in bright blue, and health below the card's
		// base health is shown in fuchsia. Everything else is white.
		bool boostedAttack = renderInfo.attackTextColor == GameColors.Instance.darkBlue;
		bool loweredHealth = renderInfo.health < renderInfo.baseInfo.Health;
		SetName.Invoke(__instance, new object[] { Color.white });
		SetAttack.Invoke(__instance, new object[] { boostedAttack ? GameColors.Instance.brightBlue : Color.white });
		SetHealth.Invoke(__instance, new object[] { loweredHealth ? GameColors.Instance.fuschia : Color.white });
	}
}

// Swaps in Friend's own blood cost picture on the cost row drawn by the community patch.
internal static class FriendBloodCost {
	private static Texture2D texture;
	
	internal static void Init(Harmony harmony) {
		// Runtime-discovered, not referenced - CommunityPatch is an optional dependency
		var method = AccessTools.Method("InscryptionCommunityPatch.Card.Part1CardCostRender:CostTextures");
		if (method != null)
			harmony.Patch(method, postfix: new HarmonyMethod(typeof(FriendBloodCost), nameof(Postfix)));
	}
	
	private static void Postfix(List<Texture2D> __result, CardInfo __0, PlayableCard __1, int __2, int __3, int __4, List<GemType> __5) {
		// The in-play card's info is preferred when one is given; otherwise the CardInfo argument
		// is used.
		CardInfo card = __1 != null ? __1.Info : __0;
		if (__result == null || card == null || card.name != "FTN_Friend" || __2 != 3) return; // Only for a blood cost of three
		// Skips past the entries for gems, energy and bones.
		int pips = (__5 != null && __5.Count > 0 ? 1 : 0) + (__4 > 0 ? 1 : 0) + (__3 > 0 ? 1 : 0);
		// Leaves the list unchanged when the list has no entry at that index.
		if (pips >= __result.Count) return;
		if (texture == null) texture = Embedded.Texture("FriendBloodCost.png");
		__result[pips] = texture;
	}
}
