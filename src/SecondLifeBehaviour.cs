/*
 * When the card dies other than by sacrifice, it places the card named by its
 * SecondLifeLeaveBehind property into its own slot and plays FTN_SecondLifeSound.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN;

public class SecondLifeBehaviour : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("FTN", "SecondLife", typeof(SecondLifeBehaviour)).Id;
    }

    public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) =>
        !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard;

    public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
    {
        // The dying card's info is held in a local, so the sound call after the spawn still reads
        // the dying card's data.
        CardInfo info = PlayableCard.Info;
        CardInfo into = Util.GetCard(Util.Prop(info, "SecondLifeLeaveBehind"));
        // An unset or unknown name leaves nothing behind, and then no sound plays.
        if (into == null)
            yield break;

        yield return Singleton<BoardManager>.Instance.CreateCardInSlot(into, PlayableCard.Slot, 0.15f, true);
        Util.PlaySound(info, "FTN_SecondLifeSound");
    }
}
