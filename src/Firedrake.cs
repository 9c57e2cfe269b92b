/*
 * Registers a rare 0/5 Insect with the NevernamedsSigils Burning, Fire Resistant and Firepower parts,
 * plus the mod's IgniteOpponents ability.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    internal static class Firedrake
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Firedrake", "Firedrake", 0, 5, "All it takes is one breath...")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(3, 2);
            card.AddMetaCategories(CardMetaCategory.Rare);
            card.AddTribes(Tribe.Insect);
            card.AddAbilities(CardTools.Sigil("Burning"), CardTools.Sigil("Fire Resistant"));
            card.AddSpecialAbilities(CardTools.NevernamedsSpecial("Firepower"), IgniteOpponents.ability);
            card.SetStatIcon(CardTools.NevernamedsStatIcon("Firepower"));
            card.AddAppearances(FiredrakeAppearance.appearance, CardAppearanceBehaviour.Appearance.DynamicPortrait);
            // The portrait file is Empty.png; Firedrake_e.png supplies the emission, and the next
            // line adds a decal.
            CardTools.Art(card, "Empty.png", "Firedrake_e.png");
            card.AddDecal(Embedded.Texture("FiredrakeDecal.png"));
        }
    }
}
