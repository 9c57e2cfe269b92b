/*
 * Builds FTN_NorthernLights, a 0/5 with hidden stats, the ShiftOnDraw special ability, and the
 * PreventPlay and BannedFromCampfire flags. Its FTN_Celestials property names the Gaze, Haze and
 * Raze cards.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class NorthernLights
{
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_NorthernLights", "Northern Lights", 0, 5, "Few are lucky enough to view such a spectacle.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Weird
		cardInfo.AddSpecialAbilities(ShiftOnDraw.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground, CardTools.NevernamedsAppearance("HiddenStats"));
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("PreventPlay", "true");
		cardInfo.SetExtendedProperty("BannedFromCampfire", "true");
		// Holds the ids of Gaze, Haze and Raze as one comma-separated string with no spaces. Each
		// entry must match its CardTools.New id exactly, so renaming any of those cards means
		// editing this list.
		cardInfo.SetExtendedProperty("FTN_Celestials", "FTN_Gaze,FTN_Haze,FTN_Raze");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "NorthernLights.png", "NorthernLights_e.png");
	}

}
