/*
 * When the card is drawn, it is swapped for a random card named in its "FTN_Celestials" property.
 * The pick is looked up again by name, and a short pause, a sound and the transform animation come
 * before the swap.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    public class AuroraBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "Aurora", typeof(AuroraBehaviour)).Id;
        }

        public override bool RespondsToDrawn()
        {
            return PlayableCard != null;
        }

        public override IEnumerator OnDrawn()
        {
            var pool = Util.CardsFromNames(Util.Prop(PlayableCard.Info, "FTN_Celestials"));
            // An empty or missing list leaves the drawn card as it is.
            if (pool.Count == 0)
                yield break;

            DiskCardGame.CardInfo chosen = DiskCardGame.CardLoader.GetCardByName(
                pool[UnityEngine.Random.Range(0, pool.Count)].name);

            yield return new UnityEngine.WaitForSeconds(0.4f);

            Util.PlaySound(PlayableCard.Info, "FTN_AuroraSound");
            PlayableCard.Anim.PlayTransformAnimation();
            // SetInfo comes after the transform animation starts, so the swap happens while that
            // animation plays.
            PlayableCard.SetInfo(chosen);
        }
    }
}
