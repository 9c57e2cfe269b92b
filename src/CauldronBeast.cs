/*
 * Creates a 0/1 Cauldron Beast with an empty description and no cost, abilities or art.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class CauldronBeast
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_CauldronBeast", "Cauldron Beast", 0, 1, "")
                .SetCardComplexity(CardComplexity.Vanilla);
        }
    }
}
