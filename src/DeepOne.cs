/*
 * Registers a rare 1/4 Deep One costing 2 blood. It combines the base game's Submerge sigil, the
 * NevernamedsSigils "Return Strike" sigil and the mod's GuardSubmerged special ability.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class DeepOne
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_DeepOne", "Deep One", 1, 4, "The Deep One. Its kin are never truly alone in the dark water.")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bloodCost: 2);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddAbilities(Ability.Submerge, CardTools.Sigil("Return Strike"));
            card.AddSpecialAbilities(GuardSubmerged.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            CardTools.Art(card, "DeepOne.png", "DeepOne_e.png");
        }
    }
}
