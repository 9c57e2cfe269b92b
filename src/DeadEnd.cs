/*
 * Runs at the end of each of its owner's turns. It reads the wall card's name from a property on
 * this card's info and counts cards with that name anywhere on the board. When there are fewer
 * than 4 and GetSlots returns an empty slot, it creates one wall in a random empty slot. IsWall
 * lets other code test whether a card is this card's wall.
 */
using System.Collections;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

// A dead, foregone endeavour; with no way through, Cairngorm takes up
// dead-ends himself and holds them until nothing like them is left.
//
// At the end of its owner's turn, while there are fewer than 4 of its
// walls on the board, one of those walls is set in a random empty slot
// on the side opposite its owner.
public class DeadEnd : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    private const int MaxWalls = 4;

    private const string WallProperty = "DeadEndOverride";

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", nameof(DeadEnd), typeof(DeadEnd)).Id;
    }

    internal static bool IsWall(PlayableCard minotaur, PlayableCard other)
    {
        string wall = Util.Prop(minotaur.Info, WallProperty);
        // False whenever this card has no wall property, whatever the other card is named.
        return !string.IsNullOrEmpty(wall) && other.Info.name == wall;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        return PlayableCard != null && PlayableCard.OnBoard && playerTurnEnd != PlayableCard.OpponentCard;
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        CardInfo wall = Util.GetCard(Util.Prop(PlayableCard.Info, WallProperty));
        if (wall == null) yield break;

        BoardManager board = Singleton<BoardManager>.Instance;
        // Counts walls on both sides, whatever placed them, so several such cards share the cap of
        // 4.
        int standing = board.CardsOnBoard.Count(c => c != null && c.Info.name == wall.name);
        if (standing >= MaxWalls) yield break;

        var empty = board.GetSlots(PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
        if (empty.Count == 0) yield break;

        // Random.Range with int bounds excludes the upper bound, so any empty slot can be picked.
        yield return board.CreateCardInSlot(wall, empty[Random.Range(0, empty.Count)], 0.15f, true);
    }
}
