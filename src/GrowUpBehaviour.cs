/*
 * When the card resolves on the board, it gets an evolution into a random unlocked Nature canine
 * card, set to happen after one turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class GrowUpBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private const int TurnsToGrow = 1;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "GrowUp", typeof(GrowUpBehaviour)).Id;
    }

    public override bool RespondsToResolveOnBoard() => PlayableCard != null;

    public override IEnumerator OnResolveOnBoard()
    {
        CardInfo own = PlayableCard.Info;
        // Candidates come from the unlocked choice-node pool of the Nature temple. Excluding cards
        // with the same name keeps a card from evolving into itself.
        List<CardInfo> canines = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature)
            .Where(c => c.IsOfTribe(Tribe.Canine) && c.name != own.name).ToList();
        // With no candidates, any existing evolveParams are left as they were.
        if (canines.Count == 0)
            yield break;

        // Random.Range with ints excludes its upper bound, so with 3 candidates the index is 0, 1
        // or 2.
        own.evolveParams = new EvolveParams { turnsToEvolve = TurnsToGrow, evolution = canines[Random.Range(0, canines.Count)] };
    }
}
