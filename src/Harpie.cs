/*
 * Builds the rare Harpie, a 1/2 Bird with SetCost(1, 0, 0). Both of its sigils, Talons and
 * Downdraft, are fetched by name through CardTools.Sigil.
 */
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Harpie
{
	/// <summary>
	/// There are no special abilities or extended properties here, so the card is defined only by
	/// its stats, tribe, background and the two name strings. Those strings get no compile-time
	/// check, unlike an Ability enum value.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Harpie", "Harpie", 1, 2, "The giant Harpie. It takes what it likes from others.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(1, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Bird);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Talons"), CardTools.Sigil("Downdraft"));
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Harpie.png", "Harpie_e.png");
	}

}
