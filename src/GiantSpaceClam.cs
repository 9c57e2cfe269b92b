/*
 * Builds the rare FTN_GiantSpaceClam, a 1/5 shown under the display name "Glider", with
 * SplitStrike and the PearlSpewer special ability. Its tribe is Crustacean, looked up by name. The
 * PearlSpewerOverride property holds "FTN_VoidPearl" as a plain string id, so that text must match
 * the id of the card it names exactly.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class GiantSpaceClam
{
	/// <summary>
	/// The tribe comes from a NevernamedsTribe name lookup rather than the built-in Tribe enum that
	/// Harpie and Karkas use. It therefore depends on the string "Crustacean" resolving, and
	/// nothing checks that when the code compiles.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_GiantSpaceClam", "Glider", 1, 5, "The Giant Clam. Hurt it and it grows pearls. Break it and you get to keep them.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(CardTools.NevernamedsTribe("Crustacean"));
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Ability.SplitStrike);
		//Drop them dayumn, pearls!
		cardInfo.AddSpecialAbilities(PearlSpewer.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("PearlSpewerOverride", "FTN_VoidPearl");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "GiantSpaceClam.png", "GiantSpaceClam_e.png");
	}

}
