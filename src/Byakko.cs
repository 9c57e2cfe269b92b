/*
 * Registers Byakko as a 0/5 card costing 2 blood. It has the NevernamedsSigils "Abstain" sigil, the mod's
 * ChiGatherer special ability, the mergeable appearance, and a portrait with emission art.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class Byakko
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Byakko", "Byakko", 0, 5, "Patience is a virtue...")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bloodCost: 2);
            card.AddAbilities(CardTools.Sigil("Abstain"));
            card.AddSpecialAbilities(ChiGatherer.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            CardTools.Art(card, "Byakko.png", "Byakko_e.png");
        }
    }
}
