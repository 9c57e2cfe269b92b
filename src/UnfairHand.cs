/*
 * ExtraCards counts the copies of the ability in the run's deck. A postfix on DrawOpeningHand
 * wraps the original coroutine, so that many extra draws follow the normal opening hand. Each pick
 * uses a seeded index, so the same save seed gives the same sequence of picks.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FTN
{
    // Uncle Dome: every copy in the deck adds one extra card to the opening hand, taken from the
    // cards playable by turn two when there are any, otherwise from the whole deck.
    public class UnfairHand : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "UnfairHand", typeof(UnfairHand)).Id;
        }

        internal static int ExtraCards()
        {
            var deck = RunState.Run?.playerDeck;
            // With no run or no deck, no extra cards are drawn.
            return deck == null ? 0 : deck.Cards.Count(c => c.SpecialAbilities.Contains(ability));
        }
    }

    [HarmonyPatch(typeof(CardDrawPiles3D), nameof(CardDrawPiles3D.DrawOpeningHand))]
    internal static class UnfairHand_OpeningHand
    {
        /// <summary>
        /// A private Deck method is fetched by reflection and invoked with the card and the current
        /// hand.
        /// </summary>
        private static readonly MethodInfo Playable = AccessTools.Method(
            typeof(Deck), "CardCanBePlayedByTurn2WithHand");

        [HarmonyPostfix]
        private static IEnumerator Postfix(IEnumerator __result, CardDrawPiles3D __instance)
        {
            // Yielding the original coroutine first makes the extra cards arrive after the normal
            // hand.
            yield return __result;
            int extra = UnfairHand.ExtraCards();
            for (int i = 0; i < extra; i++)
            {
                var deck = __instance.Deck;
                if (deck == null || deck.CardsInDeck == 0)
                    break;
                // The hand is rebuilt on each pass, so earlier extra draws count toward the
                // turn-two check.
                var hand = Singleton<PlayerHand>.Instance.CardsInHand.Select(c => c.Info).ToList();
                // Candidates must cost something, lack SatisfiesRingTrial and pass the turn-two
                // check. If none qualify, the whole deck is the pool.
                var candidates = deck.Cards.Where(c => c.CostTier > 0 && !c.HasTrait(Trait.SatisfiesRingTrial)
                    && (bool)Playable.Invoke(deck, new object[] { c, hand })).ToList();
                var pool = candidates.Count > 0 ? candidates : deck.Cards;
                // The seed is offset by 31 plus the loop index, so with two extras the offsets are
                // 31 and 32 and the picks can differ.
                CardInfo pick = pool[SeededRandom.Range(0, pool.Count,
                    SaveManager.SaveFile.GetCurrentRandomSeed() + 31 + i)];
                __instance.Pile.Draw();
                yield return __instance.DrawCardFromDeck(pick);
            }
        }
    }
}
