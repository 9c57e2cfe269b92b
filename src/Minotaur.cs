/*
 * Builds the rare Minotaur, a 4/5 Hooved card with SetCost(3, 0, 0), the Trampler sigil fetched by
 * name, and the Labyrinth sigil from its own static field.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Minotaur
{
	/// <summary>
	/// This card mixes both ways sigils are supplied here, a CardTools.Sigil name lookup and a
	/// static ability field such as Labyrinth.ability, and passes both in a single AddAbilities
	/// call.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Minotaur", "Minotaur", 4, 5, "The brutal Bull. Avoid their path, or become part of the maze.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(3, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Hooved);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Trampler"), Labyrinth.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Minotaur.png", "Minotaur_e.png");
	}

}
