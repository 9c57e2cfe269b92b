/*
 * Records the turn a bearer was placed, so the swap waits for a later turn. At each later player
 * upkeep it tests the opposing card with CanTake. A refusal plays the strong negation effect.
 * Otherwise the bearer goes back to hand through Util.ReturnToHand, which is given a delegate that
 * builds TakeIn: TakeIn moves the opposing card onto the player's side in the bearer's former
 * slot.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using UnityEngine;

namespace FTN
{
    // Wandering Mari: at the player's upkeep, if the card opposing it has
    // strictly lower power than Mari's own, Mari returns to hand and that card
    // crosses over into Mari's slot on the player's side.
    public class StealWeakerOpposing : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        /// <summary>
        /// Stays -1 until OnResolveOnBoard stores the placement turn. RespondsToUpkeep requires a
        /// strictly later turn number.
        /// </summary>
        private int placedTurn = -1;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "StealWeakerOpposing", typeof(StealWeakerOpposing)).Id;
        }

        /// <summary>
        /// Power must be strictly lower. A host with 1 against the bearer's 2 is taken, while 2
        /// against 2 is refused. Dead hosts and hosts with the DeathcardCreationNonOption or Gem
        /// trait are always refused.
        /// </summary>
        private static bool CanTake(PlayableCard visitor, PlayableCard host)
        {
            return host != null
                && !host.Dead
                && !host.Info.HasTrait(Trait.DeathcardCreationNonOption)
                && !host.Info.HasTrait(Trait.Gem)
                && host.Attack < visitor.Attack;
        }

        public override bool RespondsToResolveOnBoard()
        {
            return true;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            placedTurn = TurnManager.Instance.TurnNumber;
            yield break;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            return playerUpkeep
                && PlayableCard != null
                && !PlayableCard.OpponentCard
                && PlayableCard.OnBoard
                && !PlayableCard.Dead
                && TurnManager.Instance.TurnNumber > placedTurn
                && PlayableCard.Slot.opposingSlot.Card != null;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            PlayableCard mari = PlayableCard;
            // The slot and host are captured before any yield, so TakeIn targets the slot the
            // bearer stood in.
            CardSlot home = mari.Slot;
            PlayableCard host = home.opposingSlot.Card;

            // Watching happens from the board view.
            ViewManager.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(0.2f);

            if (!CanTake(mari, host))
            {
                mari.Anim.StrongNegationEffect();
                yield return new WaitForSeconds(0.3f);
                yield break;
            }

            mari.Anim.LightNegationEffect();
            yield return new WaitForSeconds(0.3f);
            yield return Util.ReturnToHand(mari, () => TakeIn(host, home));
        }

        private static IEnumerator TakeIn(PlayableCard host, CardSlot home)
        {
            AudioController.Instance.PlaySound3D(
                "angler_use_hook",
                MixerGroup.TableObjectsSFX,
                home.transform.position,
                1f,
                0.1f
            );
            // Ownership switches first. The card then turns half a turn about Z, since it now sits
            // on the opposite side, before it is assigned to the slot.
            host.SetIsOpponentCard(false);
            host.transform.eulerAngles += new Vector3(0f, 0f, -180f);
            yield return BoardManager.Instance.AssignCardToSlot(host, home);
            // A face-down host is turned face up, and its face-up board effects are refreshed.
            if (host.FaceDown)
            {
                host.SetFaceDown(false);
                host.UpdateFaceUpOnBoardEffects();
            }
        }
    }
}
