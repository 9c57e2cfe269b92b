/*
 * A creature with this sigil notes each enemy card that deals damage directly while it is alive on
 * the board. At the end of either side's turn, it removes those that are still eligible. Each
 * removed card is tweened onto this card and then exits the board. The list belongs to each
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using Pixelplacement;
using UnityEngine;

namespace FTN;

public class Sack : AbilityBehaviour, IOnCardDealtDamageDirectly
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Sack", "At the end of the turn, any opposing creature that struck [creature]'s owner directly is removed from the board.", typeof(Sack), Embedded.Texture("Sack.png"));
	info.powerLevel = 5;

	info.opponentUsable = true;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
	ability = info.ability;
    }

    public bool RespondsToCardDealtDamageDirectly(PlayableCard attacker, CardSlot opposingSlot, int damage) =>
	attacker != null &&
	Card.OnBoard &&
	!Card.Dead &&
	!(attacker.OpponentCard == Card.OpponentCard);
    public IEnumerator OnCardDealtDamageDirectly(PlayableCard attacker, CardSlot opposingSlot, int damage)
    {
	// Duplicates are skipped, so a card that strikes twice is removed only once.
	if (!naughty.Contains(attacker))
	    naughty.Add(attacker);
	yield break;
    }

    /// <summary>
    /// Uncuttable and Terrain cards are never taken, nor are cards already dead or off the board.
    /// </summary>
    private static bool CanTake(PlayableCard victim) =>
	victim != null &&
	!victim.Dead &&
	victim.OnBoard &&
	!victim.Info.HasTrait(Trait.Uncuttable) &&
	!victim.Info.HasTrait(Trait.Terrain);

    private readonly List<PlayableCard> naughty = new List<PlayableCard>();

    public override bool RespondsToTurnEnd(bool playerTurnEnd) =>
	naughty.Count > 0 && Card.OnBoard && !Card.Dead;

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
	List<PlayableCard> victims = naughty.Where(CanTake).ToList();
	// The list is cleared before any removal, so ineligible cards are dropped rather than carried
	// into the next turn end.
	naughty.Clear();
	if (victims.Count == 0)
	    yield break;
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
	yield return PreSuccessfulTriggerSequence();
	foreach (PlayableCard victim in victims)
	    if (CanTake(victim))
		yield return Stuff(victim);
	yield return LearnAbility(0.25f);
    }

    private IEnumerator Stuff(PlayableCard victim)
    {	
	bool arrived = false;
	// Moves the victim slightly up from this card's position and forward along z over 0.3 seconds,
	// and waits for the tween to finish before the card exits.
	Tween.Position(victim.transform, Card.transform.position + new Vector3(0, 0.1f, 0.5f),
		       0.3f, 0, Tween.EaseOut, completeCallback: delegate { arrived = true; });
	yield return new WaitUntil(() => arrived);
	Card.Anim.StrongNegationEffect();
	victim.ExitBoard(0.3f, new Vector3(0, -1, 0));
	yield return new WaitForSeconds(0.45f);
    }
}
