/*
 * Runs after each slot attack made from this card's slot, but only while an opposing card stands.
 * The target's neighbours are collected before it is hit, so a target killed by the 2-point strike
 * still passes the arc on. Each arc is drawn from the target if it survived, or from this card
 * otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace FTN;

// After its own attack, it strikes the opposing card with the most health, then arcs one point to each
// card beside that one.
public class LightningBolt : SpecialCardBehaviour, IOnPostSingularSlotAttackSlot
{
    public static SpecialTriggeredAbility ability;
    private const int StrikeDamage = 2;
    private const int ArcDamage = 1;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN",
            "LightningBolt", typeof(LightningBolt)).Id;
    }

    public bool RespondsToPostSingularSlotAttackSlot(CardSlot attackingSlot, CardSlot targetSlot)
    {
        // only its own attack, and only while there is something for it to reach
        return PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.Dead
            && attackingSlot == PlayableCard.Slot && Tallest() != null;
    }

    // the opposing card with the most health; ties are broken at random
    private PlayableCard Tallest()
    {
        // GetSlots(PlayableCard.OpponentCard) returns the player's slots for an opponent card and
        // the opponent's slots for a player card, so this is always the other side.
        List<PlayableCard> cards = Singleton<BoardManager>.Instance.GetSlots(PlayableCard.OpponentCard)
            .Where(s => s.Card != null && !s.Card.Dead)
            .Select(s => s.Card).ToList();
        if (cards.Count == 0)
            return null;

        // For example, with healths 3, 5 and 5, most is 5 and one of the two 5s is picked.
        int most = cards.Max(c => c.Health);
        List<PlayableCard> standing = cards.Where(c => c.Health == most).ToList();
        return standing[UnityEngine.Random.Range(0, standing.Count)];
    }

    public IEnumerator OnPostSingularSlotAttackSlot(CardSlot attackingSlot, CardSlot targetSlot)
    {
        PlayableCard target = Tallest();
        if (target == null)
            yield break;

        BoardManager board = Singleton<BoardManager>.Instance;
        List<PlayableCard> neighbours = new List<PlayableCard>();
        foreach (bool left in new[] { true, false })
        {
            // Empty or missing adjacent slots are skipped, so a target at the edge has at most one
            // neighbour.
            CardSlot adjacent = board.GetAdjacent(target.Slot, left);
            if (adjacent != null && adjacent.Card != null)
                neighbours.Add(adjacent.Card);
        }

        yield return Util.Bolt(PlayableCard, target);
        yield return target.TakeDamage(StrikeDamage, PlayableCard);

        PlayableCard origin = target != null && !target.Dead ? target : PlayableCard;
        foreach (PlayableCard neighbour in neighbours)
        {
            // Neighbours that died since they were collected are skipped.
            if (neighbour == null || neighbour.Dead)
                continue;

            yield return Util.Bolt(origin, neighbour);
            yield return neighbour.TakeDamage(ArcDamage, PlayableCard);
        }
    }
}
