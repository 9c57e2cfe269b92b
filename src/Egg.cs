/*
 * Creates a costless 0/1 Egg with the Terrain trait, limited to one copy per deck, with a portrait
 * and no emission texture.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class Egg
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Egg", "Egg", 0, 1, "")
                .SetCardComplexity(CardComplexity.Vanilla);
            card.AddTraits(Trait.Terrain);
            card.SetOnePerDeck(true);
            CardTools.Art(card, "Egg.png");
        }
    }
}
