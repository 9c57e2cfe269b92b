/*
 * Builds FTN_OldDebt, a 0/1 with no cost, sigils, tribe or meta category, only the rare background
 * and a one-copy-per-deck limit.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class OldDebt
{
	/// <summary>
	/// Krampus and Friend share the one-per-deck limit, but this card has none of their transfer or
	/// campfire flags.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_OldDebt", "Old Debt", 0, 1, "This... is not one of mine.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Once Per Deck
		cardInfo.SetOnePerDeck(true);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "OldDebt.png", "OldDebt_e.png");
	}

}
