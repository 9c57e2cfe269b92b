/*
 * Rewrites Tekeli-li's nameplate through RenderInfo.nameOverride. ManagedUpdate rolls a 15% chance
 * each second to show the cry for 0.8 seconds. Every 0.07 seconds it corrupts either the cry or
 * the real name, stores the result, passes it in upper case to Unknowable_CardName.Remember, and
 * asks the card to render. Name copies the stored text into the override on apply and before each
 * render. Until the first redraw the stored text is null, so no override is set.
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

// Tekeli-li's nameplate now and then shows its cry instead of its name. Whatever it shows is
// redrawn often and always slightly corrupted, and each shown name is remembered as an unknowable name.
public class TekeliLiName : LiveRenderCard {
	public static Appearance appearance;
	private const string Cry = "Tekeli-li!";
	private const float RollInterval = 1f;
	private const float Chance = 0.15f;
	private const float Duration = 0.8f;
	private const float RedrawInterval = 0.07f;
	private const float Corruption = 0.15f;
	/// <summary>
	/// All three timers start at zero, so the first qualifying update both rolls and redraws.
	/// </summary>
	private float nextRoll;
	private float cryUntil;
	private float nextRedraw;
	private string shownName;

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "TekeliLiName", typeof(TekeliLiName)).Id;
	}

	// There may be no stats layer yet.
	public override void ApplyAppearance() {
		if (Card.StatsLayer != null) base.ApplyAppearance();
		Name();
	}

	// The shown name is set again before every render.
	public override void OnPreRenderCard() {
		Name();
	}

	public override void ManagedUpdate() {
		// Only live-rendered cards animate; on any other stats layer the name stays unchanged.
		if (Card == null || Card.Info == null || Card.StatsLayer is not RenderLiveStatsLayer) return;
		if (Time.time >= nextRoll) {
			nextRoll = Time.time + RollInterval;
			// For example, a roll of 0.1 at time 10 shows the cry until 10.8, which covers about
			// eleven redraws.
			if (UnityEngine.Random.value < Chance) cryUntil = Time.time + Duration;
		}
		if (Time.time < nextRedraw) return;
		nextRedraw = Time.time + RedrawInterval;
		string name = Time.time < cryUntil ? Cry : Card.Info.DisplayedNameLocalized;
		shownName = WrithingText.Corrupt(name, Corruption);
		// Remembered in upper case.
		Unknowable_CardName.Remember(Localization.ToUpper(shownName));
		Card.RenderCard();
	}

	public override void ResetAppearance() {
		shownName = null;
		Name();
	}

	private void Name() {
		Card.RenderInfo.nameOverride = shownName;
	}
}
