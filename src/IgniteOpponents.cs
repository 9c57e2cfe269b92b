/*
 * Three triggers share one path. Resolving and its own side's upkeep both run IgniteAll over a
 * snapshot of the board, while each other card that resolves on the opposite side is ignited
 * alone.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace FTN;

// Sets every opposing card on fire: when this is played, on each of its side's upkeeps, and as
// opposing cards are played.
public class IgniteOpponents : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN",
            "IgniteOpponents", typeof(IgniteOpponents)).Id;
    }

    public override bool RespondsToResolveOnBoard()
    {
        return PlayableCard != null;
    }

    public override IEnumerator OnResolveOnBoard()
    {
        yield return IgniteAll();
    }

    public override bool RespondsToUpkeep(bool playerUpkeep)
    {
        // only on our own side's upkeep
        return PlayableCard != null && PlayableCard.OnBoard
            && playerUpkeep == !PlayableCard.OpponentCard;
    }

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
        yield return IgniteAll();
    }

    public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
    {
        // Same-side plays are ignored, and so is any play while this card is off the board.
        return PlayableCard != null && PlayableCard.OnBoard
            && otherCard != null && otherCard.OpponentCard != PlayableCard.OpponentCard;
    }

    public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
    {
        yield return Util.Ignite(otherCard);
    }

    private IEnumerator IgniteAll()
    {
        // Iterates a copy, so board changes during each yielded Ignite don't disturb the loop.
        foreach (PlayableCard target in new List<PlayableCard>(Singleton<BoardManager>.Instance.CardsOnBoard))
            if (target != null && target.OpponentCard != PlayableCard.OpponentCard)
                yield return Util.Ignite(target);
    }
}
