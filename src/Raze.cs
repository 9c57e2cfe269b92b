/*
 * Builds FTN_Raze, the last of the three bare 1/1 cards with Empty.png art. Its id closes the
 * FTN_Celestials list on Northern Lights and must keep the same spelling.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Raze
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Raze", "Raze", 1, 1);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Empty.png", "Empty.png");
	}

}
