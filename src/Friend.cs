/*
 * Builds the Friend card, a 1/2 with SetCost(3, 0, 0), the HereComesTheCats and HellsTail sigils,
 * and its own appearance over the default terrain look. It also sets flags that keep it out of the
 * campfire and out of sigil transfer in both directions, and limits it to one copy per deck.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

internal static class Friend
{
	/// <summary>
	/// No description string is passed to CardTools.New and no meta category is added, unlike the
	/// rare cards built the same way elsewhere.
	/// </summary>
	internal static void Init()
	{
		//Creates the card with attack/health and name and description
		CardInfo cardInfo = CardTools.New("FTN_Friend", "Friend", 1, 2);
		//Sets the cards complexity, since complete vanilla is all I know, it should always be 0
		cardInfo.SetCardComplexity(CardComplexity.Vanilla);
		//Sets the cost of the card, where the first number is either blood or bone cost, either is second. the third is the energy/blood cost and the fourth is it's unique gem cost
		cardInfo.SetCost(3, 0, 0);
		//Sets the sigils (and special sigils) of the card
		cardInfo.AddAbilities(HereComesTheCats.ability, HellsTail.ability);
		//Sets the appearance of the card, and their default class
		cardInfo.AddAppearances(FriendAppearance.appearance, CardAppearanceBehaviour.Appearance.DefaultTerrain);
		//Nobody will be seen with one of these, poor, lost souls.
		//Optional extra card properties you can add to the card follow, CardExtentsion contains a list of everything that can be added.
		cardInfo.SetExtendedProperty("BannedFromCampfire", "true");
		// Hides the campfire ban that BannedFromCampfire sets just above. Like every extended
		// property, its value is the text "true", not a bool.
		cardInfo.SetExtendedProperty("HideCampfireBan", "true");
		// This flag and the next one cover both sides of sigil transfer: Friend can neither
		// receive sigils nor give them up.
		cardInfo.SetExtendedProperty("BannedSigilTransferTarget", "true");
		cardInfo.SetExtendedProperty("BannedSigilTransferVictim", "true");
		// Krampus and Old Debt set the same one-copy limit.
		cardInfo.SetOnePerDeck(true);
		//Adds the art of the card, make sure they are both either .png or .gif
		CardTools.Art(cardInfo, "Friend.png", "Friend_e.png");
	}

}
