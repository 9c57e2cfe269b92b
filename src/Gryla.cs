/*
 * Builds the rare Gryla, a 2/6 with the Cauldron sigil that is banned as a sigil-transfer victim.
 * Its SetCost(2, 4, 0) is the only cost in these cards with two non-zero values.
 */
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Gryla
{
	/// <summary>
	/// Only the victim side of sigil transfer is banned here. Friend also bans the target side, so
	/// Gryla can still receive sigils where Friend cannot.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Gryla", "Gryla", 2, 6, "The ogress Gryla. Each winter she descends from the mountains with an empty cauldron.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 4, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Cauldron.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//This megalomaniac will refuse to transfer over to any half-baked plan.
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("BannedSigilTransferVictim", "true");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Gryla.png", "Gryla_e.png");
	}

}
