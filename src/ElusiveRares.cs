/*
 * Keeps elusive cards, those with an ElusiveRare extended property, out of the Rare pool and lets
 * them appear by chance in Rare choices instead. Init registers a ModifyCardList handler that
 * strips Rare from each elusive card. The choice patch then walks elusive cards in name order and
 * overwrites one shuffled choice slot for each card whose roll succeeds. CustomCardBack loads the
 * embedded texture a card names and caches it by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using UnityEngine;

namespace FTN
{
    // An "elusive" card joins the Rare card choices at low odds instead of being a Rare. Every card keeps
    // its own odds unless Elusive Rarity replaces them with a single one.
    //
    // Carried per card rather than read from a table here, so a card declares it where it is defined.
    internal static class ElusiveRares
    {
        internal const string OddsProperty = "ElusiveRare";

        internal static void Init()
        {
            CardManager.ModifyCardList += delegate(System.Collections.Generic.List<CardInfo> cards)
            {
                foreach (CardInfo card in cards.Where(IsElusive))
                    card.metaCategories.Remove(CardMetaCategory.Rare);
                return cards;
            };
        }

        internal static bool IsElusive(CardInfo card)
        {
            // Krampus stops counting as elusive while KrampusSecret.Krampusnacht is true, so it
            // keeps Rare and is not rolled for in the choice patch.
            return card.GetExtendedProperty(OddsProperty) != null &&
                   !(card.name == "FTN_Krampus" && KrampusSecret.Krampusnacht);
        }

        // The configured odds for a card that has them, or 0 when it declares none or is switched off.
        internal static int Odds(CardInfo card)
        {
            // ElusiveEnabled also binds the card's toggle on first use.
            if (!FTNConfig.ElusiveEnabled(card)) return 0;
            // A positive global value overrides every card's own. For example, 50 gives each
            // elusive card a 1 in 50 chance.
            if (FTNConfig.ElusiveRareOdds.Value > 0) return FTNConfig.ElusiveRareOdds.Value;
            int odds;
            // A property that does not parse gives 0, which the choice patch treats as never.
            if (!int.TryParse(card.GetExtendedProperty(OddsProperty), out odds)) return 0;
            return odds;
        }

        // A one-per-deck card already in the deck is not offered again.
        internal static bool Owned(CardInfo card)
        {
            return card.onePerDeck && SecretBattle.DeckHas(card.name);
        }
    }

    // Each elusive card in turn may take the place of one of the Rare card choices, at its own odds.
    // Seeded from the choice's seed, so the same choice always offers the same cards.
    [HarmonyPatch(typeof(Part1RareChoiceGenerator), "GenerateChoices")]
    internal static class ElusiveRares_RareChoice
    {
        [HarmonyPostfix]
        private static void Postfix(int randomSeed, List<CardChoice> __result)
        {
            if (!FTNConfig.EnableElusiveRares.Value || __result == null || __result.Count == 0) return;

            // Seeded only from randomSeed, so the same choice gets the same slot order and the
            // same rolls.
            System.Random random = new System.Random(randomSeed * 7919 + 101);
            // Shuffled slot indices. Each placement takes the next one, so no slot is replaced
            // twice.
            List<int> slots = Enumerable.Range(0, __result.Count).OrderBy(i => random.Next()).ToList();

            // Sorting by name fixes the order in which cards draw from random, which keeps the
            // outcome repeatable.
            foreach (CardInfo elusive in CardManager.AllCardsCopy.Where(ElusiveRares.IsElusive).OrderBy(c => c.name))
            {
                int odds = ElusiveRares.Odds(elusive);
                // random.Next is called only when every earlier test passes, so skipped cards use
                // up no rolls. random.Next(odds) == 0 is 1 in odds; 400 gives 0.25%.
                if (slots.Count != 0 && odds > 0 && !ElusiveRares.Owned(elusive) &&
                    !__result.Exists(c => c.CardInfo != null && c.CardInfo.name == elusive.name) &&
                    random.Next(odds) == 0)
                {
                    __result[slots[0]].CardInfo = CardLoader.GetCardByName(elusive.name);
                    slots.RemoveAt(0);
                }
            }
        }
    }

    // The card's back replaced with the embedded texture named by its extended property.
    public class CustomCardBack : CardAppearanceBehaviour
    {
        public static Appearance appearance;

        internal const string Property = "CustomCardBack";

        private static readonly System.Collections.Generic.Dictionary<string, Texture2D> Backs = new System.Collections.Generic.Dictionary<string, Texture2D>();

        public static void Init()
        {
            // The Id is stored so cards can be given this appearance.
            appearance = CardAppearanceBehaviourManager.Add("FTN", Property, typeof(CustomCardBack)).Id;
        }

        public override void ApplyAppearance()
        {
            string back = Card.Info.GetExtendedProperty(Property);
            if (string.IsNullOrEmpty(back)) return;

            Texture2D texture;
            // A cached null is looked up again, so a missing texture is retried on every apply.
            if (!Backs.TryGetValue(back, out texture) || texture == null)
            {
                texture = Embedded.Texture(back);
                Backs[back] = texture;
            }

            if (texture != null) Card.SetCardback(texture);
        }

        public override void ResetAppearance()
        {
            Card.SetCardbackToDefault();
        }
    }
}
