// Stand-in for the game's table: draw piles, hand, spawner, items, view and hints (engine stand-in: holds state, no game rules).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    // Draw takes specificCard when given, else the top card (index 0).
    public partial class Deck
    {
        public List<CardInfo> Cards = new List<CardInfo>();
        public int CardsInDeck => Cards.Count;
        public void AddCard(CardInfo card) => Cards.Add(card);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardInfo Draw(CardInfo specificCard = null)
        {
            CardInfo card = specificCard ?? Cards.FirstOrDefault();
            if (card != null) Cards.Remove(card);
            return card;
        }

        private bool CardCanBePlayedByTurn2WithHand(CardInfo card, List<CardInfo> hand) => card.BloodCost <= hand.Count && card.BonesCost == 0;
    }

    // The visible pile: one object per card shown.
    public class CardPile
    {
        public readonly List<GameObject> cards = new List<GameObject>();
        public void CreateCards(int numCards, float tilt = 0f) { for (int i = 0; i < numCards; i++) cards.Add(new GameObject("PileCard")); }
        public IEnumerator SpawnCards(int numCards, float timeBetween = 0.1f)
        {
            for (int i = 0; i < numCards; i++)
            {
                cards.Add(new GameObject("PileCard"));
                yield return new WaitForSeconds(timeBetween);
            }
        }
        public void Draw() { if (cards.Count > 0) cards.RemoveAt(cards.Count - 1); }
    }

    public partial class CardDrawPiles : Singleton<CardDrawPiles>
    {
        public Deck Deck = new Deck();
    }

    // The opening hand is the top three cards of Deck.
    public partial class CardDrawPiles3D : CardDrawPiles
    {
        public Deck SideDeck = new Deck();
        public CardPile Pile = new CardPile(), SidePile = new CardPile();

        public List<CardInfo> DeckData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new List<CardInfo>(RunState.DeckList ?? new List<CardInfo>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator DrawOpeningHand()
        {
            for (int i = 0; i < 3 && Deck.CardsInDeck > 0; i++)
            {
                Pile.Draw();
                yield return DrawCardFromDeck();
            }
        }

        public IEnumerator DrawCardFromDeck(CardInfo specificCard = null)
        {
            CardInfo card = Deck.Draw(specificCard);
            if (card != null) yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(card);
        }
    }

    // The side deck is ten of the side card.
    public partial class Part1CardDrawPiles : CardDrawPiles3D
    {
        public List<CardInfo> SideDeckData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Enumerable.Range(0, 10).Select(_ => CardLoader.GetCardByName("Squirrel")).ToList();
        }
    }

    public class PlayerHand : Singleton<PlayerHand>
    {
        public List<PlayableCard> CardsInHand = new List<PlayableCard>();
        public void RemoveCardFromHand(PlayableCard card) => CardsInHand.Remove(card);
    }

    public class CardSpawner : Singleton<CardSpawner>
    {
        public IEnumerator SpawnCardToHand(CardInfo info, float onDrawnTriggerDelay = 0f)
        {
            var card = PlayableCard.Spawn(info);
            Singleton<PlayerHand>.Instance.CardsInHand.Add(card);
            yield return new WaitForSeconds(onDrawnTriggerDelay);
            if (card.TriggerHandler.RespondsToTrigger(Trigger.Drawn)) yield return card.TriggerHandler.OnTrigger(Trigger.Drawn);
        }
    }

    public class ItemsManager : Singleton<ItemsManager> { }

    public class Part1ItemsManager : ItemsManager
    {
        public List<Totem> Totems = new List<Totem>();
    }

    public class Totem : ManagedBehaviour { }

    // A totem's effect: cards of its tribe that are placed gain its ability for the battle.
    public class CardGainAbility : TriggerReceiver
    {
        public Tribe tribe;
        public Ability ability;
        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard) => otherCard != null && otherCard.Info.IsOfTribe(tribe);
        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            otherCard.AddTemporaryMod(new CardModificationInfo { abilities = new List<Ability> { ability } });
            yield break;
        }
    }

    public class BoardManager3D : BoardManager { }

    public class TableVisualEffectsManager : Singleton<TableVisualEffectsManager>
    {
        /// <summary>
        /// The body is empty in this stub, whereas the game's version shakes the table with the
        /// given intensity.
        /// </summary>
        public void ThumpTable(float intensity) { }
    }

    public enum View { Default, Board, BoardCenter, Hand, OpponentQueue }
    public enum ViewLockState { Locked, Unlocked }
    public enum CursorType { Default, Target }

    public class ViewController
    {
        public enum ControlMode { Default, ChoosingSlot }
        public ControlMode controlMode;
        public ViewLockState LockState = ViewLockState.Unlocked;
        public void SwitchToControlMode(ControlMode mode) => controlMode = mode;
    }

    public class ViewManager : Singleton<ViewManager>
    {
        public View CurrentView;
        public ViewController Controller = new ViewController();
        /// <summary>
        /// The immediate argument is ignored and the view always changes at once, whereas in the
        /// game a switch that is not immediate moves the camera to the new view over time.
        /// </summary>
        public void SwitchToView(View view, bool immediate = false, bool lockAfter = false)
        {
            CurrentView = view;
            if (lockAfter) Controller.LockState = ViewLockState.Locked;
        }
    }

    public class CustomCoroutine : ManagedBehaviour
    {
        static CustomCoroutine instance;
        public static CustomCoroutine Instance => instance ? instance : instance = new GameObject("CustomCoroutine").AddComponent<CustomCoroutine>();
    }

    // The game's hints are shown through the text displayer.
    public partial class HintsHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnNonsacrificableCardClicked(PlayableCard card) => Hint("That creature cannot be sacrificed.");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnNonplayableCardClicked(PlayableCard card) => Hint("You cannot afford that creature.");

        static void Hint(string line)
        {
            TextDisplayer display = Singleton<TextDisplayer>.Instance;
            if (display) display.StartCoroutine(display.ShowThenClear(line, 2f));
        }
    }

    public partial class SteelTrap : SpecialCardBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerator OnTakeDamage(PlayableCard source) { yield break; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => !wasSacrifice;
    }
}
