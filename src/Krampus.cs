/*
 * Builds Krampus, a 2/5 Hooved card with the Sack sigil, the rare background and YellowEmission,
 * limited to one copy per deck and banned as a sigil-transfer victim. It adds no meta category,
 * and its ElusiveRare property holds the text "200".
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Krampus
{
	/// <summary>
	/// Every extended property here is set as a string, so a number such as ElusiveRare's is
	/// written as text, and any conversion is left to the code that reads it.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Krampus", "Krampus", 2, 5, "The Krampus. He comes for the naughty, and they are never seen again.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(2, 0, 0);
		//Sets the tribes, if any, the card is. Should be either empty, or contain only one or two tribes.
		cardInfo.AddTribes(Tribe.Hooved);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Sack.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground, YellowEmission.appearance);
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		//Fate is fickle and cunning
		cardInfo.SetExtendedProperty("ElusiveRare", "200");
		//What a shame!
		cardInfo.SetExtendedProperty("BannedSigilTransferVictim", "true");
		//Once Per Deck
		cardInfo.SetOnePerDeck(true);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Krampus.png", "Krampus_e.png");
	}

}
