/*
 * Builds the rare Karkas, a 1/3 Hooved card with the Double Tap sigil looked up by name and the
 * DoubleIndirectDamage special ability.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Karkas
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Karkas", "Karkas", 1, 3, "The undying Karkas. It fights stronger for others than itself.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Hooved);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Double Tap"));
		// Special abilities go through their own call rather than AddAbilities, as they do on
		// Kobold, Lycan, Miasma and several other cards here.
		cardInfo.AddSpecialAbilities(DoubleIndirectDamage.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Karkas.png", "Karkas_e.png");
	}

}
