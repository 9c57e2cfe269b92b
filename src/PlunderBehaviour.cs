/*
 * Each time this card damages a living target that has abilities it lacks, it takes one of those
 * abilities at random. The target gets a temporary mod that negates the ability, and this card
 * gains it. Up to two abilities are kept in loot. When this card dies, they pass to a random other
 * card on its own side.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class PlunderBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private const int MaxLoot = 2;
    private readonly List<Ability> loot = new();

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "Plunder", typeof(PlunderBehaviour)).Id;
    }

    private List<Ability> Stealable(PlayableCard target)
    {
        // Leaves out None, abilities this card already has, and duplicates, so each pick is new to
        // this card.
        return target.Info.Abilities.Where(a => a != Ability.None && !this.PlayableCard.HasAbility(a)).Distinct().ToList();
    }

    /// <summary>
    /// Stealable runs here and again in OnDealDamage, and the second call rebuilds the list from
    /// the target's current abilities.
    /// </summary>
    public override bool RespondsToDealDamage(int amount, PlayableCard target) =>
        PlayableCard != null && PlayableCard.OnBoard && target != null && !target.Dead && loot.Count < MaxLoot && Stealable(target).Count > 0;

    public override IEnumerator OnDealDamage(int amount, PlayableCard target)
    {
        List<Ability> options = Stealable(target);
        // Random.Range(0, n) picks an index from 0 to n − 1.
        Ability stolen = options[Random.Range(0, options.Count)];
        loot.Add(stolen);

        target.AddTemporaryMod(new CardModificationInfo { negateAbilities = new List<Ability> { stolen } });
        PlayableCard.AddTemporaryMod(new CardModificationInfo(stolen));
        PlayableCard.Anim.PlayTransformAnimation();
        yield return new WaitForSeconds(0.2f);
    }

    public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) =>
        PlayableCard != null && PlayableCard.OnBoard && loot.Count > 0;

    public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
    {
        // Candidates are the cards on this card's own side, excluding the dying card itself.
        List<PlayableCard> allies = Singleton<BoardManager>.Instance.GetSlots(!this.PlayableCard.OpponentCard)
            .Select(s => s.Card).Where(c => c != null && c != PlayableCard && c.OnBoard).ToList();
        if (allies.Count == 0)
            yield break;

        PlayableCard heir = allies[Random.Range(0, allies.Count)];
        foreach (Ability stolen in loot)
        {
            // Abilities the heir already has are skipped, so it is not given a duplicate.
            if (!heir.HasAbility(stolen))
                heir.AddTemporaryMod(new CardModificationInfo(stolen));
        }
        heir.Anim.PlayTransformAnimation();
        yield return new WaitForSeconds(0.2f);
    }
}
