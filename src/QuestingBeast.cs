/*
 * Builds the rare Questing Beast, a 3/2 with the Tug and Snare sigils fetched by name and the
 * FullBelly special ability. It is the only card here placed in two tribes, Hooved and Reptile.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class QuestingBeast
{
	/// <summary>
	/// AddTribes takes several tribes in one call. This card uses two, the most the existing
	/// comment on that step allows.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_QuestingBeast", "Questing Beast", 3, 2, "The elusive Questing Beast. What it catches, it consumes and grows stronger on.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Hooved, Tribe.Reptile);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Tug"), CardTools.Sigil("Snare"));
		// FullBelly goes into the special-ability list, separate from the two named sigils above.
		cardInfo.AddSpecialAbilities(FullBelly.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "QuestingBeast.png", "QuestingBeast_e.png");
	}

}
