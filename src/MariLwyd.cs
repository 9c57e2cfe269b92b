/*
 * Builds the rare Mari Lwyd, a 2/2 Hooved card with the Abstain sigil fetched by name, the
 * Restless sigil and the StealWeakerOpposing special ability. It is the only card here given
 * CardComplexity.Intermediate rather than 0.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class MariLwyd
{
	/// <summary>
	/// SetCost(0, 4, 0) puts its value in the second slot, as Miasma's (0, 7, 0) does. Most of the
	/// other costed cards use only the first slot.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_MariLwyd", "Mari Lwyd", 2, 2, "The Mari Lwyd. She knocks at every door, and those who cannot answer her rhyme must let her in.");
		//Sets the cards complexity
		cardInfo.SetCardComplexity(CardComplexity.Intermediate);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(0, 4, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Hooved);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(CardTools.Sigil("Abstain"), Restless.ability);
		// StealWeakerOpposing is the single special ability on this card; Abstain and Restless
		// above are ordinary sigils.
		cardInfo.AddSpecialAbilities(StealWeakerOpposing.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "MariLwyd.png", "MariLwyd_e.png");
	}

}
