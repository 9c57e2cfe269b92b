/*
 * Builds the rare Mahamba, a 4/1 Reptile with SetCost(2, 0, 0) and the Coastguard sigil fetched by
 * name.
 */
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Mahamba
{
	/// <summary>
	/// Only stats, cost, tribe, one named sigil and the rare background are set here. No special
	/// abilities or extended properties are involved, so the card's behaviour depends entirely on
	/// what "Coastguard" resolves to.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Mahamba", "Mahamba", 4, 1, "The monstrous Mahamba. It attacks from the marshes below and leaves nothing behind.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Reptile);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Coastguard"));
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Mahamba.png", "Mahamba_e.png");
	}

}
