/*
 * Defines the Black Shuck and Boggart cards through CardTools, setting cost, tribes, sigils,
 * special abilities, appearances and art. Boggart lists BoggartDisguise.appearance and
 * LimeEmission.appearance, so those behaviours' Init must run before Boggart.Init, or their
 * default values are added instead.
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

internal static class BlackShuck {
	internal static void Init() {
		var info = CardTools.New("FTN_BlackShuck", "Black Shuck", 1, 3,
			"The Black Shuck. Where creatures fall, it follows... and all it passes are doomed.");
		info.SetCardComplexity(CardComplexity.Simple);
		// Blood cost 2 and bone cost 0.
		info.SetCost(2, 0);
		info.AddMetaCategories(CardMetaCategory.Rare);
		info.AddTribes(Tribe.Canine);
		info.AddAbilities(CardTools.Sigil("Harbinger"));
		info.AddSpecialAbilities(DoomOnMove.ability);
		info.AddAppearances(CardAppearanceBehaviour.Appearance.RedEmission);
		CardTools.Art(info, "BlackShuck.png", "BlackShuck_e.png");
	}
}

// Boggart, one per deck, shown in disguise outside of play.
internal static class Boggart {
	internal static void Init() {
		var info = CardTools.New("FTN_Boggart", "Boggart", 3, 1, "");
		info.SetCardComplexity(CardComplexity.Simple);
		info.AddMetaCategories(CardMetaCategory.Rare);
		// Combines a built-in tribe with one looked up by name through CardTools.
		info.AddTribes(Tribe.Squirrel, CardTools.NevernamedsTribe("Rodent"));
		info.AddAbilities(Flitting.ability);
		info.AddSpecialAbilities(ShareWithSquirrels.ability);
		// Both the red emission and LimeEmission are applied along with the disguise.
		info.AddAppearances(CardAppearanceBehaviour.Appearance.RedEmission, BoggartDisguise.appearance, LimeEmission.appearance);
		info.SetOnePerDeck(true);
		CardTools.Art(info, "Boggart.png", "Boggart_e.png");
	}
}
