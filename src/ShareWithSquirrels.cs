/*
 * Calls HiddenBoggart.Share on every managed update while a player-owned bearer is on the board.
 * It calls it again when that bearer dies and once more when its component is destroyed.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using UnityEngine;

namespace FTN
{
    public class ShareWithSquirrels : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "ShareWithSquirrels", typeof(ShareWithSquirrels)).Id;
        }

        public override void ManagedUpdate()
        {
            if (PlayableCard != null && PlayableCard.OnBoard && !PlayableCard.OpponentCard)
                HiddenBoggart.Share();
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            // Opponent copies never respond, so only player cards call Share on death.
            return PlayableCard != null && !PlayableCard.OpponentCard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            HiddenBoggart.Share();
            yield break;
        }

        private void OnDestroy()
        {
            // Share is called here only while a board manager still exists, so destruction after
            // the board is gone does nothing.
            if (PlayableCard != null && BoardManager.Instance != null)
                HiddenBoggart.Share();
        }
    }
}
