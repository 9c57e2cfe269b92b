/*
 * When a player-owned creature with this sigil dies and HiddenBoggart.CanFlit holds, it passes a
 * card to HiddenBoggart.Flit. Opponent cards never respond. Init registers the sigil and stores
 * its id in the static field that Ability returns.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN;

public class Flitting : AbilityBehaviour
{

    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
	
	AbilityInfo info = AbilityManager.New("FTN", "Flitting", "When [creature] perishes, it hides back in its owner's side deck, unless the side deck is empty.", typeof(Flitting), Embedded.Texture("Flitting.png"));
	info.powerLevel = 2;

	info.opponentUsable = false;
	info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular);
	ability = info.ability;
    }

    public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) =>
	!Card.OpponentCard && HiddenBoggart.CanFlit;
    
    public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
    {
	yield return PreSuccessfulTriggerSequence();
	// A card named FTN_Boggart passes the result of HiddenBoggart.Disguise(). Any other card
	// passes its own current info.
	CardInfo hide = Card.Info.name == "FTN_Boggart" ? HiddenBoggart.Disguise() : Card.Info;
	yield return HiddenBoggart.Flit(hide);
	yield return LearnAbility(0.25f);
    }
}
