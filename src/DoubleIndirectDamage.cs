/*
 * RespondsToDealDamage chooses which hits count, and OnDealDamage replays them. The striking flag
 * is the state the two share. It stays set for the whole replay, so the damage event raised by the
 * repeat is refused.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    // Damage the card deals to anything other than the card straight across from it is dealt
    // a second time. The second strike does not trigger another.
    public class DoubleIndirectDamage : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        private bool striking;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "DoubleIndirectDamage", typeof(DoubleIndirectDamage)).Id;
        }

        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            if (striking || PlayableCard == null || !PlayableCard.OnBoard || PlayableCard.Slot == null)
            {
                return false;
            }
            if (target == null || target.Dead || target.Slot == null)
            {
                return false;
            }
            // Compares slots rather than cards, so a hit on the slot across is left out whichever
            // card stands there.
            return target.Slot != PlayableCard.Slot.opposingSlot;
        }

        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            striking = true;
            yield return new WaitForSeconds(0.15f);
            // The first hit may already have killed the target, so it is checked again after the
            // wait.
            if (target != null && !target.Dead)
            {
                Card.Anim.PlayTransformAnimation();
                yield return target.TakeDamage(amount, PlayableCard);
            }
            striking = false;
        }
    }
}
