/*
 * At the upkeep of its own side, this card strikes the opposing card with the highest health for 2
 * damage, then arcs 1 damage to each living card that was beside it. Tallest picks the target and
 * runs both in RespondsToUpkeep and again in OnUpkeep, because the board can change between the
 * two calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class LightningBoltBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private const int StrikeDamage = 2;
    private const int ArcDamage = 1;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "LightningBolt", typeof(LightningBoltBehaviour)).Id;
    }

    /// <summary>
    /// Matches only its own side's upkeep: a player card has OpponentCard false, so it answers when
    /// playerUpkeep is true.
    /// </summary>
    public override bool RespondsToUpkeep(bool playerUpkeep) =>
        PlayableCard != null && PlayableCard.OnBoard && playerUpkeep == !PlayableCard.OpponentCard && Tallest() != null;

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
        PlayableCard target = Tallest();
        if (target == null)
            yield break;

        BoardManager board = Singleton<BoardManager>.Instance;
        // Neighbours are collected before the strike, while target.Slot still refers to the struck
        // card's slot.
        List<PlayableCard> neighbours = new();
        foreach (bool left in new[] { true, false })
        {
            CardSlot side = board.GetAdjacent(target.Slot, left);
            if (side != null && side.Card != null)
                neighbours.Add(side.Card);
        }

        yield return Util.Bolt(PlayableCard, target);
        yield return target.TakeDamage(StrikeDamage, PlayableCard);

        // If the strike killed the target, the arc visuals start from this card instead.
        PlayableCard origin = (target != null && !target.Dead) ? target : PlayableCard;
        foreach (PlayableCard neighbour in neighbours)
        {
            if (neighbour != null && !neighbour.Dead)
            {
                yield return Util.Bolt(origin, neighbour);
                yield return neighbour.TakeDamage(ArcDamage, PlayableCard);
            }
        }
    }

    private PlayableCard Tallest()
    {
        List<PlayableCard> opposing = Singleton<BoardManager>.Instance.GetSlots(PlayableCard.OpponentCard)
            .Where(s => s.Card != null && !s.Card.Dead).Select(s => s.Card).ToList();
        if (opposing.Count == 0)
            return null;

        // Example: opposing health 3, 5 and 5 gives most = 5 and two candidates, and one of them
        // is picked at random.
        int most = opposing.Max(c => c.Health);
        List<PlayableCard> tallest = opposing.Where(c => c.Health == most).ToList();
        return tallest[Random.Range(0, tallest.Count)];
    }
}
