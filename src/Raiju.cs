/*
 * Builds the rare Raiju, a 1/3 with SetCost(3, 0, 0) in the NevernamedsSigils Rodent tribe, with the
 * Trophy Hunter sigil fetched by name and the LightningBolt special ability.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Raiju
{
	/// <summary>
	/// The tribe comes from NevernamedsTribe by name, as with the Giant Space Clam's Crustacean,
	/// rather than from the built-in Tribe enum. A misspelled name is not caught when the code
	/// compiles.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Raiju", "Raiju", 1, 3, "The fallen thunder. It always strikes the tallest thing in the field.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(3, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(CardTools.NevernamedsTribe("Rodent"));
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Trophy Hunter"));
		cardInfo.AddSpecialAbilities(LightningBolt.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Raiju.png", "Raiju_e.png");
	}

}
