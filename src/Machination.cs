/*
 * Builds the rare Machination, a 1/2 with no tribe and the Trapmaker sigil. Its
 * TrapmakerTrapOverride property holds "FTN_RearmingTrap" as a plain string, so that text must
 * match the id of the card it names exactly.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Machination
{
	/// <summary>
	/// The override key starts with the name of the Trapmaker sigil added here, the same way
	/// LycanBiteOverride pairs with LycanBite and PearlSpewerOverride with PearlSpewer.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Machination", "Machination", 1, 2, "A ruthless creation made by one of my... associates, to help them trap.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Trapmaker.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("TrapmakerTrapOverride", "FTN_RearmingTrap");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Machination.png", "Machination_e.png");
	}

}
