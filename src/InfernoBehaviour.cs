/*
 * Ignites every opposing card: all of them when the card resolves on the board, again at each of
 * its owner's upkeeps, and each opposing card that resolves while this one is on the board.
 * "Opposing" means the OpponentCard flag differs from this card's.
 */
using System.Collections;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    public class InfernoBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "Inferno", typeof(InfernoBehaviour)).Id;
        }

        public override bool RespondsToResolveOnBoard()
        {
            // Only the card itself is checked, not OnBoard, because this trigger is for the card
            // arriving on the board.
            return PlayableCard != null;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            yield return IgniteAll();
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Fires on the owner's upkeep only.
            return PlayableCard != null && PlayableCard.OnBoard && playerUpkeep == !PlayableCard.OpponentCard;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            yield return IgniteAll();
        }

        // any opposing card that lands while the drake is out is ignited as well
        public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
        {
            // Same-side cards are skipped, as are all cards while this one is off the board.
            return PlayableCard != null && PlayableCard.OnBoard && otherCard != null && otherCard.OpponentCard != PlayableCard.OpponentCard;
        }

        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            yield return Util.Ignite(otherCard);
        }

        private IEnumerator IgniteAll()
        {
            // Loops over a copy of the board list, so board changes made during the ignite steps
            // do not change the loop.
            foreach (PlayableCard card in Singleton<BoardManager>.Instance.CardsOnBoard.ToList())
                if (card != null && card.OpponentCard != PlayableCard.OpponentCard)
                    yield return Util.Ignite(card);
        }
    }
}
