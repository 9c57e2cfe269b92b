/*
 * On each of its owner's upkeeps, a creature with this sigil puts a new card of the same name into
 * an empty slot on its own side. Destination first tries the adjacent slots in order, then a
 * random empty slot on that side. When both fail, it returns null and no copy is made.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class HereComesTheCats : AbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Here Comes The Cats", "At the start of its owner's turn, a copy of [creature] is created in an empty space on its owner's side of the board.", typeof(HereComesTheCats), Embedded.Texture("HereComesTheCats.png"));
	info.powerLevel = 5;

	info.opponentUsable = true;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
	ability = info.ability;
    }

    /// <summary>
    /// playerUpkeep != OpponentCard is true only on the owner's upkeep: the player's upkeep for a
    /// player card, the opponent's for an opponent card.
    /// </summary>
    public override bool RespondsToUpkeep(bool playerUpkeep) =>
	Card.OnBoard && playerUpkeep != Card.OpponentCard && Destination() != null ;

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
	CardSlot slot = Destination();
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
	AudioController.Instance.PlaySound2D("Friend");
	Card.Anim.PlayTransformAnimation();
	yield return new WaitForSeconds(0.3f);
	// The copy is looked up by name, so it starts from the base card and not from this card's
	// current state.
	yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName(Card.Info.name), slot);
	yield return new WaitForSeconds(0.3f);
    }

    private CardSlot Destination()
    {
	foreach (CardSlot slot in Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot))
	    if (slot.Card == null)
		return slot;

	List<CardSlot> spaces = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(s => s.Card == null);
	return spaces.Count > 0 ? spaces[UnityEngine.Random.Range(0, spaces.Count)] : null;
    }
}
