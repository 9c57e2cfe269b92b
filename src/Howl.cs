/*
 * While on the board, a creature with this sigil gives +1 Power and +1 Health to every other
 * Canine on its side through the passive buff interfaces. When a living enemy card on the board
 * strikes it, each other living Canine on its side attacks the striker's slot in turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;

namespace FTN;

public class Howl : AbilityBehaviour,
		    IPassiveAttackBuff, IPassiveHealthBuff
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	AbilityInfo info = AbilityManager.New("FTN", "Howl", "While [creature] is on the board, other friendly Canine creatures gain 1 power and 1 health. Also, friendly Canine creatures will attack anything that strikes [creature].", typeof(Howl), Embedded.Texture("Howl.png"));
	info.powerLevel = 4;

	info.opponentUsable = true;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
	ability = info.ability;
    }

    public int GetPassiveAttackBuff(PlayableCard target) => Buffs(target) ? 1 : 0;

    public int GetPassiveHealthBuff(PlayableCard target) => Buffs(target) ? 1 : 0;

    private bool Buffs(PlayableCard target) =>
	Card != null &&
	Card.OnBoard &&
	target != null &&
	target != Card &&
	target.OnBoard &&
	target.OpponentCard == Card.OpponentCard &&
	target.IsOfTribe(Tribe.Canine);
    
    public override bool RespondsToTakeDamage(PlayableCard source) =>
	source != null &&
	source.Health > 0 &&
	source.OnBoard &&
	source.OpponentCard != Card.OpponentCard &&
	Pack().Count > 0;

    public override IEnumerator OnTakeDamage(PlayableCard source)
    {
	// Pack is read once, before the loop. The loop stops as soon as the striker dies or leaves the
	// board, so later pack members attack only while it survives.
	foreach (PlayableCard wolf in Pack())
	{
	    if (source == null || source.Dead || !source.OnBoard)
		break;
	    if (wolf == null || wolf.Dead || !wolf.OnBoard)
		continue;
	    CardModificationInfo grounded = null;
	    // Flying is negated just for this strike, so the attack hits the striker's card instead of
	    // passing over it. The same mod is then removed.
	    if (wolf.HasAbility(Ability.Flying))
	    {
		grounded = new CardModificationInfo();
		grounded.negateAbilities.Add(Ability.Flying);
		wolf.AddTemporaryMod(grounded);
	    }
	    yield return Singleton<TurnManager>.Instance.CombatPhaseManager.SlotAttackSlot(wolf.Slot, source.Slot, 0f);
	    if (grounded != null && wolf != null)
		wolf.RemoveTemporaryMod(grounded);
	    grounded = null;
	}
    }

    private List<PlayableCard> Pack() => Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard)
						 .Where(s => s.Card != null && s.Card != Card && !s.Card.Dead && s.Card.IsOfTribe(Tribe.Canine))
						 .Select(s => s.Card).ToList();
}
