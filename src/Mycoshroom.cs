/*
 * Builds FTN_Mycoshroom, a 0/1 Hefty card with no cost or meta category, carrying the Mycology and
 * Doomed sigils by name on the NevernamedsSigils rare terrain background.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Mycoshroom
{
	/// <summary>
	/// It shares the Hefty trait and the terrain background with both Gargoyle cards.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Mycoshroom", "Mycoshroom", 0, 1);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Shelled
		cardInfo.AddTraits(Trait.Hefty);
		//Sets the sigils (and special sigils) of the card		
		cardInfo.AddAbilities(CardTools.Sigil("Mycology"), CardTools.Sigil("Doomed"));
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"));
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Mycoshroom.png", "Mycoshroom_e.png");
	}

}
