/*
 * Builds the rare Kobold, a 1/2 Reptile with the Ambidextrous sigil fetched by name and the
 * UnfairHand special ability. It uses the standard rare background and sets no extended
 * properties.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Kobold
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Kobold", "Kobold", 1, 2, "The meddling Kobold. My deal is fair. Its deal is not.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(1, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Reptile);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Ambidextrous"));
		// UnfairHand is added through AddSpecialAbilities, which is separate from the sigil list
		// that AddAbilities fills just above.
		cardInfo.AddSpecialAbilities(UnfairHand.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Kobold.png", "Kobold_e.png");
	}

}
