/*
 * On its owner's upkeep, a creature with this sigil moves every card on the board one slot
 * clockwise, and cards that cross sides change owner. The upkeep check only looks for Terrain
 * cards on the opponent's side, and any one there blocks the turn. OnResolveOnBoard records the
 * starting side. The Harmony prefix reads that side to cancel the card's attacks once it has
 * crossed.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Labyrinth : AbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;

    public bool originallyOpponent = false;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Labyrinth", "At the start of its owner's turn, every creature on the board moves one space clockwise. [creature] will not strike its original owner.", typeof(Labyrinth), Embedded.Texture("Labyrinth.png"));
	info.powerLevel = 2;

	info.opponentUsable = true;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
	ability = info.ability;
    }

    public override bool RespondsToResolveOnBoard() => true;

    public override IEnumerator OnResolveOnBoard()
    {
	originallyOpponent = Card.OpponentCard;
	yield break;
    }

    public override bool RespondsToUpkeep(bool playerUpkeep) =>
	playerUpkeep != Card.OpponentCard &&
	!Singleton<BoardManager>.Instance.GetSlots(false).Exists(s => s.Card != null && s.Card.Info.HasTrait(Trait.Terrain));
    
    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
	View previous = Singleton<ViewManager>.Instance.CurrentView;
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
	yield return Revolve();
	yield return new WaitForSeconds(0.5f);
	// The earlier switch locked the view, so it is unlocked before the earlier view comes back.
	Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	Singleton<ViewManager>.Instance.SwitchToView(previous, false, false);
    }

    private static IEnumerator Revolve()
    {
	BoardManager board = Singleton<BoardManager>.Instance;
	List<CardSlot> players = board.GetSlots(true);
	List<CardSlot> opponents = board.GetSlots(false);
	List<KeyValuePair<PlayableCard, CardSlot>> moves = new List<KeyValuePair<PlayableCard, CardSlot>>();

	// Player slot n moves to n-1 and opponent slot n moves to n+1, and the two ends cross over.
	// With four slots a side: player 0 goes to opponent 0, player 3 to player 2, opponent 3 to
	// player 3, and opponent 1 to opponent 2. Both sides must have the same slot count.
	for (int n = 0; n < players.Count; n++)
	    if (players[n].Card != null)
		moves.Add(new KeyValuePair<PlayableCard, CardSlot>(players[n].Card, n == 0 ? opponents[0] : players[n-1]));
	for (int n = opponents.Count - 1; n >= 0; n--)
	    if (opponents[n].Card != null)
		moves.Add(new KeyValuePair<PlayableCard, CardSlot>(opponents[n].Card, n == opponents.Count-1 ? players[n] : opponents[n+1]));

	// Every slot is emptied before any card is placed, so no card lands on a slot that still holds
	// its old card.
	foreach (CardSlot slot in players)
	    slot.Card = null;
	foreach (CardSlot slot in opponents)
	    slot.Card = null;

	foreach (KeyValuePair<PlayableCard, CardSlot> move in moves)
	{
	    move.Value.Card = move.Key;
	    move.Key.Slot = move.Value;
	}

	foreach (KeyValuePair<PlayableCard, CardSlot> move in moves)
	{
	    // Ownership follows the new slot before the card is animated into place.
	    move.Key.SetIsOpponentCard(!move.Value.IsPlayerSlot);
	    yield return board.AssignCardToSlot(move.Key, move.Value, 0.1f, null, false);
	}
	
	// OtherCardResolve fires for each moved card still on the board, but only after all cards have
	// moved.
	foreach (KeyValuePair<PlayableCard, CardSlot> move in moves)
	    if (move.Key != null && move.Key.OnBoard)
		yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardResolve, false, move.Key);
    }
}

[HarmonyPatch(typeof(CombatPhaseManager), nameof(CombatPhaseManager.SlotAttackSlot))]
static class LabyrinthLoyalty
{
    [HarmonyPrefix]
    private static bool Prefix(CardSlot attackingSlot, ref IEnumerator __result)
    {
	PlayableCard card = attackingSlot.Card;
	Labyrinth labyrinth = card != null ? card.GetComponent<Labyrinth>() : null;
	// The attack runs normally unless the card has Labyrinth and now sits opposite the side it
	// resolved on. In that case an empty coroutine replaces SlotAttackSlot and nothing is struck.
	if (labyrinth == null || labyrinth.originallyOpponent == card.OpponentCard)
	    return true;
	card.Anim.StrongNegationEffect();
	__result = Skip();
	return false;
    }

    private static IEnumerator Skip()
    {
	yield break;
    }
}
