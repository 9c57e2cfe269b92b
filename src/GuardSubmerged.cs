/*
 * Lets a card stand in for a face-down ally that an opponent attacks. The SlotAttackSlot prefix
 * asks Guardian for a live card holding this ability on the target's side and, if one is found,
 * replaces the whole slot attack with Block. Block shows the guardian's portrait on the target and
 * makes the guardian take the attacker's damage, with Blocking raised so NevernamedsSigils' Return
 * Strike ignores the blow. The guardian then hits back, and the target is turned face down again.
 */
using HarmonyLib;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace FTN;

// While a submerged card across from an attacker is struck, the card holding this takes the blow in its
// place and strikes back.
public class GuardSubmerged : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    /// <summary>
    /// Raised only across the guardian's TakeDamage call; the Return Strike patch reads it.
    /// </summary>
    internal static bool Blocking;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "GuardSubmerged", typeof(GuardSubmerged)).Id;
    }

    // The guardian on the attacked card's side, or null.
    internal static PlayableCard Guardian(CardSlot attackingSlot, CardSlot opposingSlot)
    {
        PlayableCard attacker = attackingSlot != null ? attackingSlot.Card : null;
        PlayableCard target = opposingSlot != null ? opposingSlot.Card : null;
        // Empty slots and attacks between cards of the same side are never redirected.
        if (attacker == null || target == null || attacker.OpponentCard == target.OpponentCard)
            return null;
        if (!target.FaceDown || !target.HasAbility(Ability.Submerge))
            return null;  // only a submerged card
        if (attacker.HasAbility((Ability)19))
            return null;

        // GetSlots(!target.OpponentCard) returns the target's own side. The first live holder in
        // slot order guards, which can be the target itself if it holds this ability.
        return Singleton<BoardManager>.Instance.GetSlots(!target.OpponentCard)
            .Select(s => s.Card).FirstOrDefault(c => c != null && !c.Dead && c.Info.SpecialAbilities.Contains(ability));
    }

    // The guardian's face shows on the target while it takes the hit, then it answers with its own attack
    // and the target goes back under.
    internal static IEnumerator Block(PlayableCard attacker, PlayableCard target, PlayableCard guardian)
    {
        Singleton<ViewManager>.Instance.SwitchToView((View)4, false, false);

        target.RenderInfo.portraitOverride = guardian.Info.portraitTex;
        // The target is flipped up only to show the guardian's portrait; its own stats are
        // untouched.
        target.SetFaceDown(false, false);
        target.RenderCard();
        yield return new WaitForSeconds(0.35f);

        bool impact = false;
        // The impact callback sets the flag, and waiting on it keeps the damage in step with the
        // animation.
        attacker.Anim.PlayAttackAnimation(attacker.IsFlyingAttackingReach(), target.Slot, () => impact = true);
        yield return new WaitUntil(() => impact);

        int damage = attacker.Attack;
        // A zero-attack attacker still plays its animation but deals nothing, and Blocking is
        // never raised.
        if (damage > 0)
        {
            Blocking = true;  // so Return Strike doesn't answer this blow
            yield return guardian.TakeDamage(damage, attacker);
            Blocking = false;
        }
        yield return new WaitForSeconds(0.2f);

        // then it strikes back
        if (guardian != null && !guardian.Dead && guardian.Attack > 0
            && attacker != null && !attacker.Dead && attacker.Slot != null && target != null && !target.Dead)
        {
            bool hit = false;
            target.Anim.PlayAttackAnimation(false, attacker.Slot, () => hit = true);
            yield return new WaitUntil(() => hit);
            yield return attacker.TakeDamage(guardian.Attack, guardian);
            yield return new WaitForSeconds(0.2f);
        }

        // Only a target still on the board is submerged again and has its portrait override
        // cleared.
        if (target != null && !target.Dead && target.OnBoard)
        {
            target.RenderInfo.portraitOverride = null;
            target.SetFaceDown(true, false);
            target.RenderCard();
            yield return new WaitForSeconds(0.2f);
        }
    }
}

// An attack on a guarded submerged card is turned onto its guardian.
[HarmonyPatch(typeof(CombatPhaseManager), "SlotAttackSlot")]
internal static class GuardSubmerged_Block
{
    [HarmonyPrefix, HarmonyPriority(Priority.LowerThanNormal)]
    static bool Prefix(CardSlot attackingSlot, CardSlot opposingSlot, ref IEnumerator __result)
    {
        PlayableCard guardian = GuardSubmerged.Guardian(attackingSlot, opposingSlot);
        if (guardian == null)
            return true;

        __result = GuardSubmerged.Block(attackingSlot.Card, opposingSlot.Card, guardian);
        // Returning false skips the game's own slot attack; Block becomes its coroutine instead.
        return false;
    }
}

// NevernamedsSigils' "Return Strike" stays quiet while a blow is being taken in another's place.
[HarmonyPatch]
internal static class GuardSubmerged_ReturnStrike
{
    static MethodBase TargetMethod()
    {
        // Resolved by name, so the patch finds that mod's type at runtime.
        return AccessTools.Method(AccessTools.TypeByName("NevernamedsSigils.ReturnStrike"), "RespondsToTakeDamage");
    }

    [HarmonyPostfix]
    static void Postfix(ref bool __result)
    {
        if (GuardSubmerged.Blocking)
            __result = false;
    }
}
