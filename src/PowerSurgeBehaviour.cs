/*
 * An activated ability for the player only, usable once per owner turn. It strikes every occupied
 * slot on the opposing side with the card's attack, playing an attack animation for each target.
 * Afterwards, if the card also has ChiGathererBehaviour, it releases the chi, which removes the
 * attack bonus and the mod that grants this ability. The used flag is set on activation and
 * cleared at the owner's upkeep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace FTN
{
    public class PowerSurgeBehaviour : ActivatedAbilityBehaviour
    {
        public static Ability ability;

        /// <summary>
        /// Tracked per behaviour instance.
        /// </summary>
        private bool used;

        public override Ability Ability => ability;

        public static void Init()
        {
            AbilityInfo info = AbilityManager.New("FTN",
                "Power Surge",
                "Once per turn, strike every opposing creature with this card's Power.",
                typeof(PowerSurgeBehaviour),
                "Powersurge.png");

            info.powerLevel = 5;
            info.canStack = false;
            info.opponentUsable = false;
            info.activated = true;
            info.metaCategories = new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook };

            ability = info.ability;
        }

        private List<CardSlot> Targets()
        {
            // Opposing slots that hold a card, read fresh on each call.
            return Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).Where(s => s.Card != null).ToList();
        }

        public override bool CanActivate()
        {
            // Zero attack, an empty opposing side, or an earlier use this turn all block
            // activation.
            return !used && Card != null && Card.Slot != null && Card.Attack > 0 && Targets().Count > 0;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // The owner's upkeep, which is when the once-per-turn limit resets.
            return Card != null && playerUpkeep == !Card.OpponentCard;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            used = false;
            yield break;
        }

        public override IEnumerator Activate()
        {
            used = true;

            // Damage is fixed before the loop, so every target takes the same amount: with 5
            // attack and 3 targets, each takes 5.
            int damage = Card.Attack;
            ChiGathererBehaviour chi = Card.GetComponent<ChiGathererBehaviour>();

            Singleton<ViewManager>.Instance.SwitchToView(View.Board);

            foreach (CardSlot slot in Targets())
            {
                PlayableCard target = slot.Card;
                // Targets come from a list made before the loop, so cards that are already dead or
                // gone by their turn are skipped.
                if (target == null || target.Dead)
                    continue;

                bool impact = false;
                Card.Anim.PlayAttackAnimation(false, slot, delegate { impact = true; });
                // Damage waits until the animation's impact callback has fired.
                yield return new WaitUntil(() => impact);

                Util.PlaySound(Card.Info, "FTN_SurgeSound");
                Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);

                yield return target.TakeDamage(damage, Card);
                yield return new WaitForSeconds(0.2f);
            }

            if (chi != null)
                chi.Release();

            yield return LearnAbility(0.1f);
        }
    }
}
