/*
 * RespondsToDie limits the effect to the player's own cards that are still on the board and die
 * other than by sacrifice. OnDie then adds the dying card's info to the deck behind the draw pile.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // When the player's card dies other than by sacrifice, a copy of it goes back into the
    // draw pile.
    public class Escape : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "Escape", typeof(Escape)).Id;
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.OpponentCard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            CardDrawPiles draw = Singleton<CardDrawPiles>.Instance;
            // This changes only the pile's card list; the visible pile is topped up separately
            // below.
            draw.Deck.AddCard(Card.Info);
            // On the 3D table the visible pile grows by one card as well.
            if (draw is CardDrawPiles3D piles3D)
            {
                piles3D.Pile.CreateCards(1, 15f);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
}
