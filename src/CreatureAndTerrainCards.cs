/*
 * Defines the mod's creature and terrain cards, one static class per card, each with its own Init.
 * Each Init follows the same path: CardTools.New creates the CardInfo, then extension calls set
 * its complexity, cost, meta categories, tribes, traits, sigils, special abilities and
 * appearances, and CardTools.Art gives it its image files last. Sigils, special abilities and
 * appearances from this mod are reached either through their static fields or by name through
 * CardTools lookups. Settings that have no typed setter are stored as string extended properties.
 * The cards connect to each other only through such a string: Stalking Horse names the
 * Wickerthings card.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    internal static class RearmingTrap
    {
        internal static void Init()
        {
            // Terrain card with no SetCost call. It pairs the game's Evolve sigil with a "Remove"
            // sigil that is looked up by name, and it adds RearmTrap as a special ability.
            CardInfo card = CardTools.New("FTN_RearmingTrap", "Rearming Trap", 0, 1, "One of the machine's traps. It springs, and then it springs again.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddTraits(Trait.Terrain);
            card.AddAbilities(Ability.Evolve, CardTools.Sigil("Remove"));
            card.AddSpecialAbilities(RearmTrap.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.TerrainBackground);
            CardTools.Art(card, "RearmingTrap.png");
        }
    }

    internal static class Shoggoth
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Shoggoth", "Shoggoth", 0, 2, "It has no shape of its own. It becomes whatever it devours.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            // InscryptionAPI's SetCost takes blood first, so this card costs 2 blood.
            card.SetCost(2);
            card.AddAbilities(Unknowable.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground, ShoggothEmission.appearance, TekeliLiName.appearance, CustomCardBack.appearance);
            // Extended properties are stored as strings even when they hold numbers, and each key
            // has to match exactly what its reader looks for.
            card.SetExtendedProperty("ElusiveRare", "200");
            card.SetExtendedProperty("CustomCardBack", "ShoggothCardback.png");

            // Not kept, and not traded.
            card.SetExtendedProperty("BannedFromCampfire", "true");
            card.SetExtendedProperty("BannedSigilTransferTarget", "true");
            card.SetExtendedProperty("BannedSigilTransferVictim", "true");
            // Limits the deck to one copy, on top of the campfire and sigil-transfer bans above.
            card.SetOnePerDeck(true);
            CardTools.Art(card, "Shoggoth.png", "Shoggoth_e.png");
        }
    }

    internal static class SixHorns
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_SixHorns", "Six Horns", 0, 2, "The Six Horned Ram. It counts every sacrifice, and has not yet counted enough.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.SetCost(2);
            card.AddMetaCategories(CardMetaCategory.GBCPack);
            card.AddTribes(Tribe.Hooved);

            card.AddAbilities((Ability)20);
            card.AddSpecialAbilities(
                SpecialTriggeredAbility.SacrificesThisTurn,
                SpilledBloodPerBattle.ability);
            // This stat icon is set together with the SacrificesThisTurn special ability added
            // above, which has the same name.
            card.SetStatIcon(SpecialStatIcon.SacrificesThisTurn);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
            CardTools.Art(card, "SixHorns.png", "SixHorns_e.png");
        }
    }

    internal static class StalkingHorse
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_StalkingHorse", "Stalking Horse", 0, 5, "A Straw Horse. Odd... I do not recall ever photographing this one.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            // 0 blood and 5 bones.
            card.SetCost(0,5);
            card.AddMetaCategories(CardMetaCategory.GBCPack);
            card.AddTribes(Tribe.Hooved);
            card.AddTraits(Trait.Terrain);
            card.AddSpecialAbilities(ReleaseTenants.ability);
            // The appearance is looked up by the name "RareTerrainBackground" through CardTools
            // instead of coming from the game's appearance enum.
            card.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"));

            // Holds the internal name of the Wickerthings card defined below, so the two strings
            // have to stay identical.
            card.SetExtendedProperty("FTN_Tenants", "FTN_Wickerthings");
            CardTools.Art(card, "StalkingHorse.png", "StalkingHorse_e.png");
        }
    }

    internal static class Teumessian
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Teumessian", "Teumessian", 0, 2, "The uncatchable Fox. The farther it runs, the stronger it gets.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            // 1 blood and 2 bones.
            card.SetCost(1, 2);
            card.AddMetaCategories(CardMetaCategory.GBCPack);
            card.AddTribes(Tribe.Canine);

            card.AddAbilities(CardTools.Sigil("Rapid"));
            card.AddSpecialAbilities(CardTools.Special("Momentum"));
            // The Momentum stat icon goes with the "Momentum" special ability that is looked up by
            // name just above.
            card.SetStatIcon(Momentum.icon);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
            CardTools.Art(card, "Teumessian.png", "Teumessian_e.png");
        }
    }

    /// <summary>
    /// The grand totem pole. It grants sigils to <b>tribes</b>.
    /// </summary>
    internal static class TotemPole
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_TotemPole", "Totem Pole", 0, 2, "The grand Totem Pole. The Woodcarver's masterwork... a conduit for your collection.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            // 0 blood and 2 bones.
            card.SetCost(0,2);
            card.AddMetaCategories(CardMetaCategory.GBCPack);
            card.AddAbilities(CardTools.Sigil("Totemic"));
            card.AddSpecialAbilities(GrantSigilsToTotemTribes.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground, TotemPoleAppearance.appearance);
            // The card gets only "Empty.png" as its art, and the TotemPoleAppearance added above
            // is set alongside it.
            CardTools.Art(card,"Empty.png");
        }
    }

    internal static class Tree
    {
        internal static void Init()
        {
            // Terrain card with an empty description and no cost call, whose only custom setting
            // is the EggBehindTree appearance.
            CardInfo card = CardTools.New("FTN_Tree", "Tree", 0, 3, "");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddTraits(Trait.Terrain);
            card.AddAppearances(EggBehindTree.appearance);
            CardTools.Art(card, "Tree.png", "Tree_e.png");
        }
    }

    /// <summary>
    /// The Umibozu.
    /// </summary>

    internal static class Umibozu
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Umibozu", "Umibozu", 2, 3, "The Umibozu. Beware the calm sea. It is only waiting for you to sail over.");
            card.SetCardComplexity(CardComplexity.Vanilla);
            // 3 blood. It also carries the game's Strafe and Submerge sigils and a special ability
            // that reacts to being struck over.
            card.SetCost(3);
            card.AddMetaCategories(CardMetaCategory.GBCPack);
            card.AddAbilities(Ability.Strafe, Ability.Submerge);
            card.AddSpecialAbilities(GainStrikeWhenStruckOver.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
            CardTools.Art(card, "Umibozu.png", "Umibozu_e.png");
        }
    }

    internal static class VoidPearl
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_VoidPearl", "Void Pearl", 0, 2, "");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddAbilities(CardTools.Sigil("Bloated"));
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
            CardTools.Art(card, "VoidPearl.png", "VoidPearl_e.png");
        }
    }

    internal static class Wall
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Wall", "Wall", 0, 2, "");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddTraits(Trait.Terrain);
            card.AddAbilities(Ability.DrawRandomCardOnDeath,CardTools.Sigil("Doomed"));
            card.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"));
            // The value "3" is stored as a string next to the "Doomed" sigil added above.
            card.SetExtendedProperty("CustomDoomedDuration", "3");
            CardTools.Art(card, "Wall.png");
        }
    }

    internal static class Werepup
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Werepup", "Werepup", 1, 1, "");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddTribes(Tribe.Canine);
            card.AddAbilities((Ability)5);
            card.AddSpecialAbilities(GrowUp.ability);
            card.AddAppearances(CardAppearanceBehaviour.Appearance.RareCardBackground);
            CardTools.Art(card, "Werepup.png", "Werepup_e.png");
        }
    }

    internal static class Wickerthings
    {
        internal static void Init()
        {
            CardInfo card = CardTools.New("FTN_Wickerthings", "Wickerthings", 0, 2, "");
            card.SetCardComplexity(CardComplexity.Vanilla);
            card.AddTraits(Trait.Terrain);
            // The Stalking Horse's tenants property refers to this card by its internal name,
            // "FTN_Wickerthings".
            card.AddAbilities(CardTools.Sigil("Entangle"));
            card.AddAppearances(CardTools.NevernamedsAppearance("RareTerrainBackground"));
            CardTools.Art(card, "Wickerthings.png", "Wickerthings_e.png");
        }
    }

}
