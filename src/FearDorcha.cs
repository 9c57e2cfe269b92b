/*
 * Registers a rare 3/2 Fear Dorcha with no cost set through SetCost; its only cost-like value is
 * the string "1" under SmokeCost. It has the mod's DarkDependent sigil and EmpowerGrue special
 * ability, and BannedFromCampfire holds the text "Yes".
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class FearDorcha
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_FearDorcha", "Fear Dorcha", 3, 2, "The shadow-bound Dorcha. It follows the smoke that candles leave behind.")
                .SetCardComplexity(CardComplexity.Vanilla);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddAbilities(DarkDependent.ability);
            card.AddSpecialAbilities(EmpowerGrue.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            card.SetExtendedProperty("SmokeCost", "1");
            card.SetExtendedProperty("BannedFromCampfire", "Yes");
            CardTools.Art(card, "FearDorcha.png", "FearDorcha_e.png");
        }
    }
}
