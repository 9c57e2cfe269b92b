/*
 * At the end of its owner's turn, the card reads a wall card's name from its "DeadEndOverride"
 * property. It creates that card in a random empty slot on the opposite side, unless MaxWalls
 * copies already stand on the board. IsWall uses the same property test.
 */
using System.Collections;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    public class DeadEndBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        private const int MaxWalls = 4;
        private const string WallProperty = "DeadEndOverride";

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "DeadEnd", typeof(DeadEndBehaviour)).Id;
        }

        // shared with the AttackIsBlocked patch, so the two stay in agreement about what a wall is.
        internal static bool IsWall(PlayableCard minotaur, PlayableCard other)
        {
            string wall = Util.Prop(minotaur.Info, WallProperty);
            // With an empty or missing property, no card counts as a wall.
            return !string.IsNullOrEmpty(wall) && other.Info.name == wall;
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Fires only at the end of the owner's own turn.
            return PlayableCard != null && PlayableCard.OnBoard && playerTurnEnd == !PlayableCard.OpponentCard;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            CardInfo wall = Util.GetCard(Util.Prop(PlayableCard.Info, WallProperty));
            // An unknown or missing name yields no wall.
            if (wall == null)
                yield break;

            BoardManager board = Singleton<BoardManager>.Instance;

            // Counts copies on both sides, whoever made them, so four matching cards anywhere stop
            // any more from appearing.
            int standing = board.CardsOnBoard.Count(c => c != null && c.Info.name == wall.name);
            if (standing >= MaxWalls)
                yield break;

            // the wall rises in a random free slot on the side opposite the minotaur
            var free = board.GetSlots(PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
            // A fully occupied side gets no wall that turn.
            if (free.Count == 0)
                yield break;

            yield return board.CreateCardInSlot(wall, free[UnityEngine.Random.Range(0, free.Count)]);
        }
    }
}
