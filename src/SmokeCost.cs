/*
 * Registers a custom "SmokeCost" play cost with InscryptionAPI and shows its hint through a
 * Harmony postfix when a card that can't pay is clicked. Whether a card can pay, and how it pays,
 * both rest on the same two pools: fuel on the board (the player's smoke cards plus any card with
 * the Burning sigil) and smoke cards in hand. Both pools are rebuilt from the BoardManager and
 * PlayerHand singletons on each call, so CostSatisfied and OnPlayed always see the current board
 * and hand. Payment takes one unit at a time and prefers board fuel over hand cards. Init must run
 * before any card that uses this cost is drawn, because the icon lambda reads the array it builds.
 */
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.CardCosts;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FTN
{
    /// <summary>
    /// Shows the smoke cost's hint when a card that can't pay it is clicked.
    /// </summary>
    [HarmonyPatch(typeof(HintsHandler), "OnNonplayableCardClicked")]
    internal static class SmokeCost_Hint
    {
        /// <summary>
        /// Runs after the game's own handler for a click on an unplayable card. The hint appears
        /// only when the card has a SmokeCost component, owes at least one smoke and can't pay it,
        /// so a card that is blocked for some other reason gets no smoke hint.
        /// </summary>
        [HarmonyPostfix]
        private static void Postfix(PlayableCard card)
        {
            SmokeCost cost = card.GetComponent<SmokeCost>();
            int amount = card.Info.GetCustomCost(SmokeCost.Name);
            if (cost != null && amount > 0 && !cost.CostSatisfied(amount, card))
                CustomCoroutine.Instance.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear(
                    cost.CostUnsatisfiedHint(amount, card), 2.5f));
        }
    }

    /// <summary>
    /// Paid by burning fuel on the board or by discarding smoke from the hand.
    /// </summary>
    public class SmokeCost : CustomCardCost
    {
        public static void Init()
        {
            // There are four icons, for amounts 1 to 4, and each one is cut from its own embedded
            // image by Strip.
            Texture2D[] icons = { Strip("cost_1smoke.png"), Strip("cost_2smoke.png"), Strip("cost_3smoke.png"), Strip("cost_4smoke.png") };
            // The icon lambda clamps the amount before it indexes the array. An amount of 2 gives
            // icons[1], while 0 and 1 both give icons[0], and 7 is clamped to 4 and gives
            // icons[3]. Costs above four therefore show the four-smoke icon. The second texture
            // provider returns null for every amount.
            CardCostManager.Register("FTN", Name, typeof(SmokeCost),
                (amount, info, card) => icons[Mathf.Clamp(amount, 1, icons.Length) - 1],
                (amount, info, card) => null);
        }

        /// <summary>
        /// The crop is 64 pixels wide from x = 0 and covers rows 22 through 49. Each source image
        /// must be at least 64 pixels wide and 50 pixels tall for GetPixels to stay in range.
        /// </summary>
        private const int StripWidth = 64;
        private const int StripHeight = 28;
        private const int StripBottom = 22;

        /// <summary>
        /// Copies a fixed band out of an embedded image into a new point-filtered texture, which
        /// gives the cost icon its exact size.
        /// </summary>
        private static Texture2D Strip(string file)
        {
            Texture2D source = Embedded.Texture(file);
            Texture2D strip = new Texture2D(StripWidth, StripHeight, TextureFormat.RGBA32, false)
            {
                filterMode = FilterMode.Point
            };
            // Unity counts texture rows from the bottom edge, so StripBottom is measured up from
            // the bottom of the image, not down from the top.
            strip.SetPixels(source.GetPixels(0, StripBottom, StripWidth, StripHeight));
            // Apply uploads the copied pixels. Without it, the texture would not show what
            // SetPixels wrote.
            strip.Apply();
            return strip;
        }

        internal const string Name = "SmokeCost";
        public override string CostName { get { return Name; } }

        /// <summary>
        /// Every entry except the second has a {0} slot, which receives the card's coloured name.
        /// The second hint ignores the name.
        /// </summary>
        private static readonly string[] Hints =
        {
            "You'll need smoke to call that {0}.",
            "That creature answers only to smoke... or a doused flame.",
            "Snuff out a flame, or find some smoke, and the {0} might come...",
        };

        /// <summary>
        /// True when the card's info carries a smoke amount greater than zero.
        /// </summary>
        internal static bool Owes(PlayableCard card) { return card.Info.GetCustomCost(Name) > 0; }

        /// <summary>
        /// Matches on the internal card name by prefix, so any name that begins with "Smoke"
        /// counts, and the displayed name plays no part.
        /// </summary>
        private static bool IsSmoke(CardInfo info) { return info.name.StartsWith("Smoke"); }

        /// <summary>
        /// Scans every slot on both sides of the board. Because &amp;&amp; binds tighter than ||, a
        /// smoke card counts only on the player's side, but a live card with Burning counts on
        /// either side. The card being paid for and dead cards are always left out.
        /// </summary>
        private static List<CardSlot> BoardFuel(PlayableCard card)
        {
            return Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(s =>
                s.Card != null && s.Card != card && !s.Card.Dead &&
                (s.IsPlayerSlot && IsSmoke(s.Card.Info) || s.Card.HasAbility(DarkDependent.Burning)));
        }

        /// <summary>
        /// Leaves out the card being paid for, so a smoke card that carries a smoke cost can't pay
        /// for itself.
        /// </summary>
        private static List<PlayableCard> HandSmoke(PlayableCard card)
        {
            return Singleton<PlayerHand>.Instance.CardsInHand.FindAll(c =>
                c != card && IsSmoke(c.Info));
        }

        /// <summary>
        /// The two pools are simply added together. For example, a cost of 3 with one Burning card
        /// on the board and two smoke cards in hand gives 1 + 2 = 3, which is enough.
        /// </summary>
        public override bool CostSatisfied(int cardCost, PlayableCard card)
        {
            return BoardFuel(card).Count + HandSmoke(card).Count >= cardCost;
        }

        public override int PlayHintFrequency { get { return 0; } }
        public override string CostUnsatisfiedHint(int cardCost, PlayableCard card)
        {
            // A hint is picked at random on each call, so repeated clicks can show different
            // lines.
            return string.Format(Hints[UnityEngine.Random.Range(0, Hints.Length)],
                "[c:bR]" + card.Info.DisplayedNameLocalized + "[c:]");
        }

        /// <summary>
        /// Pays one unit per pass. Board fuel is rebuilt on each pass so that the previous payment
        /// is taken into account. With a cost of 2, one Burning card on the board and one smoke
        /// card in hand, the first pass burns the board card. The second pass finds no fuel on the
        /// board and discards the card from hand.
        /// </summary>
        public override IEnumerator OnPlayed(int cardCost, PlayableCard card)
        {
            for (int i = 0; i < cardCost; i++)
            {
                List<CardSlot> fuel = BoardFuel(card);
                if (fuel.Count > 0)
                {
                    yield return Burn(fuel);
                    continue;
                }
                // The hand card is first taken out of the hand and then animated off the table,
                // and the wait lets the 0.3-second exit finish before the next unit is paid.
                PlayableCard held = HandSmoke(card)[0];
                Singleton<PlayerHand>.Instance.RemoveCardFromHand(held);
                held.ExitBoard(0.3f, Vector3.zero);
                yield return new WaitForSeconds(0.3f);
            }
            // Runs only after the whole cost has been paid, so that the played card's
            // DarkDependent check sees the board with its fuel already used.
            DarkDependent dd = card.GetComponent<DarkDependent>();
            if (dd != null)
                yield return dd.Check();
        }

        /// <summary>
        /// Lets the player pick when more than one card is eligible, and takes the first otherwise.
        /// </summary>
        private static IEnumerator Burn(List<CardSlot> fuel)
        {
            // Burns one chosen piece of fuel. The player is asked to choose only when there are at
            // least two candidates.
            BoardManager board = Singleton<BoardManager>.Instance;
            ViewController controller = Singleton<ViewManager>.Instance.Controller;
            CardSlot picked = fuel[0];

            if (fuel.Count > 1)
            {
                // The view moves to the board center and is unlocked in slot-choosing mode only
                // while the player picks. It is then put back in the default mode and locked
                // again.
                Singleton<ViewManager>.Instance.SwitchToView(View.BoardCenter, false, false);
                controller.SwitchToControlMode(board.ChoosingSlotViewMode);
                controller.LockState = ViewLockState.Unlocked;
                // All slots are passed as targets, but only the fuel slots are valid. The
                // selection callback overwrites picked. The other callbacks do nothing, and the
                // condition always returns false.
                yield return board.ChooseTarget(board.AllSlotsCopy, fuel, delegate(CardSlot s) { picked = s; }, delegate(CardSlot s) { }, delegate(CardSlot s) { }, () => false, CursorType.Target);
                controller.SwitchToControlMode(board.DefaultViewMode);
                controller.LockState = ViewLockState.Locked;
            }

            PlayableCard target = picked.Card;
            // A Burning card stays on the board and only loses its Burning through a temporary
            // negation mod. Any other fuel, which here is a smoke card on the player's side, dies,
            // and not as a sacrifice.
            if (target.HasAbility(DarkDependent.Burning))
            {
                target.AddTemporaryMod(new CardModificationInfo { negateAbilities = new List<Ability> { DarkDependent.Burning } });
                target.Anim.StrongNegationEffect();
                target.RenderCard();
                yield return new WaitForSeconds(0.3f);
            }
            else
                yield return target.Die(false);
        }
    }
}
