/*
 * Builds the rare Miasma, a 3/2 with SetCost(0, 7, 0), the largest cost value among these cards.
 * It carries the Smother sigil alongside the IgnoreSmother special ability and is banned as a
 * sigil-transfer victim.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Miasma
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Miasma", "Miasma", 3, 2, "The choking Miasma. Whatever it settles upon can neither strike nor be struck.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(0, 7, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Smother.ability);
		// IgnoreSmother is paired by name with the Smother sigil added just above. Edit or remove
		// the two together so neither is left without the other.
		cardInfo.AddSpecialAbilities(IgnoreSmother.ability, MiasmaBehaviour.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("BannedSigilTransferVictim", "true");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Miasma.png", "Miasma_e.png");
	}

}
