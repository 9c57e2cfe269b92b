/*
 * Builds FTN_Haze, another bare 1/1 with the rare background and Empty.png art, and no cost,
 * sigils or meta category. Its id is the middle entry of Northern Lights' FTN_Celestials list and
 * has to stay spelled the same.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Haze
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Haze", "Haze", 1, 1);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Empty.png", "Empty.png");
	}

}
