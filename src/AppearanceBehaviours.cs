/*
 * Registers appearance behaviours that restyle cards: a yellow or boosted lime
 * glow, a disguise shown outside play, and a purple-to-green glow that cycles over time. Each
 * static Init stores the Id returned by CardAppearanceBehaviourManager.Add in a static field,
 * which card definitions then list, so Init must run before those cards are built. ApplyAppearance
 * writes into the card's RenderInfo and stats layer. ResetAppearance turns the forced emissive
 * portrait off and restores the game's seafoam glow. LimeEmission and BoggartDisguise share one
 * colour through LimeEmission.Glow.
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


// Makes the portrait's emission glow yellow.
public class YellowEmission : CardAppearanceBehaviour {
	public static Appearance appearance;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "YellowEmission", typeof(YellowEmission)).Id;
	}

	public override void ApplyAppearance() {
		Card.RenderInfo.forceEmissivePortrait = true;
		// The colour is set on the stats layer, while the flag on RenderInfo makes the portrait
		// draw with emission.
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.yellow);
	}

	public override void ResetAppearance() {
		Card.RenderInfo.forceEmissivePortrait = false;
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
	}
}

// Makes the portrait's emission glow lime green, boosted above the plain colour.
public class LimeEmission : CardAppearanceBehaviour {
	public static Appearance appearance;
	/// <summary>
	/// Scales every channel, so lime (0.55, 1, 0) becomes (0.6875, 1.25, 0). The green channel goes
	/// past 1, which is brighter than plain lime.
	/// </summary>
	private const float Boost = 1.25f;
	private static readonly Color Lime = new Color(0.55f, 1f, 0f);

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "LimeEmission", typeof(LimeEmission)).Id;
	}

	public override void ApplyAppearance() {
		Card.RenderInfo.forceEmissivePortrait = true;
		Card.StatsLayer.SetEmissionColor(Glow());
	}

	public override void ResetAppearance() {
		Card.RenderInfo.forceEmissivePortrait = false;
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
	}

	/// <summary>
	/// Alpha is kept at 1 rather than scaled.
	/// </summary>
	internal static Color Glow() => new Color(Lime.r * Boost, Lime.g * Boost, Lime.b * Boost, 1f);
}

// Outside of play, Boggart is shown as his disguise: its stats, its name with a question mark, and a lime glow.
public class BoggartDisguise : CardAppearanceBehaviour {
	public static Appearance appearance;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "BoggartDisguise", typeof(BoggartDisguise)).Id;
	}

	public override void ApplyAppearance() {
		// On the table he shows as himself.
		if (Card is PlayableCard) return;
		// The disguise's CardInfo supplies everything drawn below, while the card's real info is
		// left untouched.
		var disguise = HiddenBoggart.Disguise();
		Card.RenderInfo.baseInfo = disguise;
		Card.RenderInfo.attack = disguise.Attack;
		Card.RenderInfo.health = disguise.Health;
		Card.RenderInfo.energyCost = disguise.EnergyCost;
		// Formats through a translated "{0}?" pattern so a translation can place the mark, e.g. a
		// disguise named "Stoat" shows as "Stoat?".
		Card.RenderInfo.nameOverride = string.Format(Localization.Translate("{0}?"), disguise.DisplayedNameLocalized);
		Card.RenderInfo.forceEmissivePortrait = true;
		Card.StatsLayer.SetEmissionColor(LimeEmission.Glow());
	}

	public override void ResetAppearance() {
		// Clears the name override and the glow.
		Card.RenderInfo.nameOverride = null;
		Card.RenderInfo.forceEmissivePortrait = false;
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
	}
}

// The portrait's glow sweeps from purple to green and back, six seconds each way.
public class ShoggothEmission : CardAppearanceBehaviour {
	public static Appearance appearance;
	private const float Cycle = 6f;
	private const float PurpleHue = 0.78f; // Where the purple sits, on the wheel
	private const float GreenHue = 0.33f;  // Where the green sits, on the wheel
	/// <summary>
	/// Cached on the first Shimmer that finds a Card, since ManagedUpdate can run before one is
	/// set.
	/// </summary>
	private RenderStatsLayer layer;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "ShoggothEmission", typeof(ShoggothEmission)).Id;
	}

	public override void ApplyAppearance() {
		Card.RenderInfo.forceEmissivePortrait = true;
		Shimmer();
	}

	public override void ManagedUpdate() {
		Shimmer();
	}

	public override void ResetAppearance() {
		Card.RenderInfo.forceEmissivePortrait = false;
		Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
	}

	// Sweeping between hues, rather than mixing RGB directly, so the glow passes through blue and cyan along the way and never dims out.
	private void Shimmer() {
		if (layer == null && Card != null) layer = Card.StatsLayer;
		if (layer != null) layer.SetEmissionColor(Colour());
	}

	internal static Color Colour() => Colour(Time.time);

	// Triangle-waved rather than looped, so it returns to purple with no jump in between.
	internal static Color Colour(float time) {
		// PingPong climbs from 0 to 1 over six seconds and falls back over the next six. At 0 s
		// the hue is 0.78 (purple), at 3 s it is 0.555, at 6 s it is 0.33 (green), and at 12 s it
		// is purple again.
		float hue = Mathf.Lerp(PurpleHue, GreenHue, Mathf.PingPong(time / Cycle, 1f));
		// Brightness stays between 0.6 and 1.0, repeating about every 2.7 seconds. Saturation is
		// fixed at 0.7.
		float value = 0.8f + 0.2f * Mathf.Sin(time * 2.3f); // And softly in brightness as well
		return Color.HSVToRGB(hue, 0.7f, value);
	}
}
