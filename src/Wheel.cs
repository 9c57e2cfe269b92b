/*
 * Registers the Wheel of Bones sigil with the card API and runs it on each of the card's own
 * upkeeps while the card is alive on the board. The upkeep plays a sound, then turns the leg
 * appearance and speaks a line only when the card has those components. The bones are added last,
 * at the card's slot.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

// Wheel of Bones:
// At the start of its owner's turn, Buer turns his wheel, granting his owner 5 Bones.
public class Wheel : AbilityBehaviour
{
    public static Ability ability;

    private const int Bones = 5;

    public override Ability Ability { get { return ability; } }

    public static void Init()
    {
        var info = AbilityManager.New("FTN", "Wheel Of Bones",
            "At the start of its owner's turn, [creature] turns its wheel, granting its owner 5 Bones.",
            typeof(Wheel), Embedded.Texture("WheelOfBones.png"));
        info.powerLevel = 5;
        info.opponentUsable = false;
        info.AddMetaCategories(AbilityMetaCategory.Part1Rulebook);
        ability = info.ability;
    }

    public override bool RespondsToUpkeep(bool playerUpkeep)
    {
        // playerUpkeep differs from OpponentCard only for a player card on the player's upkeep or
        // an opponent card on the opponent's upkeep.
        return playerUpkeep != Card.OpponentCard && Card.OnBoard && !Card.Dead;
    }

    public override IEnumerator OnUpkeep(bool playerUpkeep)
    {
        AudioController.Instance.PlaySound2D("BuerWheel");
        BuerLegsAppearance appearance = GetComponent<BuerLegsAppearance>();
        if (appearance != null) appearance.Turn();
        Card.Anim.PlayTransformAnimation();

        var talker = GetComponent<TalkingCard>();
        if (talker != null)
        {
            yield return talker.PlayLine(new DialogueEvent.Line
            {
                text = "[e:Laughter][c:R]" + Bones + " BONES![c:]",
            });
        }
        // Runs after the dialogue has finished.
        yield return ResourcesManager.Instance.AddBones(Bones, Card.Slot);
    }
}
