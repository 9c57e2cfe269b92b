/*
 * A player-owned creature with this sigil returns to hand through Util.ReturnToHand on the
 * player's upkeep. It needs an empty opposing slot and a turn number past the one it was placed
 * on.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Restless : AbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Restless", "At the start of its owner's turn, if [creature] has been on the board for a full turn and no creature opposes it, it returns to its owner's hand.", typeof(Restless), Embedded.Texture("Restless.png"));
	info.powerLevel = -1;

	info.opponentUsable = false;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular);
	ability = info.ability;
    }

    public override bool RespondsToResolveOnBoard() => true;

    public override IEnumerator OnResolveOnBoard()
    {
	placedTurn = Singleton<TurnManager>.Instance.TurnNumber;
	yield break;
    }

    /// <summary>
    /// This stays -1 until the card resolves. The upkeep check needs a greater turn number, so the
    /// card cannot return on the turn it was placed.
    /// </summary>
    private int placedTurn = -1;

    public override bool RespondsToUpkeep(bool playerUpkeep) =>
	playerUpkeep && !Card.OpponentCard && Card.OnBoard && !Card.Dead &&
	Singleton<TurnManager>.Instance.TurnNumber > placedTurn && 
	Card.Slot.opposingSlot.Card == null;

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
	yield return PreSuccessfulTriggerSequence();
	yield return Util.ReturnToHand(Card, null);
	yield return LearnAbility(0.25f);
    }
}
