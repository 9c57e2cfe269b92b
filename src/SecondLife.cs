/*
 * When a bearer dies on the board other than by sacrifice, this spawns the card named by its
 * SecondLifeLeaveBehind property into the same slot and plays a sound. Init registers the
 * behaviour and keeps its id.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using UnityEngine;

namespace FTN
{
    public class SecondLife : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "SecondLife", typeof(SecondLife)).Id;
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            // Sacrifices never trigger the leave-behind, and neither do deaths away from the
            // board.
            return !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            CardInfo info = PlayableCard.Info;
            CardInfo into = Util.GetCard(Util.Prop(info, "SecondLifeLeaveBehind"));
            // A missing property or an unknown card name leaves the slot empty.
            if (into == null)
                yield break;
            yield return BoardManager.Instance.CreateCardInSlot(into, PlayableCard.Slot, 0.15f);
            Util.PlaySound(info, "FTN_SecondLifeSound");
        }
    }
}
