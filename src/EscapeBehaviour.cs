/*
 * When a player-owned card dies other than by sacrifice, its CardInfo goes back into the draw
 * deck. If the draw piles are the 3D kind, one more card model is added to the pile's visual.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    public class EscapeBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "Escape", typeof(EscapeBehaviour)).Id;
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            // Sacrifices and opponent cards do not trigger the escape.
            return !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.OpponentCard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            CardDrawPiles piles = Singleton<CardDrawPiles>.Instance;

            // the card flees back into the deck
            piles.Deck.AddCard(PlayableCard.Info);

            CardDrawPiles3D piles3D = piles as CardDrawPiles3D;
            // Other pile types only get the deck entry, with no new model.
            if (piles3D != null)
                piles3D.Pile.CreateCards(1, 15f);

            yield return new WaitForSeconds(0.2f);
        }
    }
}
