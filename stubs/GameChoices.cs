// Stand-in for the game's card choices, sequencers and selectable cards (engine stand-in: holds state, no game rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    public partial class CardChoice
    {
        public CardInfo CardInfo;
        public bool isDeathcardChoice;
    }

    public enum CardChoicesType { Random, Tribe, Cost }

    public partial class CardChoicesNodeData
    {
        public CardChoicesType choicesType;
    }

    // Both generators offer up to three different cards from the game's unlocked cards, picked with the seed.
    public partial class Part1CardChoiceGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed) =>
            Pick(CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature), randomSeed);

        internal static List<CardChoice> Pick(List<CardInfo> pool, int seed)
        {
            pool = new List<CardInfo>(pool);
            var choices = new List<CardChoice>();
            for (int i = 0; i < 3 && pool.Count > 0; i++)
            {
                int at = SeededRandom.Range(0, pool.Count, seed + i);
                choices.Add(new CardChoice { CardInfo = pool[at] });
                pool.RemoveAt(at);
            }
            return choices;
        }
    }

    public partial class Part1RareChoiceGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardChoice> GenerateChoices(int randomSeed) =>
            Part1CardChoiceGenerator.Pick(CardLoader.GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature), randomSeed);
    }

    public partial class MainInputInteractable : ManagedBehaviour
    {
        public bool Enabled { get; private set; } = true;
        public void SetEnabled(bool enabled) => Enabled = enabled;
    }

    public class ConfirmStoneButton : MainInputInteractable
    {
        public void Exit() => SetEnabled(false);
    }

    // The player's pick is whatever Card holds: SelectFromCards records the offer and ends the selection at once.
    public class SelectCardFromDeckSlot : MainInputInteractable
    {
        public SelectableCard Card;
        public HighlightedInteractable.State CurrentState { get; private set; }
        public void ShowState(HighlightedInteractable.State state, bool immediate = false, float duration = 0.15f) => CurrentState = state;
        public List<CardInfo> offered;
        public void SelectFromCards(List<CardInfo> cards, Action onComplete, bool forPositiveEffect = true)
        {
            offered = cards;
            onComplete?.Invoke();
        }
    }

    public class SelectCardPairFromDeckSlot : SelectCardFromDeckSlot { }

    public partial class SelectableCard : Card
    {
        public bool InteractionEnabled { get; private set; } = true;
        public void SetInteractionEnabled(bool enabled) => InteractionEnabled = enabled;
    }

    // The player's pick is the card at index pick of the cards shown.
    public partial class SelectableCardArray : ManagedBehaviour
    {
        public List<CardInfo> shown;
        public int pick;

        /// <summary>
        /// Records the cards and returns at once, whereas the game's array lays the cards out and
        /// keeps the coroutine running until the player backs out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator DisplayUntilCancelled(List<CardInfo> cards)
        {
            shown = cards;
            yield break;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SelectCardFrom(List<CardInfo> cards, Action<SelectableCard> cardSelectedCallback)
        {
            shown = cards;
            yield return null;
            if (pick < cards.Count)
            {
                SelectableCard card = new GameObject(cards[pick].name).AddComponent<SelectableCard>();
                card.SetInfo(cards[pick]);
                cardSelectedCallback?.Invoke(card);
            }
        }
    }

    public partial class BoonData
    {
        public enum Type { None, StartingBones, StartingGoat }
    }

    public partial class BoonsUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CardInfo CreateCardForBoon(BoonData.Type boonType) => new CardInfo { name = "Boon" + boonType, displayedName = boonType.ToString() };
    }

    public class CardChoicesSequencer : ManagedBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator ExamineCardWithDialogue(SelectableCard card, string dialogue)
        {
            yield return Singleton<TextDisplayer>.Instance?.ShowUntilInput(dialogue);
        }
    }

    // The card to sacrifice is the one sacrificeSlot.Card holds when OnSelectionEnded runs.
    public partial class CardRemoveSequencer : CardChoicesSequencer
    {
        private SelectCardFromDeckSlot sacrificeSlot = new GameObject("SacrificeSlot").AddComponent<SelectCardFromDeckSlot>();
        private bool boonTaken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSelectionEnded()
        {
            if (sacrificeSlot.Card != null) RunState.Run?.playerDeck.RemoveCard(sacrificeSlot.Card.Info);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnBoonSelected(MainInputInteractable boonCard) => boonTaken = true;
    }

    // Duplicates are listed as consecutive pairs; merging keeps card1 and takes card2 out of the deck.
    public partial class DuplicateMergeSequencer : ManagedBehaviour
    {
        private SelectCardPairFromDeckSlot selectionSlot = new GameObject("SelectionSlot").AddComponent<SelectCardPairFromDeckSlot>();
        private ConfirmStoneButton confirmStone = new GameObject("ConfirmStone").AddComponent<ConfirmStoneButton>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<CardInfo> GetValidDuplicateCards() =>
            (RunState.DeckList ?? new List<CardInfo>()).GroupBy(c => c.name).Where(g => g.Count() > 1).SelectMany(g => g.Take(2)).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSlotSelected(MainInputInteractable slot) =>
            (slot as SelectCardFromDeckSlot).SelectFromCards(GetValidDuplicateCards(), OnSelectionEnded, false);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionEnded() => confirmStone.SetEnabled(true);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardInfo MergeCards(CardInfo card1, CardInfo card2)
        {
            RunState.Run.playerDeck.RemoveCard(card2);
            return card1;
        }
    }

    // The trial draws the first three deck cards and passes when their power reaches requiredPower.
    public partial class DeckTrialSequencer : ManagedBehaviour
    {
        public int requiredPower;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardInfo> ChooseCardsFromDeck() => (RunState.DeckList ?? new List<CardInfo>()).Take(3).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TrialIsPassed(List<CardInfo> cardInfos, List<SelectableCard> cards) => cardInfos.Sum(c => c.Attack) >= requiredPower;
    }

    // The fire burns pick out of the run deck when SeededRandom.Value(seed) lands above safe.
    // The roll runs in a hand-written enumerator whose MoveNext keeps safe in local slot 3, where the mod's transpiler reads it.
    public class CardStatBoostSequencer : ManagedBehaviour
    {
        public CardInfo pick;
        public int seed;
        public float safe = 0.5f;
        public bool burned;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator StatBoostSequence() => new Sequence(this);

        private sealed class Sequence : IEnumerator
        {
            private readonly CardStatBoostSequencer owner;
            private int step;
            public Sequence(CardStatBoostSequencer owner) { this.owner = owner; }
            public object Current => null;
            public void Reset() { }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                float roll = 0f, floor = 0f, ceiling = 1f, safe = owner.safe;
                if (step++ > 0) return false;
                roll = Mathf.Clamp(SeededRandom.Value(owner.seed), floor, ceiling);
                owner.burned = roll > safe;
                if (owner.burned && owner.pick != null) RunState.Run?.playerDeck.RemoveCard(owner.pick);
                return true;
            }
        }
    }
}
