/*
 * When the card resolves on the board, it gets a random evolution. The target is another unlocked
 * Nature choice-node card sharing at least one of its tribes, and the card keeps its existing
 * evolve timer or else gets one turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using UnityEngine;
using Random = UnityEngine.Random;

namespace FTN;

public class GrowUp : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;
    private const int DefaultTurns = 1;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "GrowUp", typeof(GrowUp)).Id;
    }

    public override bool RespondsToResolveOnBoard()
    {
        return PlayableCard != null;
    }

    public override IEnumerator OnResolveOnBoard()
    {
        CardInfo info = PlayableCard.Info;
        List<CardInfo> candidates = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature)
            .Where(c => c.name != info.name && info.tribes.Any(c.IsOfTribe)).ToList();
        if (candidates.Count == 0)
            yield break;

        // The target is rolled at resolve time, so each play can pick a different one.
        info.evolveParams = new EvolveParams
        {
            turnsToEvolve = info.evolveParams != null ? info.evolveParams.turnsToEvolve : DefaultTurns,
            evolution = candidates[Random.Range(0, candidates.Count)]
        };
    }
}
