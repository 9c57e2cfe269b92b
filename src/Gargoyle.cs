/*
 * Builds the rare Gargoyle, a 3/3 Hefty card with BoneDigger, the Blood From Stone sigil looked up
 * by name, and the Stoneborne special ability. Its StoneborneFromGoldNugget property holds
 * "FTN_GargoyleGold", which is the id GargoyleGold registers. Renaming that id means editing this
 * string as well.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Gargoyle
{
	/// <summary>
	/// Sigils and the background are looked up by name strings through CardTools.Sigil and
	/// NevernamedsAppearance. A misspelled name is therefore not caught when the code compiles, as a
	/// misspelled enum value would be.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Gargoyle", "Gargoyle", 3, 3, "The Gargoyle is hungry for stone. Flesh will not suffice.");
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(1, 0, 0);
		//Sets the cards metacategories, basically what game mode it can show up in. GBC for Curio cards, RFG for Rare Form
		cardInfo.AddMetaCategories(CardMetaCategory.Rare);
		//Shelled & Stoneborn
		cardInfo.AddTraits(Trait.Hefty);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(Ability.BoneDigger, CardTools.Sigil("Blood From Stone"));
		//Shookt all day
		cardInfo.AddSpecialAbilities(Stoneborne.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"));
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("StoneborneFromGoldNugget", "FTN_GargoyleGold");
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Gargoyle.png", "Gargoyle_e.png");
	}
}
