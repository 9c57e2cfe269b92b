/*
 * At the end of its owner's turn, creates a trap card in a random empty slot on the owner's side
 * whose facing slot holds a living card. Spaces finds those slots and is checked both when
 * deciding to respond and again when acting. The card placed is named by the card's
 * TrapmakerTrapOverride property when set, otherwise Trap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Trapmaker : AbilityBehaviour
{
    public static Ability ability;

    public override Ability Ability => ability;

    private const string DefaultTrap = "Trap";
    private const string OverrideKey = "TrapmakerTrapOverride";

    public static void Init()
    {
        ability = AbilityManager.New("FTN",
            "Trapmaker",
            $"At the end of its owner's turn, a {DefaultTrap} is set in an empty space on its owner's side that faces an opposing creature.",
            typeof(Trapmaker),
            Embedded.Texture("Trapmaker.png")).SetPowerLevel(4).SetOpponentUsable(false)
            .AddMetaCategories(AbilityMetaCategory.Part1Rulebook).ability;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd) =>
        playerTurnEnd != Card.OpponentCard && Card.OnBoard && !Card.Dead && Spaces().Count > 0;

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        List<CardSlot> spaces = Spaces();
        // If the override name finds no card, the default is tried; if that fails too, trap is
        // null and nothing is placed.
        CardInfo trap = Util.GetCard(Util.Prop(Card.Info, OverrideKey) ?? DefaultTrap)
                        ?? Util.GetCard(DefaultTrap);
        if (spaces.Count == 0 || trap == null)
        {
            yield break;
        }

        Card.Anim.LightNegationEffect();
        yield return new WaitForSeconds(0.15f);
        yield return BoardManager.Instance.CreateCardInSlot(trap, spaces[UnityEngine.Random.Range(0, spaces.Count)], 0.15f, true);
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// GetSlots with the negation of OpponentCard returns the owner's own row, so a player card
    /// looks at player slots.
    /// </summary>
    private List<CardSlot> Spaces() => BoardManager.Instance.GetSlots(!Card.OpponentCard)
        .Where(slot => slot.Card == null && slot.opposingSlot != null && slot.opposingSlot.Card != null && !slot.opposingSlot.Card.Dead)
        .ToList();
}
