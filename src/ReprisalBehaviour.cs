/*
 * When this card damages a living card other than the one directly across from it, it hits that
 * card again for the same amount. The striking flag stays set during the extra hit, so the damage
 * that hit deals does not start another one.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class ReprisalBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private bool striking;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "Reprisal", typeof(ReprisalBehaviour)).Id;
    }

    public override bool RespondsToDealDamage(int amount, PlayableCard target)
    {
        if (striking || PlayableCard == null || !PlayableCard.OnBoard || PlayableCard.Slot == null)
            return false;
        if (target == null || target.Dead || target.Slot == null)
            return false;
        // Hits on the slot directly opposite are excluded, and only hits on other slots get the
        // repeat.
        return target.Slot != PlayableCard.Slot.opposingSlot;
    }

    public override IEnumerator OnDealDamage(int amount, PlayableCard target)
    {
        striking = true;
        yield return new WaitForSeconds(0.15f);

        if (target != null && !target.Dead)
        {
            this.PlayableCard.Anim.PlayTransformAnimation();
            yield return target.TakeDamage(amount, this.PlayableCard);
        }

        // Cleared only after the extra damage finishes, so any DealDamage raised during it is
        // refused.
        striking = false;
    }
}
