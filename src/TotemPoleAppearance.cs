/*
 * Draws the card's portrait and one ability icon from the current totem carving. Each carve
 * records TotemCarvings.Stamp, and ManagedUpdate re-renders when the stamp moves. Because
 * OnPreRenderCard carves again, that render picks up the new carving.
 */
using BepInEx;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.TextureLoading;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FTN;

// Re-carves whenever the totem carvings change.
public class TotemPoleAppearance : CardAppearanceBehaviour {
	public static Appearance appearance;
	/// <summary>
	/// -1 until the first carve, so updates before any apply trigger no render.
	/// </summary>
	private int carvedStamp = -1;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "TotemPoleAppearance", typeof(TotemPoleAppearance)).Id;
	}

	public override void ApplyAppearance() {
		Carve();
	}

	// The portrait and ability icon overrides are set again before every render.
	public override void OnPreRenderCard() {
		Carve();
	}

	public override void ManagedUpdate() {
		if (carvedStamp != -1 && TotemCarvings.Stamp() != carvedStamp) Card.RenderCard();
	}

	private void Carve() {
		carvedStamp = TotemCarvings.Stamp();
		var carving = TotemCarvings.Current();
		Card.RenderInfo.portraitOverride = TotemCarvings.Portrait(carving.Faces);
		Card.RenderInfo.OverrideAbilityIcon(TotemCarvings.Totemic, TotemCarvings.Icon(carving.Icon));
	}
}
