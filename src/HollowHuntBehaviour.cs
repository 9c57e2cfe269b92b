/*
 * Releases tenant cards named in the card's "FTN_Tenants" property into empty slots on its owner's
 * side. It releases one at the end of each owner turn, and on a non-sacrifice death as many as the
 * remaining allowance and the free slots permit. The released counter caps the total at MaxTenants
 * for each behaviour instance.
 */
using System.Collections;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;

namespace FTN
{
    public class HollowHuntBehaviour : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        private const int MaxTenants = 3;

        /// <summary>
        /// Counts releases from both turn end and death, so the two paths share the same cap.
        /// </summary>
        private int released;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("FTN", "HollowHunt", typeof(HollowHuntBehaviour)).Id;
        }

        private System.Collections.Generic.List<CardSlot> FreeSlots()
        {
            // !OpponentCard picks the owner's own side of the board.
            return Singleton<BoardManager>.Instance.GetSlots(!PlayableCard.OpponentCard).Where(s => s.Card == null).ToList();
        }

        private System.Collections.Generic.List<CardInfo> Tenants()
        {
            return Util.CardsFromNames(Util.Prop(PlayableCard.Info, "FTN_Tenants"));
        }

        // Summons a fresh copy of a random tenant into the slot.
        private IEnumerator Release(CardSlot slot, System.Collections.Generic.List<CardInfo> tenants)
        {
            // The counter goes up before the card is created.
            released++;

            CardInfo chosen = tenants[UnityEngine.Random.Range(0, tenants.Count)];
            // The random pick is looked up again by name instead of placing the list entry itself.
            CardInfo copy = CardLoader.GetCardByName(chosen.name);

            yield return Singleton<BoardManager>.Instance.CreateCardInSlot(copy, slot);
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Tenants are not checked here. A card with an empty list still responds, but
            // OnTurnEnd then does nothing and uses up none of the cap.
            return PlayableCard != null && PlayableCard.OnBoard && playerTurnEnd == !PlayableCard.OpponentCard
                && released < MaxTenants && FreeSlots().Count > 0;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            var tenants = Tenants();
            var free = FreeSlots();

            if (tenants.Count > 0 && free.Count > 0)
                yield return Release(free[UnityEngine.Random.Range(0, free.Count)], tenants);
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            // Unlike Escape, this also fires for opponent cards.
            return !wasSacrifice && PlayableCard != null && PlayableCard.OnBoard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            var tenants = Tenants();
            var free = FreeSlots();

            // The free slots are read once and each chosen slot is removed. With 1 already
            // released and 3 free slots, two tenants come out into two different slots.
            while (tenants.Count > 0 && released < MaxTenants && free.Count > 0)
            {
                CardSlot slot = free[UnityEngine.Random.Range(0, free.Count)];
                free.Remove(slot);

                yield return Release(slot, tenants);
            }
        }
    }
}
