/*
 * Shares a totem pole's sigils with newly played allies of the carried totem tribes. When another
 * card on the pole's side resolves and belongs to a tribe from TotemCarvings.Heads, the pole
 * flashes. The newcomer then gains, as one temporary mod, every pole sigil except Totemic that it
 * lacks or that can stack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace FTN;

public class GrantSigilsToTotemTribes : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN",
            "GrantSigilsToTotemTribes", typeof(GrantSigilsToTotemTribes)).Id;
    }

    public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
    {
        // The pole must itself still hold Totemic and be alive on the board, and the final Gifts
        // check skips the whole animation when nothing would be added.
        return otherCard != null && PlayableCard != null && otherCard != PlayableCard
            && PlayableCard.OnBoard && !PlayableCard.Dead
            && otherCard.OpponentCard == PlayableCard.OpponentCard
            && PlayableCard.HasAbility(TotemCarvings.Totemic)
            && TotemCarvings.Heads().Exists((Tribe tribe) => otherCard.IsOfTribe(tribe))
            && Gifts(otherCard).Count > 0;
    }

    public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
    {
        List<Ability> gifts = Gifts(otherCard);
        PlayableCard.Anim.LightNegationEffect();
        yield return new WaitForSeconds(0.2f);
        otherCard.Anim.PlayTransformAnimation();
        yield return new WaitForSeconds(0.15f);

        CardModificationInfo gained = new CardModificationInfo();
        gained.abilities.AddRange(gifts);
        otherCard.AddTemporaryMod(gained);
        otherCard.RenderCard();
        yield return new WaitForSeconds(0.2f);
    }

    // The sigils that actually add something.
    private List<Ability> Gifts(PlayableCard target)
    {
        // Distinct collapses a sigil the pole carries twice to a single gift.
        return PlayableCard.AllAbilities().Distinct()
            .Where((Ability a) => a != TotemCarvings.Totemic
                && (!target.HasAbility(a)
                    || AbilitiesUtil.GetInfo(a).canStack)).ToList();
    }
}
