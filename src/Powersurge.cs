/*
 * A player-only activated sigil that strikes every occupied opposing slot with the card's Power,
 * once per turn. A per-instance used flag is set on activation and cleared on the owner's upkeep.
 * CanActivate also needs positive Power and at least one target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class Powersurge : ActivatedAbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;
    private bool used = false;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Power Surge", "Once per turn, [creature] may strike every opposing creature, dealing damage equal to its Power.", typeof(Powersurge), Embedded.Texture("Powersurge.png"));
	info.powerLevel = 5;

	info.canStack = false;
	info.opponentUsable = false;
	info.activated = true;
	info.metaCategories = new List<AbilityMetaCategory>{ AbilityMetaCategory.Part1Rulebook };
	ability = info.ability;
    }

    private List<CardSlot> Targets() =>
	Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).Where(s => s.Card != null).ToList();
    
    public override bool CanActivate() =>
	!used && Card != null && Card.Slot != null && Card.Attack > 0 && Targets().Count > 0;

    public override bool RespondsToUpkeep(bool playerUpkeep) =>
	Card != null && playerUpkeep == !Card.OpponentCard;
    
    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
	used = false;
	yield break;
    }

    public override IEnumerator Activate()
    {
	used = true;
	// Power is read once here, so every target takes the same damage even if Power changes during
	// the surge.
	int damage = Card.Attack;
	ChiGatherer chi = Card.GetComponent<ChiGatherer>();
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
	foreach (CardSlot slot in Targets())
	{
	    PlayableCard target = slot.Card;
	    if (target == null || target.Dead)
		continue;
	    bool impact = false;
	    // Each strike waits for the attack animation's impact callback before the sound and
	    // damage, so the hits land one after another.
	    Card.Anim.PlayAttackAnimation(false, slot, delegate { impact = true; });
	    yield return new WaitUntil(() => impact);
	    Util.PlaySound(Card.Info, "FTN_SurgeSound");
	    Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
	    yield return target.TakeDamage(damage, Card);
	    yield return new WaitForSeconds(0.2f);
	}
	// If the card has a ChiGatherer component, Release is called on it after the last strike.
	if (chi != null)
	    chi.Release();
	yield return LearnAbility(0.1f);
    }
}
