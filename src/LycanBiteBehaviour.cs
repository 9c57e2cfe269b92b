/*
 * Remembers each card this card damages and leaves alive. When a marked card dies, or when any
 * card this one kills dies, it creates the card named by the LycanBiteOverride property in a
 * random empty slot on this card's own side. The marked set belongs to each behaviour instance,
 * and entries leave it when the marked card dies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class LycanBiteBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private readonly HashSet<PlayableCard> marked = new();

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "LycanBite", typeof(LycanBiteBehaviour)).Id;
    }

    /// <summary>
    /// Only damage that leaves the target alive marks it, and the Contains check keeps repeat hits
    /// from firing again.
    /// </summary>
    public override bool RespondsToDealDamage(int amount, PlayableCard target) =>
        PlayableCard != null && PlayableCard.OnBoard && target != null && !target.Dead && target.Health > 0 && !marked.Contains(target);

    public override IEnumerator OnDealDamage(int amount, PlayableCard target)
    {
        marked.Add(target);
        yield break;
    }

    /// <summary>
    /// Fires for a kill by this card, or for the death of a marked card even when something else
    /// killed it.
    /// </summary>
    public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) =>
        PlayableCard != null && PlayableCard.OnBoard && (killer == PlayableCard || marked.Contains(card));

    public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        // Removing the card first keeps dead cards out of the set. Removing an unmarked victim
        // does nothing.
        marked.Remove(card);

        List<CardSlot> free = Singleton<BoardManager>.Instance.GetSlots(!this.PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
        CardInfo pup = Util.GetCard(Util.Prop(PlayableCard.Info, "LycanBiteOverride"));
        // Nothing spawns when this side has no empty slot or when the property names no loadable
        // card.
        if (free.Count == 0 || pup == null)
            yield break;

        yield return Singleton<BoardManager>.Instance.CreateCardInSlot(pup, free[Random.Range(0, free.Count)], 0.15f, true);
    }
}
