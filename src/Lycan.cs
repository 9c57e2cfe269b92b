/*
 * Builds the rare Lycan, a 2/4 Canine with the Howl and Bloodseeker sigils and the LycanBite
 * special ability. The LycanBiteOverride property holds "FTN_Werepup" as a plain string id, and a
 * typo in it is not caught when the code compiles.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Lycan
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Lycan", "Lycan", 2, 4, "The howling Lycan. Its bite is not for killing. It makes more of its own.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(3, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Canine);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Howl.ability, Bloodseeker.ability);
		// The LycanBiteOverride property set below is named after this ability. Keep the two
		// together when either one is renamed or removed.
		cardInfo.AddSpecialAbilities(LycanBite.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("LycanBiteOverride", "FTN_Werepup");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Lycan.png", "Lycan_e.png");
	}

}
