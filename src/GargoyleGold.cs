/*
 * Builds FTN_GargoyleGold, the card Gargoyle's StoneborneFromGoldNugget property names. It keeps
 * Gargoyle's display name and art but is a 3/4 with Valuable in place of Blood From Stone and a
 * gold emission appearance, and it adds no meta category or special ability.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class GargoyleGold
{
	/// <summary>
	/// It reuses Gargoyle.png and Gargoyle_e.png, so replacing Gargoyle's art changes this card
	/// too.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_GargoyleGold", "Gargoyle", 3, 4);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(1, 0, 0);
		//Shelled
		cardInfo.AddTraits(Trait.Hefty);
		//Sets the sigils (and special sigils) of the card		
		cardInfo.AddAbilities(Ability.BoneDigger, CardTools.Sigil("Valuable"));
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"), CardAppearanceBehaviour.Appearance.GoldEmission);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Gargoyle.png", "Gargoyle_e.png");
	}

}
