/*
 * Registers a rare 1/2 Cheshire costing 4 bones, with the NevernamedsSigils Reroute and Afterlife sigils
 * and portrait plus emission art.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class Cheshire
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Cheshire", "Cheshire", 1, 2, "All that remains of the cat is its smile, and it always comes back.")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bonesCost: 4);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddAbilities(CardTools.Sigil("Reroute"), CardTools.Sigil("Afterlife"));
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            // The value is CheshireGrin's card name, and CheshireGrin's ReturnBeforeDoomedInto
            // property names this card back, so renaming either card breaks the pair.
            card.SetExtendedProperty("AfterlifeOverride", "FTN_CheshireGrin");
            card.SetExtendedProperty("PreventBones", "true");
            CardTools.Art(card, "Cheshire.png", "Cheshire_e.png");
        }
    }
}
