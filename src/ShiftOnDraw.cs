/*
 * Reads the card names in the FTN_Celestials property when the card is drawn and picks one
 * uniformly. It then waits 0.4 seconds, plays a sound, starts the transform animation and only
 * then swaps the card's info.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using UnityEngine;

namespace FTN
{
    // ShiftOnDraw: drawing this card transforms it into a random card from its
    // own FTN_Celestials list.
    public class ShiftOnDraw : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "ShiftOnDraw", typeof(ShiftOnDraw)).Id;
        }

        public override bool RespondsToDrawn()
        {
            return PlayableCard != null;
        }

        public override IEnumerator OnDrawn()
        {
            var options = Util.CardsFromNames(Util.Prop(PlayableCard.Info, "FTN_Celestials"));
            // With a missing or empty list, the drawn card stays as it is.
            if (options.Count == 0)
                yield break;
            // Random.Range with integers excludes its maximum, so with three options the index is
            // 0, 1 or 2. The chosen card is fetched again by name.
            CardInfo chosen = CardLoader.GetCardByName(options[Random.Range(0, options.Count)].name);
            yield return new WaitForSeconds(0.4f);
            Util.PlaySound(PlayableCard.Info, "FTN_AuroraSound");
            PlayableCard.Anim.PlayTransformAnimation();
            PlayableCard.SetInfo(chosen);
        }
    }
}
