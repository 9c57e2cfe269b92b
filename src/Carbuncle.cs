/*
 * Registers Carbuncle as a 0/2 Reptile costing 2 blood, in the Rare meta category. It has the
 * GoodFortune special ability and no regular sigils, and its portrait and emission art come from
 * embedded files.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class Carbuncle
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Carbuncle", "Carbuncle", 0, 2, "Whoever holds its jewel never loses a wager.")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bloodCost: 2);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddTribes(Tribe.Reptile);
            card.AddSpecialAbilities(GoodFortune.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            CardTools.Art(card, "Carbuncle.png", "Carbuncle_e.png");
        }
    }
}
