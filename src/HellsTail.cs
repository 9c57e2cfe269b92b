/*
 * When a creature with this sigil takes damage from a card, it hits every living creature on the
 * opposing side in turn, dealing its own Power. A static flag keeps every Hell's Tail instance
 * from responding while any lash runs.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class HellsTail : AbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Hell's Tail", "When [creature] is struck, it lashes every opposing creature with its tail, dealing damage equal to its Power.", typeof(HellsTail), Embedded.Texture("HellsTail.png"));
	info.powerLevel = 5;

	info.opponentUsable = true;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
	ability = info.ability;
    }

    public override bool RespondsToTakeDamage(PlayableCard source) =>
	!lashing && source != null && Card.Attack > 0;
    
    public override IEnumerator OnTakeDamage(PlayableCard source)
    {
	lashing = true;
	Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
	Card.Anim.StrongNegationEffect();
	yield return new WaitForSeconds(0.2f);
	foreach (var slot in Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard))
	{
	    if (slot.Card != null && !slot.Card.Dead)
	    {
		// Power is read again for each hit, so a change partway through the lash alters the later
		// hits.
		yield return slot.Card.TakeDamage(Card.Attack, Card);
		yield return new WaitForSeconds(0.1f);
	    }
	}
	lashing = false;
    }

    /// <summary>
    /// The flag is static, so a lash that hits an opposing Hell's Tail creature sets off no
    /// counter-lash. Without it, two such cards would keep triggering each other.
    /// </summary>
    private static bool lashing = false;
}
