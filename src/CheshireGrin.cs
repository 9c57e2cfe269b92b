/*
 * Registers a costless 2/1 card that is also displayed as "Cheshire". It has the
 * ReturnBeforeDoomed special ability and a ReturnBeforeDoomedInto property naming FTN_Cheshire.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class CheshireGrin
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_CheshireGrin", "Cheshire", 2, 1, "")
                .SetCardComplexity(CardComplexity.Vanilla);
            card.AddSpecialAbilities(ReturnBeforeDoomed.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard);
            card.SetExtendedProperty("ReturnBeforeDoomedInto", "FTN_Cheshire");
            CardTools.Art(card, "CheshireGrin.png", "CheshireGrin_e.png");
        }
    }
}
