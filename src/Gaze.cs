/*
 * Builds FTN_Gaze, a bare 1/1 with no cost, sigils or meta category, the rare background and the
 * shared Empty.png art. Northern Lights lists this id in its FTN_Celestials string, so the two
 * must stay matched.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Gaze
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Gaze", "Gaze", 1, 1);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Empty.png", "Empty.png");
	}

}
