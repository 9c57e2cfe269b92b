/*
 * Registers a rare 1/1 Dust Bunny costing 2 bones, whose only sigil is the base game's
 * ExplodeOnDeath. It uses the mergeable appearance and has portrait plus emission art.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class DustBunny
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_DustBunny", "Dust Bunny", 1, 1, "Oh. I haven't seen that... in a while.")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bonesCost: 2);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddAbilities(Ability.ExplodeOnDeath);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            CardTools.Art(card, "DustBunny.png", "DustBunny_e.png");
        }
    }
}
